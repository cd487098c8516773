// Stand-in for the controller SDK's IO system: digital signals shared by name in
// ControllerStandIn.
using System;

using Ixdalin.Stubs;

namespace ABB.Robotics.Controllers.IOSystemDomain
{
    public delegate void SignalChangedEventHandler(object sender, SignalChangedEventArgs e);

    /// <summary>
    /// The state of a signal after a change.
    /// </summary>
    public class SignalState
    {
        private readonly float _value;

        internal SignalState(float value)
        {
            _value = value;
        }

        public float Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Carries the new state of the signal.
    /// </summary>
    public class SignalChangedEventArgs : EventArgs
    {
        private readonly SignalState _newSignalState;

        internal SignalChangedEventArgs(SignalState newSignalState)
        {
            _newSignalState = newSignalState;
        }

        public SignalState NewSignalState
        {
            get { return _newSignalState; }
        }
    }

    /// <summary>
    /// The IO system of the controller.
    /// </summary>
    public class IOSystem : IDisposable
    {
        /// <summary>
        /// The signal of that name, or null when there is none.
        /// </summary>
        public Signal GetSignal(string name)
        {
            lock (ControllerStandIn._lock)
            {
                return ControllerStandIn._signals.ContainsKey(name) ? new DigitalSignal(name) : null;
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Any IO signal.
    /// </summary>
    public abstract class Signal : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A digital IO signal: 0 or 1.
    /// </summary>
    public class DigitalSignal : Signal
    {
        /// <summary>
        /// The value of a name and its subscribers.
        /// </summary>
        internal class State
        {
            public float Value;
            public SignalChangedEventHandler Changed;
        }

        private readonly string _name;

        internal DigitalSignal(string name)
        {
            _name = name;
        }

        public float Value
        {
            get
            {
                lock (ControllerStandIn._lock)
                {
                    return ControllerStandIn._signals[_name].Value;
                }
            }
        }

        public event SignalChangedEventHandler Changed
        {
            add
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._signals[_name].Changed += value;
                }
            }
            remove
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._signals[_name].Changed -= value;
                }
            }
        }

        public void Set()
        {
            Write(1);
        }

        public void Reset()
        {
            Write(0);
        }

        /// <summary>
        /// Stores the value and raises Changed when it differs from the old one.
        /// </summary>
        internal void Write(float value)
        {
            SignalChangedEventHandler handler;
            lock (ControllerStandIn._lock)
            {
                State state = ControllerStandIn._signals[_name];
                if (state.Value == value)
                {
                    return;
                }
                state.Value = value;
                handler = state.Changed;
            }
            DigitalSignal sender = this;
            ControllerStandIn.Raise(delegate
            {
                if (handler != null)
                {
                    handler(sender, new SignalChangedEventArgs(new SignalState(value)));
                }
            });
        }
    }
}
