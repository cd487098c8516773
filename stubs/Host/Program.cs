// The host: a short program that does the pendant's part for the add-in. It seeds the stand-in
// controller and weld timers with sample data, creates the start view TpsViewIxdalinWelcome,
// installs, activates and runs it, and deactivates and uninstalls it when its window closes.
// Lines on standard input change the stand-in controller and timer while the view runs.
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Processes.Ixdalin;
using ABB.Robotics.Tps.Taf;
using Ixdalin.Stubs;

namespace IxdalinHost
{
    /// <summary>
    /// Starts the add-in. Argument --no-timer starts it without the comm process's queue.
    /// </summary>
    public static class Program
    {
        private static WeldTimerStandIn _timer;
        private static int _weldsDone;

        [STAThread]
        public static void Main(string[] args)
        {
            _timer = new WeldTimerStandIn((int)IpcSBCqueueName.QUEUE_SBC_Comm);
            SeedController();
            SeedTimers();
            if (Array.IndexOf(args, "--no-timer") < 0)
            {
                _timer.Start();
            }

            TpsViewIxdalinWelcome view = new TpsViewIxdalinWelcome();
            ((ITpsViewSetup)view).Install(null, null);
            ((ITpsViewActivation)view).Activate();
            Form window = new Form();
            window.ClientSize = view.Size;
            window.FormBorderStyle = FormBorderStyle.FixedSingle;
            window.Text = view.Text;
            window.Controls.Add(view);
            view.TextChanged += delegate { window.Text = view.Text; };
            view.Closing += delegate { window.Close(); };

            Thread commands = new Thread(ReadCommands);
            commands.IsBackground = true;
            commands.Start();
            Application.Run(window);

            ((ITpsViewActivation)view).Deactivate();
            ((ITpsViewSetup)view).Uninstall();
            view.Dispose();
            _timer.Stop();
        }

        #region Commands
        /// <summary>
        /// auto, manual, run, stop, disconnect, connect, grant, nogrant, weld, fault NUMBER TITLE.
        /// </summary>
        private static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, 3);
                switch (words[0])
                {
                    case "auto":
                        ControllerStandIn.OperatingMode = ControllerOperatingMode.Auto;
                        break;
                    case "manual":
                        ControllerStandIn.OperatingMode = ControllerOperatingMode.Manual;
                        break;
                    case "run":
                        ControllerStandIn.ExecutionStatus = ExecutionStatus.Running;
                        break;
                    case "stop":
                        ControllerStandIn.ExecutionStatus = ExecutionStatus.Stopped;
                        break;
                    case "disconnect":
                        _timer.Connected = false;
                        break;
                    case "connect":
                        _timer.Connected = true;
                        break;
                    case "grant":
                    case "nogrant":
                        ControllerStandIn.SetGrant(Grant.ModifyRapidDataValue, words[0] == "grant");
                        break;
                    case "weld":
                        _weldsDone++;
                        int timer = (int)(double)(Num)new Controller().Rapid.GetRapidData("bi_TimerNum").Value;
                        _timer.Seed(timer, 1005, 0, LastWeld(DateTime.Now, (short)(10 + _weldsDone), "SPOT_" + _weldsDone, 1300 + _weldsDone, 110000 + _weldsDone * 1000));
                        ControllerStandIn.SetRapidData("sw_int_weld_done", _weldsDone);
                        break;
                    case "fault":
                        ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, int.Parse(words[1]), words.Length > 2 ? words[2] : "Weld fault",
                            FaultBody("Reported from the host.", "The spot is not welded.", "A command on the host.", "None."), EventLogEntryType.Error, DateTime.Now);
                        break;
                }
            }
        }
        #endregion

        #region Sample data
        private static void SeedController()
        {
            ControllerStandIn.OperatingMode = ControllerOperatingMode.Manual;
            ControllerStandIn.ExecutionStatus = ExecutionStatus.Stopped;
            ControllerStandIn.SetGrant(Grant.ModifyRapidDataValue, true);
            ControllerStandIn.SetRapidData("bi_TimerNum", 1);
            ControllerStandIn.SetRapidData("bi_TimerCount", 2);
            ControllerStandIn.SetRapidData("sw_int_weld_done", 0);
            ControllerStandIn.AddTask("T_ROB1", "SWBAS", "MainModule");
            ControllerStandIn.SetSignal("diIxdalinStatus", 1);
            ControllerStandIn.SetSignal("doIxdalinCmd", 0);
            DateTime start = DateTime.Now.AddHours(-3);
            ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, 612, "Current too low", FaultBody("The weld current stayed below its lower limit.", "The spot may be weak.", "Worn electrode caps.", "Dress or change the caps."), EventLogEntryType.Error, start);
            ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, 705, "Electrode pre-warning", FaultBody("Electrode 2 passed its warning level.", "Dressing is due soon.", "Electrode wear.", "Plan a cap change."), EventLogEntryType.Warning, start.AddMinutes(20));
            ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, 800, "Timer restarted", FaultBody("Not a weld fault.", "None.", "Power cycle.", "None."), EventLogEntryType.Information, start.AddMinutes(30));
            ControllerStandIn.WriteMessage(CategoryType.Common, 650, "Motors on", FaultBody("Another category.", "None.", "Operator.", "None."), EventLogEntryType.Information, start.AddMinutes(40));
            ControllerStandIn.WriteMessage(CategoryType.IxdalinWelding, 640, "Program changed", FaultBody("Weld program 1 was saved.", "New values are in use.", "A save from the pendant.", "None."), EventLogEntryType.Information, start.AddMinutes(50));
        }

        private static void SeedTimers()
        {
            // Timer 1, AC: four electrodes, the first without wear.
            _timer.Seed(1, 1110, 0, Encoding.ASCII.GetBytes("PST-AC TIMER 01 V2.10"));
            _timer.Seed(1, 1002, 0, Wear(new short[] { 0, 4500, 7800, 9200 }, new short[] { 0, 1200, 300, 40 }));
            for (int electrode = 0; electrode < 4; electrode++)
            {
                _timer.Seed(1, 1151, electrode, Electrode(2000 + electrode * 10, 1000, 4));
                _timer.Seed(1, 1153, electrode, Counters(1234 + electrode, 7));
            }
            _timer.Seed(1, 1005, 0, LastWeld(new DateTime(2026, 12, 12, 9, 30, 15), 5, "SPOT_A17", 1239, 95000));
            _timer.Seed(1, 1161, 0, WeldProgram(300, 85, 20, 90, 7500, 0, 250, "BODY SIDE L"));
            _timer.Seed(1, 1161, 1, WeldProgram(320, 92, 25, 95, 6000, 2, 260, "ROOF R"));
            _timer.Seed(1, 1000, 0, new byte[] { 1, 50 });
            // Timer 2, MFDC: two electrodes.
            _timer.Seed(2, 1110, 0, Encoding.ASCII.GetBytes("PSI-MF TIMER 02 V3.01"));
            _timer.Seed(2, 1002, 0, Wear(new short[] { 3000, 8500 }, new short[] { 2000, 150 }));
            for (int electrode = 0; electrode < 2; electrode++)
            {
                _timer.Seed(2, 1151, electrode, Electrode(1500, 800, 3));
                _timer.Seed(2, 1153, electrode, Counters(400, 2));
            }
            _timer.Seed(2, 1005, 0, LastWeld(new DateTime(2026, 12, 11, 14, 5, 40), 12, "SPOT_B03", 560, 121000));
            _timer.Seed(2, 1161, 0, WeldProgram(180, 110, 15, 120, 5000, 2, 200, "FLOOR"));
            _timer.Seed(2, 1000, 0, new byte[] { 0, 60 });
        }

        /// <summary>
        /// Object 1002: per electrode a status, the wear in 1/100 %, the remaining parts.
        /// </summary>
        private static byte[] Wear(short[] wear, short[] remainingParts)
        {
            int n = wear.Length;
            byte[] data = new byte[n * 6];
            for (int i = 0; i < n; i++)
            {
                Put(data, n * 2 + i * 2, wear[i], 2);
                Put(data, n * 4 + i * 2, remainingParts[i], 2);
            }
            return data;
        }

        /// <summary>
        /// Object 1151: warning wear and maximum wear in 1/10, maximum dressings.
        /// </summary>
        private static byte[] Electrode(int warningWear, int maxWear, int maxDress)
        {
            byte[] data = new byte[32];
            Put(data, 2, warningWear / 10, 4);
            Put(data, 10, maxWear, 4);
            Put(data, 14, maxDress, 2);
            return data;
        }

        /// <summary>
        /// Object 1153: the electrode's counters at bytes 6-9 and 18-19.
        /// </summary>
        private static byte[] Counters(int spots, int dressings)
        {
            byte[] data = new byte[24];
            Put(data, 6, spots, 4);
            Put(data, 18, dressings, 2);
            return data;
        }

        /// <summary>
        /// Object 1005: date, program, spot name, wear, currents and phase angles of the last weld.
        /// </summary>
        private static byte[] LastWeld(DateTime time, short program, string spot, int wear, int current)
        {
            byte[] data = new byte[124];
            data[2] = (byte)time.Day;
            data[3] = (byte)time.Month;
            Put(data, 4, time.Year, 2);
            data[8] = (byte)time.Minute;
            data[9] = (byte)time.Hour;
            data[11] = (byte)time.Second;
            Put(data, 12, program, 2);
            Encoding.ASCII.GetBytes(spot).CopyTo(data, 14);
            Put(data, 62, wear, 4);
            for (int weld = 0; weld < 3; weld++)
            {
                Put(data, 82 + weld * 4, current + weld * 10000, 4);
                Put(data, 98 + weld * 4, current + weld * 10000 - 5000, 4);
                Put(data, 116 + weld * 2, 8550 - weld * 500, 2);
            }
            return data;
        }

        /// <summary>
        /// Object 1161 of a program, at the positions of the parameter table.
        /// </summary>
        private static byte[] WeldProgram(int weldTime, int current, int squeeze, int currentLimit, int phaseAngle, int regulationMode, int weldTime2, string name)
        {
            byte[] data = new byte[40];
            Put(data, 0, weldTime, 2);
            Put(data, 2, current, 2);
            data[4] = (byte)squeeze;
            Put(data, 6, currentLimit, 2);
            Put(data, 8, phaseAngle, 2);
            Put(data, 10, weldTime2, 2);
            Put(data, 20, regulationMode, 2);
            Encoding.ASCII.GetBytes(name).CopyTo(data, 24);
            return data;
        }

        private static void Put(byte[] data, int pos, int value, int length)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, data, pos, length);
        }

        private static string FaultBody(string description, string consequences, string causes, string actions)
        {
            return "<Message><Description>" + description + "</Description><Consequences>" + consequences
                + "</Consequences><Causes>" + causes + "</Causes><Actions>" + actions + "</Actions></Message>";
        }
        #endregion
    }
}
