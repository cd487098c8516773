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
    /// Commands of the telegrams to and from the comm process. Values are explicit and
    /// non-contiguous; cmdQuit is -1.
    /// </summary>
    public enum IpcWeldTimerCommand
    {
        cmdQuit = -1,
        cmdReply = 1,
        cmdRequest = 2,
        cmdSave = 3
    }

    /// <summary>
    /// Ids of the IPC queues of the controller's comm processes.
    /// </summary>
    public enum IpcSBCqueueName
    {
        QUEUE_SBC_Comm = 1
    }

    /// <summary>
    /// DataType codes of the parameter table that are no drop-down list: ksr_kur rows show in PHA
    /// mode only, r_pha rows in KSR mode only, s_mwa rows are texts.
    /// </summary>
    public enum globalSettings
    {
        ksr_kur = 20,
        r_pha = 21,
        s_mwa = 22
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
