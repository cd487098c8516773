using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ABB.Robotics.Processes.Ixdalin;
using Ixdalin.Stubs;
using Xunit;

namespace Ixdalin.Tests
{
    public class LastWeldTests
    {
        /// <summary>
        /// Object 1005: date 2026-12-12 09:30:15, program, spot name, wear, currents and phase angles.
        /// </summary>
        private static byte[] LastWeld(int program, string spot, int month = 12)
        {
            // The month argument is the only date part a caller can vary; 13 gives an impossible
            // date for the blank-date test.
            byte[] data = Cell.Data(124, 12, 2, 1, month, 3, 1, 2026, 4, 2, 30, 8, 1, 9, 9, 1, 15, 11, 1, program, 12, 2,
                1239, 62, 4, 95000, 82, 4, 105000, 86, 4, 115000, 90, 4, 90000, 98, 4, 100000, 102, 4, 110000, 106, 4,
                8550, 116, 2, 8050, 118, 2, 7550, 120, 2);
            // The spot name is copied over the built record from byte 14, after Cell.Data has laid
            // out the numeric fields.
            Encoding.ASCII.GetBytes(spot).CopyTo(data, 14);
            return data;
        }

        private static string Text(IxdalinViewLastWeld view, string field)
        {
            // Labels are read by their private field names through Cell.Field, so renaming a field
            // in the view breaks these tests.
            return Cell.Field<Label>(view, field).Text;
        }

        [Fact]
        public void ShowsTheDecodedLastWeld()
        {
            using (Cell cell = new Cell())
            {
                cell.Timer.Seed(1, 1005, 0, LastWeld(5, "SPOT_A17"));
                cell.StartReady();
                IxdalinViewLastWeld view = cell.Open<IxdalinViewLastWeld>(2);
                // Pumping until the program number appears waits for the asynchronous 1005 reply,
                // and every later assertion depends on that reply.
                Cell.Pump(() => Text(view, "_tbProgNumber") == "5");
                Assert.Equal("2026-12-12 09:30:15", Text(view, "_tbDateTime"));
                // The expected texts are the seeded values cut down by integer scaling: wear 1239
                // shows as "123" and phase angle 8550 as "85".
                Assert.Equal("123", Text(view, "_tbWear"));
                Assert.StartsWith("SPOT_A17", Text(view, "_tbSpotName"));
                // The order is three currents, then three actual values, then three average phase
                // angles; 95000 shows as "9" and 105000 as "10".
                Assert.Equal(new[] { "9", "10", "11", "9", "10", "11", "85", "80", "75" }, new[] {
                    Text(view, "_tbWeld1Current"), Text(view, "_tbWeld2Current"), Text(view, "_tbWeld3Current"),
                    Text(view, "_tbWeld1ActVal"), Text(view, "_tbWeld2ActVal"), Text(view, "_tbWeld3ActVal"),
                    Text(view, "_tbWeld1AveragePHA"), Text(view, "_tbWeld2AveragePHA"), Text(view, "_tbWeld3AveragePHA") });
            }
        }

        [Fact]
        public void ImpossibleDateLeavesTheDateBlank()
        {
            using (Cell cell = new Cell())
            {
                cell.Timer.Seed(1, 1005, 0, LastWeld(7, "SPOT_B", 13));
                cell.StartReady();
                IxdalinViewLastWeld view = cell.Open<IxdalinViewLastWeld>(2);
                Cell.Pump(() => Text(view, "_tbProgNumber") == "7");
                // Month 13 cannot form a date, so the date field stays empty while the rest of the
                // record still decodes.
                Assert.Equal("", Text(view, "_tbDateTime"));
                Assert.Equal("85", Text(view, "_tbWeld1AveragePHA"));
            }
        }

        [Fact]
        public void WeldDoneShowsTheNewWeld()
        {
            using (Cell cell = new Cell())
            {
                cell.Timer.Seed(1, 1005, 0, LastWeld(5, "SPOT_A17"));
                cell.StartReady();
                IxdalinViewLastWeld view = cell.Open<IxdalinViewLastWeld>(2);
                Cell.Pump(() => Text(view, "_tbProgNumber") == "5");
                // Reseeding alone changes nothing on screen; setting sw_int_weld_done below is
                // what makes the view ask for 1005 again.
                cell.Timer.Seed(1, 1005, 0, LastWeld(6, "SPOT_A18"));
                ControllerStandIn.SetRapidData("sw_int_weld_done", 1);
                Cell.Pump(() => Text(view, "_tbProgNumber") == "6");
                Assert.StartsWith("SPOT_A18", Text(view, "_tbSpotName"));
            }
        }

        [Fact]
        public void TimerMenuShowsTheOtherTimersLastWeld()
        {
            using (Cell cell = new Cell())
            {
                // A timer count of 2 gives the Timer menu a second entry, which selects timer 2
                // and its own 1005 record.
                ControllerStandIn.SetRapidData("bi_TimerCount", 2);
                cell.Timer.Seed(1, 1005, 0, LastWeld(5, "SPOT_A17"));
                cell.Timer.Seed(2, 1005, 0, LastWeld(12, "SPOT_B03"));
                cell.StartReady();
                IxdalinViewLastWeld view = cell.Open<IxdalinViewLastWeld>(2);
                Cell.Pump(() => Text(view, "_tbProgNumber") == "5");
                Cell.Item(view, "Timer").MenuItems[1].PerformClick();
                Cell.Pump(() => Text(view, "_tbProgNumber") == "12");
                // The title names the timer now selected.
                Assert.Equal("Last weld - Timer2", view.Text);
            }
        }

        [Fact]
        public void CloseRequestsItsTwoObjectsAndReturns()
        {
            using (Cell cell = new Cell())
            {
                cell.StartReady();
                IxdalinViewLastWeld view = cell.Open<IxdalinViewLastWeld>(2);
                // Settle lets the requests made on opening finish first, so the handler attached
                // below records only what Cancel requests.
                Cell.Settle();
                System.Collections.Generic.List<int> loaded = new System.Collections.Generic.List<int>();
                // loadedObj is reached through the start view's private _ixdalinSystem field and
                // fires once for each loaded object number.
                Cell.Field<IxdalinSystem>(cell.View, "_ixdalinSystem").loadedObj += (s, e) => loaded.Add(e.obj);
                view.CancelItem.PerformClick();
                Cell.Pump(() => loaded.Count == 2);
                // Closing loads exactly 1013 and 1110, in that order, and only then is the view
                // disposed and removed from the start view's controls.
                Assert.Equal(new[] { 1013, 1110 }, loaded);
                Assert.True(view.IsDisposed);
                Assert.DoesNotContain(view, cell.View.Controls.Cast<Control>());
            }
        }
    }
}
