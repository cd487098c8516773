// Stand-in for the controller SDK's RAPID domain: execution status, RAPID data by name (held in
// ControllerStandIn), tasks and modules.
using System;
using System.Collections.Generic;

using Ixdalin.Stubs;

namespace ABB.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// The execution status of RAPID.
    /// </summary>
    public enum ExecutionStatus
    {
        Running,
        Stopped
    }

    public delegate void ExecutionStatusChangedEventHandler(object sender, ExecutionStatusChangedEventArgs e);

    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    /// <summary>
    /// Carries the new execution status.
    /// </summary>
    public class ExecutionStatusChangedEventArgs : EventArgs
    {
        private readonly ExecutionStatus _newStatus;

        public ExecutionStatusChangedEventArgs(ExecutionStatus newStatus)
        {
            _newStatus = newStatus;
        }

        public ExecutionStatus NewStatus
        {
            get { return _newStatus; }
        }
    }

    /// <summary>
    /// Tells that a RAPID data value was written.
    /// </summary>
    public class DataValueChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The RAPID domain of the controller.
    /// </summary>
    public class Rapid : IDisposable
    {
        public ExecutionStatus ExecutionStatus
        {
            get { return ControllerStandIn.ExecutionStatus; }
        }

        public event ExecutionStatusChangedEventHandler ExecutionStatusChanged
        {
            add
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._executionStatusChanged += value;
                }
            }
            remove
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._executionStatusChanged -= value;
                }
            }
        }

        /// <summary>
        /// The data of that name, or null when the controller has none.
        /// </summary>
        public RapidData GetRapidData(string name)
        {
            lock (ControllerStandIn._lock)
            {
                return ControllerStandIn._rapidData.ContainsKey(name) ? new RapidData(name) : null;
            }
        }

        public Task[] GetTasks()
        {
            lock (ControllerStandIn._lock)
            {
                List<Task> tasks = new List<Task>();
                foreach (string name in ControllerStandIn._tasks.Keys)
                {
                    tasks.Add(new Task(name));
                }
                return tasks.ToArray();
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A RAPID num value.
    /// </summary>
    public struct Num
    {
        private readonly double _value;

        public Num(double value)
        {
            _value = value;
        }

        public static explicit operator double(Num num)
        {
            return num._value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }

    /// <summary>
    /// One RAPID data of the controller, by name.
    /// </summary>
    public class RapidData : IDisposable
    {
        /// <summary>
        /// The stored value of a name and its subscribers.
        /// </summary>
        internal class State
        {
            public object Value = new Num(0);
            public DataValueChangedEventHandler ValueChanged;
        }

        private readonly string _name;

        internal RapidData(string name)
        {
            _name = name;
        }

        private State Data
        {
            get { return ControllerStandIn._rapidData[_name]; }
        }

        /// <summary>
        /// Writing raises ValueChanged to every subscriber of the name.
        /// </summary>
        public object Value
        {
            get
            {
                lock (ControllerStandIn._lock)
                {
                    return Data.Value;
                }
            }
            set
            {
                DataValueChangedEventHandler handler;
                lock (ControllerStandIn._lock)
                {
                    Data.Value = value;
                    handler = Data.ValueChanged;
                }
                RapidData sender = this;
                ControllerStandIn.Raise(delegate
                {
                    if (handler != null)
                    {
                        handler(sender, new DataValueChangedEventArgs());
                    }
                });
            }
        }

        public event DataValueChangedEventHandler ValueChanged
        {
            add
            {
                lock (ControllerStandIn._lock)
                {
                    Data.ValueChanged += value;
                }
            }
            remove
            {
                lock (ControllerStandIn._lock)
                {
                    Data.ValueChanged -= value;
                }
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A RAPID task.
    /// </summary>
    public class Task : IDisposable
    {
        private readonly string _name;

        internal Task(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The module of that name in the task, or null.
        /// </summary>
        public Module GetModule(string name)
        {
            lock (ControllerStandIn._lock)
            {
                return ControllerStandIn._tasks[_name].Contains(name) ? new Module() : null;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A RAPID module.
    /// </summary>
    public class Module : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
