using System.Windows.Forms;
using System.Resources;
using ABB.Robotics.Tps.Controls;
using ABB.Robotics.Tps.Taf;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Taf.Base;

namespace ABB.Robotics.Processes.Ixdalin
{
    #region Ixdalin enums and delegates

    public enum ObjectDataStatus
    {
        unLoaded = 0,
        loaded = 1,
        changed = 2
    }

    /// <summary>
    /// Handler signature for loaded-object notifications.
    /// </summary>
    public delegate void LoadedObjEventHandler(object sender, LoadedObjEventArgs e);

    /// <summary>
    /// Parameterless delegate used with BeginInvoke to marshal UI updates onto the form's thread.
    /// </summary>
    public delegate void _emptyDelegate();

    /// <summary>
    /// Values are explicit and non-contiguous; terminate is -1.
    /// </summary>
    public enum TimerRequest
    {
        terminate = -1,
        read = 2,
        write = 3
    }

    /// <summary>
    /// Only ready enables the buttons on the start screen; comFail offers a reconnect and
    /// startupFail shows an error.
    /// </summary>
    public enum TimerStatus
    {
        unknown = 0,
        ready = 1,
        startupFail = 2,
        comFail = 3
    }

    public enum WeldTimerType
    {
        UNDEFINED = 0,
        AC = 1,
        MFDC = 2,
        UNKNOWN = 3
    }

    public enum RegulationModes
    {
        PHA = 0,
        KUR = 1,
        KSR = 2,
        undefined = 3
    }

    public enum objectDependency
    {
        general = 0,
        programDependent = 1,
        electrodeDependent = 2
    }

    /// <summary>
    /// Numbers one to four identify the four views that the start screen can open.
    /// </summary>
    public enum ClientID
    {
        PreWarning = 1,
        WeldFault = 2,
        LastWeld = 3,
        WeldParameters = 4
    }

    #endregion

    #region Node structure

    public struct rootParamStruct
    {
        public string nodeName;
        public int Display;
        public bool readOnly;
        public string parentNode;
    }

    #endregion
}
