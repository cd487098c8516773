/*
 * Builds the start screen of the weld timer add-on. The constructor creates the Ixdalin system
 * with the shared resource manager, reads the operating mode and execution state, attaches the
 * system events and only then builds the controls. Connection, mode and execution events are
 * passed to the UI thread and end in SetViewButtonsStatus, the one place that enables or disables
 * the four view buttons. A button click replaces any earlier instance of that view, and
 * OnIxdalinDialogClosing disposes it on close. A connection failure raises one message box at a
 * time, and its answer either retries the timer set-up or terminates the system and closes the
 * screen.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using ABB.Robotics.Tps.Controls;
using ABB.Robotics.Tps.Taf;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Taf.Base;

namespace ABB.Robotics.Processes.Ixdalin
{
	/// <summary>
	/// Operating mode held in _opMode. Auto locks the weld parameter button in
	/// SetViewButtonsStatus, and the value is passed to the pre-warning and weld parameter views
	/// when they are opened.
	/// </summary>
	public enum CtrlOperatingMode
	{
		Auto = 0, 
		Manual = 1
    }

	/// <summary>
	/// Start screen of the Ixdalin add-on: shows the timer connection state and four buttons that
	/// open the pre-warning, weld fault, last weld and weld parameter views.
	/// </summary>
	public class TpsViewIxdalinWelcome : TpsForm, ITpsViewSetup, ITpsViewActivation
	{
        /// <summary>
        /// Last mode read from the global state. It is set in the constructor and again on each
        /// OperatingModeChanged, and read on every button refresh.
        /// </summary>
        private CtrlOperatingMode _opMode; 
	    /// <summary>
	    /// Error panel that only StartUpFailure creates; it stays null after a successful start-up.
	    /// </summary>
	    private Panel _introPanel;
	
		private IxdalinSystem _ixdalinSystem;
		private ABB.Robotics.Tps.Windows.Forms.PictureBox _picIxdalinTimer;
        /// <summary>
        /// One flag shared by all four views: true while the most recently opened view has
        /// OnIxdalinDialogClosing attached.
        /// </summary>
        private bool _isSubscribingDialogClosing = false;
        /// <summary>
        /// Program execution state. Like Auto mode, it keeps the weld parameter button disabled
        /// while true.
        /// </summary>
        private bool _isExecuting = false;


		private Label _lblWeldFault;
		private Label _lblPreWarning;
		private Label _lblLastWeld;
		private Label _lblWeldParam;
		private Label _lblCommunication;

		private TpsCtrlPicButtonEx _picWeldFault;
		private TpsCtrlPicButtonEx _picPreWarning; 
		private TpsCtrlPicButtonEx _picLastWeld; 
		private TpsCtrlPicButtonEx _picWeldParam;

		/// <summary>
		/// Parallel lists in which entry i of the buttons belongs with entry i of the labels. The
		/// layout loop depends on that pairing and on the order pre-warning, weld fault, last weld,
		/// weld parameters.
		/// </summary>
		private ArrayList _picBoxArray;
		private ArrayList _lblArray;

        /// <summary>
        /// At most one instance of each view is kept; a new click on its button disposes the held
        /// one before creating another.
        /// </summary>
        private IxdalinViewPreWarning _preWarning = null;
        private IxdalinViewWeldFault _weldFault = null;
        private IxdalinViewLastWeld _lastWeld = null;
        private IxdalinViewWeldParameters _weldParam = null;

        /// <summary>
        /// Gap between buttons and at both row ends, computed once from the form width when the
        /// controls are built.
        /// </summary>
        private int _xSpacing;
        
        /// <summary>
        /// Top of the button row in pixels; each label is placed 80 pixels below its button.
        /// </summary>
        private int _ySpacing = 165;
		/// <summary>
		/// Width assumed per button when the spacing is computed; the placement loop itself adds
		/// each button's actual width.
		/// </summary>
		private int _iconWidth = 72;
        
        private TpsResourceManager _tpsRm;

        /// <summary>
        /// True once the Ixdalin system events are attached; stops Subscribe from attaching them
        /// twice.
        /// </summary>
        private bool _isSubscribing = false;

        /// <summary>
        /// True while a connection-failure box is open, so further status events do not open a
        /// second one. ComFail_Callback clears it.
        /// </summary>
        private bool _messageboxVisible = false;

        public TpsViewIxdalinWelcome()
        {
            // Any start-up failure shows a message box whose callback replaces the screen with an
            // error panel. If the failure comes before _tpsRm is set, only the error itself is
            // shown.
            try
            {   
           // construct resource manager for texts in the strings dll
           _tpsRm = new TpsResourceManager("ABB.Robotics.Processes.Ixdalin.strings", TafAssembly.Load("IxdalinTexts.dll")); 
  
            // The system receives the same resource manager, so the system and this screen take
            // their texts from one source.
            _ixdalinSystem = new IxdalinSystem(_tpsRm);

            // Initial state is read once here; after this only the change events update _opMode
            // and _isExecuting.
            _opMode = _ixdalinSystem.GlobalState.OperatingMode;
            _isExecuting = _ixdalinSystem.GlobalState.IsExecuting;
                                                 
            // Handlers are attached before the controls exist. MyInitializeComponent then sets the
            // buttons from the state read just above.
            Subscribe();
            MyInitializeComponent();

                
            }
            catch (DIPCCommunicationException ex)
            {
                // Communication failure: the connection text is followed by the full exception
                // text.
                GTPUMessageBox.Show(
                this,
                new MessageBoxEventHandler(StartUpFailure),
                _tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_NOCONNECTIONTOTIMER") + "\n" + ex.ToString(),
                _tpsRm.GetString("BOSCHEXE_TXT_STARTUPERROR"), 
                MessageBoxIcon.Error,
                MessageBoxButtons.OK);
            }
            catch (Exception e)
            {
                // Any other exception uses the same callback, so the screen also ends with the
                // error panel.
                GTPUMessageBox.Show(
                this,
                new MessageBoxEventHandler(StartUpFailure),
                (_tpsRm == null ? "" : _tpsRm.GetString("BOSCHEXE_TXT_UNEXEERROR") + "\n") + e.ToString(),
                _tpsRm == null ? "" : _tpsRm.GetString("BOSCHEXE_TXT_STARTUPERROR"),
                MessageBoxIcon.Error,
                MessageBoxButtons.OK);
            }
            catch
            {
                // Reached only for thrown objects that are not Exception; no details exist, so
                // fixed texts are shown.
                GTPUMessageBox.Show(
                this,
                new MessageBoxEventHandler(StartUpFailure),
                _tpsRm.GetString("BOSCHEXE_TXT_UNEXEERROR"),
                _tpsRm.GetString("BOSCHEXE_TXT_STARTUPERROR"),
                MessageBoxIcon.Error,
                MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Dispose runs at most once; the IsDisposed guard keeps a second call from touching
        /// controls or the Ixdalin system that are already torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {

                    if (_introPanel != null)
                    {
                        _introPanel.Dispose();
                        _introPanel = null;
                    }

                    // Views are disposed before the Ixdalin system they were created with, and
                    // each has its Closing handler removed first while the flag is set.
                    if (_preWarning != null)
                    {
                        // A Closing handler is detached only while the flag says one is attached;
                        // after OnIxdalinDialogClosing has run, the flag is false and the dialog has
                        // already unhooked itself.
                        if (_isSubscribingDialogClosing)
                        {
                            _preWarning.Closing -= new CancelEventHandler(OnIxdalinDialogClosing);
                        }
                        _preWarning.Dispose();
                        _preWarning = null;
                    }
                    if (_weldFault != null)
                    {
                        if (_isSubscribingDialogClosing)
                        {
                            _weldFault.Closing -= new CancelEventHandler(OnIxdalinDialogClosing);
                        }
                        _weldFault.Dispose();
                        _weldFault = null;
                    }
                    if (_lastWeld != null)
                    {
                        if (_isSubscribingDialogClosing)
                        {
                            _lastWeld.Closing -= new CancelEventHandler(OnIxdalinDialogClosing);
                        }
                        _lastWeld.Dispose();
                        _lastWeld = null;
                    }
                    if (_weldParam != null)
                    {
                        if (_isSubscribingDialogClosing)
                        {
                            _weldParam.Closing -= new CancelEventHandler(OnIxdalinDialogClosing);
                        }
                        _weldParam.Dispose();
                        _weldParam = null;
                    }

                    // Each button in the list is disposed and null entries are skipped; the list
                    // is then dropped.
                    if (_picBoxArray != null)
                    {
                        foreach (TpsCtrlPicButtonEx picBox in _picBoxArray)
                        {
                            if (picBox != null)
                                picBox.Dispose();
                        }
                        _picBoxArray = null;
                    }
                    // The resource manager is only released, not disposed. No step after this
                    // point in Dispose may read texts or images.
                    if (_tpsRm != null)
                    {
                        _tpsRm = null;
                    }
                    // UnSubscribe detaches what Subscribe attached; the removals below repeat it
                    // for a subscription that failed part way.
                    UnSubscribe();
                    if (_ixdalinSystem != null)
                    {
                        _ixdalinSystem.TimerConnectionStatusChanged -= new EventHandler(_ixdalinSystem_TimerConnectionStatusChanged);
                        _ixdalinSystem.GlobalState.OperatingModeChanged -= new EventHandler(on_GlobalState_OperatingModeChanged);
                        _ixdalinSystem.GlobalState.ExecutionStatusChanged -= new EventHandler(GlobalState_ExecutionStatusChanged);
                        
                        // Handlers are removed before the Ixdalin system is disposed, so no event
                        // can reach this form once it is gone.
                        _ixdalinSystem.Dispose();
                        _ixdalinSystem = null;
                    }

                    if (_lblCommunication != null)
                    {
                      _lblCommunication.Dispose();
                      _lblCommunication = null;
                    }
                }
                // base.Dispose runs for both values of disposing, but only inside the IsDisposed
                // guard.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the controls and needs _tpsRm and _ixdalinSystem already set. The weld parameter
        /// button gets its images only from SetViewButtonsStatus, which runs before the controls
        /// are added. For the layout, take a form width of 640: 640 - 4*72 = 352 and 352/5 = 70
        /// with integer division. With 72-pixel buttons, X becomes 70, 212, 354 and 496, which
        /// leaves 72 pixels after the last button. Labels sit 15 pixels left of their button and 80
        /// pixels lower.
        /// </summary>
        private void MyInitializeComponent()
        {
            _picBoxArray = new ArrayList();
            _lblArray = new ArrayList();

            //Instansiate Labels
            _lblWeldFault = new Label();
            _lblPreWarning = new Label();
            _lblLastWeld = new Label();
            _lblWeldParam = new Label();
            _lblCommunication = new Label();

            //Instansiate TpsCtrlPicButtonEx
            _picWeldFault = new TpsCtrlPicButtonEx();
            _picPreWarning = new TpsCtrlPicButtonEx();
            _picLastWeld = new TpsCtrlPicButtonEx();
            _picWeldParam = new TpsCtrlPicButtonEx();

            //picIxdalinTimer
            _picIxdalinTimer = new ABB.Robotics.Tps.Windows.Forms.PictureBox();
            _picIxdalinTimer.Image = _tpsRm.GetImage("IxdalinTimer.gif");
            _picIxdalinTimer.Location = new Point((Width / 2) - (_tpsRm.GetImage("IxdalinTimer.gif").Width / 2), 40);
            _picIxdalinTimer.Size = _tpsRm.GetImage("IxdalinTimer.gif").Size;

            _lblCommunication.Font = TpsFont.Font10b;
            _lblCommunication.Location = new Point(Width - 205, 2);
            _lblCommunication.Size = new Size(200, 16);
            _lblCommunication.TextAlign = ContentAlignment.TopRight;

            //_picWeldFault 
            _picWeldFault.UpImage = _tpsRm.GetImage("WeldFault_up72.png");
            _picWeldFault.DownImage = _tpsRm.GetImage("WeldFault_dn72.png");
            _picWeldFault.Size = _tpsRm.GetImage("WeldFault_up72.png").Size;
            _picWeldFault.Click += new EventHandler(this.WeldTimerDesktopClicked);
            
            _lblWeldFault.Font = TpsFont.Font13b;
            _lblWeldFault.ForeColor = System.Drawing.Color.Black;
            _lblWeldFault.Size = new System.Drawing.Size(_tpsRm.GetImage("WeldFault_up72.png").Size.Width + 40, 50);
            _lblWeldFault.Text = _tpsRm.GetString("BOSCHDSK_TXT_WELDFAULT");
            _lblWeldFault.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            //_picPreWarning 
            _picPreWarning.UpImage = _tpsRm.GetImage("PreWarning_up72.png");
            _picPreWarning.DownImage = _tpsRm.GetImage("PreWarning_dn72.png");
            _picPreWarning.Size = _tpsRm.GetImage("PreWarning_up72.png").Size;
            _picPreWarning.Click += new EventHandler(this.WeldTimerDesktopClicked);

            _lblPreWarning.Font = TpsFont.Font13b;
            _lblPreWarning.ForeColor = System.Drawing.Color.Black;
            _lblPreWarning.Size = new System.Drawing.Size(_tpsRm.GetImage("PreWarning_up72.png").Size.Width + 40, 50);
            _lblPreWarning.Text = _tpsRm.GetString("BOSCHDSK_TXT_PREWARNING");
            _lblPreWarning.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            
            //_picLastWeld 
            _picLastWeld.UpImage = _tpsRm.GetImage("LastWeld_up72.png");
            _picLastWeld.DownImage = _tpsRm.GetImage("LastWeld_dn72.png");
            _picLastWeld.Size = _tpsRm.GetImage("LastWeld_up72.png").Size;
            _picLastWeld.Click += new EventHandler(this.WeldTimerDesktopClicked);

            _lblLastWeld.Font = TpsFont.Font13b;
            _lblLastWeld.ForeColor = System.Drawing.Color.Black;
            _lblLastWeld.Size = new System.Drawing.Size(_tpsRm.GetImage("LastWeld_up72.png").Size.Width + 40, 50);
            _lblLastWeld.Text = _tpsRm.GetString("BOSCHDSK_TXT_LASTWELD");
            _lblLastWeld.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            //_picWeldParam
            _lblWeldParam.Font = TpsFont.Font13b;
            _lblWeldParam.ForeColor = System.Drawing.Color.Black;
            _lblWeldParam.Size = new System.Drawing.Size(_tpsRm.GetImage("WeldParam_up72.png").Size.Width + 40, 50);
            _lblWeldParam.Text = _tpsRm.GetString("BOSCHDSK_TXT_WELDPARAMETERS");
            _lblWeldParam.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            _picWeldParam.Size = _tpsRm.GetImage("WeldParam_up72.png").Size;
            _picWeldParam.Click += new EventHandler(this.WeldTimerDesktopClicked);

            //Set status for buttons
            SetViewButtonsStatus();

            _picBoxArray.Add(_picPreWarning);
            _lblArray.Add(_lblPreWarning);

            _picBoxArray.Add(_picWeldFault);
            _lblArray.Add(_lblWeldFault);

            _picBoxArray.Add(_picLastWeld);
            _lblArray.Add(_lblLastWeld);

            _picBoxArray.Add(_picWeldParam);
            _lblArray.Add(_lblWeldParam);

            Controls.Add(_picPreWarning);
            Controls.Add(_picWeldFault);
            Controls.Add(_picLastWeld);
            Controls.Add(_picWeldParam);

            Controls.Add(_lblPreWarning);
            Controls.Add(_lblWeldFault);
            Controls.Add(_lblLastWeld);
            Controls.Add(_lblWeldParam);

            Controls.Add(_picIxdalinTimer);

            Controls.Add(_lblCommunication);
            _lblCommunication.BringToFront();
            Text = _tpsRm.GetString("BOSCHDSK_TXT_CAPTION") + " " + _ixdalinSystem.TimerType;

            int totalIconWidth = Width - (_iconWidth * _picBoxArray.Count);
            
            _xSpacing = totalIconWidth / (_picBoxArray.Count + 1); 
            for (int i = 0; i <= _picBoxArray.Count - 1; i++)
            {
                TpsCtrlPicButtonEx tempPicBox = (TpsCtrlPicButtonEx)_picBoxArray[i];
                Label tempLabel = (Label)_lblArray[i];
                tempPicBox.Location = new Point(_xSpacing + (i) * (_xSpacing + tempPicBox.Size.Width), _ySpacing);
                tempLabel.Location = new Point(tempPicBox.Location.X - 15, tempPicBox.Location.Y + 80);
            }

        }
        
        /// <summary>
        /// Attaches the four system handlers only once. If an attach throws, the exception is
        /// swallowed, _isSubscribing stays false and UnSubscribe then skips its removals.
        /// </summary>
        private void Subscribe()
        {
            try
            {
                if (!_isSubscribing)
                {
                    _ixdalinSystem.TimerConnectionStatusChanged += new EventHandler(_ixdalinSystem_TimerConnectionStatusChanged);
                    // This handler detaches itself after its first call, so it updates the caption
                    // once.
                    _ixdalinSystem.IxdalinSystemInitDone += new EventHandler(this._ixdalinSystem_IxdalinSystemInitDone);
                    _ixdalinSystem.GlobalState.OperatingModeChanged += new EventHandler(this.on_GlobalState_OperatingModeChanged);
                    _ixdalinSystem.GlobalState.ExecutionStatusChanged += new EventHandler(this.GlobalState_ExecutionStatusChanged);
                    _isSubscribing = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Detaches the four handlers when the flag is set. If the system is already null, only the
        /// flag is cleared. Exceptions are swallowed.
        /// </summary>
        private void UnSubscribe()
        {
            try
            {
                if (_isSubscribing)
                {   if (_ixdalinSystem != null)
                    {
                      _ixdalinSystem.TimerConnectionStatusChanged -= new EventHandler(_ixdalinSystem_TimerConnectionStatusChanged);
                      _ixdalinSystem.IxdalinSystemInitDone -= new EventHandler(this._ixdalinSystem_IxdalinSystemInitDone);
                      _ixdalinSystem.GlobalState.OperatingModeChanged -= new EventHandler(on_GlobalState_OperatingModeChanged);
                      _ixdalinSystem.GlobalState.ExecutionStatusChanged -= new EventHandler(GlobalState_ExecutionStatusChanged);
                    }
                    _isSubscribing = false;
                }
            }
            catch (Exception)
            {

            }
        }

        void ITpsViewSetup.Uninstall()
	    {
	    }

		/// <summary>
		/// Returns false and keeps no install data.
		/// </summary>
		bool ITpsViewSetup.Install(object sender, object data)
		{
	        return false;
		}

		/// <summary>
		/// Activation needs no work, because the system events keep the screen state current.
		/// </summary>
		void ITpsViewActivation.Deactivate()
		{
		}

		void ITpsViewActivation.Activate()
		{
		}

        /// <summary>
        /// Runs on the UI thread through _ixdalinSystem_TimerConnectionStatusChanged. comFail opens
        /// a Yes/No box and startupFail an OK-only box, and each sets the flag before showing it.
        /// Example: a comFail status while no box is open sets the flag, shows the question, and
        /// ComFail_Callback handles the answer.
        /// </summary>
        private void _ConnectionUpdate()
        {
            // Clears a wait cursor that a retry in ComFail_Callback may have set.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            try
            {
                // No box appears once the system is terminating or terminated, or while one is
                // already open.
                if (!_ixdalinSystem.WaitingToTerminate && !_ixdalinSystem.Terminated && !_messageboxVisible)
                {
                    if (_ixdalinSystem.TimerStatus == TimerStatus.comFail)
                    {
                        _messageboxVisible = true;
                        GTPUMessageBox.Show(
                            this,
                            new MessageBoxEventHandler(ComFail_Callback),
                            _tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_TIMERCOMFAIL"),
                            _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"),
                            MessageBoxIcon.Question,
                            MessageBoxButtons.YesNo);
                    }
                    if (_ixdalinSystem.TimerStatus == TimerStatus.startupFail)
                    {
                        _messageboxVisible = true;
                        GTPUMessageBox.Show(
                                  this,
                                  new MessageBoxEventHandler(ComFail_Callback),
                                  _tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_CONNECTIONPROBLEM"),
                                  _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"),
                                  MessageBoxIcon.Error,
                                  MessageBoxButtons.OK);
                    }
                }
                // Buttons are refreshed for every status, whether or not a box was shown;
                // exceptions are swallowed.
                SetViewButtonsStatus();
            }
            catch (Exception)
            {
            }
        }

        //Sets the status on the widgets available at GTPU welcome page
        private void SetViewButtonsStatus()
        {
            // The caption is rebuilt on every refresh, so it follows the timer type the system
            // reports at that moment.
            Text = _tpsRm.GetString("BOSCHDSK_TXT_CAPTION") + " " + _ixdalinSystem.TimerType;
            // Any status other than ready (unknown, startupFail, comFail) disables all four
            // buttons, gives them disabled images and greys their labels.
            if (_ixdalinSystem.TimerStatus != TimerStatus.ready)
            {
                _lblCommunication.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_COMMUNICATIONNOTOK");
                _lblCommunication.ForeColor = System.Drawing.Color.Red;
                
                _picPreWarning.UpImage = _tpsRm.GetImage("PreWarning_disabled72.png");
                _picPreWarning.DownImage = _tpsRm.GetImage("PreWarning_disabled72.png");
                _picPreWarning.Enabled = false;
                _picPreWarning.ForeColor = System.Drawing.Color.Gray;
                _lblPreWarning.ForeColor = System.Drawing.Color.Gray;

                _picWeldFault.UpImage = _tpsRm.GetImage("WeldFault_disabled72.png");
                _picWeldFault.DownImage = _tpsRm.GetImage("WeldFault_disabled72.png");
                _picWeldFault.Enabled = false;
                _picWeldFault.ForeColor = System.Drawing.Color.Gray;
                _lblWeldFault.ForeColor = System.Drawing.Color.Gray;

                _picLastWeld.UpImage = _tpsRm.GetImage("LastWeld_disabled72.png");
                _picLastWeld.DownImage = _tpsRm.GetImage("LastWeld_disabled72.png");
                _picLastWeld.Enabled = false;
                _picLastWeld.ForeColor = System.Drawing.Color.Gray;
                _lblLastWeld.ForeColor = System.Drawing.Color.Gray;

                _picWeldParam.UpImage = _tpsRm.GetImage("WeldParam_disabled72.png");
                _picWeldParam.DownImage = _tpsRm.GetImage("WeldParam_disabled72.png");
                _picWeldParam.Enabled = false;
                _picWeldParam.ForeColor = System.Drawing.Color.Gray;
                _lblWeldParam.ForeColor = System.Drawing.Color.Gray;
            }
            else
            {
                _lblCommunication.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_COMMUNICATIONOK");
                _lblCommunication.ForeColor = System.Drawing.Color.Green;
                Cursor.Current = Cursors.Default;
                // With communication ok, the weld parameter button stays locked in Auto mode or
                // while a program executes. For example, Manual mode and no execution enables it.
                // The other three buttons are always enabled once the status is ready.
                if ((_opMode == CtrlOperatingMode.Auto) || (_isExecuting))
                {
                    _picWeldParam.UpImage = _tpsRm.GetImage("WeldParam_disabled72.png");
                    _picWeldParam.DownImage = _tpsRm.GetImage("WeldParam_disabled72.png");
                    _picWeldParam.Enabled = false;
                    _picWeldParam.ForeColor = System.Drawing.Color.Gray;
                    _lblWeldParam.ForeColor = System.Drawing.Color.Gray;
                }
                else
                {
                    _picWeldParam.UpImage = _tpsRm.GetImage("WeldParam_up72.png");
                    _picWeldParam.DownImage = _tpsRm.GetImage("WeldParam_dn72.png");
                    _picWeldParam.Enabled = true;
                    _picWeldParam.ForeColor = System.Drawing.Color.Black;
                    _lblWeldParam.ForeColor = System.Drawing.Color.Black;
                }

                _picPreWarning.UpImage = _tpsRm.GetImage("PreWarning_up72.png");
                _picPreWarning.DownImage = _tpsRm.GetImage("PreWarning_dn72.png");
                _picPreWarning.Enabled = true;
                _picPreWarning.ForeColor = System.Drawing.Color.Black;
                _lblPreWarning.ForeColor = System.Drawing.Color.Black;

                _picWeldFault.UpImage = _tpsRm.GetImage("WeldFault_up72.png");
                _picWeldFault.DownImage = _tpsRm.GetImage("WeldFault_dn72.png");
                _picWeldFault.Enabled = true;
                _picWeldFault.ForeColor = System.Drawing.Color.Black;
                _lblWeldFault.ForeColor = System.Drawing.Color.Black;

                _picLastWeld.UpImage = _tpsRm.GetImage("LastWeld_up72.png");
                _picLastWeld.DownImage = _tpsRm.GetImage("LastWeld_dn72.png");
                _picLastWeld.Enabled = true;
                _picLastWeld.ForeColor = System.Drawing.Color.Black;
                _lblLastWeld.ForeColor = System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Shared click handler for the four buttons; the view to open is chosen by comparing
        /// sender with each button.
        /// </summary>
        private void WeldTimerDesktopClicked(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor shows while the view is built; the finally block restores it
                // even when creation throws.
                Cursor.Current = Cursors.WaitCursor;

                if (sender == _picWeldFault)
                {
                    if (_weldFault != null)
                    {
                        _weldFault.Dispose();
                        _weldFault = null;
                    }

                    // The new view gets OnIxdalinDialogClosing and the flag is set before ShowMe,
                    // so closing it refreshes the buttons.
                    _weldFault = new IxdalinViewWeldFault(_ixdalinSystem, _tpsRm);
                    _weldFault.Closing += new CancelEventHandler(OnIxdalinDialogClosing);
                    _isSubscribingDialogClosing = true;
                    _weldFault.ShowMe(this);
                }
                else if (sender == _picPreWarning)
                {

                    if (_preWarning != null)
                    {
                        _preWarning.Dispose();
                        _preWarning = null;
                    }

                    // The pre-warning view receives the operating mode as it stands at the click;
                    // later mode changes are not passed to it from here.
                    _preWarning = new IxdalinViewPreWarning(_ixdalinSystem, _tpsRm, _opMode);
                    _preWarning.Closing += new CancelEventHandler(OnIxdalinDialogClosing);
                    _isSubscribingDialogClosing = true;
                    _preWarning.ShowMe(this);
                }
                else if (sender == _picLastWeld)
                {
                
                    if (_lastWeld != null)
                    {
                        _lastWeld.Dispose();
                        _lastWeld = null;
                    }

                    _lastWeld = new IxdalinViewLastWeld(_ixdalinSystem, _tpsRm);
                    _lastWeld.Closing += new CancelEventHandler(OnIxdalinDialogClosing);
                    _isSubscribingDialogClosing = true;
                    _lastWeld.ShowMe(this);
                }
                else if (sender == _picWeldParam)
                {
                    if (_weldParam != null)
                    {
                        _weldParam.Dispose();
                        _weldParam = null;
                    }
                    _weldParam = new IxdalinViewWeldParameters(_ixdalinSystem, _tpsRm, _opMode);
                    _weldParam.Closing += new CancelEventHandler(OnIxdalinDialogClosing);
                    _isSubscribingDialogClosing = true;
                    _weldParam.ShowMe(this);
                }
            }
            catch (Exception) 
            {

            }
            finally
            {
                Cursor.Current = Cursors.Default; 
            }
        }

        /// <summary>
        /// Handles Closing for any of the four views. The handler is detached before CloseMe, so it
        /// cannot run again for the same dialog. The dialog is then disposed and the buttons are
        /// refreshed. Exceptions are swallowed.
        /// </summary>
        private void OnIxdalinDialogClosing(object sender, CancelEventArgs args)
        {
            try
            {
                if ((GTPUMasterDialog)sender != null)
                {
                    GTPUMasterDialog dialog = (GTPUMasterDialog)sender;
                    dialog.Closing -= new CancelEventHandler(OnIxdalinDialogClosing);
                    _isSubscribingDialogClosing = false;
                    dialog.CloseMe();
                    if (dialog != null)
                    {
                        dialog.Dispose();
                        dialog = null;
                    }
                    SetViewButtonsStatus();
                }
            }
            catch (Exception) 
            {

            }
        }

      /// <summary>
      /// Runs once on init completion: it updates the caption with the timer type now known and
      /// then removes itself.
      /// </summary>
      private void _ixdalinSystem_IxdalinSystemInitDone(object sender, EventArgs e)
      {
         Text = _tpsRm.GetString("BOSCHDSK_TXT_CAPTION") + " " + _ixdalinSystem.TimerType;
         _ixdalinSystem.IxdalinSystemInitDone -= new EventHandler(this._ixdalinSystem_IxdalinSystemInitDone);
      }
         
      /// <summary>
      /// Yes asks the system to set up the timer connection again. No closes at most one open view,
      /// terminates the Ixdalin system and closes this screen. With the OK-only start-up box, neither
      /// branch runs and only the visibility flag is cleared.
      /// </summary>
      private void ComFail_Callback(object sender, MessageBoxEventArgs e)
      {
        if (e.DialogResult == DialogResult.Yes)
            {
                // The wait cursor is set only when retrying after a comFail; _ConnectionUpdate
                // resets it on the next status event.
                if (_ixdalinSystem.TimerStatus == TimerStatus.comFail)
                {
                    Cursor.Current = Cursors.WaitCursor;
                }                
                    // Asks the system to set up the timer connection again; the result arrives
                    // later through TimerConnectionStatusChanged.
                    _ixdalinSystem.RequestTimerInitObject();
                    SetViewButtonsStatus();
            }
            else if (e.DialogResult == DialogResult.No)
            {
                // Only the first non-null view in this order is closed: weld parameters, last
                // weld, pre-warning.
                if (_weldParam != null)
                {
                    _weldParam.CloseMe();
                }
                else if (_lastWeld != null)
                {
                    _lastWeld.CloseMe();
                }
                else if (_preWarning != null)
                {
                    _preWarning.CloseMe();
                }
                // The system is terminated before the screen closes, so a later _ConnectionUpdate
                // sees Terminated and shows no box.
                _ixdalinSystem.Terminate();
                CloseMe();
            }
            // The flag is cleared for every answer, including the OK of the start-up box.
            _messageboxVisible = false;
        }

        /// <summary>
        /// Runs after any start-up error box is closed. It covers a 640 by 390 area with a white
        /// panel holding the error label, brought to front over any controls already built.
        /// </summary>
        private void StartUpFailure(object sender, MessageBoxEventArgs e)
        {
            Label introLabel = new Label();
            introLabel.Size = new Size(540, 240);
            introLabel.BackColor = Color.LightSteelBlue;
            introLabel.Location = new Point(50, 50);
            introLabel.Font = TpsFont.Font16b;
            // _tpsRm can be null here when the resource dll failed to load, so the label text is
            // left empty.
            introLabel.Text = (_tpsRm == null) ? "" : _tpsRm.GetString("BOSCHEXE_TXT_UNABLETOCREATE");
            introLabel.TextAlign = ContentAlignment.TopCenter;

            _introPanel = new Panel();
            _introPanel.Size = new Size(640, 390);
            _introPanel.Location = new Point(0, 0);
            _introPanel.BackColor = Color.White;
            _introPanel.Controls.Add(introLabel);

            Controls.Add(_introPanel);
            _introPanel.BringToFront();
        }

        /// <summary>
        /// The mode is stored on the thread that raised the event, and the button refresh is queued
        /// to the UI thread when needed.
        /// </summary>
        private void on_GlobalState_OperatingModeChanged(object sender, EventArgs e)
        {
                _opMode = _ixdalinSystem.GlobalState.OperatingMode;
                if (InvokeRequired)
                {
                    BeginInvoke(new _emptyDelegate(SetViewButtonsStatus));
                }
                else
                {
                    SetViewButtonsStatus();
                }
        }

        /// <summary>
        /// Works like the mode handler: the new execution state is stored, then the buttons are
        /// refreshed on the UI thread.
        /// </summary>
        private void GlobalState_ExecutionStatusChanged(object sender, EventArgs e)
        {
            _isExecuting = _ixdalinSystem.GlobalState.IsExecuting;
            if (InvokeRequired)
            {
                BeginInvoke(new _emptyDelegate(SetViewButtonsStatus));
            }
            else
            {
                SetViewButtonsStatus();
            }
        }
        
        /// <summary>
        /// BeginInvoke queues _ConnectionUpdate without waiting, so the raising thread is not
        /// blocked by a message box.
        /// </summary>
        private void _ixdalinSystem_TimerConnectionStatusChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new _emptyDelegate(_ConnectionUpdate));
            }
            else
            {
                _ConnectionUpdate();
            }
        }
    }
}
