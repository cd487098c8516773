// Stand-in for the robot controller: the one shared state behind every new Controller() of the
// stand-in SDK. It is not the controller's software; a host or a test sets it, and the SDK
// classes in this library read and write it. SDK events are raised on the stand-in's own event
// thread, never on the caller's, as a real controller raises them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.Messaging;
using ABB.Robotics.Controllers.RapidDomain;

namespace Ixdalin.Stubs
{
    /// <summary>
    /// The stand-in controller's state: operating mode, RAPID execution, RAPID data by name,
    /// tasks and modules, IO signals, event log, the user's grants and IPC queues.
    /// </summary>
    public static class ControllerStandIn
    {
        #region Fields
        internal static readonly object _lock = new object();
        private static readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        private static int _pendingEvents;
        private static ControllerOperatingMode _operatingMode = ControllerOperatingMode.Manual;
        private static ExecutionStatus _executionStatus = ExecutionStatus.Stopped;
        internal static OperatingModeChangedEventHandler _operatingModeChanged;
        internal static ExecutionStatusChangedEventHandler _executionStatusChanged;
        internal static MessageWrittenEventHandler _messageWritten;
        internal static readonly Dictionary<string, RapidData.State> _rapidData = new Dictionary<string, RapidData.State>();
        internal static readonly Dictionary<string, List<string>> _tasks = new Dictionary<string, List<string>>();
        internal static readonly Dictionary<string, DigitalSignal.State> _signals = new Dictionary<string, DigitalSignal.State>();
        internal static readonly List<EventLogMessage> _messages = new List<EventLogMessage>();
        internal static readonly HashSet<Grant> _grants = new HashSet<Grant>();
        internal static readonly Dictionary<int, IpcQueue> _queues = new Dictionary<int, IpcQueue>();
        internal static int _nextQueueId = 100;
        private static int _nextSequenceNumber = 1;
        #endregion

        #region Constructor
        static ControllerStandIn()
        {
            Thread eventThread = new Thread(RaiseEvents);
            eventThread.IsBackground = true;
            eventThread.Name = "Controller events";
            eventThread.Start();
        }
        #endregion

        #region Public state
        /// <summary>
        /// The operating mode; a change raises OperatingModeChanged.
        /// </summary>
        public static ControllerOperatingMode OperatingMode
        {
            get { return _operatingMode; }
            set
            {
                _operatingMode = value;
                OperatingModeChangedEventHandler handler = _operatingModeChanged;
                Raise(delegate
                {
                    if (handler != null)
                    {
                        handler(null, new OperatingModeChangedEventArgs(value));
                    }
                });
            }
        }

        /// <summary>
        /// The RAPID execution status; a change raises ExecutionStatusChanged.
        /// </summary>
        public static ExecutionStatus ExecutionStatus
        {
            get { return _executionStatus; }
            set
            {
                _executionStatus = value;
                ExecutionStatusChangedEventHandler handler = _executionStatusChanged;
                Raise(delegate
                {
                    if (handler != null)
                    {
                        handler(null, new ExecutionStatusChangedEventArgs(value));
                    }
                });
            }
        }

        /// <summary>
        /// True while no raised event waits to be delivered.
        /// </summary>
        public static bool EventsDelivered
        {
            get { return Thread.VolatileRead(ref _pendingEvents) == 0; }
        }

        /// <summary>
        /// Creates the RAPID num data or writes it, raising its ValueChanged.
        /// </summary>
        public static void SetRapidData(string name, double value)
        {
            lock (_lock)
            {
                if (!_rapidData.ContainsKey(name))
                {
                    _rapidData.Add(name, new RapidData.State());
                }
            }
            new RapidData(name).Value = new Num(value);
        }

        /// <summary>
        /// Adds a task holding the named modules.
        /// </summary>
        public static void AddTask(string name, params string[] modules)
        {
            lock (_lock)
            {
                _tasks[name] = new List<string>(modules);
            }
        }

        /// <summary>
        /// Creates the digital signal or sets its value, raising its Changed.
        /// </summary>
        public static void SetSignal(string name, float value)
        {
            lock (_lock)
            {
                if (!_signals.ContainsKey(name))
                {
                    _signals.Add(name, new DigitalSignal.State());
                }
            }
            new DigitalSignal(name).Write(value);
        }

        /// <summary>
        /// Writes a message to the event log with the next sequence number and raises
        /// MessageWritten.
        /// </summary>
        public static void WriteMessage(CategoryType category, int number, string title, string body, EventLogEntryType type, DateTime timeStamp)
        {
            EventLogMessage message;
            MessageWrittenEventHandler handler;
            lock (_lock)
            {
                message = new EventLogMessage(category, number, title, body, type, timeStamp, _nextSequenceNumber++);
                _messages.Add(message);
                handler = _messageWritten;
            }
            Raise(delegate
            {
                if (handler != null)
                {
                    handler(null, new MessageWrittenEventArgs(message.Copy()));
                }
            });
        }

        /// <summary>
        /// Gives the user a grant, or takes it away.
        /// </summary>
        public static void SetGrant(Grant grant, bool given)
        {
            lock (_lock)
            {
                if (given)
                {
                    _grants.Add(grant);
                }
                else
                {
                    _grants.Remove(grant);
                }
            }
        }

        /// <summary>
        /// Forgets all state: data, tasks, signals, messages, grants, queues and subscribers.
        /// </summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _operatingMode = ControllerOperatingMode.Manual;
                _executionStatus = ExecutionStatus.Stopped;
                _operatingModeChanged = null;
                _executionStatusChanged = null;
                _messageWritten = null;
                _rapidData.Clear();
                _tasks.Clear();
                _signals.Clear();
                _messages.Clear();
                _grants.Clear();
                _queues.Clear();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Queues an SDK event for the event thread.
        /// </summary>
        internal static void Raise(Action raise)
        {
            Interlocked.Increment(ref _pendingEvents);
            _events.Add(raise);
        }

        private static void RaiseEvents()
        {
            foreach (Action raise in _events.GetConsumingEnumerable())
            {
                try
                {
                    raise();
                }
                catch (Exception)
                {
                    // A subscriber's fault does not stop the controller.
                }
                Interlocked.Decrement(ref _pendingEvents);
            }
        }
        #endregion
    }
}
