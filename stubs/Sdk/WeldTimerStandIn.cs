// Stand-in for the comm process on the controller and the weld timers behind it (devices that
// cannot be had here). It serves the IPC queue QUEUE_SBC_Comm on its own thread and keeps each
// timer's objects in memory; it holds only what its caller seeds.
using System;
using System.Collections.Generic;
using System.Threading;

using ABB.Robotics.Controllers.Messaging;
using ABB.Robotics.Controllers.RapidDomain;

namespace Ixdalin.Stubs
{
    /// <summary>
    /// Answers the add-in's telegrams as the comm process does: a request with the stored telegram
    /// of (object, sub-object) of the timer that RAPID data bi_TimerNum names, a save by storing
    /// it, a quit with a quit.
    /// </summary>
    public class WeldTimerStandIn
    {
        #region Constants
        // The comm process's commands.
        private const int _CMD_QUIT = -1;
        private const int _CMD_REPLY = 1;
        private const int _CMD_REQUEST = 2;
        private const int _CMD_SAVE = 3;
        /// <summary>
        /// An object's memory: 4 header bytes and 196 bytes of data.
        /// </summary>
        private const int _OBJECT_SIZE = 200;
        #endregion

        #region Fields
        private readonly int _queueId;
        private readonly Dictionary<string, byte[]> _memory = new Dictionary<string, byte[]>();
        private IpcQueue _queue;
        private Thread _thread;
        private volatile bool _running;
        private volatile bool _connected = true;
        #endregion

        #region Constructor
        /// <summary>
        /// The timer's queue will have the id the add-in knows it by.
        /// </summary>
        public WeldTimerStandIn(int queueId)
        {
            _queueId = queueId;
        }
        #endregion

        #region Public
        /// <summary>
        /// False: the link to the timer is down and every request or save is answered with a
        /// negative UserDef.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }

        /// <summary>
        /// Stores an object of a timer: data from byte 4, its length in bytes 0-1, the sub-object
        /// in bytes 2-3; the rest of the object's memory is zeros.
        /// </summary>
        public void Seed(int timer, int obj, int subObj, byte[] data)
        {
            byte[] telegram = new byte[Math.Max(_OBJECT_SIZE, data.Length + 4)];
            telegram[0] = (byte)data.Length;
            telegram[1] = (byte)(data.Length >> 8);
            telegram[2] = (byte)subObj;
            telegram[3] = (byte)(subObj >> 8);
            Array.Copy(data, 0, telegram, 4, data.Length);
            lock (_memory)
            {
                _memory[Key(timer, obj, subObj)] = telegram;
            }
        }

        /// <summary>
        /// The telegram the timer holds for (object, sub-object).
        /// </summary>
        public byte[] Read(int timer, int obj, int subObj)
        {
            lock (_memory)
            {
                byte[] telegram;
                if (_memory.TryGetValue(Key(timer, obj, subObj), out telegram))
                {
                    return (byte[])telegram.Clone();
                }
            }
            byte[] zeros = new byte[_OBJECT_SIZE];
            zeros[0] = _OBJECT_SIZE - 4;
            zeros[2] = (byte)subObj;
            zeros[3] = (byte)(subObj >> 8);
            return zeros;
        }

        /// <summary>
        /// Creates the queue and starts serving it.
        /// </summary>
        public void Start()
        {
            _queue = new Ipc().CreateQueueWithId("QUEUE_SBC_Comm", _queueId, Ipc.MaxMessageSize);
            _running = true;
            _thread = new Thread(Serve);
            _thread.IsBackground = true;
            _thread.Name = "Weld timer";
            _thread.Start();
        }

        /// <summary>
        /// Deletes the queue and ends the thread; what is still sent to the queue stays unanswered.
        /// </summary>
        public void Stop()
        {
            if (!_running)
            {
                return;
            }
            _running = false;
            new Ipc().DeleteQueue(_queueId);
            _queue.Send(_queueId, 0, 0, 0, new byte[0]);
            _thread.Join();
        }
        #endregion

        #region Private
        private static string Key(int timer, int obj, int subObj)
        {
            return timer + "/" + obj + "/" + subObj;
        }

        private void Serve()
        {
            IpcMessage msg = new IpcMessage();
            while (true)
            {
                _queue.Receive(-1, msg);
                if (!_running)
                {
                    break;
                }
                IpcQueue replyQueue = new Ipc().GetQueue(msg.ReplyQueueId);
                if (replyQueue == null)
                {
                    continue;
                }
                byte[] data = msg.GetData();
                int timer = TimerNumber();
                if (msg.Cmd == _CMD_QUIT)
                {
                    replyQueue.Send(_queueId, _CMD_QUIT, 0, 0, new byte[0]);
                }
                else if (!_connected)
                {
                    replyQueue.Send(_queueId, _CMD_REPLY, -1, 0, new byte[0]);
                }
                else if (msg.Cmd == _CMD_REQUEST)
                {
                    int subObj = data[2] + (data[3] << 8);
                    replyQueue.Send(_queueId, _CMD_REPLY, msg.UserDef, 0, Read(timer, msg.UserDef, subObj));
                }
                else if (msg.Cmd == _CMD_SAVE)
                {
                    lock (_memory)
                    {
                        _memory[Key(timer, msg.UserDef, data[2] + (data[3] << 8))] = (byte[])data.Clone();
                    }
                    replyQueue.Send(_queueId, _CMD_SAVE, msg.UserDef, 0, new byte[0]);
                }
            }
        }

        /// <summary>
        /// The timer that RAPID data bi_TimerNum names; 1 without it.
        /// </summary>
        private static int TimerNumber()
        {
            RapidData data = new Rapid().GetRapidData("bi_TimerNum");
            return data == null ? 1 : (int)(double)(Num)data.Value;
        }
        #endregion
    }
}
