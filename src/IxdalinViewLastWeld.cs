/*
 * Shows the last weld record of a weld timer in a teach-pendant dialog. The constructor builds the
 * controls, attaches ParamReader_loadedObj to the system's loadedObj event and then asks the
 * system for the last-weld object. When object 1005 arrives, the handler moves to the UI thread,
 * and LastWeldUpdate reads fixed byte positions of its telegram into the value labels. With more
 * than one weld timer, a Timer menu lets the user pick one; a new pick is stored in the system,
 * shown in the caption and answered by fresh object requests. Dispose sends two object requests
 * with 0, detaches the handler and disposes the labels.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Controls;
using MainMenu = ABB.Robotics.Tps.Windows.Forms.MainMenu;
using MenuItem = ABB.Robotics.Tps.Windows.Forms.MenuItem;


namespace ABB.Robotics.Processes.Ixdalin
{
	/// <summary>
	/// Summary description for IxdalinViewLastWeld.
	/// </summary>
	public class IxdalinViewLastWeld : GTPUMasterDialog
	{

		#region Fields

		/// <summary>
		/// Supplies every localized caption, menu text and message-box text; it must be set before
		/// MyInitializeComponent runs.
		/// </summary>
		private global::ABB.Robotics.Tps.Resources.TpsResourceManager _tpsRm;
		/// <summary>
		/// Shared system object that provides the timer count, timer type, parameter reader, object
		/// requests and the loadedObj event.
		/// </summary>
		private IxdalinSystem _ixdalinSystem;
		private WeldParamStruct _weldparamStruct;

		/// <summary>
		/// Value labels that LastWeldUpdate rewrites each time object 1005 is loaded; they start
		/// with empty text.
		/// </summary>
		Label _tbDateTime;
		Label _tbWear;
		Label _tbProgNumber;
		Label _tbSpotName;
		Label _tbWeld1Current;
		Label _tbWeld2Current; 
		Label _tbWeld3Current; 
		Label _tbWeld1ActVal; 
		Label _tbWeld2ActVal; 
		Label _tbWeld3ActVal; 
		Label _tbStandardCurrent; 
		Label _tbStandardActVal; 
		Label _tbWeld1AveragePHA; 
		Label _tbWeld2AveragePHA;
		Label _tbWeld3AveragePHA;
		Label _environment; 
		Label _weld2;

		/// <summary>
		/// Caption labels whose text comes from the resource manager once, at build time.
		/// </summary>
		Label _lblDateTime;
		Label _lbWear;
		Label _lblProgNumber;
		Label _lblSpotName;
		Label _lblStandard;
		Label _lblWeld1Current;
		Label _lblWeld2Current; 
		Label _lblWeld3Current; 
		/// <summary>
		/// Unit labels beside the value columns. The Unit1 labels of the weld rows get
		/// ParamReader.Unit(3), and the Unit2 labels of those rows get "%".
		/// </summary>
		Label _lbUnit1Std; 
		Label _lbUnit1Weld1;
		Label _lbUnit1Weld2;
		Label _lbUnit1Weld3;
		Label _lbUnit2Std; 
		Label _lbUnit2Weld1;
		Label _lbUnit2Weld2;
		Label _lbUnit2Weld3;
		
		Label _lbReference; 
		Label _lbActValue; 
		Label _lbAveragePHA; 
		Label _lbCurrent;
	
		/// <summary>
		/// The status box holds program, spot name, date and wear; the values box holds the
		/// current, actual-value and PHA rows.
		/// </summary>
		private TpsCtrlGroupBox _grbWeldStatus; 
		private TpsCtrlGroupBox _grbWeldValues;
		
		private MainMenu _mainMenu; 
		private MenuItem _tiView; 
		/// <summary>
		/// Timer items 2 to 4 are created only when NoOfWeldTimers exceeds 1, 2 or 3, so they stay
		/// null otherwise and are null-checked before use.
		/// </summary>
		private MenuItem _timer1; 
		private MenuItem _timer2; 
		private MenuItem _timer3; 
		private MenuItem _timer4;

		/// <summary>
		/// One-based number of the timer this dialog shows, taken from the system's UITimerNum at
		/// construction and changed by the Timer menu.
		/// </summary>
		private int _timerNum;	
		/// <summary>
		/// Static, so every instance of this dialog shares it; it holds the text of the checked
		/// timer item and is appended to the caption.
		/// </summary>
		private static string _selectedTimer;

		/// <summary>
		/// Set while ParamReader_loadedObj is attached, so Subscribe and UnSubscribe each act at
		/// most once per state.
		/// </summary>
		private bool _isSubscribing;
        
        #endregion 

        #region Constructors (1)

		/// <summary>
		/// Creates a new instance of the IxdalinViewLastWeld class.
		/// </summary>
		public IxdalinViewLastWeld(IxdalinSystem ixdalinSys, TpsResourceManager tpsRM)
		{
            // Both fields are read by MyInitializeComponent, so they are assigned first.
            _tpsRm = tpsRM;
            _ixdalinSystem = ixdalinSys;
 
            // Must be set before MyInitializeComponent, whose switch checks the matching timer
            // item.
            _timerNum = _ixdalinSystem.UITimerNum;

            this.MyInitializeComponent();

            // The handler is attached before the request below, so a reply raised through
            // loadedObj finds this dialog listening.
            this.Subscribe();

            // Starts the first load; the labels stay empty until object 1005 comes back through
            // loadedObj.
            _ixdalinSystem.RequestTimerLastWeldObject();
		}

        #endregion 

        #region Destructors (1)

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // Any exception during teardown, including from base.Dispose, is only written to the
            // debug output.
            try
            {
                // Skips all work when the form is already disposed, so a second call does nothing.
                if (!this.IsDisposed) //CAA 3.0
                {
                    if (disposing)
                    {
                        // These requests go out before the handler is detached; both pass 0 as the
                        // second argument.
                        _ixdalinSystem.RequestSpecificObject(1013, 0);
                        _ixdalinSystem.RequestSpecificObject(1110, 0);  //BC5-2329

                        // Detaches from loadedObj so a later load no longer calls LastWeldUpdate
                        // on this disposed form.
                        this.UnSubscribe();

                        #region Disp_Content
                        // Each label is disposed and its field set to null; the null checks let
                        // the block run over fields that are already cleared.
                        if (_lblDateTime != null)
                        {
                            _lblDateTime.Dispose();
                            _lblDateTime = null;
                        }
                        if (_lbWear != null)
                        {
                            _lbWear.Dispose();
                            _lbWear = null;
                        }
                        if (_lblSpotName != null)
                        {
                            _lblSpotName.Dispose();
                            _lblSpotName = null;
                        }
                        if (_lblProgNumber != null)
                        {
                            _lblProgNumber.Dispose();
                            _lblProgNumber = null;
                        }
                        if (_lblWeld1Current != null)
                        {
                            _lblWeld1Current.Dispose();
                            _lblWeld1Current = null;
                        }
                        if (_lblWeld2Current != null)
                        {
                            _lblWeld2Current.Dispose();
                            _lblWeld2Current = null;
                        }
                        if (_lblWeld3Current != null)
                        {
                            _lblWeld3Current.Dispose();
                            _lblWeld3Current = null;
                        }
                        if (_lblStandard != null)
                        {
                            _lblStandard.Dispose();
                            _lblStandard = null;
                        }

                        if (_lbUnit1Std != null)
                        {
                            _lbUnit1Std.Dispose();
                            _lbUnit1Std = null;
                        }
                        if (_lbUnit1Weld1 != null)
                        {
                            _lbUnit1Weld1.Dispose();
                            _lbUnit1Weld1 = null;
                        }
                        if (_lbUnit1Weld2 != null)
                        {
                            _lbUnit1Weld2.Dispose();
                            _lbUnit1Weld2 = null;
                        }
                        if (_lbUnit1Weld3 != null)
                        {
                            _lbUnit1Weld3.Dispose();
                            _lbUnit1Weld3 = null;
                        }

                        if (_lbUnit2Std != null)
                        {
                            _lbUnit2Std.Dispose();
                            _lbUnit2Std = null;
                        }
                        if (_lbUnit2Weld1 != null)
                        {
                            _lbUnit2Weld1.Dispose();
                            _lbUnit2Weld1 = null;
                        }
                        if (_lbUnit2Weld2 != null)
                        {
                            _lbUnit2Weld2.Dispose();
                            _lbUnit2Weld2 = null;
                        }
                        if (_lbUnit2Weld3 != null)
                        {
                            _lbUnit2Weld3.Dispose();
                            _lbUnit2Weld3 = null;
                        }
                        if (_lbReference != null)
                        {
                            _lbReference.Dispose();
                            _lbReference = null;
                        }
                        if (_lbActValue != null)
                        {
                            _lbActValue.Dispose();
                            _lbActValue = null;
                        }
                        if (_lbAveragePHA != null)
                        {
                            _lbAveragePHA.Dispose();
                            _lbAveragePHA = null;
                        }
                        if (_lbCurrent != null)
                        {
                            _lbCurrent.Dispose();
                            _lbCurrent = null;
                        }
                        if (_tbDateTime != null)
                        {
                            _tbDateTime.Dispose();
                            _tbDateTime = null;
                        }

                        if (_tbWear != null)
                        {
                            _tbWear.Dispose();
                            _tbWear = null;
                        }
                        if (_tbProgNumber != null)
                        {
                            _tbProgNumber.Dispose();
                            _tbProgNumber = null;
                        }
                        if (_tbSpotName != null)
                        {
                            _tbSpotName.Dispose();
                            _tbSpotName = null;
                        }
                        if (_tbWeld1Current != null)
                        {
                            _tbWeld1Current.Dispose();
                            _tbWeld1Current = null;
                        }
                        if (_tbWeld2Current != null)
                        {
                            _tbWeld2Current.Dispose();
                            _tbWeld2Current = null;
                        }
                        if (_tbWeld3Current != null)
                        {
                            _tbWeld3Current.Dispose();
                            _tbWeld3Current = null;
                        }
                        if (_tbWeld1ActVal != null)
                        {
                            _tbWeld1ActVal.Dispose();
                            _tbWeld1ActVal = null;
                        }
                        if (_tbWeld2ActVal != null)
                        {
                            _tbWeld2ActVal.Dispose();
                            _tbWeld2ActVal = null;
                        }
                        if (_tbWeld3ActVal != null)
                        {
                            _tbWeld3ActVal.Dispose();
                            _tbWeld3ActVal = null;
                        }
                        if (_tbStandardCurrent != null)
                        {
                            _tbStandardCurrent.Dispose();
                            _tbStandardCurrent = null;
                        }
                        if (_tbStandardActVal != null)
                        {
                            _tbStandardActVal.Dispose();
                            _tbStandardActVal = null;
                        }
                        if (_tbWeld1AveragePHA != null)
                        {
                            _tbWeld1AveragePHA.Dispose();
                            _tbWeld1AveragePHA = null;
                        }
                        if (_tbWeld2AveragePHA != null)
                        {
                            _tbWeld2AveragePHA.Dispose();
                            _tbWeld2AveragePHA = null;
                        }
                        if (_tbWeld3AveragePHA != null)
                        {
                            _tbWeld3AveragePHA.Dispose();
                            _tbWeld3AveragePHA = null;
                        }

                        #endregion
                    }
                }
                // Called for both the managed and the finalizer path, after the local cleanup.
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Debug.WriteLine("+++++IxdalinViewLastWeld.Dispose exception" + e.Message);
            }
        }	

        #endregion 

        #region Methods (6) 
		/// <summary>
		/// Creates the Gui.
		/// </summary>
		private void MyInitializeComponent()
		{
            _weldparamStruct = new WeldParamStruct();

            this._tbDateTime = new Label();
            this._tbWear = new Label();
            this._tbProgNumber = new Label();
            this._tbSpotName = new Label();
            this._tbWeld1Current = new Label();
            this._tbWeld2Current = new Label();
            this._tbWeld3Current = new Label();
            this._tbWeld1ActVal = new Label();
            this._tbWeld2ActVal = new Label();
            this._tbWeld3ActVal = new Label();
            this._tbStandardCurrent = new Label();
            this._tbStandardActVal = new Label();
            this._tbWeld1AveragePHA = new Label();
            this._tbWeld2AveragePHA = new Label();
            this._tbWeld3AveragePHA = new Label();


            this._environment = new Label();
            this._weld2 = new Label();

            this._lblDateTime = new Label();
            this._lbWear = new Label();
            this._lblProgNumber = new Label();
            this._lblSpotName = new Label();
            this._lblWeld1Current = new Label();
            this._lblWeld2Current = new Label();
            this._lblWeld3Current = new Label();
            this._lblStandard = new Label();

            this._lbUnit1Std = new Label();
            this._lbUnit1Weld1 = new Label();
            this._lbUnit1Weld2 = new Label();
            this._lbUnit1Weld3 = new Label();
            this._lbUnit2Std = new Label();
            this._lbUnit2Weld1 = new Label();
            this._lbUnit2Weld2 = new Label();
            this._lbUnit2Weld3 = new Label();

            this._lbReference = new Label();
            this._lbActValue = new Label();
            this._lbAveragePHA = new Label();
            this._lbCurrent = new Label();
            this._grbWeldStatus = new ABB.Robotics.Tps.Controls.TpsCtrlGroupBox();
            this._grbWeldValues = new ABB.Robotics.Tps.Controls.TpsCtrlGroupBox();

            this._environment.Location = new System.Drawing.Point(15, 2);
            this._environment.Size = new System.Drawing.Size(110, 20);
            this._weld2.Location = new System.Drawing.Point(15, 2);
            this._weld2.Size = new System.Drawing.Size(110, 20);

            // _tbDateTime
            // 
            this._tbDateTime.Location = new System.Drawing.Point(180, 51);
            this._tbDateTime.Size = new System.Drawing.Size(160, 20);
            this._tbDateTime.Text = "";

            // _tbWear
            // 
            this._tbWear.Location = new System.Drawing.Point(180, 76);
            this._tbWear.Size = new System.Drawing.Size(88, 20);
            this._tbWear.Text = "";

            // _tbProgNumber
            // 
            this._tbProgNumber.Location = new System.Drawing.Point(180, 27);
            this._tbProgNumber.Size = new System.Drawing.Size(88, 20);
            this._tbProgNumber.Text = "";

            // _tbSpotName
            // 
            this._tbSpotName.Location = new System.Drawing.Point(425, 27);
            this._tbSpotName.Size = new System.Drawing.Size(88, 20);
            this._tbSpotName.Text = "";

            // _lblDateTime
            // 
            this._lblDateTime.Location = new System.Drawing.Point(24, 51);
            this._lblDateTime.Size = new System.Drawing.Size(90, 16);
            this._lblDateTime.Font = TpsFont.Font10b;
            this._lblDateTime.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_DATETIME");


            // _lbWear
            // 
            this._lbWear.Location = new System.Drawing.Point(24, 76);
            this._lbWear.Size = new System.Drawing.Size(80, 16);
            this._lbWear.Font = TpsFont.Font10b;
            this._lbWear.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_WEAR");


            // _lblProgNumber
            // 
            this._lblProgNumber.Location = new System.Drawing.Point(24, 27);
            this._lblProgNumber.Size = new System.Drawing.Size(130, 16);
            this._lblProgNumber.Font = TpsFont.Font10b;
            this._lblProgNumber.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_PROGRAM");


            // _lblSpotName
            // 
            this._lblSpotName.Location = new System.Drawing.Point(330, 27);
            this._lblSpotName.Size = new System.Drawing.Size(85, 16);
            this._lblSpotName.Font = TpsFont.Font10b;
            this._lblSpotName.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_SPOTNAME");


            // _lbCurrent
            // 
            this._lbCurrent.Location = new System.Drawing.Point(280, 15);
            this._lbCurrent.Size = new System.Drawing.Size(100, 16);
            this._lbCurrent.Font = TpsFont.Font10b;
            this._lbCurrent.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._lbCurrent.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_CURRENT");


            // _lbReference
            //
            this._lbReference.Location = new System.Drawing.Point(170, 35);
            this._lbReference.Size = new System.Drawing.Size(100, 16);
            this._lbReference.Font = TpsFont.Font10b;
            this._lbReference.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._lbReference.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_REFERENCE");


            // _lbActValue
            //
            this._lbActValue.Location = new System.Drawing.Point(265, 35);
            this._lbActValue.Size = new System.Drawing.Size(100, 16);
            this._lbActValue.Font = TpsFont.Font10b;
            this._lbActValue.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this._lbActValue.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_ACTUALVALUE");


            // _lbAveragePHA
            // 
            this._lbAveragePHA.Location = new System.Drawing.Point(400, 35);
            this._lbAveragePHA.Size = new System.Drawing.Size(100, 16);
            this._lbAveragePHA.Font = TpsFont.Font10b;
            this._lbAveragePHA.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_AVERAGEPHA");

            // _lblStandard
            // 
            this._lblStandard.Location = new System.Drawing.Point(24, 60);
            this._lblStandard.Size = new System.Drawing.Size(110, 16);
            this._lblStandard.Font = TpsFont.Font10b;
            this._lblStandard.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_STANDARD");


            // _lblWeld1Current
            // 
            this._lblWeld1Current.Location = new System.Drawing.Point(24, 85);
            this._lblWeld1Current.Size = new System.Drawing.Size(130, 16);
            this._lblWeld1Current.Font = TpsFont.Font10b;
            this._lblWeld1Current.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_WELD1");


            // _lblWeld2Current
            // 
            this._lblWeld2Current.Location = new System.Drawing.Point(24, 110);
            this._lblWeld2Current.Size = new System.Drawing.Size(130, 16);
            this._lblWeld2Current.Font = TpsFont.Font10b;
            this._lblWeld2Current.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_WELD2");


            // _lblWeld3Current
            // 
            this._lblWeld3Current.Location = new System.Drawing.Point(24, 135);
            this._lblWeld3Current.Size = new System.Drawing.Size(130, 16);
            this._lblWeld3Current.Font = TpsFont.Font10b;
            this._lblWeld3Current.Text = _tpsRm.GetString("OPTBOSCH_LASTWELD_LBL_WELD3");


            this._grbWeldValues.Controls.Add(this._tbStandardCurrent);
            this._grbWeldValues.Controls.Add(this._lblStandard);
            this._grbWeldValues.Controls.Add(this._tbStandardActVal);
            this._grbWeldValues.Controls.Add(this._tbWeld1Current);
            this._grbWeldValues.Controls.Add(this._lblWeld1Current);
            this._grbWeldValues.Controls.Add(this._tbWeld2Current);
            this._grbWeldValues.Controls.Add(this._lblWeld2Current);
            this._grbWeldValues.Controls.Add(this._tbWeld3Current);
            this._grbWeldValues.Controls.Add(this._lblWeld3Current);
            this._grbWeldValues.Controls.Add(this._tbWeld1ActVal);
            this._grbWeldValues.Controls.Add(this._tbWeld2ActVal);
            this._grbWeldValues.Controls.Add(this._tbWeld3ActVal);

            this._grbWeldValues.Controls.Add(this._lbUnit1Std);
            this._grbWeldValues.Controls.Add(this._lbUnit1Weld1);
            this._grbWeldValues.Controls.Add(this._lbUnit1Weld2);
            this._grbWeldValues.Controls.Add(this._lbUnit1Weld3);
            this._grbWeldValues.Controls.Add(this._tbWeld1AveragePHA);
            this._grbWeldValues.Controls.Add(this._tbWeld2AveragePHA);
            this._grbWeldValues.Controls.Add(this._tbWeld3AveragePHA);
            this._grbWeldValues.Controls.Add(this._lbUnit2Std);
            this._grbWeldValues.Controls.Add(this._lbUnit2Weld1);
            this._grbWeldValues.Controls.Add(this._lbUnit2Weld2);
            this._grbWeldValues.Controls.Add(this._lbUnit2Weld3);
            
            this._grbWeldValues.Controls.Add(this._lbReference);
            this._grbWeldValues.Controls.Add(this._lbActValue);
            this._grbWeldValues.Controls.Add(this._lbAveragePHA);
            this._grbWeldValues.Controls.Add(this._lbCurrent);
            this._grbWeldValues.Location = new System.Drawing.Point(10, 115);
            this._grbWeldValues.Size = new System.Drawing.Size(570, 170);

            //
            // _tbStandardCurrent
            //
            this._tbStandardCurrent.Location = new System.Drawing.Point(180, 57);
            this._tbStandardCurrent.Size = new System.Drawing.Size(88, 20);
            this._tbStandardCurrent.Text = "";

            //
            // _tbStandardActVal
            //
            this._tbStandardActVal.Location = new System.Drawing.Point(275, 57);
            this._tbStandardActVal.Size = new System.Drawing.Size(88, 20);
            this._tbStandardActVal.Text = "";

            //
            //all the five labels have been added for supporting the extended units
            //
            this._lbUnit1Std.Location = new System.Drawing.Point(370, 57);
            this._lbUnit1Std.Size = new System.Drawing.Size(40, 20);

            this._lbUnit2Std.Location = new System.Drawing.Point(490, 57);
            this._lbUnit2Std.Size = new System.Drawing.Size(60, 20);

            //
            // _tbWeld1Current
            //
            this._tbWeld1Current.Location = new System.Drawing.Point(180, 85);
            this._tbWeld1Current.Size = new System.Drawing.Size(88, 20);
            this._tbWeld1Current.Text = "";

            //
            // _tbWeld1ActVal
            //
            this._tbWeld1ActVal.Location = new System.Drawing.Point(275, 85);
            this._tbWeld1ActVal.Size = new System.Drawing.Size(88, 20);
            this._tbWeld1ActVal.Text = "";

            //
            //all the five labels have been added for supporting the extended units
            //
            this._lbUnit1Weld1.Location = new System.Drawing.Point(370, 85);
            this._lbUnit1Weld1.Size = new System.Drawing.Size(40, 20);

            if (this._ixdalinSystem.WeldTimerType == WeldTimerType.MFDC)
            {
                _lbUnit1Weld1.Text = this._ixdalinSystem.ParamReader.Unit(3);

            }
            else
            {
                _lbUnit1Weld1.Text = this._ixdalinSystem.ParamReader.Unit(3);
            }

            _tbWeld1AveragePHA.Location = new System.Drawing.Point(420, 85);
            _tbWeld1AveragePHA.Size = new System.Drawing.Size(60, 20);
            _tbWeld1AveragePHA.Text = "";

            _lbUnit2Weld1.Location = new System.Drawing.Point(490, 85);
            _lbUnit2Weld1.Size = new System.Drawing.Size(60, 20);
            _lbUnit2Weld1.Text = "%";

            // 
            // _tbWeld2Current
            // 
            this._tbWeld2Current.Location = new System.Drawing.Point(180, 110);
            this._tbWeld2Current.Size = new System.Drawing.Size(88, 20);
            this._tbWeld2Current.Text = "";

            //
            // _tbWeld2ActVal
            //
            this._tbWeld2ActVal.Location = new System.Drawing.Point(275, 110);
            this._tbWeld2ActVal.Size = new System.Drawing.Size(88, 20);
            this._tbWeld2ActVal.Text = "";

            //
            //all the five labels have been added for supporting the extended units
            //
            this._lbUnit1Weld2.Location = new System.Drawing.Point(370, 110);
            this._lbUnit1Weld2.Size = new System.Drawing.Size(40, 20);
            
            if (this._ixdalinSystem.WeldTimerType == WeldTimerType.MFDC)
            {
                _lbUnit1Weld2.Text = this._ixdalinSystem.ParamReader.Unit(3);

            }
            else
            {
                _lbUnit1Weld2.Text = this._ixdalinSystem.ParamReader.Unit(3);
            }

            this._tbWeld2AveragePHA.Location = new System.Drawing.Point(420, 110);
            this._tbWeld2AveragePHA.Size = new System.Drawing.Size(60, 20);
            this._tbWeld2AveragePHA.Text = "";

            this._lbUnit2Weld2.Location = new System.Drawing.Point(490, 110);
            this._lbUnit2Weld2.Size = new System.Drawing.Size(60, 20);
            this._lbUnit2Weld2.Text = "%";

            //
            // _tbWeld3Current
            //
            this._tbWeld3Current.Location = new System.Drawing.Point(180, 135);
            this._tbWeld3Current.Size = new System.Drawing.Size(88, 20);
            this._tbWeld3Current.Text = "";

            //
            // _tbWeld3ActVal
            //
            this._tbWeld3ActVal.Location = new System.Drawing.Point(275, 135);
            this._tbWeld3ActVal.Size = new System.Drawing.Size(88, 20);
            this._tbWeld3ActVal.Text = "";


            //
            //all the five labels have been added for supporting the extended units
            //
            this._lbUnit1Weld3.Location = new System.Drawing.Point(370, 135);
            this._lbUnit1Weld3.Size = new System.Drawing.Size(40, 20);

            if (this._ixdalinSystem.WeldTimerType == WeldTimerType.MFDC)
            {
                _lbUnit1Weld3.Text = this._ixdalinSystem.ParamReader.Unit(3);

            }
            else
            {
                _lbUnit1Weld3.Text = this._ixdalinSystem.ParamReader.Unit(3);
            }

            this._tbWeld3AveragePHA.Location = new System.Drawing.Point(420, 135);
            this._tbWeld3AveragePHA.Size = new System.Drawing.Size(60, 20);
            this._tbWeld3AveragePHA.Text = "";

            this._lbUnit2Weld3.Location = new System.Drawing.Point(490, 135);
            this._lbUnit2Weld3.Size = new System.Drawing.Size(60, 20);
            this._lbUnit2Weld3.Text = "%";

            this._grbWeldStatus.Controls.Add(this._lblDateTime);
            this._grbWeldStatus.Controls.Add(this._tbDateTime);
            this._grbWeldStatus.Controls.Add(this._lbWear);
            this._grbWeldStatus.Controls.Add(this._tbWear);
            this._grbWeldStatus.Controls.Add(this._lblProgNumber);
            this._grbWeldStatus.Controls.Add(this._tbProgNumber);
            this._grbWeldStatus.Controls.Add(this._lblSpotName);
            this._grbWeldStatus.Controls.Add(this._tbSpotName);
            this._grbWeldStatus.Location = new System.Drawing.Point(10, 2);
            this._grbWeldStatus.Size = new System.Drawing.Size(570, 110);

            _mainMenu = new MainMenu();

            int noOfWeldTimers = _ixdalinSystem.NoOfWeldTimers;
            if (noOfWeldTimers > 1)
            {
                _tiView = new MenuItem();
                _tiView.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER");
                _tiView.DockToRight = true;
                _tiView.Enabled = true;

                _mainMenu.MenuItems.Add(_tiView);

                _timer1 = new MenuItem();
                _timer1.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "1";
                _timer1.Click += new EventHandler(this._onTimer_Click);
                _timer1.DockToRight = true;
                _tiView.MenuItems.Add(_timer1);

                if (noOfWeldTimers > 1)
                {
                    _timer2 = new MenuItem();
                    _timer2.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "2";
                    _timer2.Click += new EventHandler(this._onTimer_Click);

                    _tiView.MenuItems.Add(_timer2);
                }
                if (noOfWeldTimers > 2)
                {
                    _timer3 = new MenuItem();
                    _timer3.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "3";
                    _timer3.Click += new EventHandler(this._onTimer_Click);

                    _tiView.MenuItems.Add(_timer3);
                }
                if (noOfWeldTimers > 3)
                {
                    _timer4 = new MenuItem();
                    _timer4.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "4";
                    _timer4.Click += new EventHandler(this._onTimer_Click);

                    _tiView.MenuItems.Add(_timer4);
                }
                switch (_timerNum)
                {
                    case 1:
                        _timer1.Checked = true;
                        _selectedTimer = _timer1.Text;
                        break;
                    case 2:
                        _timer2.Checked = true;
                        _selectedTimer = _timer2.Text;
                        break;
                    case 3:
                        _timer3.Checked = true;
                        _selectedTimer = _timer3.Text;
                        break;
                    case 4:
                        _timer4.Checked = true;
                        _selectedTimer = _timer4.Text;
                        break;
                    default:
                        _timer1.Checked = true;
                        _selectedTimer = _timer1.Text;
                        break;
                }
            }
            this.Menu = _mainMenu;
            
            this.Text = GetMasterDialogText();

            this.MainPanel.Controls.Add(_grbWeldStatus);
            this.MainPanel.Controls.Add(_grbWeldValues);

           
            this.CancelItemEnabled = true;
            this.CancelItem.Text =  _tpsRm.GetString("OPTBOSCH_COMMON_TXT_CLOSE");            
		}

        /// <summary>
        /// Builds the caption; with several timers and a selection it reads like "caption -
        /// Timer2", otherwise only the localized caption.
        /// </summary>
        private string GetMasterDialogText()
        {
             // With a single timer no Timer menu exists, so no timer name is added.
             int noOfWeldTimers= _ixdalinSystem.NoOfWeldTimers;
             if (noOfWeldTimers > 1)
             {
                 // A null selection passes this test and is formatted as an empty string by
                 // string.Format.
                 if (_selectedTimer != String.Empty)
                 {
                     return (string.Format("{0} {1} {2}", _tpsRm.GetString("OPTBOSCH_LASTWELD_TXT_CAPTION"), "-", _selectedTimer));
                 }
                 else
                 {
                     return (string.Format("{0}", _tpsRm.GetString("OPTBOSCH_LASTWELD_TXT_CAPTION")));
                 }
             }
             else
             {
                 return (string.Format("{0}", _tpsRm.GetString("OPTBOSCH_LASTWELD_TXT_CAPTION")));
             }
        }

        /// <summary>
        /// Attaching twice would run LastWeldUpdate twice per load, so the flag keeps it to one
        /// attachment.
        /// </summary>
        private void Subscribe()
        {
            try
            {
                if (!_isSubscribing)
                {
                    _ixdalinSystem.loadedObj += new LoadedObjEventHandler(this.ParamReader_loadedObj);
                    _isSubscribing = true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("+++++IxdalinViewLastWeld.Subscribe exception" + e.Message);
            }
        }

        /// <summary>
        /// Removing with a new delegate works because delegate equality compares the target and
        /// method, not the instance.
        /// </summary>
        private void UnSubscribe()
        {
            try
            {
                if (_isSubscribing)
                {
                    _ixdalinSystem.loadedObj -= new LoadedObjEventHandler(this.ParamReader_loadedObj);
                    _isSubscribing = false;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("+++++IxdalinViewLastWeld.UnSubscribe exception" + e.Message);
            }
        }

		/// <summary>
		/// Runs on the UI thread and fills every value label from the current telegram of object
		/// 1005.
		/// </summary>
		private void LastWeldUpdate()
		{
            try
            {
                // Every byte position below is relative to ParameterReader.OFFSET.
                int offset = ParameterReader.OFFSET;

                // A missing key or a telegram too short for a position throws and ends the update
                // in the outer catch, leaving later labels unchanged.
                byte[] telegram = _ixdalinSystem.ParamReader.AllObjects[1005].telegram;

                // Program number is a two-byte integer at position 12; BitConverter reads in the
                // machine's byte order.
                _tbProgNumber.Text = System.BitConverter.ToInt16(telegram, 12 + offset).ToString();

                int year, month, day, hour, minute, second;
                DateTime datetime;

                try
                {
                    // Year is two bytes at position 4; month, day, hour, minute and second are
                    // single bytes at positions 3, 2, 9, 8 and 11.
                    year = System.BitConverter.ToInt16(telegram, 4 + offset);

                    month = telegram[3 + offset];
                    day = telegram[2 + offset];
                    hour = telegram[9 + offset];
                    minute = telegram[8 + offset];
                    second = telegram[11 + offset];

                    // An impossible date, such as month 0 from an empty record, throws here; the
                    // inner catch keeps the old date text and lets the rest of the update go on.
                    datetime = new DateTime(year, month, day, hour, minute, second);
                    _tbDateTime.Text = datetime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch
                {
                }
                // Four-byte value at 62 divided by 10 with integer division, so 1234 shows as 123.
                _tbWear.Text = (System.BitConverter.ToInt32(telegram, 62 + offset) / 10).ToString();

                ASCIIEncoding encoding = new ASCIIEncoding();

                // All 48 bytes from position 14 are converted with no trimming, so any padding
                // bytes become part of the text.
                _tbSpotName.Text = encoding.GetString(telegram, 14 + offset, 48);

                // Weld currents are four-byte values at 82, 86 and 90, divided by 10000 with
                // truncation, so 123456789 shows as 12345.
                _tbWeld1Current.Text = (System.BitConverter.ToInt32(telegram, 82 + offset) / 10000).ToString();
                _tbWeld2Current.Text = (System.BitConverter.ToInt32(telegram, 86 + offset) / 10000).ToString();
                _tbWeld3Current.Text = (System.BitConverter.ToInt32(telegram, 90 + offset) / 10000).ToString();

                // Actual values use the same scaling from positions 98, 102 and 106.
                _tbWeld1ActVal.Text = (System.BitConverter.ToInt32(telegram, 98 + offset) / 10000).ToString();
                _tbWeld2ActVal.Text = (System.BitConverter.ToInt32(telegram, 102 + offset) / 10000).ToString();
                _tbWeld3ActVal.Text = (System.BitConverter.ToInt32(telegram, 106 + offset) / 10000).ToString();

                // PHA averages are two-byte values at 116, 118 and 120 divided by 100, so 4567
                // shows as 45.
                _tbWeld1AveragePHA.Text = (System.BitConverter.ToInt16(telegram, 116 + offset) / 100).ToString();
                _tbWeld2AveragePHA.Text = (System.BitConverter.ToInt16(telegram, 118 + offset) / 100).ToString();
                _tbWeld3AveragePHA.Text = (System.BitConverter.ToInt16(telegram, 120 + offset) / 100).ToString();
                int noOfWeldTimers = _ixdalinSystem.NoOfWeldTimers;
                // _tiView exists only when there is more than one timer, so it is touched only
                // then.
                if (noOfWeldTimers > 1)
                {
                    _tiView.Enabled = true;
                }
                this.CancelItemEnabled = true;    //BC5-2329
            }
            catch (Exception ex)
            {
                // Failures are only logged; labels set before the failure keep their new text.
                Debug.WriteLine("+++++IxdalinViewLastWeld.LastWeldUpdate exception" + ex.Message);
            }
		}

        /// <summary>
        /// Handles clicks on every timer item; it stores the new timer number and reloads data only
        /// when the number changes.
        /// </summary>
        private void _onTimer_Click(Object sender, EventArgs e)
        {
            // The previous number is kept so the reload below runs only on a real change.
            int tmpTimerNum = _timerNum;

            try
            {
                // The sender is always one of the timer items, because only they carry this
                // handler.
                if (sender == _timer1)
                    {
                        // Each branch records the item text for the caption, checks the clicked
                        // item and unchecks the rest.
                        _selectedTimer = _timer1.Text;
                        _timer1.Checked = true;
                        _timerNum = 1;						
						// The system is told the number at once, even when the same timer is
						// clicked again.
						_ixdalinSystem.SetTimerNumber(_timerNum);
                        // Items 2 to 4 may not exist, so they are unchecked only when present.
                        if (_timer2 != null)
                        _timer2.Checked = false;
                        if (_timer3 != null)
                        _timer3.Checked = false;
                        if (_timer4 != null)
                        _timer4.Checked = false;

                    }
					else if(sender == _timer2)
					{
                        _selectedTimer = _timer2.Text;
                         _timerNum = 2;						
						_ixdalinSystem.SetTimerNumber(_timerNum);
						 // Timer 1 always exists when the menu exists, so it needs no null check.
						 _timer1.Checked = false;
                        _timer2.Checked = true;
                        if (_timer3 != null)
                        _timer3.Checked = false;
                        if (_timer4 != null)
                        _timer4.Checked = false;

					}
					else if(sender == _timer3)
					{
                        _selectedTimer = _timer3.Text;
                        _timerNum = 3;
                        _ixdalinSystem.SetTimerNumber(_timerNum);
                        
                        // Timer 3 exists only with more than two timers, which implies timers 1
                        // and 2 exist, so only timer 4 is checked for null.
                        _timer1.Checked = false;
                        _timer2.Checked = false;
                        _timer3.Checked = true;

                        if (_timer4 != null)
                        _timer4.Checked = false;

					}
					else if(sender == _timer4)
					{
                        _selectedTimer = _timer4.Text;
                        _timerNum = 4;
                         _ixdalinSystem.SetTimerNumber(_timerNum);

                        // Timer 4 exists only with four or more timers, so all other items exist
                        // here.
                        _timer1.Checked = false;
                        _timer2.Checked = false;
                        _timer3.Checked = false;
                        _timer4.Checked = true;
					}

                // Clicking the already selected timer skips this block, so no new data is
                // requested.
                if (_timerNum != tmpTimerNum)
                {
                    // The number is sent to the system again, before the caption is rebuilt from
                    // the new _selectedTimer.
                    _ixdalinSystem.SetTimerNumber(_timerNum);
                    //timer number changed, update the seletced timer num on view caption
                    this.Text = GetMasterDialogText();

                    // Asks for the new timer's last-weld object, whose arrival refreshes the
                    // labels through ParamReader_loadedObj.
                    _ixdalinSystem.RequestTimerLastWeldObject();

                    _ixdalinSystem.RequestTimerInitObject();
                }
            }
            catch (Exception exp)
            {
                // Shows the exception text in the localized error message inside an OK message box
                // instead of letting it escape the click.
                GTPUMessageBox.Show(this,  null, String.Format(_tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_TIMERCHANGEERROR"), exp.ToString()), _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"), MessageBoxIcon.Error, MessageBoxButtons.OK);
            }
        }


		/// <summary>
		/// Receives every object load of the system and reacts only to object 1005.
		/// </summary>
		private void ParamReader_loadedObj(object sender, LoadedObjEventArgs e)
		{

			if(e.obj == 1005)
			{
				// The event may be raised off the UI thread; BeginInvoke queues LastWeldUpdate
				// there without waiting for it to finish.
				if (this.InvokeRequired)
				{
					BeginInvoke(new _emptyDelegate(LastWeldUpdate));
				}
				else
				{
					LastWeldUpdate();
				}
			}
		}


        #endregion 
	}
}
