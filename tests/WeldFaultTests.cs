using System;
using System.Linq;

using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Processes.Ixdalin;
using Ixdalin.Stubs;
using Xunit;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = ABB.Robotics.Tps.Windows.Forms.ListViewItem;

namespace Ixdalin.Tests
{
    public class WeldFaultTests
    {
        private static readonly DateTime _time = new DateTime(2026, 12, 1, 8, 0, 0);

        private static void Write(CategoryType category, int number, EventLogEntryType type = EventLogEntryType.Error)
        {
            // The title is "Fault" followed by the number, and the message has no body.
            ControllerStandIn.WriteMessage(category, number, "Fault " + number, null, type, _time.AddMinutes(number));
        }

        private static string[] Codes(ListView list)
        {
            // Reads the first column, the message number, of every row.
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void ListsWeldFaultsNewestFirstAndAddsNewOnes()
        {
            using (Cell cell = new Cell())
            {
                // Of these five, only 612 and 749 get listed. 650 is in the Common category, and
                // 599 and 800 fall outside the number range the view accepts; the Warning entry is
                // still kept.
                Write(CategoryType.IxdalinWelding, 612);
                Write(CategoryType.IxdalinWelding, 800);
                Write(CategoryType.Common, 650);
                Write(CategoryType.IxdalinWelding, 749, EventLogEntryType.Warning);
                Write(CategoryType.IxdalinWelding, 599);
                cell.StartReady();
                IxdalinViewWeldFault view = cell.Open<IxdalinViewWeldFault>(1);
                ListView list = Cell.Find<ListView>(view);
                // Newest first: 749 is stamped 137 minutes after 612.
                Assert.Equal(new[] { "749", "612" }, Codes(list));
                // The columns are number, title, time and entry type.
                Assert.Equal(new[] { "749", "Fault 749", _time.AddMinutes(749).ToString(), "Warning" },
                    Enumerable.Range(0, 4).Select(i => list.Items[0].SubItems[i].Text));

                // Of the two new messages only the welding one is added, and it goes to the top.
                Write(CategoryType.IxdalinWelding, 700);
                Write(CategoryType.Common, 701);
                Cell.Pump(() => list.Items.Count == 3);
                // Settle lets any further event handling finish before the order is checked.
                Cell.Settle();
                Assert.Equal(new[] { "700", "749", "612" }, Codes(list));

                // The next one is placed by the listed messages, which are still readable.
                Write(CategoryType.IxdalinWelding, 702);
                Cell.Pump(() => list.Items.Count == 4);
                Assert.Equal(new[] { "702", "700", "749", "612" }, Codes(list));
            }
        }

        [Fact]
        public void MessageArrivingOutOfOrderGoesBeforeTheFirstOlderOne()
        {
            using (Cell cell = new Cell())
            {
                Write(CategoryType.IxdalinWelding, 612);
                Write(CategoryType.Common, 620);
                Write(CategoryType.IxdalinWelding, 613);
                cell.StartReady();
                IxdalinViewWeldFault view = cell.Open<IxdalinViewWeldFault>(1);
                EventLogMessage late = new ABB.Robotics.Controllers.Controller().EventLog.GetCategory(CategoryType.Common).Messages.Single();
                // AddEventMessageToListView is non-public, so it is called through reflection. It
                // receives the Common-category message and true, and places it between the listed
                // 613 and 612.
                typeof(IxdalinViewWeldFault).GetMethod("AddEventMessageToListView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(view, new object[] { late, true });
                Assert.Equal(new[] { "613", "620", "612" }, Codes(Cell.Find<ListView>(view)));
            }
        }

        [Fact]
        public void KeepsTheNewestTwenty()
        {
            using (Cell cell = new Cell())
            {
                // Writes 25 messages numbered 600 to 624; the view keeps the 20 newest, 624 down
                // to 605.
                for (int number = 600; number < 625; number++)
                {
                    Write(CategoryType.IxdalinWelding, number);
                }
                cell.StartReady();
                ListView list = Cell.Find<ListView>(cell.Open<IxdalinViewWeldFault>(1));
                Assert.Equal(Enumerable.Range(605, 20).Reverse().Select(n => n.ToString()), Codes(list));
            }
        }

        [Fact]
        public void EventMessageShowsNumberTitleAndBodySections()
        {
            using (Cell cell = new Cell())
            {
                ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, 633, "Current too low",
                    "<Message><Description>Below limit.</Description><Other>x</Other><Actions>Dress caps.</Actions></Message>",
                    EventLogEntryType.Error, _time);
                cell.StartReady();
                IxdalinViewWeldFault view = cell.Open<IxdalinViewWeldFault>(1);
                ListView list = Cell.Find<ListView>(view);
                // Two taps on a row that is not yet selected open its EventMessage.
                list.TapRow(0);
                list.TapRow(0);
                EventMessage message = view.Controls.OfType<EventMessage>().Single();
                Assert.Equal("Event message 633", Cell.Field<System.Windows.Forms.Label>(message, "_lblMessageNumber").Text);

                // A second tap opens the same message again.
                message.CloseMe();
                list.TapRow(0);
                // Filtering with !IsDisposed skips the closed message that may still be among the
                // controls.
                message = view.Controls.OfType<EventMessage>().Single(m => !m.IsDisposed);
                Assert.Equal("Event message 633", Cell.Field<System.Windows.Forms.Label>(message, "_lblMessageNumber").Text);
                Assert.Equal("Current too low", Cell.Field<System.Windows.Forms.Label>(message, "_lblMessageTitle").Text);
                // The body's XML gives one block per known section, with the heading and the text
                // each followed by CRLF and then a blank line; the Other element is not shown.
                Assert.Equal("Description\r\nBelow limit.\r\n\r\nActions\r\nDress caps.\r\n\r\n",
                    Cell.Field<System.Windows.Forms.TextBox>(message, "_messageText").Text);
                // The message type icon is set for an Error message.
                Assert.NotNull(Cell.Field<System.Windows.Forms.PictureBox>(message, "_picBoxMessageType").Image);
            }
        }
    }
}
