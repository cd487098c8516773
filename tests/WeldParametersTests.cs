/*
 * Tests the weld parameters view against a simulated cell. Each test builds a Cell, seeds the
 * timer's program objects and opens the view through the Screen helper. It then drives the view by
 * tapping list rows, filling the number pad, clicking menu items and answering message boxes.
 * Screen holds the view, its group tree and its parameter list. Its WaitFor pumps the cell until
 * the list shows exactly the expected rows, so checks run only after the asynchronous reads land.
 * Saved values are checked by reading raw bytes of object 1161 back from the simulated timer.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using ABB.Robotics.Controllers;
using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Controls;
using Ixdalin.Stubs;
using Xunit;
using ComboBox = ABB.Robotics.Tps.Windows.Forms.ComboBox;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = ABB.Robotics.Tps.Windows.Forms.ListViewItem;

namespace Ixdalin.Tests
{
    public class WeldParametersTests
    {
        /// <summary>
        /// Object 1161 of a program: weld time, current in 1/10, squeeze, current limit, phase
        /// angle in 1/100, second weld time, regulation mode, name.
        /// </summary>
        private static byte[] Program(int weldTime, int mode, string name)
        {
            byte[] data = Cell.Data(40, weldTime, 0, 2, 85, 2, 2, 20, 4, 1, 90, 6, 2, 7500, 8, 2, 250, 10, 2, mode, 20, 2);
            // The ASCII name overwrites the buffer from byte offset 24 onward, after the numeric
            // fields are laid out.
            Encoding.ASCII.GetBytes(name).CopyTo(data, 24);
            return data;
        }

        /// <summary>
        /// Wraps one opened view and finds its controls once, so each test drives the tree and the
        /// parameter list through the same references.
        /// </summary>
        private sealed class Screen
        {
            public IxdalinViewWeldParameters View;
            public TpsCtrlInfoTreeList Tree;
            public ListView Rows;

            public Screen(Cell cell)
            {
                // Seeds instances 0 and 1 of object 1161 on timer 1, so program 0 and program 1
                // have different weld times, modes and names to tell them apart.
                cell.Timer.Seed(1, 1161, 0, Program(300, 0, "BODY SIDE L"));
                cell.Timer.Seed(1, 1161, 1, Program(320, 2, "ROOF R"));
                cell.StartReady();
                View = cell.Open<IxdalinViewWeldParameters>(3);
                Tree = Cell.Find<TpsCtrlInfoTreeList>(View);
                // The tree is itself a ListView, since Activate accepts it, so it is excluded to
                // find the parameter list.
                Rows = Cell.All<ListView>(View).First(l => !(l is TpsCtrlInfoTreeList));
            }

            /// <summary>
            /// Taps a row twice: selects and activates it.
            /// </summary>
            public static void Activate(ListView list, int row)
            {
                list.TapRow(row);
                list.TapRow(row);
            }

            public string[] Shown()
            {
                // Formats each row as name, "=", value, a space and unit. A row with no unit keeps
                // the trailing space, as in "Program name=BODY SIDE L ".
                return Rows.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text + " " + i.SubItems[2].Text).ToArray();
            }

            /// <summary>
            /// Opens the weld program group and waits for program 0's values.
            /// </summary>
            public void OpenProgramGroup()
            {
                Activate(Tree, 0);
                WaitFor("Weld time=300 ms", "Weld current=8.5 %", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=BODY SIDE L ");
            }

            /// <summary>
            /// Picks a program number on the number pad.
            /// </summary>
            public void SelectProgram(int program)
            {
                View.Menu.MenuItems[0].PerformClick();
                TpsCtrlNumPadWrapper pad = Cell.Find<TpsCtrlNumPadWrapper>(View);
                pad.Target.Text = program.ToString();
                pad.Close(DialogResult.OK);
            }

            public void WaitFor(params string[] rows)
            {
                // Needs an exact, ordered match, so extra or missing rows keep the pump waiting.
                Cell.Pump(() => Shown().SequenceEqual(rows));
            }
        }

        [Fact]
        public void GroupListsItsParametersWithValuesAndUnits()
        {
            using (Cell cell = new Cell())
            {
                Screen screen = new Screen(cell);
                // Before any group is opened, the tree lists only the four group headers.
                Assert.Equal(new[] { "Weld program", "Electrode", "Timer settings", "Timer identity" }, screen.Tree.Items.Cast<ListViewItem>().Select(i => i.Text.Trim()));
                screen.OpenProgramGroup();
                Assert.Equal("Regulation", screen.Tree.Items[1].Text.Trim());
                Assert.True(screen.View.Menu.MenuItems[0].Enabled);
                Assert.False(screen.View.Menu.MenuItems[1].Enabled);

                // One tap on the open group's header brings the tree back to four rows.
                screen.Tree.TapRow(0);
                Assert.Equal(4, screen.Tree.Items.Count);
            }
        }

        [Fact]
        public void NumberPadEditWithinLimitsIsSavedToTheTimer()
        {
            using (Cell cell = new Cell())
            {
                Screen screen = new Screen(cell);
                screen.OpenProgramGroup();
                Screen.Activate(screen.Rows, 0);
                TpsCtrlNumPadWrapper pad = Cell.Find<TpsCtrlNumPadWrapper>(screen.View);
                Assert.True(pad.Visible);
                // Row 0 is weld time, and its pad allows at most 999.
                Assert.Equal(999, pad.Max);
                pad.Target.Text = "1500";
                pad.Close(DialogResult.OK);
                // 1500 is above the 999 limit, so OK is refused and the pad stays open for another
                // entry.
                Assert.True(pad.Visible);
                pad.Target.Text = "450";
                pad.Close(DialogResult.OK);
                Assert.Equal("450", screen.Rows.Items[0].SubItems[1].Text);
                // An accepted edit only changes the shown value and enables the save action;
                // nothing is written yet.
                Assert.True(screen.View.ActionItem.Enabled);

                screen.View.ActionItem.PerformClick();
                ParameterReader reader = Cell.Field<IxdalinSystem>(cell.View, "_ixdalinSystem").ParamReader;
                // Waits for two things before reading the timer: the save action to turn off and
                // the reader to report object 1161 loaded again.
                Cell.Pump(() => !screen.View.ActionItem.Enabled && reader.AllObjects[1161].status == ObjectDataStatus.loaded);
                // The saved 450 is read back as a 16-bit value at byte offset 4 of program 0.
                Assert.Equal(450, System.BitConverter.ToInt16(cell.Timer.Read(1, 1161, 0), 4));
                Assert.Equal("450", screen.Rows.Items[0].SubItems[1].Text);
            }
        }

        [Fact]
        public void RegulationModeDecidesTheRowsAndAChangeIsConfirmed()
        {
            using (Cell cell = new Cell())
            {
                Screen screen = new Screen(cell);
                Screen.Activate(screen.Tree, 0);
                screen.Tree.TapRow(1);
                screen.Tree.TapRow(1);
                // Opening the second subgroup of the program group shows the rows that belong to
                // program 0's mode, PHA with a current limit.
                screen.WaitFor("Regulation mode=PHA ", "Current limit=9 kA");
                Screen.Activate(screen.Rows, 0);
                ComboBox combo = Cell.Find<ComboBox>(screen.View);
                Assert.True(combo.Visible);

                combo.SelectedIndex = 1;
                // Declining the confirmation leaves the combo on PHA.
                Cell.Boxes.Single().Answer(DialogResult.No);
                Assert.Equal("PHA", combo.SelectedItem);
                Assert.Equal(0, cell.Timer.Read(1, 1161, 0)[24]);

                combo.SelectedIndex = 2;
                Cell.Boxes.Single().Answer(DialogResult.Yes);
                // After a Yes, the change reaches the timer and the list is rebuilt with the rows
                // for the new mode.
                Cell.Pump(() => cell.Timer.Read(1, 1161, 0)[24] == 2);
                screen.WaitFor("Regulation mode=KSR ", "Phase angle=75 %");
            }
        }

        [Fact]
        public void ProgramNumberReadsThatProgramsObjects()
        {
            using (Cell cell = new Cell())
            {
                Screen screen = new Screen(cell);
                screen.OpenProgramGroup();
                screen.SelectProgram(1);
                // The program number pad is limited to 63.
                Assert.Equal(63, Cell.Find<TpsCtrlNumPadWrapper>(screen.View).Max);
                screen.WaitFor("Weld time=320 ms", "Weld current=8.5 %", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=ROOF R ");
                Assert.Equal(1, screen.View.ProgramNumber);

                // A cleared number cancelled keeps the program.
                screen.View.Menu.MenuItems[0].PerformClick();
                Cell.Find<TpsCtrlNumPadWrapper>(screen.View).Target.Text = "";
                Cell.Find<TpsCtrlNumPadWrapper>(screen.View).Close(DialogResult.Cancel);
                Assert.Equal(1, screen.View.ProgramNumber);

                // Back to program 0 with an unsaved edit: answered No, program 0 is shown.
                Screen.Activate(screen.Rows, 2);
                TpsCtrlNumPadWrapper pad = Cell.Find<TpsCtrlNumPadWrapper>(screen.View);
                pad.Target.Text = "30";
                pad.Close(DialogResult.OK);
                screen.SelectProgram(0);
                Cell.Boxes.Single().Answer(DialogResult.No);
                screen.WaitFor("Weld time=300 ms", "Weld current=8.5 %", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=BODY SIDE L ");
                Assert.Equal(0, screen.View.ProgramNumber);
                Assert.False(screen.View.ActionItem.Enabled);
                // The declined edit made on program 1 (squeeze time 30) was discarded, so program
                // 1 still stores 20 at byte 8.
                Assert.Equal(20, cell.Timer.Read(1, 1161, 1)[8]);
            }
        }

        [Fact]
        public void CloseWithUnsavedDataAsksToSave()
        {
            using (Cell cell = new Cell())
            {
                Screen screen = new Screen(cell);
                screen.OpenProgramGroup();
                Screen.Activate(screen.Rows, 2);
                TpsCtrlNumPadWrapper pad = Cell.Find<TpsCtrlNumPadWrapper>(screen.View);
                pad.Target.Text = "30";
                pad.Close(DialogResult.OK);
                screen.View.CancelItem.PerformClick();
                // While the save question is open, the view is still in the host's controls.
                Assert.Contains(screen.View, cell.View.Controls.Cast<Control>());
                Cell.Boxes.Single().Answer(DialogResult.Yes);
                // Answering Yes writes squeeze time 30 to program 0 before the view goes away.
                Cell.Pump(() => cell.Timer.Read(1, 1161, 0)[8] == 30);
                Assert.True(screen.View.IsDisposed);
                // Reads the system's private loadedObj delegate by reflection to check that the
                // closed view no longer receives loaded-object events.
                LoadedObjEventHandler loaded = Cell.Field<LoadedObjEventHandler>(Cell.Field<IxdalinSystem>(cell.View, "_ixdalinSystem"), "loadedObj");
                Assert.True(loaded == null || loaded.GetInvocationList().All(d => d.Target != screen.View));
            }
        }

        [Fact]
        public void TimerMenuReloadsTheOtherTimersParameters()
        {
            using (Cell cell = new Cell())
            {
                // A timer count of 2 makes the second timer entry usable, and timer 2 gets its own
                // program 1.
                ControllerStandIn.SetRapidData("bi_TimerCount", 2);
                cell.Timer.Seed(2, 1161, 1, Program(180, 0, "FLOOR"));
                Screen screen = new Screen(cell);
                screen.OpenProgramGroup();
                screen.SelectProgram(1);
                screen.WaitFor("Weld time=320 ms", "Weld current=8.5 %", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=ROOF R ");
                screen.View.Menu.MenuItems[2].MenuItems[1].PerformClick();
                // Timer 2 shows weld current in kA where timer 1 shows percent, so units follow
                // the selected timer's type.
                screen.WaitFor("Weld time=180 ms", "Weld current=8.5 kA", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=FLOOR ");
                Assert.Equal("Weld parameters - Timer2", screen.View.Text);

                // The pad takes the MFDC timer's limits.
                Screen.Activate(screen.Rows, 1);
                TpsCtrlNumPadWrapper pad = Cell.Find<TpsCtrlNumPadWrapper>(screen.View);
                // Row 1 is weld current, limited to 60 on this timer against 999 for weld time.
                Assert.Equal(60, pad.Max);
                pad.Close(DialogResult.Cancel);

                // Back to the AC timer once timer 2's replies are in, the switch confirmed: its
                // program 1 in percent.
                Cell.Settle();
                screen.View.Menu.MenuItems[2].MenuItems[0].PerformClick();
                Cell.Boxes.Single().Answer(DialogResult.Yes);
                screen.WaitFor("Weld time=320 ms", "Weld current=8.5 %", "Squeeze time=20 ms", "Weld time_1=250 ms", "Program name=ROOF R ");
                Assert.Equal("Weld parameters - Timer1", screen.View.Text);
                // The program number carries across timer switches: timer 1 reopens on program 1.
                Assert.Equal(1, screen.View.ProgramNumber);
            }
        }

        [Fact]
        public void TimerMenuChecksTheFourthTimer()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.SetRapidData("bi_TimerCount", 4);
                cell.Timer.Seed(4, 1110, 0, Encoding.ASCII.GetBytes("PST-AC TIMER 01"));
                // Sets the system's private static selected timer to 4 before the view is built,
                // so the view starts on timer 4.
                typeof(IxdalinSystem).GetField("_timerNum", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 4);
                Screen screen = new Screen(cell);
                // The fourth timer entry is checked and the title names Timer4.
                Assert.True(screen.View.Menu.MenuItems[2].MenuItems[3].Checked);
                Assert.Equal("Weld parameters - Timer4", screen.View.Text);
            }
        }

        [Fact]
        public void WithoutTheGrantTheListIsDisabled()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.SetGrant(Grant.ModifyRapidDataValue, false);
                Screen screen = new Screen(cell);
                // Opening without the ModifyRapidDataValue grant shows an "Access denied" box and
                // disables the parameter list.
                Assert.Equal("Access denied", Cell.Boxes.Single().Text);
                Assert.False(screen.Rows.Enabled);

                screen.OpenProgramGroup();
                screen.SelectProgram(1);
                // Switching programs still works without the grant, but the list stays disabled
                // after the new program loads.
                Assert.Equal(1, screen.View.ProgramNumber);
                Assert.False(screen.Rows.Enabled);
            }
        }
    }
}
