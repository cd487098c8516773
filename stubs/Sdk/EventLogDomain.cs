// Stand-in for the controller SDK's event log: messages kept per category in ControllerStandIn in
// the order written.
using System;
using System.Collections.Generic;

using Ixdalin.Stubs;

namespace ABB.Robotics.Controllers.EventLogDomain
{
    /// <summary>
    /// The categories of the event log.
    /// </summary>
    public enum CategoryType
    {
        Common,
        IxdalinWelding
    }

    /// <summary>
    /// The severity of a message.
    /// </summary>
    public enum EventLogEntryType
    {
        Error,
        Information,
        Warning
    }

    public delegate void MessageWrittenEventHandler(object sender, MessageWrittenEventArgs e);

    /// <summary>
    /// Carries the message just written.
    /// </summary>
    public class MessageWrittenEventArgs : EventArgs
    {
        private readonly EventLogMessage _message;

        internal MessageWrittenEventArgs(EventLogMessage message)
        {
            _message = message;
        }

        public EventLogMessage Message
        {
            get { return _message; }
        }
    }

    /// <summary>
    /// The event log of the controller.
    /// </summary>
    public class EventLog
    {
        public EventLogCategory GetCategory(CategoryType category)
        {
            return new EventLogCategory(category);
        }

        public event MessageWrittenEventHandler MessageWritten
        {
            add
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._messageWritten += value;
                }
            }
            remove
            {
                lock (ControllerStandIn._lock)
                {
                    ControllerStandIn._messageWritten -= value;
                }
            }
        }
    }

    /// <summary>
    /// One category of the event log.
    /// </summary>
    public class EventLogCategory : IDisposable
    {
        private readonly CategoryType _category;

        internal EventLogCategory(CategoryType category)
        {
            _category = category;
        }

        /// <summary>
        /// The category's messages in the order written.
        /// </summary>
        public IEnumerable<EventLogMessage> Messages
        {
            get
            {
                lock (ControllerStandIn._lock)
                {
                    return ControllerStandIn._messages.FindAll(m => m.CategoryType == _category).ConvertAll(m => m.Copy());
                }
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A message of the event log; its data cannot be read after Dispose.
    /// </summary>
    public class EventLogMessage : IDisposable
    {
        private readonly CategoryType _categoryType;
        private readonly int _number;
        private readonly string _title;
        private readonly string _body;
        private readonly EventLogEntryType _type;
        private readonly DateTime _timeStamp;
        private readonly int _sequenceNumber;
        private bool _disposed;

        internal EventLogMessage(CategoryType categoryType, int number, string title, string body, EventLogEntryType type, DateTime timeStamp, int sequenceNumber)
        {
            _categoryType = categoryType;
            _number = number;
            _title = title;
            _body = body;
            _type = type;
            _timeStamp = timeStamp;
            _sequenceNumber = sequenceNumber;
        }

        public CategoryType CategoryType { get { return Live(_categoryType); } }
        public int Number { get { return Live(_number); } }
        public string Title { get { return Live(_title); } }
        public string Body { get { return Live(_body); } }
        public EventLogEntryType Type { get { return Live(_type); } }
        public DateTime TimeStamp { get { return Live(_timeStamp); } }
        public int SequenceNumber { get { return Live(_sequenceNumber); } }

        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>
        /// A reader's own message with the same data, as each reader of the log gets one.
        /// </summary>
        internal EventLogMessage Copy()
        {
            return new EventLogMessage(_categoryType, _number, _title, _body, _type, _timeStamp, _sequenceNumber);
        }

        private T Live<T>(T value)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("EventLogMessage");
            }
            return value;
        }
    }
}
