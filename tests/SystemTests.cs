using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Resources;
using Ixdalin.Stubs;
using Xunit;

namespace Ixdalin.Tests
{
    /// <summary>
    /// IxdalinSystem's telegrams through the stand-in timer, the IO signals and the trace.
    /// </summary>
    public class SystemTests
    {
        private static IxdalinSystem NewSystem()
        {
            string folder = Path.GetDirectoryName(typeof(IxdalinSystem).Assembly.Location);
            return new IxdalinSystem(new TpsResourceManager("ABB.Robotics.Processes.Ixdalin.strings",
                Assembly.LoadFrom(Path.Combine(folder, "IxdalinTexts.dll"))));
        }

        [Fact]
        public void RequestSaveAndQuitRoundTrips()
        {
            using (Cell cell = new Cell())
            {
                // Object 1000 is seeded as the two bytes 1 and 55; the 55 is what Line frequency
                // shows below.
                cell.Timer.Seed(1, 1000, 0, new byte[] { 1, 55 });
                cell.Timer.Start();
                IxdalinSystem system = NewSystem();
                Cell.Pump(() => system.TimerStatus == TimerStatus.ready && system.TimerType == "PST-AC TIMER 01");

                int loaded = 0;
                system.loadedObj += (s, e) => loaded = e.obj;
                // RequestSpecificObject replies asynchronously through loadedObj, so the test
                // pumps until 1000 arrives.
                system.RequestSpecificObject(1000, 0);
                Cell.Pump(() => loaded == 1000);
                Assert.Equal("55", system.ParamReader.getParam("Line frequency").value);

                bool saved = false;
                system.SaveReplyRecived += delegate { saved = true; };
                system.ParamReader.saveParam("Line frequency", "60");
                // saveToTimer sends the changed object and raises SaveReplyRecived when the timer
                // answers.
                system.saveToTimer();
                Cell.Pump(() => saved);
                // The timer's stored copy now holds 60, and the reader marks 1000 unLoaded, so its
                // next value has to come from the timer.
                Assert.Equal(60, cell.Timer.Read(1, 1000, 0)[5]);
                Assert.Equal(ObjectDataStatus.unLoaded, system.ParamReader.AllObjects[1000].status);

                // Terminate ends the link asynchronously; once Terminated is set, the TimerCom
                // queue no longer exists.
                system.Terminate();
                Cell.Pump(() => system.Terminated);
                Assert.False(new Controller().Ipc.Exists("TimerCom"));
                system.Dispose();
            }
        }

        [Fact]
        public void DisposeWhileAReplyWaitsForTheUIThreadEnds()
        {
            using (Cell cell = new Cell())
            {
                cell.Timer.Seed(1, 1000, 0, new byte[] { 1, 55 });
                cell.Timer.Start();
                bool disposed = false;
                // The system's own UI thread, so that this one can give up on a hang.
                Thread ui = new Thread(() =>
                {
                    IxdalinSystem system = NewSystem();
                    Cell.Pump(() => system.TimerStatus == TimerStatus.ready);
                    system.loadedObj += delegate { };
                    system.RequestSpecificObject(1000, 0);
                    // The reply's handlers wait for this thread, which goes straight on to Dispose.
                    Thread.Sleep(300);
                    system.Dispose();
                    disposed = true;
                });
                // As a background thread it cannot keep the test process alive if it hangs, and
                // STA is the apartment Windows Forms code needs.
                ui.IsBackground = true;
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // Joining with a ten-second limit turns a deadlock between Dispose and the waiting
                // reply handler into a failed assertion instead of a hang.
                Assert.True(ui.Join(10000));
                Assert.True(disposed);
            }
        }

        [Fact]
        public void StartFailingAfterTheQueuesReleasesThem()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.Reset();
                ControllerStandIn.SetRapidData("bi_TimerNum", 1);
                cell.Timer.Start();
                Assert.ThrowsAny<Exception>(() => NewSystem());
                // The TimerCom queue must be released even though construction threw.
                Cell.Pump(() => !new Controller().Ipc.Exists("TimerCom"));
            }
        }

        [Fact]
        public void EquipmentReadsBothSignalsOfTheController()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.SetSignal("diIxdalinStatus", 1);
                ControllerStandIn.SetSignal("doIxdalinCmd", 0);
                cell.Timer.Start();
                IxdalinSystem system = NewSystem();
                Cell.Pump(() => system.TimerType == "PST-AC TIMER 01");
                // GetAckValue follows diIxdalinStatus and GetCmdValue follows doIxdalinCmd, and
                // the command signal reports its real name.
                Assert.Equal(1, system.Equipment.GetAckValue);
                Assert.Equal(0, system.Equipment.GetCmdValue);
                Assert.Equal("doIxdalinCmd", system.Equipment.CommandSignal.RealName);
                // Settle lets start-up work finish before disposal.
                Cell.Settle();
                system.Dispose();
            }
        }

        [Fact]
        public void StatusSignalFollowsAndWritesItsSignal()
        {
            ControllerStandIn.Reset();
            ControllerStandIn.SetSignal("diIxdalinStatus", 0);
            ControllerStandIn.SetSignal("doIxdalinCmd", 0);
            // The same class wraps both an input signal and an output signal.
            StatusSignal status = new StatusSignal("diIxdalinStatus", new Controller().IOSystem);
            StatusSignal command = new StatusSignal("doIxdalinCmd", new Controller().IOSystem);
            int changes = 0;
            status.StatusSignalChanged += delegate { changes++; };

            ControllerStandIn.SetSignal("diIxdalinStatus", 1);
            // A change of the controller signal raises StatusSignalChanged asynchronously, hence
            // the pump.
            Cell.Pump(() => changes == 1);
            Assert.Equal(1, status.Value);

            // SetSignal writes 1 to the controller's signal and returns true, while the wrapper's
            // own Value still reads 0 right afterwards.
            Assert.True(command.SetSignal());
            Assert.Equal(1, ((DigitalSignal)new Controller().IOSystem.GetSignal("doIxdalinCmd")).Value);
            Assert.Equal(0, command.Value);
            // ResetSignal on the status input raises a second change event and brings Value back
            // to 0.
            Assert.True(status.ResetSignal());
            Cell.Pump(() => changes == 2);
            Assert.Equal(0, status.Value);

            // A wrapper for a signal the controller lacks can still be created and disposed
            // without throwing.
            new StatusSignal("diMissing", new Controller().IOSystem).Dispose();
        }

        [Fact]
        public void DebugLineReachesTheTrace()
        {
            StringWriter text = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            IxdalinDebug.Write("timer", 2);
            Trace.Listeners.Remove(listener);
            listener.Flush();
            // Write joins its arguments with a space and ends the trace line with a newline.
            Assert.Equal("timer 2\n", text.ToString());
        }
    }
}
