// Stand-in for the controller SDK's IPC messaging: named queues with ids, held in
// ControllerStandIn. Receive blocks until a message arrives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Ixdalin.Stubs;

namespace ABB.Robotics.Controllers.Messaging
{
    /// <summary>
    /// The IPC domain of the controller.
    /// </summary>
    public class Ipc
    {
        /// <summary>
        /// The largest message a queue can be created for, in bytes.
        /// </summary>
        public const int MaxMessageSize = 444;

        public bool Exists(string name)
        {
            lock (ControllerStandIn._lock)
            {
                return Find(name) != null;
            }
        }

        public int GetQueueId(string name)
        {
            lock (ControllerStandIn._lock)
            {
                IpcQueue queue = Find(name);
                if (queue == null)
                {
                    throw new ArgumentException("No IPC queue " + name);
                }
                return queue.QueueId;
            }
        }

        public IpcQueue CreateQueue(string name, int depth, int maxSize)
        {
            lock (ControllerStandIn._lock)
            {
                return CreateQueueWithId(name, ControllerStandIn._nextQueueId++, maxSize);
            }
        }

        /// <summary>
        /// Creates a queue with a fixed id, as a controller process's own queue has.
        /// </summary>
        internal IpcQueue CreateQueueWithId(string name, int id, int maxSize)
        {
            lock (ControllerStandIn._lock)
            {
                if (Find(name) != null || ControllerStandIn._queues.ContainsKey(id))
                {
                    throw new InvalidOperationException("IPC queue " + name + " exists");
                }
                IpcQueue queue = new IpcQueue(name, id, maxSize);
                ControllerStandIn._queues.Add(id, queue);
                return queue;
            }
        }

        public void DeleteQueue(int id)
        {
            lock (ControllerStandIn._lock)
            {
                ControllerStandIn._queues.Remove(id);
            }
        }

        /// <summary>
        /// The queue of that id, or null when there is none.
        /// </summary>
        public IpcQueue GetQueue(int id)
        {
            lock (ControllerStandIn._lock)
            {
                IpcQueue queue;
                return ControllerStandIn._queues.TryGetValue(id, out queue) ? queue : null;
            }
        }

        private static IpcQueue Find(string name)
        {
            foreach (IpcQueue queue in ControllerStandIn._queues.Values)
            {
                if (queue.Name == name)
                {
                    return queue;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One IPC queue.
    /// </summary>
    public class IpcQueue : IDisposable
    {
        private readonly string _name;
        private readonly int _queueId;
        private readonly int _maxSize;
        private readonly BlockingCollection<IpcMessage> _messages = new BlockingCollection<IpcMessage>();

        internal IpcQueue(string name, int queueId, int maxSize)
        {
            _name = name;
            _queueId = queueId;
            _maxSize = maxSize;
        }

        internal string Name
        {
            get { return _name; }
        }

        public int QueueId
        {
            get { return _queueId; }
        }

        /// <summary>
        /// Puts a message into this queue; the receiver answers to replyQueueId.
        /// </summary>
        public void Send(int replyQueueId, int cmd, int userDef, int userData, byte[] data)
        {
            if (data.Length > _maxSize)
            {
                throw new ArgumentException("IPC message larger than the queue takes");
            }
            _messages.Add(new IpcMessage(replyQueueId, cmd, userDef, userData, (byte[])data.Clone()));
        }

        /// <summary>
        /// Waits up to timeout ms (-1: without limit) for a message and copies it into msg;
        /// false when none came.
        /// </summary>
        public bool Receive(int timeout, IpcMessage msg)
        {
            IpcMessage received;
            if (!_messages.TryTake(out received, timeout))
            {
                return false;
            }
            msg.CopyFrom(received);
            return true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One IPC message.
    /// </summary>
    public class IpcMessage
    {
        private byte[] _data = new byte[0];

        public IpcMessage()
        {
        }

        internal IpcMessage(int replyQueueId, int cmd, int userDef, int userData, byte[] data)
        {
            ReplyQueueId = replyQueueId;
            Cmd = cmd;
            UserDef = userDef;
            UserData = userData;
            _data = data;
        }

        internal int ReplyQueueId { get; private set; }
        public int Cmd { get; private set; }
        public int UserDef { get; private set; }
        public int UserData { get; private set; }

        public byte[] GetData()
        {
            return _data;
        }

        internal void CopyFrom(IpcMessage other)
        {
            ReplyQueueId = other.ReplyQueueId;
            Cmd = other.Cmd;
            UserDef = other.UserDef;
            UserData = other.UserData;
            _data = other._data;
        }
    }
}
