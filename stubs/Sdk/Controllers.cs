// Stand-in for the controller SDK's ABB.Robotics.Controllers namespace: a Controller is a view of
// the one shared state in ControllerStandIn; disposing it leaves that state alone.
using System;

using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.Messaging;
using ABB.Robotics.Controllers.RapidDomain;
using Ixdalin.Stubs;

namespace ABB.Robotics.Controllers
{
    /// <summary>
    /// The operating modes of the controller.
    /// </summary>
    public enum ControllerOperatingMode
    {
        Auto,
        Manual,
        ManualFullSpeed
    }

    /// <summary>
    /// The grants a user can hold.
    /// </summary>
    public enum Grant
    {
        ModifyRapidDataValue
    }

    /// <summary>
    /// Handler of OperatingModeChanged.
    /// </summary>
    public delegate void OperatingModeChangedEventHandler(object sender, OperatingModeChangedEventArgs e);

    /// <summary>
    /// Carries the new operating mode.
    /// </summary>
    public class OperatingModeChangedEventArgs : EventArgs
    {
        private readonly ControllerOperatingMode _newOperatingMode;

        public OperatingModeChangedEventArgs(ControllerOperatingMode newOperatingMode)
        {
            _newOperatingMode = newOperatingMode;
        }

        public ControllerOperatingMode NewOperatingMode
        {
            get { return _newOperatingMode; }
        }
    }

    /// <summary>
    /// A connection to the robot controller.
    /// </summary>
    public class Controller : IDisposable
    {
        public ControllerOperatingMode OperatingMode
        {
            get { return ControllerStandIn.OperatingMode; }
        }

        public event OperatingModeChangedEventHandler OperatingModeChanged
        {
            add
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._operatingModeChanged += value;
                }
            }
            remove
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._operatingModeChanged -= value;
                }
            }
        }

        public Rapid Rapid
        {
            get { return new Rapid(); }
        }

        public IOSystem IOSystem
        {
            get { return new IOSystem(); }
        }

        public Ipc Ipc
        {
            get { return new Ipc(); }
        }

        public EventLog EventLog
        {
            get { return new EventLog(); }
        }

        public AuthorizationSystem AuthorizationSystem
        {
            get { return new AuthorizationSystem(); }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Answers for the grants of the logged-on user.
    /// </summary>
    public class AuthorizationSystem
    {
        public bool CheckDemandGrant(Grant grant)
        {
            lock (ControllerStandIn._lock)
            {
                return ControllerStandIn._grants.Contains(grant);
            }
        }
    }
}
