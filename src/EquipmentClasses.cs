using System;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.RapidDomain;


namespace ABB.Robotics.Processes.Ixdalin
{
    /// <summary>
    /// A object containing all the signals that are required to perform actions between the robot and the Ixdalin timer
    /// </summary>
    public class Equipment : IDisposable
    {
        #region FIELDS
        /// <summary>
        /// Taken from the controller, which owns it; Dispose below only drops the reference.
        /// </summary>
        private IOSystem _ioSystem;
        //held them in variables to prevent garbage collector from doing bad work outside the loop !
        private StatusSignal _statusSig;
        /// <summary>
        /// Both signal fields are set by CreateStatusSignal and CreateCommandSignal in the
        /// constructor; a signal the controller lacks leaves its field null.
        /// </summary>
        private StatusSignal _commandSig;

        #endregion

        #region CONSTUCTOR

        /// <summary>
        /// The first constructor
        /// </summary>
        /// <param name="controller">the controller whose IO system is used</param>
        public Equipment(Controller controller)
        {
            try
            {
                //Create IOSystem using 
                _ioSystem = controller.IOSystem;
                CreateStatusSignal("diIxdalinStatus");
                CreateCommandSignal("doIxdalinCmd");
            }
            catch (Exception )
            {
            }
        }
        #endregion

        #region METHODS

        /// <summary>
        /// Gets the status signal.
        /// </summary>
        public StatusSignal StatusSignal
        {
            get
            {
                return _statusSig;
            }
        }

        /// <summary>
        /// Gets the command signal.
        /// </summary>
        public StatusSignal CommandSignal
        {
            get
            {
                return _commandSig;
            }
        }
        /// <summary>
        /// Gets the command values.
        /// </summary>
        public float GetCmdValue
        {
            get
            {
                // Throws NullReferenceException when the controller lacks the command signal.
                return _commandSig.Value;
            }
        }
        /// <summary>
        /// Gets the values of the signals to the robots
        /// </summary>
        public float GetAckValue
        {
            get
            {
                return _statusSig.Value;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes all Equipment objects
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_statusSig != null)
                {
                    _statusSig.Dispose();
                    _statusSig = null;
                }

                if (_commandSig != null)
                {
                    _commandSig.Dispose();
                    _commandSig = null;
                }

                if (_ioSystem != null)
                {
                    _ioSystem = null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
        #region Private Methods

        private void CreateStatusSignal(string sigName)
        {
            try
            {
                // A failure is swallowed and leaves _statusSig null.
                _statusSig = new StatusSignal(sigName, _ioSystem);
            }
            catch (Exception )
            {
            }
        }

        private void CreateCommandSignal(string sigName)
        {
            try
            {
                _commandSig = new StatusSignal(sigName, _ioSystem);
            }
            catch (Exception )
            {
            }
        }


        #endregion
    }
    /// <summary>
    /// A sub object to Equipement containing signals between robots and the Ixdalin Timer 
    /// </summary>
    public class StatusSignal : IDisposable
    {
        #region PRIVATE FIELDS
        private IOSystem _ioSystem;
        private string _physicalName;
        private float _curVal;
        private DigitalSignal _digital;
        /// <summary>
        /// Event to raise when signal changes
        /// </summary>
        public EventHandler StatusSignalChanged;
        #endregion
        #region TRACE
        #endregion
        #region CONSTRUCTOR

        /// <summary>
        /// The constructor for each signal object
        /// </summary>
        /// <param name="pName">
        /// Physical Name of the signal in the PLC
        /// </param>
        /// <param name="io">
        /// IO system object of the system running (primary reasons lies within performance)
        /// </param>
        public StatusSignal(string pName, IOSystem io)
        {
            try
            {
                _physicalName = pName;
                //Assigning IOsystem
                _ioSystem = io;
                _curVal = 0;
                // The cast throws when the named signal is not digital; a null result leaves
                // _curVal at 0 with no subscription.
                _digital = (DigitalSignal)_ioSystem.GetSignal(pName);
                if (_digital != null)
                {
                    _curVal = _digital.Value;
                    //Subscription to signal changes
                    if (string.Compare(pName, "doIxdalinCmd") != 0)
                    {
                        Subscribe();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Physical real name of signal
        /// </summary>
        public string RealName
        {
            get
            {
                return _physicalName;
            }
        }
        /// <summary>
        /// Get the value of a signal
        /// </summary>
        public float Value
        {
            get
            {
                return _curVal;
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Subscribe on changes
        /// </summary>
        void Subscribe()
        {
            try
            {
                _digital.Changed += new SignalChangedEventHandler(this._statusSignal_Changed);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Unsubscribe
        /// </summary>
        void UnSubscribe()
        {
            try
            {
                // A signal the controller lacks has nothing to unsubscribe from.
                if (_digital != null)
                {
                    _digital.Changed -= new SignalChangedEventHandler(this._statusSignal_Changed);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Handles status changed if signal has subscription and is connected to any facility
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _statusSignal_Changed(object sender, SignalChangedEventArgs e)
        {
            try
            {
                // Cached so Value can be read without asking the controller; this runs on the SDK
                // event thread.
                _curVal = e.NewSignalState.Value;
                if (StatusSignalChanged != null)
                {
                    StatusSignalChanged(this, e);
                }
            }
            catch (Exception )
            {
            }                                                                                        
        }
        /// <summary>
        /// Dispose of Status Signal
        /// </summary>
        public void Dispose()
        {
            try
            {
                UnSubscribe();
                if (_digital != null)
                {
                    _digital.Dispose();
                    _digital = null;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
        #region Public Method
        /// <summary>
        /// Command to set signal high 
        /// </summary>
        public bool SetSignal()
        {
            bool retVal = true;
            try
            {
                _digital.Set();
                retVal = true;
            }
            catch (Exception e)
            {
                retVal = false;
                // The exception is rethrown, so false is never actually returned; failure always
                // reaches the caller as the exception.
                throw e;
            }
            return retVal;
        }
        /// <summary>
        /// Command to set signal low
        /// </summary>
        public bool ResetSignal()
        {
            bool retVal = true;
            try
            {
                _digital.Reset();
                retVal = true;
            }
            catch (Exception e)
            {
                retVal = false;
                throw e;
            }
            return retVal;
        }
        #endregion
    }
}
