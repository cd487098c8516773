using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Controls;
using ABB.Robotics.Tps.Taf;
using ABB.Robotics.Tps.Windows.Forms;
using Ixdalin.Stubs;
using Xunit;
using MenuItem = ABB.Robotics.Tps.Windows.Forms.MenuItem;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixdalin.Tests
{
    /// <summary>
    /// A weld cell for one test: the stand-in controller and timer seeded with the test's data,
    /// and the add-in started on them as the pendant starts it.
    /// </summary>
    public sealed class Cell : IDisposable
    {
        public readonly WeldTimerStandIn Timer = new WeldTimerStandIn((int)IpcSBCqueueName.QUEUE_SBC_Comm);
        public TpsViewIxdalinWelcome View;
        private Form _window;

        public Cell()
        {
            ControllerStandIn.Reset();
            // The selected timer outlives a system; each cell starts on timer 1.
            typeof(IxdalinSystem).GetField("_timerNum", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            ControllerStandIn.SetGrant(Grant.ModifyRapidDataValue, true);
            ControllerStandIn.SetRapidData("bi_TimerNum", 1);
            ControllerStandIn.SetRapidData("bi_TimerCount", 1);
            ControllerStandIn.SetRapidData("sw_int_weld_done", 0);
            Timer.Seed(1, 1110, 0, Encoding.ASCII.GetBytes("PST-AC TIMER 01"));
            Timer.Seed(2, 1110, 0, Encoding.ASCII.GetBytes("PSI-MF TIMER 02"));
        }

        /// <summary>
        /// Starts the timer (unless told not to) and the start view in a window.
        /// </summary>
        public Cell Start(bool timer = true)
        {
            if (timer)
            {
                Timer.Start();
            }
            View = new TpsViewIxdalinWelcome();
            ((ITpsViewSetup)View).Install(null, null);
            ((ITpsViewActivation)View).Activate();
            _window = new Form();
            _window.ClientSize = View.Size;
            _window.Controls.Add(View);
            _window.Show();
            return this;
        }

        /// <summary>
        /// Starts and waits until the start view shows the timer ready.
        /// </summary>
        public Cell StartReady()
        {
            Start();
            Pump(() => View.Text.Contains("PST") && Buttons[0].Enabled);
            return this;
        }

        public List<TpsCtrlPicButtonEx> Buttons
        {
            get { return View.Controls.OfType<TpsCtrlPicButtonEx>().ToList(); }
        }

        /// <summary>
        /// Opens a view from its start-screen button (0 pre-warning, 1 weld fault, 2 last weld,
        /// 3 weld parameters).
        /// </summary>
        public T Open<T>(int button) where T : Control
        {
            Buttons[button].PerformClick();
            Pump(() => View.Controls.OfType<T>().Any());
            return View.Controls.OfType<T>().First();
        }

        public static void Pump(Func<bool> until, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Pumps for a while with nothing to wait for.
        /// </summary>
        public static void Settle(int milliseconds = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end || !ControllerStandIn.EventsDelivered)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static List<GTPUMessageBox> Boxes
        {
            get { return Application.OpenForms.OfType<GTPUMessageBox>().ToList(); }
        }

        public static T Find<T>(Control root) where T : Control
        {
            return All<T>(root).First();
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T found in All<T>(child))
                {
                    yield return found;
                }
            }
        }

        /// <summary>
        /// A private field of the add-in's own code.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Data of an object: value, position, length triples written little-endian.
        /// </summary>
        public static byte[] Data(int size, params int[] valuePositionLength)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < valuePositionLength.Length; i += 3)
            {
                Array.Copy(BitConverter.GetBytes(valuePositionLength[i]), 0, data, valuePositionLength[i + 1], valuePositionLength[i + 2]);
            }
            return data;
        }

        public static MenuItem Item(GTPUMasterDialog dialog, string text)
        {
            return dialog.Menu.MenuItems.First(m => m.Text == text);
        }

        public void Dispose()
        {
            Settle(100);
            foreach (GTPUMessageBox box in Boxes)
            {
                box.Close();
            }
            if (View != null)
            {
                ((ITpsViewActivation)View).Deactivate();
                ((ITpsViewSetup)View).Uninstall();
                View.Dispose();
            }
            if (_window != null)
            {
                _window.Dispose();
            }
            Timer.Stop();
        }
    }
}
