using System;
using System.Linq;
using System.Windows.Forms;

using ABB.Robotics.Controllers;
using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Windows.Forms;
using Ixdalin.Stubs;
using Xunit;
using MenuItem = ABB.Robotics.Tps.Windows.Forms.MenuItem;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = ABB.Robotics.Tps.Windows.Forms.ListViewItem;

namespace Ixdalin.Tests
{
    public class PreWarningTests
    {
        /// <summary>
        /// Three electrodes: no wear, 45 % and 78 %, with 1200 and 300 parts left; 1151 gives
        /// maximum wear 100, 4 dressings and warning wear 20 for each.
        /// </summary>
        private static void SeedElectrodes(Cell cell, int timer)
        {
            // One 1002 record holds the wear and parts-left figures for all three electrodes; the
            // first electrode has no wear, which keeps it off the list.
            cell.Timer.Seed(timer, 1002, 0, Cell.Data(18, 4500, 8, 2, 7800, 10, 2, 1200, 14, 2, 300, 16, 2));
            for (int electrode = 0; electrode < 3; electrode++)
            {
                // 1151 and 1153 are per-electrode objects, seeded once for each of electrodes 0 to
                // 2; the 1234 in 1153 is the counter the reset test expects to survive.
                cell.Timer.Seed(timer, 1151, electrode, Cell.Data(32, 200, 2, 4, 1000, 10, 4, 4, 14, 2));
                cell.Timer.Seed(timer, 1153, electrode, Cell.Data(24, 1234, 6, 4, 7, 18, 2));
            }
        }

        private static ListView OpenList(Cell cell, out IxdalinViewPreWarning view)
        {
            view = cell.Open<IxdalinViewPreWarning>(0);
            ListView list = Cell.Find<ListView>(view);
            // The unworn electrode gives no row, so the list is full when it holds two rows and
            // the first one reads "1".
            Cell.Pump(() => list.Items.Count == 2 && list.Items[0].Text == "1");
            return list;
        }

        [Fact]
        public void ListsElectrodesWithWearAndTheirLevels()
        {
            using (Cell cell = new Cell())
            {
                SeedElectrodes(cell, 1);
                cell.StartReady();
                IxdalinViewPreWarning view;
                ListView list = OpenList(cell, out view);

                // Rows are named by electrode index, so "1" and "2" are the second and third
                // seeded electrodes.
                Assert.Equal(new[] { "1", "2" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(new[] { "1200", "300" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                // Each row's Tag holds its progress bar; 7800 shows as 78, and the warning and
                // alert levels come from the 1151 values.
                IxdalinProgressBar bar = (IxdalinProgressBar)list.Items[1].Tag;
                Assert.Equal(78, bar.Value);
                Assert.Equal(76, bar.WarningValue);
                Assert.Equal(80, bar.AlertValue);
            }
        }

        [Fact]
        public void ResetZeroesTheSelectedElectrodesCountersAndReloads()
        {
            using (Cell cell = new Cell())
            {
                SeedElectrodes(cell, 1);
                cell.StartReady();
                IxdalinViewPreWarning view;
                ListView list = OpenList(cell, out view);
                MenuItem reset = Cell.Item(view, "Reset");
                MenuItem update = Cell.Item(view, "Update");

                // Reset needs a selected row; tapping row 1 selects electrode 2.
                list.TapRow(1);
                Assert.True(reset.Enabled);
                reset.PerformClick();
                // The 1002 record is reseeded with 299 parts before the confirmation is answered,
                // so the reload that follows shows up in the list.
                cell.Timer.Seed(1, 1002, 0, Cell.Data(18, 4500, 8, 2, 7800, 10, 2, 1200, 14, 2, 299, 16, 2));
                Cell.Boxes.Single().Answer(DialogResult.OK);
                Cell.Pump(() => list.Items[1].SubItems[1].Text == "299");
                byte[] saved = cell.Timer.Read(1, 1153, 2);
                // Electrode 2's 1153 record is written back with its counter bytes set to zero.
                Assert.Equal(new byte[6], saved.Skip(10).Take(4).Concat(saved.Skip(22).Take(2)).ToArray());
                // Electrode 1's record still holds 0xD2, the low byte of its seeded 1234, so the
                // reset touched only the selected electrode.
                Assert.Equal(0xD2, cell.Timer.Read(1, 1153, 1)[10]);
                // After the reload Update is usable again, while Reset stays off until a new row
                // is selected.
                Assert.True(update.Enabled);
                Assert.False(reset.Enabled);
            }
        }

        [Fact]
        public void TimerMenuSwitchesToTheOtherTimersElectrodes()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.SetRapidData("bi_TimerCount", 2);
                SeedElectrodes(cell, 1);
                // Timer 2 has a single worn electrode with 50 parts left, which identifies its
                // list after the switch.
                cell.Timer.Seed(2, 1002, 0, Cell.Data(6, 3000, 2, 2, 50, 4, 2));
                cell.Timer.Seed(2, 1151, 0, Cell.Data(32, 200, 2, 4, 1000, 10, 4, 4, 14, 2));
                cell.StartReady();
                IxdalinViewPreWarning view;
                ListView list = OpenList(cell, out view);
                MenuItem timers = Cell.Item(view, "Timer");

                // The second menu entry selects timer 2.
                timers.MenuItems[1].PerformClick();
                Cell.Pump(() => list.Items.Count == 1 && list.Items[0].SubItems[1].Text == "50");
                Assert.Equal("Pre-warning - Timer2", view.Text);
                Assert.True(timers.MenuItems[1].Checked);
                // Switching timers also writes the timer number to the RAPID variable bi_TimerNum.
                Assert.Equal(2.0, (double)(ABB.Robotics.Controllers.RapidDomain.Num)new Controller().Rapid.GetRapidData("bi_TimerNum").Value);
            }
        }

        [Fact]
        public void WithoutTheGrantTheListIsDisabled()
        {
            using (Cell cell = new Cell())
            {
                // Without the grant to modify RAPID data, the view shows an Access denied box and
                // disables the list.
                ControllerStandIn.SetGrant(Grant.ModifyRapidDataValue, false);
                SeedElectrodes(cell, 1);
                cell.StartReady();
                IxdalinViewPreWarning view;
                ListView list = OpenList(cell, out view);
                Assert.Equal("Access denied", Cell.Boxes.Single().Text);
                Assert.False(list.Enabled);

                // Leaving automatic mode does not enable Reset either.
                ControllerStandIn.OperatingMode = ControllerOperatingMode.Auto;
                ControllerStandIn.OperatingMode = ControllerOperatingMode.Manual;
                Cell.Settle();
                Assert.False(Cell.Item(view, "Reset").Enabled);
            }
        }

        [Fact]
        public void ElectrodeWithoutReplyKeepsTheListAndUpdateUsable()
        {
            using (Cell cell = new Cell())
            {
                SeedElectrodes(cell, 1);
                cell.StartReady();
                // After an Update's 1002 reply, 1: the timer stops answering; 2: the view is closed.
                int afterUpdate = 0;
                // view is assigned through OpenList's out parameter before the handler can reach
                // its second branch.
                IxdalinViewPreWarning view = null;
                Cell.Field<IxdalinSystem>(cell.View, "_ixdalinSystem").loadedObj += (s, e) =>
                {
                    // In phase 1 the timer disconnects right after the 1002 reply, so the
                    // per-electrode requests get no answer.
                    if (e.obj == 1002 && afterUpdate == 1) cell.Timer.Connected = false;
                    // In phase 2 the view is closed from inside the reply handler, just as the
                    // worker that reply starts is about to run.
                    if (e.obj == 1002 && afterUpdate == 2) view.CancelItem.PerformClick();
                };
                ListView list = OpenList(cell, out view);
                MenuItem update = Cell.Item(view, "Update");
                afterUpdate = 1;
                update.PerformClick();
                // Update stays disabled while its requests run and comes back even though the
                // electrode replies never arrived; the old rows remain.
                Assert.False(update.Enabled);
                Cell.Pump(() => update.Enabled);
                Assert.Equal(new[] { "1200", "300" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

                // Closed as the reply comes in: the worker it starts ends quietly.
                Exception unhandled = null;
                // Exceptions on worker threads surface only through AppDomain.UnhandledException,
                // so the test records them there.
                UnhandledExceptionEventHandler watch = (s, e) => unhandled = (Exception)e.ExceptionObject;
                AppDomain.CurrentDomain.UnhandledException += watch;
                cell.Timer.Connected = true;
                afterUpdate = 2;
                update.PerformClick();
                Cell.Pump(() => view.IsDisposed);
                // Settle(2500) gives the worker started by the reply time to finish before the
                // handler is removed.
                Cell.Settle(2500);
                AppDomain.CurrentDomain.UnhandledException -= watch;
                Assert.Null(unhandled);
                Assert.True(view.IsDisposed);
            }
        }

        [Fact]
        public void BarAtTheAlertLevelIsRedAndRepaintsOnChange()
        {
            using (Form form = new Form())
            {
                IxdalinProgressBar bar = new IxdalinProgressBar();
                bar.Size = new System.Drawing.Size(200, 25);
                form.Controls.Add(bar);
                form.Show();
                int repaints = 0;
                bar.Invalidated += delegate { repaints++; };
                // Setting Value invalidates the bar exactly once.
                bar.Value = 90;
                Assert.Equal(1, repaints);
                System.Drawing.Bitmap image = new System.Drawing.Bitmap(bar.Width, bar.Height);
                bar.DrawToBitmap(image, bar.ClientRectangle);
                // The pixel at (5, 12) lies inside the filled part, which is drawn red at value
                // 90.
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), image.GetPixel(5, 12).ToArgb());
            }
        }
    }
}
