using System;
using System.Linq;

using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Windows.Forms;
using Xunit;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;

namespace Ixdalin.Tests
{
    public class PreWarningTests
    {
        [Fact]
        public void ListsElectrodesWithWear()
        {
            using (Cell cell = new Cell())
            {
                cell.Timer.Seed(1, 1002, 0, new byte[] { 0, 0, 0, 0, 0, 0,  0, 0, 0x94, 0x11, 0x78, 0x1E,  0, 0, 0xB0, 0x04, 0x2C, 0x01 });
                cell.StartReady();
                IxdalinViewPreWarning view = cell.Open<IxdalinViewPreWarning>(0);
                ListView list = Cell.Find<ListView>(view);
                Cell.Pump(() => list.Items.Count == 2);
            }
        }
    }
}
