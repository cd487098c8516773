/*
 * Tests the start view through the Cell harness. The tests cover reaching the ready state,
 * enabling the buttons from the controller's operating mode and execution status, and handling a
 * lost timer link. Communication finds the status label by its text prefix, so it returns the
 * label whether it reads OK or NOT OK.
 */
using System.Linq;
using System.Windows.Forms;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Tps.Windows.Forms;
using Ixdalin.Stubs;
using Xunit;

namespace Ixdalin.Tests
{
    public class StartScreenTests
    {
        private static Label Communication(Cell cell)
        {
            return cell.View.Controls.OfType<Label>().First(l => l.Text.StartsWith("Communication"));
        }

        [Fact]
        public void ReachesReadyWithTimerTypeAndButtons()
        {
            using (Cell cell = new Cell().StartReady())
            {
                Assert.Equal("Ixdalin weld timer PST-AC TIMER 01", cell.View.Text);
                Assert.Equal("Communication OK", Communication(cell).Text);
                // Once the view is ready, every button is enabled.
                Assert.All(cell.Buttons, b => Assert.True(b.Enabled));
            }
        }

        [Fact]
        public void WeldParametersFollowModeAndExecution()
        {
            using (Cell cell = new Cell().StartReady())
            {
                ControllerStandIn.OperatingMode = ControllerOperatingMode.Auto;
                // Buttons[3], the weld parameters button, turns off in automatic mode while
                // Buttons[0] stays on. It comes back in manual full speed and turns off again
                // while RAPID runs.
                Cell.Pump(() => !cell.Buttons[3].Enabled);
                Assert.True(cell.Buttons[0].Enabled);
                ControllerStandIn.OperatingMode = ControllerOperatingMode.ManualFullSpeed;
                Cell.Pump(() => cell.Buttons[3].Enabled);
                ControllerStandIn.ExecutionStatus = ExecutionStatus.Running;
                Cell.Pump(() => !cell.Buttons[3].Enabled);
            }
        }

        [Fact]
        public void CommunicationFailureOffersReconnect()
        {
            using (Cell cell = new Cell().StartReady())
            {
                cell.Timer.Connected = false;
                // Setting sw_int_weld_done makes the view request data from the disconnected
                // timer, and that failure raises the reconnect question box.
                ControllerStandIn.SetRapidData("sw_int_weld_done", 1);
                Cell.Pump(() => Cell.Boxes.Count == 1);
                Assert.Equal("Communication NOT OK", Communication(cell).Text);
                Assert.All(cell.Buttons, b => Assert.False(b.Enabled));

                cell.Timer.Connected = true;
                // Answering Yes once the link is back restores the status text and the buttons.
                Cell.Boxes[0].Answer(DialogResult.Yes);
                Cell.Pump(() => Communication(cell).Text == "Communication OK" && cell.Buttons[0].Enabled);
            }
        }

        [Fact]
        public void NoToReconnectEndsTheLinkAndCloses()
        {
            using (Cell cell = new Cell().StartReady())
            {
                bool closed = false;
                cell.View.Closing += delegate { closed = true; };
                cell.Timer.Connected = false;
                ControllerStandIn.SetRapidData("sw_int_weld_done", 1);
                Cell.Pump(() => Cell.Boxes.Count == 1);
                // Answering No closes the view and ends the link, which removes the TimerCom IPC
                // queue.
                Cell.Boxes[0].Answer(DialogResult.No);
                Assert.True(closed);
                Cell.Pump(() => !new Controller().Ipc.Exists("TimerCom"));
            }
        }

        [Fact]
        public void StartWithoutCommQueueShowsErrorPanel()
        {
            // Starting without the timer leaves no TimerCom queue; after the start-up error box,
            // the view shows only an error panel.
            using (Cell cell = new Cell().Start(timer: false))
            {
                GTPUMessageBox box = Cell.Boxes.Single();
                Assert.Equal("Start-up error", box.Text);
                Assert.StartsWith("There is no connection to the weld timer.", box.Message);
                box.Answer(DialogResult.OK);
                Panel panel = cell.View.Controls.OfType<Panel>().Single();
                Assert.Equal("The weld timer view could not be created.", panel.Controls[0].Text);
            }
        }
    }
}
