using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Controllers.EventLogDomain;

using ABB.Robotics.Taf.Base;
using ABB.Robotics.Tps.Taf;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;


namespace ABB.Robotics.Processes.Ixdalin
{
    // Class definitions

    /// <summary>
    /// Holds the state of Rapid.Executing and the operationg mode
    /// of a controller.
    /// </summary>
    public class GlobalState : System.IDisposable
    {
        // member variables

        private CtrlOperatingMode _operatingMode;
        private Controller _controller;
        private Rapid _rapid;
        private bool _isExecuting; 
        
        // events

        private EventHandler OperatingModeChangedEvent;
        private EventHandler ExecutionStatusChangedEvent;

                // constructor(s)
        ///<summary>
        /// Constructor for the GlobalState class.
        /// </summary>
        public GlobalState(Controller controller)
        {            
            try
            {
                _controller = controller;
                // A mode other than Auto, Manual or ManualFullSpeed leaves _operatingMode
                // unchanged, here at the enum's default.
                switch (_controller.OperatingMode)
                {
                    case ControllerOperatingMode.Auto:
                        _operatingMode = CtrlOperatingMode.Auto;                        
                        break;
                    case ControllerOperatingMode.ManualFullSpeed:
                    case ControllerOperatingMode.Manual:
                        _operatingMode = CtrlOperatingMode.Manual;                        
                        break;
                }
                
                _rapid = _controller.Rapid;                                
                // Any status other than Running, including stopped or unknown, counts as not
                // executing.
                switch (_rapid.ExecutionStatus)
                {
                    case ExecutionStatus.Running:
                        _isExecuting = true;
                        break;                    
                    default:
                        _isExecuting = false;
                        break; 
                }

                // register event handlers
                _controller.OperatingModeChanged += new OperatingModeChangedEventHandler(this._onOperatingModeChanged);
                _rapid.ExecutionStatusChanged += new ExecutionStatusChangedEventHandler(this._onExecutionStatusChanged);                
            }
            catch(Exception e)
            {                                
                throw e;
            }
        }
        
        
        /// <summary>
        /// Property for accessing the operating mode of the controller.
        /// </summary>
        public CtrlOperatingMode OperatingMode {
            get 
            {
                return _operatingMode;                
            }
        }
        
        /// <summary>
        /// Property for accessing if the rapid program is executing.
        /// </summary>
        public bool IsExecuting 
        {
            get
            {
                return _isExecuting;
            }
        }

        /// <summary>
        /// Event that is triggered when the robot controller operating mode is changed.
        /// </summary>
        public event System.EventHandler OperatingModeChanged 
        {
            // The synchronized accessors lock on this instance, so subscribers added from other
            // threads are not lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                OperatingModeChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                OperatingModeChangedEvent -= value;
            }
        }
        /// <summary>
        /// Event that is triggered when the rapid program starts or stops.
        /// </summary>
        public event System.EventHandler ExecutionStatusChanged 
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                ExecutionStatusChangedEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                ExecutionStatusChangedEvent -= value;
            }
        }

        /// <summary>
        /// Handler for event OperatingModeChanged
        /// </summary>
        void _onOperatingModeChanged(object sender,OperatingModeChangedEventArgs e)
        {
            try
            {
                // As in the constructor, an unlisted mode keeps the previous cached value.
                switch (e.NewOperatingMode)
                {
                    case ControllerOperatingMode.Auto:
                        _operatingMode = CtrlOperatingMode.Auto;                        
                        break;
                    case ControllerOperatingMode.ManualFullSpeed:
                    case ControllerOperatingMode.Manual:
                        _operatingMode = CtrlOperatingMode.Manual;                        
                        break;                    
                }

                // The cache is updated before the event is raised, so subscribers reading
                // OperatingMode see the new mode. The handlers are read once, as a subscriber may
                // leave on another thread meanwhile.
                EventHandler handler = OperatingModeChangedEvent;
                if (handler != null)
                {                    
                    handler.Invoke(this, EventArgs.Empty);                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Handler for event ExecutionStatusChanged
        /// </summary>
        void _onExecutionStatusChanged(object sender, ExecutionStatusChangedEventArgs e)
        {
            try
            {
                switch (e.NewStatus)
                {
                    case ExecutionStatus.Running:
                        _isExecuting = true;
                        break;                    
                    default:
                        _isExecuting = false;
                        break;                    
                }

                // IsExecuting is updated before subscribers are notified.
                EventHandler handler = ExecutionStatusChangedEvent;
                if (handler != null)
                {
                    handler.Invoke(this, EventArgs.Empty);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unregisters the event handlers and releases the controller references.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Removal with a fresh delegate works because delegates compare equal on target
                // and method. A second Dispose finds both references already dropped.
                if (_rapid != null)
                {
                    _rapid.ExecutionStatusChanged -= new ExecutionStatusChangedEventHandler(this._onExecutionStatusChanged);
                }
                if (_controller != null)
                {
                    _controller.OperatingModeChanged -= new OperatingModeChangedEventHandler(this._onOperatingModeChanged);
                }

                // Only the controller reference is dropped here, while the Rapid object is
                // disposed.
                if (_controller != null)
                {
                    _controller = null;
                }

                if (_rapid != null)
                {
                    _rapid.Dispose();
                    _rapid = null;
                }
            }
            catch(Exception e)
            {
                throw e;
            }
        }

    } // End of GlobalState class

    /// <summary>
    /// This base dialog draws a header strip at the top right showing the program and electrode
    /// numbers. It records where each value starts so derived views can place controls there.
    /// </summary>
    public class IxdalinViewBaseDialog : GTPUMasterDialog
    {
        // constants
        private const int _STARTPOS_HEADER = 380;
        private const int _TEXT_SPACING = 10;
        /// <summary>
        /// This is the width kept free for a value between its label and the next separator.
        /// </summary>
        private const int _VALUE_PLACEHOLDER = 45;
        // Global member variables
        private TpsResourceManager _tpsRm;

        // Internal member variables
        private TpsControl _headerControl;
        private Pen _borderPen;
        private Brush _defaultBrush;
        private int _programNr;        
        private int _electrNr;
        private int _progNrValueXPos;
        private int _electrNrValueXPos;
        
        public IxdalinViewBaseDialog() : base()
        {
            // The resource manager must exist before InitializeComponent, because the header paint
            // handler reads its strings.
            _tpsRm = new TpsResourceManager("ABB.Robotics.Processes.Ixdalin.strings", TafAssembly.Load("IxdalinTexts.dll"));
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes a second Dispose call do nothing.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (_headerControl != null)
                    {
                        _headerControl.Dispose();
                        _headerControl = null;
                    }

                    if (_borderPen != null)
                    {
                        _borderPen.Dispose();
                        _borderPen = null;
                    }

                    if (_defaultBrush != null)
                    {
                        _defaultBrush.Dispose();
                        _defaultBrush = null;
                    }
                }
                base.Dispose(disposing);
            }
        }

        public int ProgramNumber
        {
            get { return _programNr; }
            set 
            { 
                // A repaint happens only on a real change, and it needs the header created in the
                // constructor.
                if (_programNr != value)
                {
                    _programNr = value;
                    _headerControl.Invalidate();
                }
            }                   
        }

        public int ElectrodeNumber
        {
            get { return _electrNr; }
            set 
            {
                if (_electrNr != value)
                {
                    _electrNr = value;                    
                    _headerControl.Invalidate();
                }
            }
        }

        public int ProgNrValueXPos
        {
            get { return _progNrValueXPos; }
        }

        public int ElectrNrValueXPos
        {
            get { return _electrNrValueXPos; }
        }
        
        private void InitializeComponent()
        {
            // _headerControl
            
            _headerControl = new TpsControl();            
            _borderPen = new Pen(Color.Black);
            _defaultBrush = new SolidBrush(Color.Blue);

            _headerControl.Parent = this;
            _headerControl.Location = new System.Drawing.Point(_STARTPOS_HEADER, 0);            
            _headerControl.Size = new System.Drawing.Size(this.Width - _STARTPOS_HEADER, 24);
            _headerControl.BackColor = Color.White;
            _headerControl.Paint += new System.Windows.Forms.PaintEventHandler(this._headerControl_Paint);
            this.Controls.Add(_headerControl);
            this.Controls[this.Controls.IndexOf(_headerControl)].BringToFront();         
                        
        }

        private void _headerControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {                                    
            string strPrgNr = _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_HEADERPRGNR");
            string strElecNr = _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_HEADERELECNR");
            int progNrLenStr = 0;
            int elecNrLenStr = 0;                               
            Graphics paintHeader = e.Graphics;
            paintHeader.DrawLine(_borderPen, 0, 0, 0, _headerControl.Height-1);
            // The program text starts at local x _TEXT_SPACING (10), so its label ends near 10
            // plus the measured width.
            paintHeader.DrawString(strPrgNr + " " + _programNr.ToString(), TpsFont.Font9b, _defaultBrush, _TEXT_SPACING, 4);                        
            SizeF progLenStr = paintHeader.MeasureString(strPrgNr, TpsFont.Font9b);
            progNrLenStr = Convert.ToInt32(progLenStr.Width);
            // The value position is stored in dialog coordinates by adding the header's own
            // offset, while drawing uses header-local coordinates. It is only set here, so
            // ProgNrValueXPos reads 0 until the header has painted once. With a label 60 wide: 60
            // + 10 + 380 = 450.
            _progNrValueXPos = progNrLenStr + _TEXT_SPACING + _STARTPOS_HEADER;
            // The separator follows the program label, leaving room for the value. With a label 60
            // wide it sits at local x 60 + 10 + 45 = 115.
            paintHeader.DrawLine(_borderPen, progNrLenStr + _TEXT_SPACING + _VALUE_PLACEHOLDER, 0, progNrLenStr + _TEXT_SPACING + _VALUE_PLACEHOLDER , _headerControl.Height - 1);
            elecNrLenStr = Convert.ToInt32( paintHeader.MeasureString(strElecNr, TpsFont.Font9b).Width);
            // The electrode text starts 10 right of the separator (20 = 2 × _TEXT_SPACING). With a
            // label 60 wide that is local x 125.
            paintHeader.DrawString(strElecNr + " " + _electrNr.ToString(), TpsFont.Font9b, _defaultBrush, progNrLenStr + 20 + _VALUE_PLACEHOLDER , 4);
            // This builds on the program value position, so it must stay after the line that sets
            // it. With a program label 60 wide and an electrode label 70 wide: 450 + 45 + 10 + 70 = 575.
            _electrNrValueXPos = _progNrValueXPos + _VALUE_PLACEHOLDER + _TEXT_SPACING + elecNrLenStr;                        
            // The Graphics belongs to the paint event; it is not disposed here.
            paintHeader = null;                        
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Repainting after reparenting recomputes the stored value positions. Disposing a
            // shown dialog takes it from its parent after the header is gone.
            if (_headerControl != null)
            {
                _headerControl.Invalidate();
            }
        }
    } // end of class IxdalinViewBaseDialog

} // namespace ABB.Robotics.Processes.Ixdalin
