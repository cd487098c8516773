/*
 * Checks ParameterReader against the XML tables shipped beside its assembly. The tests cover which
 * groups and parameters it loads, how it maps timer types and units, and how it decodes and
 * re-encodes object telegrams. Each test builds its own reader. One test edits a shipped table for
 * its run and restores it in a finally block.
 */
using System.Linq;
using System.Text;

using ABB.Robotics.Processes.Ixdalin;
using Xunit;

namespace Ixdalin.Tests
{
    /// <summary>
    /// ParameterReader over the shipped tables.
    /// </summary>
    public class ParameterReaderTests
    {
        [Fact]
        public void LoadsShownGroupsAndTheirParameters()
        {
            ParameterReader reader = new ParameterReader();
            // Only these five groups become root elements; the parent node and the read-only flag
            // come from the table.
            Assert.Equal(new[] { "grpElectrode", "grpIdentity", "grpProgram", "grpRegulation", "grpTimer" }, reader.rootElements.Keys.OrderBy(k => k));
            Assert.Equal("grpProgram", reader.rootElements["grpRegulation"].parentNode);
            Assert.True(reader.rootElements["grpIdentity"].readOnly);
            Assert.Equal(new[] { "grpRegulation" }, reader.getChildElements("grpProgram").Keys);
            Assert.Equal(10, reader.getParam("Weld time_1").pos);
            // Names the reader does not keep, such as Reserved and Service hours, return null
            // rather than throwing.
            Assert.Null(reader.getParam("Reserved"));
            Assert.Null(reader.getParam("Service hours"));
            // Each object number maps to a dependency type, and that type decides what
            // resetProgramData clears in the last test.
            Assert.Equal(objectDependency.programDependent, reader.AllObjects[1161].ObjectType);
            Assert.Equal(objectDependency.electrodeDependent, reader.AllObjects[1151].ObjectType);
            Assert.Equal("KSR", reader.DrpListInfo[11][2]);
        }

        [Fact]
        public void RowWithoutAScreenIsSkipped()
        {
            // The table is the copy in the output folder, which a newly constructed
            // ParameterReader reads.
            string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(ParameterReader).Assembly.Location), "tabScreenPar_export.xml");
            string table = System.IO.File.ReadAllText(path);
            int screen = table.IndexOf("<ScreenStr>");
            try
            {
                // Removes the first ScreenStr element together with its 12-character closing tag,
                // leaving one row without a screen.
                System.IO.File.WriteAllText(path, table.Remove(screen, table.IndexOf("</ScreenStr>") + 12 - screen));
                ParameterReader reader = new ParameterReader();
                // With that row skipped, "Weld time" resolves to position 10, the position "Weld
                // time_1" has when the table is complete.
                Assert.Equal(10, reader.getParam("Weld time").pos);
                Assert.NotNull(reader.getParam("Warning wear"));
            }
            finally
            {
                // The original text is written back even if an assertion fails, so later tests see
                // the shipped table.
                System.IO.File.WriteAllText(path, table);
            }
        }

        [Fact]
        public void TimerTypesAndUnits()
        {
            ParameterReader reader = new ParameterReader();
            // A known type string gives its program and electrode counts, while an unknown one
            // falls back to 255 and 31.
            Assert.Equal(new[] { 63, 15 }, reader.NoProgAndElectrodes("PST-AC TIMER 01"));
            Assert.Equal(new[] { 255, 31 }, reader.NoProgAndElectrodes("PSX-?? TIMER 09"));
            Assert.Equal("%", reader.Unit(1));
            // An unknown unit index gives an empty string rather than an error.
            Assert.Equal("", reader.Unit(99));
            // MFMode switches the reader to another unit table, so index 1 becomes kA instead of
            // %.
            reader.MFMode = true;
            Assert.Equal("kA", reader.Unit(1));
        }

        [Fact]
        public void DecodesAndEncodesEachLengthAndFactor()
        {
            ParameterReader reader = new ParameterReader();
            // Program record 1161 holds weld time, current, squeeze time, phase angle, a second
            // weld time and the name ROOF at byte 28. The reader works on this same array, so
            // later saves show up in it.
            byte[] program = Cell.Data(44, 40, 0, 2, 300, 4, 2, 85, 6, 2, 200, 8, 1, 7525, 12, 2, -20, 14, 2);
            Encoding.ASCII.GetBytes("ROOF").CopyTo(program, 28);
            reader.loadObject(1161, program);
            reader.loadObject(1151, Cell.Data(36, 32, 0, 2, 12345, 6, 4));
            // Values are shown divided by their factor: current 85 appears as 8.5, phase angle
            // 7525 as 75.25 and warning wear 12345 as 1234.5.
            Assert.Equal(new[] { "300", "8.5", "200", "75.25", "-20", "ROOF", "1234.5" },
                new[] { "Weld time", "Weld current", "Squeeze time", "Phase angle", "Weld time_1", "Program name", "Warning wear" }.Select(n => reader.getParam(n).value));
            Assert.Equal(40, reader.AllObjects[1161].Length);

            // Saving the value that is already shown is not a change, so dataChanged stays false.
            reader.saveParam("Weld current", "8.5");
            Assert.False(reader.dataChanged);
            reader.saveParam("Weld current", "9.2");
            reader.saveParam("Squeeze time", "255");
            reader.saveParam("Warning wear", "100000.1");
            reader.saveParam("Program name", "FLOOR");
            Assert.True(reader.dataChanged);
            // Saves encode back with the same factor: 9.2 becomes 92 and 100000.1 becomes 1000001.
            // Squeeze time 255 fits its single byte, while saving the name leaves byte 28 at 'R'.
            Assert.Equal(92, program[6]);
            Assert.Equal(255, program[8]);
            Assert.Equal(1000001, System.BitConverter.ToInt32(reader.AllObjects[1151].telegram, 6));
            Assert.Equal((byte)'R', program[28]);

            // Only program-dependent objects go back to unLoaded; the electrode object keeps its
            // changed status.
            reader.resetProgramData();
            Assert.Equal(ObjectDataStatus.unLoaded, reader.AllObjects[1161].status);
            Assert.Equal(ObjectDataStatus.changed, reader.AllObjects[1151].status);
        }
    }
}
