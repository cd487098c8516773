using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ABB.Robotics;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.Messaging;
using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Dcl;
using ABB.Robotics.Tps;
using ABB.Robotics.Tps.Taf;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Windows.Forms;


namespace ABB.Robotics.Processes.Ixdalin
{
    /// <summary>
    /// Owns the controller connection, the two IPC queues and the listener thread; every reply from
    /// the timer arrives on that thread, so handlers of its events run off the UI thread unless
    /// noted.
    /// </summary>
    public class IxdalinSystem : GTPUMasterDialog
    {
        //--------------------------------------------------------------------
        // FIELDS
        //--------------------------------------------------------------------
        #region FIELDS
        private const string _baseModule = "SWBAS";
        /// <summary>
        /// Static, so the selected timer number is shared by every IxdalinSystem instance and
        /// survives a new instance being created.
        /// </summary>
        private static int _timerNum = 1;
        //Med resurser
        private TpsResourceManager _tpsRm;
        //med Controller
        private Controller _controller;
        //med GlobalState
        private GlobalState _globalState;
        //Med Equipment
        private Equipment _equipment;
        //med apad referens:
        /// <summary>
        /// system reference to last weld data of system 
        /// </summary>
        private RapidData _rdCurrLastWeldData;
        /// <summary>
        /// is the system subscribing to changes
        /// </summary>
        private bool _isSubscribing = false;

        private int _weldProgramNumber;
        private int _timerElecNumber;
        private int _noOfWeldTimers;
        private WeldTimerType _currentTimerType;
        private object _DIPCReciveQueueLock = new object(); //Lock for incomming messages
        private Thread _DIPCListeningThread;                //Thread for incomming messages
        private IpcQueue _DIPCSendQueue, _DIPCReceiveQueue;

        //Mot timer
        private ParameterReader _paramReader;
        public string _timerType;
        private int _maxNoPrograms = 255;
        private int _maxNoElectrodes = 31;
        private RegulationModes _regMode = RegulationModes.undefined;
        private TimerStatus _timerStatus;
        //Otrliga
        private System.Windows.Forms.Timer _requestTimeout;
        /// <summary>
        /// 15000 ms; any send starts this timer, and only a reply handled by the listener thread
        /// stops it, so one unanswered request marks the connection comFail.
        /// </summary>
        private int _openComTimeout = 15000;        //Number of milliseconds before an attempt to establish communication with timer is regarded as a fail
        //Terminate
        private bool _listenerRunning = true;       //To be sure that the UI is not waiting for the timer when it is terminated
        private bool _waitingToTerminate = false;
        /// <summary>
        /// An event that distributes the save reply from the Timer
        /// </summary>
        public event EventHandler SaveReplyRecived;
        /// <summary>
        /// Event fired when system is fully initiated
        /// </summary>
        public event EventHandler IxdalinSystemInitDone;
        /// <summary>
        /// Event fired when connection status towards timer changes
        /// </summary>
        public event EventHandler TimerConnectionStatusChanged;
        /// <summary>
        /// Event fired when object 1161 has been updated
        /// </summary>
        public event EventHandler Object1161Updated;
        /// <summary>
        /// This is the delegate for the LoadedObj event.
        /// </summary>
        public event LoadedObjEventHandler loadedObj; 
        #endregion

        //--------------------------------------------------------------------
        // TRACE
        //--------------------------------------------------------------------
        #region TRACE
        #endregion

        //--------------------------------------------------------------------
        // CONSTRUCTOR
        //--------------------------------------------------------------------
        #region CONSTRUCTOR
        /// <summary>
        /// The constructor
        /// Inside it connect to the controller and get the Global System for the SWBAS Module.
        /// Equipement (physical equipement of the ONE Ixdalin was tasks) is created here.
        /// </summary>
        public IxdalinSystem(TpsResourceManager tpsRM)
        {
            // Order matters below: the queues must exist before the ParameterReader-dependent
            // calls, because SetTimerNumber sends a request at once.
            _tpsRm = tpsRM;
            _controller = new Controller();
            _globalState = new GlobalState(_controller);

            try
            {
                // If the data is not found the field stays null; Subscribe then skips the
                // subscription, so weld-done changes are never followed.
                _rdCurrLastWeldData = _controller.Rapid.GetRapidData("sw_int_weld_done");
            }
            catch (Exception)
            {
                GTPUMessageBox.Show(this.Parent, null,
                _tpsRm.GetString("OPTBOSCH_MSGBOX_LASTWELD_UPDATELASTWELD"),
                         _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"), MessageBoxIcon.Error, MessageBoxButtons.OK);
            }
            CreateEquipment();
            //Open communication with Timer
            _requestTimeout = new System.Windows.Forms.Timer();
            _requestTimeout.Interval = _openComTimeout;
            _requestTimeout.Tick += new EventHandler(_requestTimeout_Tick);
            try
            {
                // A failure sets comFail and rethrows, so the constructor fails and no
                // ParameterReader is created.
                InitDIPC(_controller);
            }
            catch (Exception e)
            {
                _timerStatus = TimerStatus.comFail;
                throw e;
            }
            //New timer reader
            _paramReader = new ParameterReader();
            // SetTimerNumber and _paramReader_InitDone each send request 1110; each keeps a
            // single _paramReader_loadedObj subscription, which the first reply removes.
            try
            {
                SetTimerNumber(_timerNum);
                CheckNoOfConnectedTimers();
            }
            catch (Exception e)
            {
                // The listener is running: the quit message ends it and releases the queues.
                Terminate();
                throw e;
            }
            //To load result details follow cycle
            this._paramReader_InitDone(null, new EventArgs());
            //Subscribe to changes in any last weld data
            Subscribe();
        } 
        #endregion

        //--------------------------------------------------------------------
        // PROPERTIES
        //--------------------------------------------------------------------
        #region PUBLIC PROPERTIES
        /// <summary>
        /// The current regulation mode of the timer
        /// </summary>
        public RegulationModes RegulationMode
        {
            get { return _regMode; }
        }
        /// <summary>
        /// Returns the maximum number of electrode numbers supported by the timer that currently is selected
        /// </summary>
        public int MaxNoElectrodes
        {
            get { return _maxNoElectrodes; }
        }
        /// <summary>
        /// Returns the maximum number of program numbers supported by the timer that currently is selected
        /// </summary>
        public int MaxNoPrograms
        {
            get { return _maxNoPrograms; }
        }
        /// <summary>
        /// Get property for client having read access to UI timer selected
        /// </summary>
        public int UITimerNum
        {
            get
            {
                return IxdalinSystem._timerNum;
            }
        }
        /// <summary>
        /// Get number of timers i RAPID SWBAS-module
        /// </summary>
        public int NoOfWeldTimers
        {
            get { return _noOfWeldTimers; }
        }
        /// <summary>
        /// Gets the type description of the selected timer 
        /// </summary>
        public string TimerType
        {
            get { return _timerType; }
        }
        /// <summary>
        /// Gets the reference ot the parameter reader
        /// </summary>
        public ParameterReader ParamReader
        {
            get { return _paramReader; }
        }
        /// <summary>
        /// Gets reference to equipment completition
        /// </summary>
        public Equipment Equipment
        { 
            get { return _equipment; }
        }
        /// <summary>
        /// PRoperty of the selected program number
        /// </summary>
        public int  WeldProgramNumber
	    {
            get
            {
                return _weldProgramNumber;
            }
            set
            {
                _weldProgramNumber = value;
                // Changing the program number invalidates the cached program-dependent data so it
                // is requested again with the new number.
                _paramReader.resetProgramData();
            }
	    }
        /// <summary>
        /// Property of the selceted electrode number
        /// </summary>
        public int ElectrodeNumber
        {
            get
            {
                return _timerElecNumber;
            }
            set
            {
                _timerElecNumber = value;
                // Same as WeldProgramNumber: cached electrode-dependent data must be reloaded for
                // the new electrode.
                _paramReader.resetElectrodeData();
            }
        }
        /// <summary>
        /// Property of the type of selected timer
        /// </summary>
        public WeldTimerType WeldTimerType
        {
            get
            {
                return _currentTimerType;
            }
        }
        /// <summary>
        /// Property of the systems interface to  signals
        /// </summary>
        public GlobalState GlobalState
        {
            get
            {
                return _globalState;
            }
        }
        /// <summary>
        /// Property of the systems connection status towards the timer
        /// </summary>
        public TimerStatus TimerStatus
        {
            get
            {
                return _timerStatus;
            }
        }
        #endregion
        
        //--------------------------------------------------------------------
        // MISCELLANEOUS_PUBLIC
        //--------------------------------------------------------------------
        #region MISCELLANEOUS_PUBLIC

        /// <summary>
        /// Disposes of all instances created through this class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second pass; each field is nulled after disposal so repeated
            // cleanup finds nothing to release.
            if (!(base.IsDisposed))
            {
                try
                {
                    UnSubscribe();
                    // Sends the quit message (cmd -1) that makes the listener thread delete the
                    // queues and exit, which the Join below waits for.
                    Terminate();
                    if (_requestTimeout != null)
                    {
                        _requestTimeout.Enabled = false;
                        _requestTimeout.Dispose();
                        _requestTimeout = null;
                    }
                    if (_equipment != null)
                    {
                        _equipment.Dispose();
                        _equipment = null;
                    }
                    if (_globalState != null)
                    {
                        _globalState.Dispose();
                        _globalState = null;
                    }
                    if (_rdCurrLastWeldData != null)
                    {
                        _rdCurrLastWeldData.Dispose();
                        _rdCurrLastWeldData = null;
                    }
                    if (_controller != null)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        // Waits until the listener ends, handling the UI thread's messages so that
                        // a reply the listener is passing to this thread can run; if the quit
                        // message never produces a reply, Dispose waits here indefinitely.
                        while (!_DIPCListeningThread.Join(50))
                        {
                            Application.DoEvents();
                        }
                        _controller.Dispose();
                        _controller = null;
                        Cursor.Current = Cursors.Default;
                    }
                }
                catch (Exception e)
                {
                    ExceptionHelp.TraceHandledSystemExceptions(this, "Dispose", e);
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Gets an array of Parameter objects refreshed with new data
        /// If a parameter was not loaded status will appear as 'unLoaded'
        /// </summary>
        /// <param name="screenStr">
        /// The screen name used in the UI, so the system can find relevant parameters of a
        /// specified screen
        /// </param>
        /// <returns>
        /// Returns an arraylist of Parameter:
        /// </returns>
        public Dictionary<string, WeldParamStruct> getParams(string screenStr)
        {
            // Returns every parameter on the screen at once; values of objects still unLoaded are
            // filled in later, when the timer's reply arrives and loadedObj fires.
            Dictionary<string, WeldParamStruct> parametersAll = new Dictionary<string, WeldParamStruct>();
            // Several parameters share one object, so each object number is collected only once
            // and requested only once.
            List<int> objectList = new List<int>();
            foreach (KeyValuePair<string, WeldParamStruct> kvp in _paramReader.AllParameters)
            {
                if (kvp.Value.screenStr == screenStr)
                {
                    parametersAll.Add(kvp.Key, kvp.Value);
                    if (!objectList.Contains(kvp.Value.objNo))
                    {
                        objectList.Add(kvp.Value.objNo);
                    }
                }
            }
            //Load objects if required
            foreach (int value in objectList)
            {
                // The sub-object sent picks the data set: the electrode number for
                // electrode-dependent objects, the program number for program-dependent ones,
                // otherwise 0.
                if (_paramReader.AllObjects[value].status == ObjectDataStatus.unLoaded)
                {
                    if (_paramReader.AllObjects[value].ObjectType == objectDependency.electrodeDependent)
                    {
                        RequestTimerObject(value, this._timerElecNumber);
                    }
                    else if (_paramReader.AllObjects[value].ObjectType == objectDependency.programDependent)
                    {
                        RequestTimerObject(value, this._weldProgramNumber);
                    }
                    else
                    {
                        RequestTimerObject(value, 0);
                    }


                }
            }
            return parametersAll;

        } 
        #endregion

        //--------------------------------------------------------------------
        // PUBLIC METHODS
        //--------------------------------------------------------------------
        #region PUBLIC METHODS
        /// <summary>
        /// Save all edited objects to timer
        /// </summary>
        public void saveToTimer()
        {
            try
            {
                foreach (KeyValuePair<int, ObjectInfo> kvp in _paramReader.AllObjects)
                {
                    // Only objects marked changed are sent; the cmdSave reply later resets each
                    // one to unLoaded, so it is read back from the timer before further use.
                    if (kvp.Value.status == ObjectDataStatus.changed)
                    {
                        SaveTimerObject(kvp.Key, _paramReader.AllObjects[kvp.Key].telegram);
                    }
                }
            }
            catch (Exception )
            {
 
            }
        }
        public void saveElectrodeReset()
        {
            // Sends object 1153 as it stands in the cache, whether or not it is marked changed.
            this.SaveTimerObject(1153, _paramReader.AllObjects[1153].telegram);
        }
        /// <summary>
        /// Request last weld data
        /// </summary>
        public void RequestTimerLastWeldObject()
        {
            this.RequestTimerObject(1005, 0);
        }
        /// <summary>
        /// Request any object
        /// </summary>
        /// <param name="obj">
        /// Object number
        /// </param>
        /// <param name="SubObj"></param>
        public void RequestSpecificObject(int obj, int SubObj)
        {
            this.RequestTimerObject(obj, SubObj);
        }
        public void RequestTimerInitObject()
        {
            this.RequestTimerObject(1110, 0);
        }
        public void UpdateAllTimerObjects()
        {
            this.RequestSpecificObject(1161, _weldProgramNumber);
            this.RequestSpecificObject(1151, _timerElecNumber);
            this.RequestSpecificObject(1150, 0);
            this.RequestSpecificObject(1112, 0);
            this.RequestSpecificObject(1141, 0);
            this.RequestSpecificObject(1160, 0);
            this.RequestSpecificObject(1338, 0);
            this.RequestSpecificObject(1211, 0);
            this.RequestSpecificObject(1000, 0);
            this.RequestSpecificObject(1005, 0);
            this.RequestSpecificObject(1110, 0);
            this.RequestSpecificObject(1113, 0);
        }
        /// <summary>
        /// Close the IPC communication
        /// </summary>
        public void Terminate()
        {
            try
            {
                // Makes Terminate idempotent: once the quit has been sent, or the listener has
                // already ended, nothing more is sent.
                if (_waitingToTerminate || !_listenerRunning)
                {
                    return;
                }
                _waitingToTerminate = true;
                // cmdQuit is the only command DIPCSend still lets through after _waitingToTerminate
                // is set; the 200-byte payload is all zeros.
                this.DIPCSend((int)IpcWeldTimerCommand.cmdQuit, 0, new byte[200]);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Sets a number corresponding to the physical RS232 port of the active controllers (that has a welding timer connected).
        /// Delevops over one session per asset 
        /// </summary>
        /// <param name="timerNum"></param>
        public void SetTimerNumber(int timerNum)
        {
            RapidData rdTimerNum = null;
            try
            {
                Num numTimerNum = new Num((double)timerNum);
                rdTimerNum = _controller.Rapid.GetRapidData("bi_TimerNum");
                rdTimerNum.Value = numTimerNum;
                // Stored only after the RAPID write succeeds, so a failed write keeps the previous
                // timer number.
                _timerNum = (int)(double)numTimerNum;
                // Cleared until the 1110 reply fills it again in _paramReader_loadedObj.
                _timerType = "";
                // One subscription at a time, made before the request, so a quick reply is not
                // missed.
                this.loadedObj -= new LoadedObjEventHandler(this._paramReader_loadedObj);
                this.loadedObj += new LoadedObjEventHandler(this._paramReader_loadedObj);
                RequestTimerInitObject();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (rdTimerNum != null)
                {
                    rdTimerNum.Dispose();
                }
                rdTimerNum = null;
            }
        }
        /// <summary>
        /// Property of if the UI will be terminated from where ever it is currently waiting for the timer
        /// </summary>
        public bool WaitingToTerminate
        {
            get
            {
                return _waitingToTerminate;
            }
        }
        /// <summary>
        /// Property of if the UI is terminated
        /// </summary>
        public bool Terminated
        {
            get
            {
                return !_listenerRunning;
            }
        }
        #endregion

        //--------------------------------------------------------------------
        // PRIVATE METHODS
        //--------------------------------------------------------------------
        #region PRIVATE METHODS
        /// <summary>
        /// Subscribe on changes
        /// </summary>
        private void Subscribe()
        {
            try
            {
                //Subscribe to last weld data changes
                if (!_isSubscribing)
                {
                    if (_rdCurrLastWeldData != null)
                    {
                        _rdCurrLastWeldData.ValueChanged += new DataValueChangedEventHandler(this._onLastWeldData_ValueChanged);
                    }
                    _isSubscribing = true;
                }
            }
            catch (Exception)
            {
                //Ignore, because SWBAS module is not present
            }
        }
        /// <summary>
        /// Unsubscribe
        /// </summary>
        private void UnSubscribe()
        {
            try
            {
                //Unsubscribe
                if (_isSubscribing)
                {
                    if (_rdCurrLastWeldData != null)
                    {
                        _rdCurrLastWeldData.ValueChanged -= new DataValueChangedEventHandler(this._onLastWeldData_ValueChanged);
                    }
                    _isSubscribing = false;
                }
            }
            catch (Exception)
            {
                //Ignore, because SWBAS module is not present
            }
        }
        /// <summary>
        /// is there a WP-ware spot task loaded?
        /// </summary>
        private bool SpotTasksFound()
        {
            try
            {
                int spotWelds = 0;
                foreach (Task t in _controller.Rapid.GetTasks())
                {
                    // Each task returned is disposed after it is checked, including tasks that are
                    // skipped.
                    using (Task task = t)
                    {
                        // Only tasks whose name starts with T_ROB are checked; any one of them
                        // holding the SWBAS module makes the result true.
                        if (task.Name.StartsWith("T_ROB"))
                        {
                            using (Module module = task.GetModule(_baseModule))
                            {
                                if (module != null)
                                {
                                    spotWelds++;
                                }
                            }
                        }
                    }
                }
                return spotWelds > 0;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Creating equipment object, containing signals in the PLC that is of importance for the Ixdalin Timer
        /// </summary>
        private void CreateEquipment()
        {
            try
            {
                _equipment = new Equipment(_controller);
            }
            catch (Exception e)
            {
                _equipment = null;
                throw e;
            }
        }
        /// <summary>
        /// get the number of timers connected system
        /// </summary>
        private void CheckNoOfConnectedTimers()
        {
            RapidData rdTimerCount = null;
            try
            {
                rdTimerCount = _controller.Rapid.GetRapidData("bi_TimerCount");
                if (rdTimerCount == null)
                {
                    GTPUMessageBox.Show(Parent, null,
                        _tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_SYSFILENOTINSTALLED"),
                                 _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"), MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
                // When the data is null, the box above is shown and this line then throws, so the
                // caller gets an exception as well.
                Num numTimerCount = (Num)rdTimerCount.Value;
                // Goes through the Num's text form, so a count such as 2 becomes "2" and then 2.
                _noOfWeldTimers = Convert.ToInt32(numTimerCount.ToString());
            }
            catch (Exception e)
            {
                Cursor.Current = Cursors.Default;
                throw e;
            }
            finally
            {
                if (rdTimerCount != null)
                {
                    rdTimerCount.Dispose();
                }
                rdTimerCount = null;
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Open communication with DiMTxComm
        /// </summary>
        /// <param name="c"></param>
        private void InitDIPC(Controller c)
        {
            try
            {
                _DIPCSendQueue = c.Ipc.GetQueue((int)IpcSBCqueueName.QUEUE_SBC_Comm);
                if (_DIPCSendQueue == null)
                {
                    throw new DIPCCommunicationException("IxdalinSystem::InitDIPC No queue to send to could be found");
                }
                try
                {
                    if(c.Ipc.Exists("TimerCom"))
                    {
                        // A TimerCom queue left from an earlier session is deleted first, so the
                        // create call below does not fail because the name already exists.
                        c.Ipc.DeleteQueue(c.Ipc.GetQueueId("TimerCom"));
                    }
                    // 32 is the queue depth and each message may use up to Ipc.MaxMessageSize
                    // bytes.
                    _DIPCReceiveQueue = c.Ipc.CreateQueue("TimerCom", 32, Ipc.MaxMessageSize);
                }
                catch (Exception e)
                {
                    throw new DIPCCommunicationException("IxdalinSystem::InitDIPC Creating DIPC queue TimerCom error:" + e.Message);
                }
                //Start reading responses not urgent
                _DIPCListeningThread = new Thread(new ThreadStart(this.DIPCListenThread));
                _DIPCListeningThread.Start();
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        /// <summary>
        /// Thread for reading replies from timer
        /// </summary>
        private void DIPCListenThread()
        {
            try
            {
                IpcMessage readMsg = new IpcMessage();
                int maxDisconnects = 0;
                while (true)
                {
                    try
                    {
                        // Timeout -1 waits with no limit; the loop ends only on cmdQuit or after
                        // the third exception.
                        _DIPCReceiveQueue.Receive(-1, readMsg);
                        // A negative UserDef reports a failure from the communication side; the
                        // status changes to comFail only once, and the timeout timer is not
                        // stopped.
                        if (readMsg.UserDef < 0)
                        {
                            if (_timerStatus != TimerStatus.comFail)
                            {
                                _timerStatus = TimerStatus.comFail;
                                if (TimerConnectionStatusChanged != null)
                                {
                                    TimerConnectionStatusChanged(this, new EventArgs());
                                }
                            }
                            continue;
                        }
                        if (readMsg.Cmd == (int)IpcWeldTimerCommand.cmdReply)
                        {
                            this.DIPCParseIncoming(readMsg, new EventArgs());
                        }
                        else if (readMsg.Cmd == (int)IpcWeldTimerCommand.cmdQuit)
                        {
                            try
                            {
                                // Takes the same lock as DIPCSend, so no send can use a queue
                                // while it is being disposed.
                                lock (_DIPCReciveQueueLock)
                                {
                                    if (_controller != null)
                                    {
                                        _controller.Ipc.DeleteQueue(_DIPCReceiveQueue.QueueId);
                                    }
                                    if (_DIPCReceiveQueue != null)
                                    {
                                        _DIPCReceiveQueue.Dispose();
                                        _DIPCReceiveQueue = null;
                                    }
                                    if (_DIPCSendQueue != null)
                                    {
                                        _DIPCSendQueue.Dispose();
                                        _DIPCSendQueue = null;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        }
                        else if (readMsg.Cmd == (int)IpcWeldTimerCommand.cmdSave)
                        {
                            // Throws KeyNotFoundException when the object number is not in
                            // AllObjects; the catch below then counts it as a disconnect.
                            _paramReader.AllObjects[readMsg.UserDef].status = ObjectDataStatus.unLoaded;

                            if (SaveReplyRecived != null)
                            {
                                SaveReplyRecived(this, new EventArgs());
                            }
                        }
                        //If message was not terminate command or negative usrdef time out
                        //will stop, on the UI thread that owns the timer
                        this.BeginInvoke(new _emptyDelegate(this.StopDIPCTimeOutTimer));
                        //If comFail was set to next state, set new state and fire event
                        if (_timerStatus != TimerStatus.ready)
                        {
                            _timerStatus = TimerStatus.ready;
                            if (TimerConnectionStatusChanged != null)
                            {
                                TimerConnectionStatusChanged(this, new EventArgs());
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The count is never reset, so three exceptions in total over the thread's
                        // life, not three in a row, end listening with startupFail.
                        maxDisconnects++;
                        if (maxDisconnects > 2)
                        {
                            _timerStatus = TimerStatus.startupFail;
                            if (TimerConnectionStatusChanged != null)
                            {
                                TimerConnectionStatusChanged(this, new EventArgs());
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //don't care 
            }
            // Also reached after the quit message, so Terminated becomes true only once the queues
            // have been released.
            _listenerRunning = false;
        }
        /// <summary>
        /// Parse incomming eventArgs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DIPCParseIncoming(object sender, EventArgs e)
        {
            try
            {
                // The caller passes the IpcMessage itself as sender, so this cast holds only for
                // calls from DIPCListenThread.
                IpcMessage msg = (IpcMessage)sender;
                byte[] telegram = msg.GetData();
                int obj = msg.UserDef;
                //Update regulation Mode
                if (obj == 1161)
                {
                    // Two bytes little-endian after the reader's OFFSET; for example byte 20 = 3
                    // and byte 21 = 1 gives 3 + 1 * 256 = 259.
                    _regMode = (RegulationModes)(telegram[20 + ParameterReader.OFFSET]
                            + telegram[21 + ParameterReader.OFFSET] * 256);
                    if (Object1161Updated != null)
                    {
                        Object1161Updated(this, new EventArgs());
                    }
                }
                //Load object
                _paramReader.loadObject(obj, telegram);
                if (loadedObj != null)
                {
                    // Once termination has begun, loadedObj is not raised, so handlers are never
                    // marshalled to a form that is closing.
                    if (_waitingToTerminate)
                    {
                        return;
                    }
                    LoadedObjEventHandler cbDelegate = new LoadedObjEventHandler(loadedObj.Invoke);
                    // Synchronous marshal to the UI thread; the listener blocks until every
                    // loadedObj handler has run.
                    this.Invoke(cbDelegate, new object[] { this, new LoadedObjEventArgs(obj) });
                }

            }
            catch (Exception )
            {
                //Just don't know what to do if parsing fails
            }
        }
        /// <summary>
        /// Saves the a given object to timer
        /// </summary>
        /// <param name="objId">
        /// Object ID
        /// </param>
        /// <param name="telegram">
        /// payload
        /// </param>
        private void SaveTimerObject(int objId, byte[] telegram)
        {
            try
            {
                int cmd = (int)IpcWeldTimerCommand.cmdSave;
                int usrdef = objId;
                DIPCSend(cmd, usrdef, telegram);
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Sends data through DIPC
        /// </summary>
        /// <param name="cmd">
        /// command
        /// </param>
        /// <param name="usrDef">
        /// object number
        /// </param>
        /// <param name="telegram">
        /// Payload
        /// </param>
        private void DIPCSend(int cmd, int usrDef, byte[] telegram)
        {
            try
            {
                // After Terminate, only the quit command may still be sent.
                if (_waitingToTerminate && cmd != (int)IpcWeldTimerCommand.cmdQuit)
                {
                    return;
                }
                lock (_DIPCReciveQueueLock)
                {
                    if (_DIPCReceiveQueue != null)
                    {
                        if (this.InvokeRequired)
                        {
                            // Starting the timeout timer must happen on the UI thread that owns
                            // it, so calls from other threads are posted there.
                            this.BeginInvoke(new _emptyDelegate(this.StartDIPCTimeOutTimer));
                        }
                        else
                        {
                            this.StartDIPCTimeOutTimer();
                        }
                        if (_DIPCSendQueue !=null)
                        {
                            // The receive queue's id is sent as the reply address, so the timer's
                            // answers come back to TimerCom.
                            _DIPCSendQueue.Send(_DIPCReceiveQueue.QueueId, cmd, usrDef, 0, telegram);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        private void StartDIPCTimeOutTimer()
        {
            if (_requestTimeout != null)
            {
                // Disabling before enabling restarts the full 15000 ms interval instead of leaving
                // an earlier countdown running.
                _requestTimeout.Enabled = false;
                _requestTimeout.Enabled = true;
            }
        }
        private void StopDIPCTimeOutTimer()
        {
            if (_requestTimeout != null)
            {
                _requestTimeout.Enabled = false;
            }
        }
        /// <summary>
        /// Requests data from timer
        /// </summary>
        /// <param name="objId">
        /// Object number
        /// </param>
        /// <param name="subObj">
        /// Sub object, 2 bytes
        /// </param>
        private void RequestTimerObject(int objId, int subObj)
        {
            try
            {
                byte[] telegram = new byte[200];
                // BitConverter is little-endian on this platform, so only the low two bytes of
                // subObj are sent; for example 300 gives 0x2C, 0x01.
                Byte[] SubObj = BitConverter.GetBytes(subObj);
                telegram[2] = SubObj[0];
                telegram[3] = SubObj[1];
                int cmd = (int)IpcWeldTimerCommand.cmdRequest;
                int usrdef = objId;
                DIPCSend(cmd, usrdef, telegram);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Handle time out whe waiting for reply from timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _requestTimeout_Tick(object sender, EventArgs e)
        {
            if (_requestTimeout != null)
            {
                _requestTimeout.Enabled = false;
                _timerStatus = TimerStatus.comFail;
                if (TimerConnectionStatusChanged != null)
                {
                    TimerConnectionStatusChanged(sender, e);
                }
            }
        }
        /// <summary>
        /// Handle loaded objects
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _paramReader_loadedObj(object sender, LoadedObjEventArgs e)
        {
            //On init completion load results parameters
            if (e.obj == 1110)
            {
                // The handler removes itself, so later 1110 replies, such as one from
                // UpdateAllTimerObjects, do not run detection again.
                this.loadedObj -= new LoadedObjEventHandler(this._paramReader_loadedObj);
                byte[] telegram = _paramReader.AllObjects[1110].telegram;
                System.Text.ASCIIEncoding ae = new System.Text.ASCIIEncoding();
                string name = ae.GetString(telegram, 0, telegram.Length);
                string timeStr = "";

                // IndexOf > 0 needs the text after position 0; a name that begins with the marker
                // is not recognised and falls back to PST.
                if (name.IndexOf("PSS 5200") > 0)
                {
                    _currentTimerType = WeldTimerType.MFDC;
                    timeStr = "PSS";
                }
                else if (name.IndexOf("PSI") > 0)
                {
                    _currentTimerType = WeldTimerType.MFDC;
                    timeStr = "PSI";
                }
                else //Default to Alternating current
                {
                    _currentTimerType = WeldTimerType.AC;
                    timeStr = "PST";
                }
                _paramReader.MFMode = (_currentTimerType == WeldTimerType.MFDC);
                // Throws when the marker is missing or fewer than 15 characters follow it; the
                // exception is swallowed by DIPCParseIncoming's catch, so IxdalinSystemInitDone is
                // not raised.
                _timerType = name.Substring(name.IndexOf(timeStr), 15);
                int[] noProgAndElectrodes;
                noProgAndElectrodes = _paramReader.NoProgAndElectrodes(_timerType);
                // Index 0 is the maximum number of programs and index 1 the maximum number of
                // electrodes for this timer type.
                _maxNoPrograms = noProgAndElectrodes[0];
                _maxNoElectrodes = noProgAndElectrodes[1];
                if (IxdalinSystemInitDone != null)
                {
                    IxdalinSystemInitDone(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// Handle inital complition of object loader
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _paramReader_InitDone(object sender, EventArgs e)
        {
            this.loadedObj -= new LoadedObjEventHandler(this._paramReader_loadedObj);
            this.loadedObj += new LoadedObjEventHandler(this._paramReader_loadedObj);
            if (this.InvokeRequired)
            {
                // Posted to the UI thread when called from another thread, so the request and the
                // timeout timer start there.
                this.BeginInvoke(new _emptyDelegate(this.RequestTimerInitObject));
            }
            else
            {
                this.RequestTimerInitObject();
            }
        }
        /// <summary>
        /// Possible to get last weld result if timersequences is excecuted outside BaPps, from a Trap in RAPID for instance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _onLastWeldData_ValueChanged(object sender, DataValueChangedEventArgs e)
        {
            try
            {
                //get last data
                if (_timerStatus == TimerStatus.ready)
                {
                    RequestTimerLastWeldObject();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            } 
        }
        #endregion




    }
}
