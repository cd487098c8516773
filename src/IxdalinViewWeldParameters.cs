/*
 * Shows the weld parameters of the selected timer as a tree of parameter groups on the left and a
 * name/value/unit list on the right, and lets the user edit them. Activating a row opens either a
 * drop-down combo box or a numeric pad, depending on the parameter's data type, and the program
 * number, electrode number and timer are chosen from the menu. Edits go into the shared
 * ParameterReader through saveParam and reach the timer only when SaveData runs. The system's
 * loadedObj, SaveReplyRecived and Object1161Updated events refresh the list, and handlers that may
 * run off the UI thread are marshalled onto it. The field _mode tells ShowNumpad and numPad_Closed
 * which edit is open, and the pending program or electrode number and _closeView tell
 * UnsavedData_Callback what to do once the user has answered the save prompt.
 */
using ABB.Robotics.Controllers;
using ABB.Robotics.Tps.Controls;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using MenuItem = ABB.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = ABB.Robotics.Tps.Windows.Forms.MainMenu;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = ABB.Robotics.Tps.Windows.Forms.ListViewItem;
using ColumnHeader = ABB.Robotics.Tps.Windows.Forms.ColumnHeader;
using ComboBox = ABB.Robotics.Tps.Windows.Forms.ComboBox;
using TextBox = System.Windows.Forms.TextBox;
using View = System.Windows.Forms.View;

namespace ABB.Robotics.Processes.Ixdalin
{
    /// <summary>
    ///Weld parameter view pane
    /// </summary>
    public class IxdalinViewWeldParameters : IxdalinViewBaseDialog
    {
        /// <summary>
        /// Source of every caption, column header, menu text and message box string shown by this
        /// view.
        /// </summary>
        TpsResourceManager      _tpsRm;
        IxdalinSystem             _ixdalinSystem;
        /// <summary>
        /// Parameter reader taken from the system; it holds the local copy of the values, the
        /// drop-down tables, the tree structure and the dataChanged flag. _onTimer_Click fetches it
        /// again from the system after a reset.
        /// </summary>
        ParameterReader         _ixdalinParams;


        /// <summary>
        /// _miTimer is the parent submenu and exists only when NoOfWeldTimers is greater than 1.
        /// _miTimer1 to _miTimer4 are created up to the timer count, so with two timers _miTimer3
        /// and _miTimer4 stay null. That is why the click handler null-checks them.
        /// </summary>
        MenuItem _miTimer, _miTimer1, _miTimer2, _miTimer3, _miTimer4;
        MenuItem _miProgramNr;
        MenuItem _miElectrodeNr;
        TpsCtrlInfoTreeList _tpsTreeList;
        ListView _lvWeldParams;
        ColumnHeader _columnName, _columnValue, _columnUnit;
        /// <summary>
        /// Row that was last activated. ShowDropDownList uses its Bounds to place the combo box,
        /// and ShowNumpad uses its Tag to look up the parameter's limits.
        /// </summary>
        ListViewItem _active_listitem;
        MainMenu _mainMenu;
        /// <summary>
        /// Starts as NormalMode (0). Menu clicks and row activation set it, ShowNumpad lays out the
        /// pad from it, and numPad_Closed decides from it how to apply the entered value before
        /// resetting it to NormalMode.
        /// </summary>
        GuiMode _mode;
        TpsCtrlNumPadWrapper _numPad;
        TextBox _numpadTextbox;
        ComboBox _combo;
        /// <summary>
        /// One-based number of the selected timer, starting from the system's UITimerNum; it is
        /// compared with the previous value in _onTimer_Click to detect a real switch.
        /// </summary>
        int _timerNum;
        WeldTimerType _timerType;
        /// <summary>
        /// Static, so its value is shared by every instance of this view and outlives a closed
        /// view; it holds the menu text of the checked timer and is used for the caption.
        /// </summary>
        static string _selectedTimer;
        /// <summary>
        /// _closeView records that Close was pressed while data was unsaved, so the prompt callback
        /// closes the view. _readOnlyObject blocks row activation for read-only tree nodes.
        /// _valueIsChanged is set on any row activation, even without a real edit, and triggers the
        /// save prompt when the timer is switched.
        /// </summary>
        bool _closeView, _readOnlyObject, _valueIsChanged;
        /// <summary>
        /// Column widths in pixels, cast to int when they are applied. The combo box width comes
        /// from the value and unit columns: 145 + 75 - 2 = 218.
        /// </summary>
        double _weldParamNameColumWidth = 230;
        double _weldParamValueColumWidth = 145;
        double _weldParamUnitColumWidth = 75;
        /// <summary>
        /// -1 means no switch is pending. A value of 0 or more is an electrode or program number
        /// that waits for the user's answer to the unsaved-data prompt before it is applied.
        /// </summary>
        int _electrodeTempNumber = -1;
        int _programTempNumber   = -1;
        /// <summary>
        /// Display text of the regulation-mode row before the combo box changed it; it is restored
        /// into the combo box if the user declines the mode change.
        /// </summary>
        string _regulation_mode_old = "";


        /// <summary>
        /// True if the current user is allowed to modify weld parameters
        /// otherwise False
        /// </summary>
        bool _isAuthorized = true;

        #region Constructor
        /// <summary>
        /// Every exception raised during construction is caught and ignored, so an error in any
        /// step leaves the later steps undone.
        /// </summary>
        public IxdalinViewWeldParameters(IxdalinSystem ixdalinSys, TpsResourceManager tpsRM, CtrlOperatingMode opMode)
        {
            try
            {
                _tpsRm = tpsRM;
                _ixdalinSystem = ixdalinSys;
                _timerNum = _ixdalinSystem.UITimerNum;
                _timerType = _ixdalinSystem.WeldTimerType;
                _ixdalinParams = _ixdalinSystem.ParamReader;
                // The three system events are subscribed here and removed in Dispose with matching
                // handlers.
                _ixdalinSystem.loadedObj += new LoadedObjEventHandler(ParamReader_loadedObj);
                _ixdalinSystem.SaveReplyRecived += new EventHandler(_ixdalinSystem_SaveReplyRecived);
                _ixdalinSystem.Object1161Updated += new EventHandler(_ixdalinSystem_Object1161Updated);

                // In automatic mode, or while the program is executing, CloseMe is requested; the
                // rest of the constructor still runs.
                if (opMode.Equals(CtrlOperatingMode.Auto) || _ixdalinSystem.GlobalState.IsExecuting)
                    CloseMe();

                // The reader is reset before Init fills the tree list from its rootElements.
                _ixdalinParams.resetAllData();
                // InitializeComponent has to run before Init: InitCombo reads the value and unit
                // column widths of _lvWeldParams, and Init fills _tpsTreeList, and both controls
                // are created in InitializeComponent.
                InitializeComponent();
                Init();
                // Copies the system's current electrode and program numbers into the dialog's
                // display properties; UpdateGui repeats this after every change.
                ElectrodeNumber = _ixdalinSystem.ElectrodeNumber;
                ProgramNumber = _ixdalinSystem.WeldProgramNumber;

                // A temporary controller connection is opened only to ask whether the current user
                // holds the grant to modify RAPID data values, and it is disposed right away.
                Controller c       = new Controller();
                _isAuthorized      = c.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue);
                c.Dispose();
                c                  = null;
                if (!_isAuthorized)
                {
                    // User may not modify the data,
                    // so inform the user
                    GTPUMessageBox.Show(this, null, string.Format(_tpsRm.GetString("VIEWUAS_TXT_ACCDENIEDMSG")), _tpsRm.GetString("VIEWFPSYS_TXT_UASVIEWLEVEL"), MessageBoxIcon.Hand, MessageBoxButtons.OK);
                }

                // Disables the parameter list if the grant was refused, so rows cannot be
                // activated for editing.
                CheckAuthorization();             
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// The IsDisposed check makes a second call do nothing. Event handlers and the tree list
        /// are released only when disposing is true, and the base dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // A new delegate for the same method and target compares equal to the one that
                    // was added, so this removal detaches the original handler.
                    if (_combo != null)
                        _combo.SelectedIndexChanged -= new EventHandler(_combo_SelectedIndexChanged);

                    if (_ixdalinSystem != null)
                    {
                        // Detaching keeps the system's events from calling into a disposed view.
                        _ixdalinSystem.loadedObj -= new LoadedObjEventHandler(ParamReader_loadedObj);
                        _ixdalinSystem.SaveReplyRecived -= new EventHandler(_ixdalinSystem_SaveReplyRecived);
                        _ixdalinSystem.Object1161Updated -= new EventHandler(_ixdalinSystem_Object1161Updated);
                    }

                    if (_tpsTreeList != null)
                    {
                        _tpsTreeList.Dispose();
                        _tpsTreeList = null;
                    }
                }
                base.Dispose(disposing);
            }
        }
        #endregion

        /// <summary>
        /// Internal enums used to define mode of GUI
        /// </summary>  
        internal enum GuiMode
        {
            /// <summary>
            /// NormalMode is 0 and the edit modes are 10 to 12; the values are only compared, never
            /// stored.
            /// </summary>
            NormalMode, SetNumMode = 10, SetProgNrMode = 11, SetElectrNrMode = 12
        }


        #region View Initialization code

        /// <summary>
        /// Method to initialize the components of the screen
        /// </summary>
        private void InitializeComponent()
        {
            _tpsTreeList = new TpsCtrlInfoTreeList()
            {
                View = View.List,
                Name = "ViewInfoCtrlTreeList",
                Size = new Size(200, 325),
                Location = new Point(0, 0),
            };

            _tpsTreeList.ItemActivate += new EventHandler(Treelist_Click);
            _tpsTreeList.ShowSelection = true;
            _tpsTreeList.SelectionEnabledOverScrollbuttons = true;

            _lvWeldParams = new ListView()
            {
                Location = new Point(200, 0),
                Size = new Size(440, 325),
                View = View.Details,
                ShowSelection = true,
            };
            _lvWeldParams.ItemActivate += new EventHandler(ListViewWeldParams_ItemActivate);
            _lvWeldParams.ScopeChange += new EventHandler(_lvWeldParams_ScopeChange);

            _columnName = new ColumnHeader();
            _columnValue = new ColumnHeader();
            _columnUnit = new ColumnHeader();

            _columnName.Text = _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_COLHEAD_NAME");
            _columnName.Width = (int)_weldParamNameColumWidth;
            _columnValue.Text = _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_COLHEAD_VALUE");
            _columnValue.Width = (int)_weldParamValueColumWidth;
            _columnUnit.Text = _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_COLHEAD_UNIT");
            _columnUnit.Width = (int)_weldParamUnitColumWidth;

            _lvWeldParams.Columns.Add(_columnName);
            _lvWeldParams.Columns.Add(_columnValue);
            _lvWeldParams.Columns.Add(_columnUnit);


            ActionItemEnabled = true;
            ActionItem.Text = _tpsRm.GetString("COMMON_TXT_SAVE");
            ActionItem.Enabled = false;
            CancelItemEnabled = true;
            CancelItem.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_CLOSE");

            _mainMenu = new MainMenu();
            Menu = _mainMenu;
            _miProgramNr = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_PROGNR") };
            _miProgramNr.Click += new EventHandler(_miProgramNr_Click);
            _miElectrodeNr = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_EDITELECTR") };
            _miElectrodeNr.Click += new EventHandler(_miElectrNr_Click);
            int numberOfTimers = _ixdalinSystem.NoOfWeldTimers;
            if (numberOfTimers > 1)
            {
                _miTimer = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") };
                _miTimer1 = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "1" };
                _miTimer1.Click += new EventHandler(_onTimer_Click);
                _miTimer.MenuItems.Add(_miTimer1);
                if (numberOfTimers > 1)
                {
                    _miTimer2 = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "2" };
                    _miTimer2.Click += new EventHandler(_onTimer_Click);
                    _miTimer.MenuItems.Add(_miTimer2);
                }
                if (numberOfTimers > 2)
                {
                    _miTimer3 = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "3" };
                    _miTimer3.Click += new EventHandler(_onTimer_Click);
                    _miTimer.MenuItems.Add(_miTimer3);
                }
                if (numberOfTimers > 3)
                {
                    _miTimer4 = new MenuItem { Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER") + "4" };
                    _miTimer4.Click += new EventHandler(_onTimer_Click);
                    _miTimer.MenuItems.Add(_miTimer4);
                }
                switch (_timerNum)
                {
                    case 1:
                        _miTimer1.Checked = true;
                        _selectedTimer = _miTimer1.Text;
                        break;
                    case 2:
                        _miTimer2.Checked = true;
                        _selectedTimer = _miTimer2.Text;
                        break;
                    case 3:
                        _miTimer3.Checked = true;
                        _selectedTimer = _miTimer3.Text;
                        break;
                    case 4:
                        _miTimer4.Checked = true;
                        _selectedTimer = _miTimer4.Text;
                        break;
                    default:
                        _miTimer1.Checked = true;
                        _selectedTimer = _miTimer1.Text;
                        break;
                }
            }
            _mainMenu.MenuItems.Add(_miProgramNr);
            _mainMenu.MenuItems.Add(_miElectrodeNr);
            if (numberOfTimers > 1) _mainMenu.MenuItems.Add(_miTimer);
            MainPanel.Controls.Add(_lvWeldParams);
            MainPanel.Controls.Add(_tpsTreeList);

            Size = new Size(640, 390);

            Text = _tpsRm.GetString("BOSCHDSK_TXT_WELDPARAMETERS");
            Text = GetMasterDialogText();
        }
        /// <summary>
        /// Get read only content for master text box
        /// </summary>
        /// <returns></returns>
        private string GetMasterDialogText()
        {
            // With a single timer the caption is the plain title. With several timers it becomes
            // "title - Timer2" when timer 2 is checked, using the text of the checked menu item.
            if (_ixdalinSystem.NoOfWeldTimers > 1)
            {
                if (_selectedTimer != string.Empty)
                {
                    return String.Format("{0} {1} {2}",
                        _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_TXT_CAPTION"), "-", _selectedTimer);
                }
                else
                {
                    return String.Format("{0}",
                        _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_TXT_CAPTION"));
                }
            }
            else
            {
                return String.Format("{0}",
                        _tpsRm.GetString("OPTBOSCH_WELDPARAMETERS_TXT_CAPTION"));
            }
        }

        /// <summary>
        /// Method which initializes screen content when the screen is loaded
        /// </summary>
        private void Init()
        {
            // The numeric pad and combo box are created only when they do not exist yet; both
            // lists are cleared before the tree is rebuilt.
            InitNumPad();
            InitCombo();

            _lvWeldParams.Items.Clear();
            _tpsTreeList.Items.Clear();

            foreach (KeyValuePair<String, rootParamStruct> kvp in _ixdalinParams.rootElements)
            {
                // Only top-level entries (no parent node) with a positive Display value become
                // tree nodes; child entries are added later by Expand.
                if ((kvp.Value.parentNode == null) && (kvp.Value.Display > 0))
                {
                    Dictionary<String, rootParamStruct> temps = _ixdalinParams.getChildElements(kvp.Key);
                    // A node with children gets the plus icon and a leaf gets the dot icon.
                    // Treelist_Click chooses between expand, collapse and show by this icon. The
                    // Tag holds the dictionary key that is used later for lookups.
                    if (temps.Count > 0)
                    {
                        //treeview should collapse because of the expanded icons
                        _tpsTreeList.AddTreeListItem(kvp.Value.nodeName, (int)TpsCtrlInfoTreeList.ImageIndexes.plusImage, "general", kvp.Key);
                    }
                    else
                    {
                        _tpsTreeList.AddTreeListItem(kvp.Value.nodeName, (int)TpsCtrlInfoTreeList.ImageIndexes.dotImage, "general", kvp.Key);
                    }
                }
            }
        }
        /// <summary>
        /// Get name, value and unit of elements in the tree structure and add them into list view
        /// </summary>
        private bool GetItemProperties()
        {
            // -1 rebuilds the list without selecting any row.
            return GetItemProperties(-1);
        }
        /// <summary>
        /// Get name, value and unit of elements in the tree structure and add them into list view and
        /// select the item of specified index in the list view
        /// </summary>
        /// <param name="selectItem">index of the item to be selected, -1 if don't care</param>
        private bool GetItemProperties(int selectItem)
        {
            // Rebuilds the whole list from the parameters of the selected tree node's key, so a
            // tree item must be selected when this runs.
            _lvWeldParams.Items.Clear();
            Dictionary<String, WeldParamStruct> Params = _ixdalinSystem.getParams(_tpsTreeList.SelectedItem.Tag.ToString());
            List<int> objNumLists = new List<int>();
            foreach (KeyValuePair<String, WeldParamStruct> kvp in Params)
            {
                //  Check regulation mode and display corresponding params
                if (kvp.Value.DataType == (int)globalSettings.ksr_kur)
                {
                    // ksr_kur rows stay in the list only when the regulation mode is PHA; in any
                    // other mode they are skipped.
                    if (_ixdalinSystem.RegulationMode == RegulationModes.PHA)
                    {
                    }
                    else
                    {
                        continue;   //   Only visible in regulation mode PHA
                    }
                }
                else if (kvp.Value.DataType == (int)globalSettings.r_pha)
                {
                    // r_pha rows are kept only in regulation mode KSR. Rows of every other data
                    // type are always shown.
                    if (_ixdalinSystem.RegulationMode != RegulationModes.KSR)
                    {
                        continue;
                    }
                }
                else
                {
                }

                String val = "";
                ListViewItem item = new ListViewItem();
                item.Text = kvp.Key;
                // Text and Tag both hold the parameter key. Later lookups use the Tag (ShowNumpad,
                // ItemActivate) or the first subitem's text (ShowDropDownList, loadedObj).
                item.Tag = kvp.Key;
                val = kvp.Value.value;

                // Drop-down types show the item text instead of the stored index (see
                // getParamDispValue); the unit code is turned into its display text by the reader.
                item.SubItems.Add(getParamDispValue(kvp.Value.DataType,val));
                item.SubItems.Add(_ixdalinParams.Unit(kvp.Value.Unit));

                _lvWeldParams.Items.Add(item);

                // Each object number is collected once, so the menu check below looks at each
                // object a single time.
                if (!objNumLists.Contains(kvp.Value.objNo))
                    objNumLists.Add(kvp.Value.objNo);
            }
            // Index 0 is the program item and index 1 the electrode item, in the order
            // InitializeComponent adds them. Each is enabled only if at least one listed parameter
            // belongs to an object of matching dependency. If all rows come from
            // electrode-dependent objects, only the electrode item is enabled.
            MenuItem prog = Menu.MenuItems[0];
            MenuItem elec = Menu.MenuItems[1];
            prog.Enabled = false;
            elec.Enabled = false;

            foreach (int i in objNumLists)
            {
                if (_ixdalinParams.AllObjects[i].ObjectType ==
                        objectDependency.electrodeDependent)
                    elec.Enabled = true;
                else if (_ixdalinParams.AllObjects[i].ObjectType
                        == objectDependency.programDependent)
                    prog.Enabled = true;
            }

            // The previous selection is restored only while it is still in range. Asking for index
            // 5 when only 4 rows remain leaves nothing selected, and the block below then hides
            // the combo box.
            if (selectItem > -1 && _lvWeldParams.Items.Count > selectItem)
            {
                _lvWeldParams.SelectedIndex = selectItem;
                _lvWeldParams.EnsureVisible(selectItem);

                //Make sure the combo box is on top, in case it was pressed
                if (_combo.Visible)
                    _combo.BringToFront();
            }

            // Hides the combo box when no row is selected, so it does not sit over a row it no
            // longer belongs to.
            if (_lvWeldParams.SelectedItem == null && _combo.Visible)
            {
                _combo.Visible = false;
                _combo.SendToBack();
            }

            return true;
        }
        /// <summary>
        /// Save data in local copy to system
        /// </summary>
        private void SaveData()
        {
            // Writes the reader's local changes to the timer through the system; when the system
            // raises SaveReplyRecived, the view refreshes.
            _ixdalinSystem.saveToTimer();
        }
        /// <summary>
        /// Expand to child elements after toggle button is pressed
        /// </summary>
        /// <param name="index">index of the item which is toggled</param>
        private void Expand(Int32 index)
        {
            // Children of the selected node are inserted with the dot icon only, so one level
            // opens per click; the list then shows the selected node's own parameters.
            Dictionary<String, rootParamStruct> temps = _ixdalinParams.getChildElements(_tpsTreeList.SelectedItem.Tag.ToString());
            foreach (KeyValuePair<String, rootParamStruct> kvp in temps)
            {
                _tpsTreeList.InsertTreeListItem(kvp.Value.nodeName, (int)TpsCtrlInfoTreeList.ImageIndexes.dotImage, "general", kvp.Key);
            }
            GetItemProperties();
        }
        /// <summary>
        /// Collapse all child elements in the tree structure which are under the selectedIndex
        /// </summary>
        /// <param name="selIndex">index of the item which is toggled</param>
        private void Collapse(Int32 selIndex)
        {
            try
            {
                // Removes the rows after the selected node that have a deeper Level, recursing
                // before each removal. With root A at 0, children at 1 and 2, and root B at 3,
                // Collapse(0) recurses to 1 and then 2, stops at B, removes index 2 and then index
                // 1, which leaves A and B. Exceptions are caught and ignored.
                if (selIndex + 1 < _tpsTreeList.Items.Count)
                {
                    if (((TpsCtrlInfoTreeListViewItem)_tpsTreeList.SelectedItem).Level < 
                        (((TpsCtrlInfoTreeListViewItem)_tpsTreeList.Items[selIndex + 1]).Level))
                    {
                            Collapse(selIndex + 1);
                            _tpsTreeList.Items.RemoveAt(selIndex + 1);
                    }
                }
            }
            catch (Exception ) { }
        }

        #region Authorization
        /// <summary>
        /// Check if the current user level is allowed to
        /// modify the checked items
        /// </summary>
        private void CheckAuthorization()
        {
            // Only restricts: an unauthorized user gets a disabled list, while the timer submenu,
            // if present, is enabled so timers can still be viewed. An authorized user's controls
            // are left unchanged.
            if (!_isAuthorized)
            {
                _lvWeldParams.Enabled = false;
                if (_miTimer != null) _miTimer.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Update selected objects for all program and electrode dependent objects
        /// and grey numeric pad, and combo box and save button
        /// </summary>
        private void UpdateGui()
        {
            try
            {
                // Re-syncs the numbers, enables Save only while the reader reports unsaved
                // changes, then shows or hides the pad according to _mode and rebuilds the combo
                // box for the selected row. Exceptions are caught and ignored.
                ElectrodeNumber = _ixdalinSystem.ElectrodeNumber;
                ProgramNumber = _ixdalinSystem.WeldProgramNumber;

                ActionItem.Enabled = _ixdalinParams.dataChanged;

                ShowNumpad();
                ShowDropDownList();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Hide combobox and display combobox cotent on selected list item
        /// </summary>
        private void ShowDropDownList()
        {
            // The combo box is always hidden and emptied first. It is shown again only when there
            // is an active row and a selected row, the parameter exists, and its data type has a
            // drop-down table.
            _combo.Visible = false;
            _combo.Items.Clear();
            if ((_active_listitem != null) && (_lvWeldParams.SelectedItem != null))
            {
                // x is the list view's left edge plus the name column width (200 + 230 = 430), so
                // the box covers the value and unit columns; y is the active row's top.
                _combo.Location = new System.Drawing.Point(_lvWeldParams.Location.X + _lvWeldParams.Columns[0].Width,
                                                   _active_listitem.Bounds.Top);
            }
            else
                return;

            int index = 0;
            WeldParamStruct wld_prm = _ixdalinParams.getParam(_lvWeldParams.SelectedItem.SubItems[0].Text);
            if (wld_prm == null) return;
            if (!_ixdalinParams.DrpListInfo.ContainsKey(wld_prm.DataType))
                return;

            // The stored value is the index of the drop-down choice; an empty or non-numeric value
            // falls back to 0.
            if(String.IsNullOrEmpty(wld_prm.value))
                index = 0;
            else
            {
                try
                {
                    index = Int32.Parse(wld_prm.value);
                }
                catch (Exception)
                {
                    index = 0;
                }
            }

            IDictionary<int, string> items = _ixdalinParams.DrpListInfo[wld_prm.DataType];

            // Each text is inserted at its own key, so a combo position equals the stored number
            // that SelectedIndex and saveParam use.
            _combo.Items.Capacity = items.Count;
            foreach (KeyValuePair<int, string> kvp in items)
            {
                _combo.Items.Insert(kvp.Key, kvp.Value);
            }

            _combo.BringToFront();
            _combo.Visible = true;


            try
            {
                // An index outside the item range leaves the combo box with no selection.
                if (index >= 0 && index < _combo.Items.Count)
                {
                    _combo.SelectedIndex = index;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Return the value to be displayed in list view based on selected datatype
        /// </summary>
        /// <param name="dataType">Type of parameter values to be converted into list view display content</param>
        /// <param name="value">Value of the parameter selected</param>
        /// <returns>Value Converted to display value from list view</returns>
        private string getParamDispValue(Int32 dataType, string value)
        {
            // An empty value shows as blank. For a drop-down type, the value "2" with the table
            // {0:a, 1:b, 2:c} shows "c". A failed parse or a missing key falls back to the raw
            // value.
            if (String.IsNullOrEmpty(value)) return "";
            if (_ixdalinParams.DrpListInfo.ContainsKey(dataType))
            {
                try
                {
                    return _ixdalinParams.DrpListInfo[dataType][Int32.Parse(value)];
                }
                catch (Exception)
                {
                }
            }
            return value;
        }        
        /// <summary>
        /// Show or hide the numeric pad depending on the current mode
        /// </summary>
        private void ShowNumpad()
        {
            // Value editing: the text box above the pad starts with the row's current display
            // text, and the pad allows a decimal point and a sign.
            if (_mode == GuiMode.SetNumMode)
            {
                //Set Font
                _numpadTextbox.Font = TpsFont.Font10b;
                _numpadTextbox.Size = new System.Drawing.Size(_numPad.Size.Width, 30);

                _numpadTextbox.Text = _lvWeldParams.SelectedItem.SubItems[1].Text;

                _numPad.Target = _numpadTextbox;
                _numPad.Closed += new EventHandler(numPad_Closed);
                _numPad.DisplayLimits = true;
                _numPad.LimitFont = TpsFont.Font10b;

                _numPad.EnablePoint = true;
                _numPad.EnableSign = true;

                _numPad.Location = new System.Drawing.Point(_numPad.Location.X, _numPad.Location.Y + 25);

                _numpadTextbox.Location = new System.Drawing.Point(_numPad.Location.X, _numPad.Location.Y - _numpadTextbox.Size.Height + 2);
                _numPad.Size = new System.Drawing.Size(_numPad.Width, _numPad.Height + 18);
                _numPad.BringToFront();
                _numpadTextbox.BringToFront();
                _numpadTextbox.SelectAll();
                _numpadTextbox.Focus();
                _numPad.Visible = _numpadTextbox.Visible = true;

                // Limits depend on the timer type: AC and MFDC each use their own min/max from the
                // active row's parameter, and any other type hides the limits.
                if (_ixdalinSystem.WeldTimerType == WeldTimerType.AC)
                {
                    _numPad.Min = _ixdalinParams.getParam((String)_active_listitem.Tag).MinValAC;
                    _numPad.Max = _ixdalinParams.getParam((String)_active_listitem.Tag).MaxValAC;
                }
                else if (_ixdalinSystem.WeldTimerType == WeldTimerType.MFDC)
                {
                    _numPad.Min = _ixdalinParams.getParam((String)_active_listitem.Tag).MinValMFDC;
                    _numPad.Max = _ixdalinParams.getParam((String)_active_listitem.Tag).MaxValMFDC;
                }
                else
                    _numPad.DisplayLimits = false;

                // The list is disabled while the pad is open, so the selected row that
                // numPad_Closed writes to cannot change.
                _lvWeldParams.Enabled = false;
                  
 
            }
            else if (_mode == GuiMode.SetProgNrMode | _mode == GuiMode.SetElectrNrMode)
            {
                // Program and electrode numbers are whole non-negative numbers: programs range
                // over 0..MaxNoPrograms and electrodes over 0..MaxNoElectrodes-1, so 8 electrodes
                // allow 0..7. The text box is placed in the header at the x positions supplied by
                // the base dialog.
                _numpadTextbox.Font = _lvWeldParams.Font;
                if (_mode == GuiMode.SetProgNrMode)
                {
                    _numpadTextbox.Location = new System.Drawing.Point(ProgNrValueXPos, -1);
                    _numpadTextbox.Size = new System.Drawing.Size(this.Width - ProgNrValueXPos - 1, 20);
                    _numpadTextbox.Text = _ixdalinSystem.WeldProgramNumber.ToString();
                    _numPad.Max = _ixdalinSystem.MaxNoPrograms;
                    _numPad.Min = 0;
                }
                if (_mode == GuiMode.SetElectrNrMode)
                {
                    _numpadTextbox.Location = new System.Drawing.Point(ElectrNrValueXPos, -1);
                    _numpadTextbox.Size = new System.Drawing.Size(this.Width - ElectrNrValueXPos - 1, 20);
                    _numpadTextbox.Text = _ixdalinSystem.ElectrodeNumber.ToString();
                    _numPad.Max = _ixdalinSystem.MaxNoElectrodes - 1;
                    _numPad.Min = 0;
                }
                _numPad.Target = _numpadTextbox;
                _numPad.Closed += new EventHandler(numPad_Closed);
                _numPad.DisplayLimits = true;
                _numPad.LimitFont = TpsFont.Font10b;


                _numPad.EnablePoint = false;
                _numPad.EnableSign = false;

                _numPad.Location = new System.Drawing.Point(_numPad.Location.X, _numPad.Location.Y + 1);

                _numPad.BringToFront();
                _numpadTextbox.BringToFront();

                _numpadTextbox.SelectAll();
                _numpadTextbox.Focus();

                _numPad.Visible = _numpadTextbox.Visible = true;

                _lvWeldParams.Enabled = false;
            }
            else
            {
                // Normal mode removes the pad's close handler, hides the pad and its text box, and
                // re-enables the list.
                if (_numPad != null)
                {
                    _numPad.Closed -= new EventHandler(numPad_Closed);
                    _numpadTextbox.SendToBack();

                    _numPad.Visible = _numpadTextbox.Visible = false;
                    _lvWeldParams.Enabled = true;
                }
            }
        }


        /// <summary>
        /// Initialize nume pad
        /// </summary>
        private void InitNumPad()
        {
            // Pad and text box are created once, added to the dialog itself and sent to the back,
            // so they stay covered until ShowNumpad brings them forward.
            try
            {
                if (_numPad == null)
                {
                    _numPad = new TpsCtrlNumPadWrapper();
                    _numpadTextbox = new TextBox();
                    _numpadTextbox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;

                    this.Controls.Add(_numPad);
                    this.Controls.Add(_numpadTextbox);

                    _numPad.SendToBack();
                    _numpadTextbox.SendToBack();
                }
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Initialize combo box
        /// </summary>
        private void InitCombo()
        {
            
            // Created once; its width spans the value and unit columns, and it lives in MainPanel
            // next to the list view.
            if (_combo == null)
            {
                _combo = new ComboBox();
                _combo.SelectedIndexChanged += this._combo_SelectedIndexChanged;
                //adjust to size of second and third column
                _combo.Size = new System.Drawing.Size(_lvWeldParams.Columns[1].Width + _lvWeldParams.Columns[2].Width - 2, 30);
                MainPanel.Controls.Add(_combo);
                _combo.SendToBack();
            }
        }
        /// <summary>
        /// Refresh the screen after a save reply
        /// </summary>
         private void _SaveReplyRecived()
        {
            // After a save, the Save button, pad and combo box are updated and the list is
            // rebuilt, keeping the selected row when it still exists.
            UpdateGui();
            GetItemProperties(_lvWeldParams.SelectedIndex);
        }
        /// <summary>
         /// Refresh list box items
        /// </summary>
        private void _Object1161Updated()
        {
            // Rebuilds the list with fresh values while keeping the current row selected.
            GetItemProperties(_lvWeldParams.SelectedIndex);
        }
        /// <summary>
        /// Set list view and context menu enablity state especialy during process execution state.
        /// </summary>
        /// <param name="bEnabled">enable flag</param>
        private void SetUIControlsEnableState(bool bEnabled)
        {
            // Every menu item is set to the flag, and then the program item (index 0) is disabled
            // whatever the flag is.
            _tpsTreeList.Enabled = bEnabled;
            _lvWeldParams.Enabled = bEnabled;

            foreach (MenuItem mi in Menu.MenuItems)
            {
                mi.Enabled = bEnabled;
            }

            Menu.MenuItems[0].Enabled = false;

           _lvWeldParams.Refresh();
         }
        #endregion

        #region Events

        private void _lvWeldParams_ScopeChange(object sender, EventArgs e)
        {
            // Clearing the selection makes UpdateGui hide the combo box, because ShowDropDownList
            // needs a selected row.
            _lvWeldParams.SelectedIndex = -1;
            UpdateGui();
        }
        /// <summary>
        /// Call back routine when save reply received
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void _ixdalinSystem_SaveReplyRecived(object sender, System.EventArgs e)
        {
            // The event may be raised off the UI thread; BeginInvoke queues the refresh on the UI
            // thread without blocking the raiser.
            if (this.InvokeRequired)
            {
                BeginInvoke(new _emptyDelegate(_SaveReplyRecived));
                return;
            }

            _SaveReplyRecived();
        }
        /// <summary>
        /// Call back routine when system object 1161 is updated
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void _ixdalinSystem_Object1161Updated(object sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                BeginInvoke(new _emptyDelegate(_Object1161Updated));
                return;
            }

            _Object1161Updated();
        }
        /// <summary>
        /// Call back to get changed parameter properties
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void ParamReader_loadedObj(object sender, LoadedObjEventArgs e)
        {
            // Updates only the value text of rows whose parameter belongs to the reloaded object
            // e.obj. An exception stops the loop and is ignored.
            try
            {
                foreach (ListViewItem item in this._lvWeldParams.Items)
                {
                    if (_ixdalinSystem.ParamReader.getParam(item.Text).objNo == e.obj)
                    {
                        WeldParamStruct param = _ixdalinSystem.ParamReader.getParam(item.Text);
                        item.SubItems[1].Text = getParamDispValue(param.DataType, param.value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Call back to specified seleted choises on the list box
        /// </summary>
        /// <param name="sender">Sebder object</param>
        /// <param name="e">Event arguments</param>
        private void _combo_SelectedIndexChanged(object sender, EventArgs e)
        {
           
            // Choosing one of the three regulation-mode labels prompts only when it differs from
            // the row's current text, and the old text is kept for a No answer. Any other choice
            // is applied at once: the row shows the text, the index is stored as the value, and
            // Save follows dataChanged.
            if (this._combo.SelectedItem.ToString() == _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_KSR")
                || this._combo.SelectedItem.ToString() == _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_KUR")
                || this._combo.SelectedItem.ToString() == _tpsRm.GetString("OPTBOSCH_WELDPARAM_TXT_PHA"))
            {
                _regulation_mode_old = this._lvWeldParams.SelectedItem.SubItems[1].Text;
                    if (this._lvWeldParams.SelectedItem.SubItems[1].Text != this._combo.SelectedItem.ToString())
                        GTPUMessageBox.Show(this, RegulationMode_Changed_Callback, _tpsRm.GetString("OPTBOSCH_REGULATION_MODE_CHANGED"),
                                _tpsRm.GetString("OPTBOSCH_WELDPARAM_PROGRSWITCH"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
            else
            {
             this._lvWeldParams.SelectedItem.SubItems[1].Text = this._combo.SelectedItem.ToString();
            this._ixdalinSystem.ParamReader.saveParam(this._lvWeldParams.SelectedItem.SubItems[0].Text, this._combo.SelectedIndex.ToString());
            this.ActionItem.Enabled = this._ixdalinParams.dataChanged;
               }
         }     
        /// <summary>
        /// when clicked cancel, closes the form if saved
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        protected override void CancelItem_Click(object sender, EventArgs e)
        {
            // Without changes the reader is reset and the view closes. With changes, closing waits
            // for the answer in UnsavedData_Callback, which saves first on Yes.
            if (!_ixdalinParams.dataChanged)
            {
                _ixdalinParams.resetAllData();
                base.CancelItem_Click(sender, e);
            }
            else
            {
                _closeView = true; // this will close the view, but only after user cancels or saves data.

                // Ask the user to save unchanged data
                GTPUMessageBox.Show(this, UnsavedData_Callback, _tpsRm.GetString("OPTBOSCH_WELDPARAM_SAVEDATA"),
                                _tpsRm.GetString("OPTBOSCH_WELDPARAM_PROGRSWITCH"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
        }
        /// <summary>
        /// when clicked save, saves the data
        /// </summary>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the save are caught and ignored.
                SaveData();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// call back when tree list item is clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void Treelist_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing the row selection and going back to NormalMode lets UpdateGui hide any
                // open pad or combo box before the tree action.
                _lvWeldParams.SelectedIndex = -1;   // clear any selection made in the parameters lvw
                _mode = GuiMode.NormalMode;
                UpdateGui();
                // The node's readOnly flag decides whether rows in the list may be activated for
                // editing.
                if (_ixdalinParams.rootElements[_tpsTreeList.SelectedItem.Tag.ToString()].readOnly)
                    _readOnlyObject = true;
                else
                    _readOnlyObject = false;

                // Plus expands and flips to minus, minus collapses, empties the list and flips to
                // plus, and a dot leaf lists its parameters.
                switch (_tpsTreeList.SelectedItem.ImageIndex)
                {
                    case (int)TpsCtrlInfoTreeList.ImageIndexes.plusImage:
                        _tpsTreeList.SelectedItem.ImageIndex = (int)TpsCtrlInfoTreeList.ImageIndexes.minusImage;
                        Expand(_tpsTreeList.SelectedIndex);
                        break;
                    case (int)TpsCtrlInfoTreeList.ImageIndexes.minusImage:
                        _tpsTreeList.SelectedItem.ImageIndex = (int)TpsCtrlInfoTreeList.ImageIndexes.plusImage;
                        _lvWeldParams.Items.Clear();
                        Collapse(_tpsTreeList.SelectedIndex);
                        break;
                    case (int)TpsCtrlInfoTreeList.ImageIndexes.dotImage:
                        GetItemProperties();
                        break;
                    default: break;
                }

                CheckAuthorization();
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// call back function when list view item is pressed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void ListViewWeldParams_ItemActivate(object sender, EventArgs e)
        {
            try
            {
                // Read-only nodes ignore activation. Any activation of an editable row sets
                // _valueIsChanged, even if no value is changed afterwards.
                if (_readOnlyObject)
                    return;
                WeldParamStruct  param   = new WeldParamStruct();
                _active_listitem         = _lvWeldParams.SelectedItem;
                _valueIsChanged          = true;


                if (_active_listitem != null)
                    param = _ixdalinParams.getParam((String)_active_listitem.Tag);
                else
                    return;

                // Drop-down types and s_mwa stay in NormalMode, so UpdateGui shows the combo box
                // when the type has a drop-down table. Every other type opens the numeric pad.
                if (_ixdalinParams.DrpListInfo.ContainsKey(param.DataType)
                    || param.DataType == (int)globalSettings.s_mwa)
                {
                    _mode = GuiMode.NormalMode;

                }
                else
                {
                    _mode = GuiMode.SetNumMode;
                }
                UpdateGui();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// call back function for the numpad control to properly display and
        /// set values
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void numPad_Closed(object sender, EventArgs e)
        {
            // Only an OK result writes the pad text into the row and the reader; a cancelled pad
            // leaves the value unchanged.
            if (_mode == GuiMode.SetNumMode)
            {
                if (_numPad.DialogResult == DialogResult.OK)
                {
                    _lvWeldParams.SelectedItem.SubItems[1].Text = _numPad.Target.Text;
                    _ixdalinSystem.ParamReader.saveParam(_lvWeldParams.SelectedItem.SubItems[0].Text, _numPad.Target.Text);
                }
            }
            else if (_mode == GuiMode.SetProgNrMode)
            {
                // The text is read only after OK; a cancelled pad may hold any text.
                int programTempNumber = (_numPad.DialogResult == DialogResult.OK) ? Convert.ToInt32(_numPad.Target.Text) : -1;
                // Program 3 active, the user enters 5 and there are unsaved edits: 5 is parked in
                // _programTempNumber and the prompt is shown. Without edits the program switches
                // at once and the list is rebuilt.
                if (_numPad.DialogResult == DialogResult.OK && programTempNumber != _ixdalinSystem.WeldProgramNumber)
                {
                    if (_ixdalinParams.dataChanged)
                    {
                        _programTempNumber = programTempNumber;
                        GTPUMessageBox.Show(this, UnsavedData_Callback, _tpsRm.GetString("OPTBOSCH_WELDPARAM_SAVEDATA"),
                                _tpsRm.GetString("OPTBOSCH_WELDPARAM_PROGRSWITCH"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                    }
                    else
                    {
                        _ixdalinSystem.WeldProgramNumber = programTempNumber;
                        GetItemProperties();
                    }
                }
            }
            else if (_mode == GuiMode.SetElectrNrMode)
            {
                int electrodeTempNumber = (_numPad.DialogResult == DialogResult.OK) ? Convert.ToInt32(_numPad.Target.Text) : -1;
                // Same flow as for programs: a different electrode number is either parked behind
                // the save prompt or applied right away.
                if (_numPad.DialogResult == DialogResult.OK && _ixdalinSystem.ElectrodeNumber != electrodeTempNumber)
                {
                    if (_ixdalinParams.dataChanged)
                    {
                        _electrodeTempNumber = electrodeTempNumber;
                    GTPUMessageBox.Show(this, UnsavedData_Callback, _tpsRm.GetString("OPTBOSCH_WELDPARAM_SAVEDATA"),
                                _tpsRm.GetString("OPTBOSCH_WELDPARAM_PROGRSWITCH"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                    }
                    else
                    {
                        _ixdalinSystem.ElectrodeNumber = electrodeTempNumber;
                        GetItemProperties();
                    }

                }
            }

            // Going back to NormalMode makes UpdateGui hide the pad and re-enable the list.
            _mode = GuiMode.NormalMode;
            UpdateGui();
            CheckAuthorization();
        }
        /// <summary>
        /// Call back funcitn for unsaved data prompt
        /// This funcitn distiniguishes between saving parameters before switching programs
        /// or electrodes and saving on close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnsavedData_Callback(object sender, MessageBoxEventArgs e)
        {
            // A Yes answer saves before anything else. Then exactly one of the following happens,
            // checked in this order: apply the pending program, apply the pending electrode, or
            // close the view.
            if (e.DialogResult == DialogResult.Yes)
                SaveData();

            if (_programTempNumber >= 0)  // switch programs
            {
                _ixdalinSystem.WeldProgramNumber = _programTempNumber;
                // Resetting to -1 keeps a later prompt from applying this number a second time.
                _programTempNumber = -1;
                GetItemProperties();
                UpdateGui();
            }
            else if (_electrodeTempNumber >= 0)  // switch electrode
            {
                _ixdalinSystem.ElectrodeNumber = _electrodeTempNumber;
                _electrodeTempNumber = -1;
                GetItemProperties();
                UpdateGui();
            }
            else if (_closeView)
            {
                // Discards local data before closing, whatever the answer was.
                _ixdalinParams.resetAllData(); // resetting, as we are quitting these parameters.
                base.CancelItem_Click(sender, e);
            }
            CheckAuthorization();
        }   

        private void RegulationMode_Changed_Callback(object sender, MessageBoxEventArgs e)
        {
                // Yes commits the new regulation mode and writes it to the timer at once, unlike
                // other edits, which wait for Save.
                if (e.DialogResult == DialogResult.Yes)
                {
                    this._lvWeldParams.SelectedItem.SubItems[1].Text = this._combo.SelectedItem.ToString();
                    this._ixdalinSystem.ParamReader.saveParam(this._lvWeldParams.SelectedItem.SubItems[0].Text, this._combo.SelectedIndex.ToString());
                    this.ActionItem.Enabled = this._ixdalinParams.dataChanged;
                    SaveData();
                }
                if (e.DialogResult == DialogResult.No)
                {
                    // No puts back the previous text; because it equals the row's value text, any
                    // change event this raises shows no new prompt.
                    this._combo.SelectedItem = this._regulation_mode_old;
                }
        }
        /// <summary>
        /// For clicking program number
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _miProgramNr_Click(object sender, EventArgs e)
        {
            // Opens the pad for the program number; the value is applied in numPad_Closed.
            _mode = GuiMode.SetProgNrMode;
            ShowNumpad();
        }
        /// <summary>
        /// For clicking electrode number
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _miElectrNr_Click(object sender, EventArgs e)
        {
            // Opens the pad for the electrode number; the value is applied in numPad_Closed.
            _mode = GuiMode.SetElectrNrMode;
            ShowNumpad();
        }
        /// <summary>
        /// For clicking timer item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _onTimer_Click(object sender, EventArgs e)
        {
            // The number before the click is kept so a real timer switch can be told apart from
            // clicking the checked timer.
            int previousTimerNum = _timerNum;
            try
            {
                // Checks exactly one timer item and records its number and caption text.
                if (sender == _miTimer1)
                {
                    _selectedTimer = _miTimer1.Text;
                    _miTimer1.Checked = true;
                    _timerNum = 1;
                    if (_miTimer2 != null) _miTimer2.Checked = false;
                    if (_miTimer3 != null) _miTimer3.Checked = false;
                    if (_miTimer4 != null) _miTimer4.Checked = false;
                }
                else if (sender == _miTimer2)
                {
                    _selectedTimer = _miTimer2.Text;
                    _timerNum = 2;
                    _miTimer1.Checked = false;
                    _miTimer2.Checked = true;
                    if (_miTimer3 != null) _miTimer3.Checked = false;
                    if (_miTimer4 != null) _miTimer4.Checked = false;
                }
                else if (sender == _miTimer3)
                {
                    _selectedTimer = _miTimer3.Text;
                    _timerNum = 3;
                    _miTimer1.Checked = false;
                    _miTimer2.Checked = false;
                    _miTimer3.Checked = true;
                    if (_miTimer4 != null) _miTimer4.Checked = false;
                }
                else if (sender == _miTimer4)
                {
                    _selectedTimer = _miTimer4.Text;
                    _timerNum = 4;
                    _miTimer1.Checked = false;
                    _miTimer2.Checked = false;
                    _miTimer3.Checked = false;
                    _miTimer4.Checked = true;
                }

                // A switch after any row activation asks whether to save first;
                // TimerSwitch_Callback then finishes the switch.
                if (_timerNum != previousTimerNum
                    && _valueIsChanged) // Enter if timer is changed and some data is changed
                {
                    GTPUMessageBox.Show(this, TimerSwitch_Callback, _tpsRm.GetString("OPTBOSCH_WELDPARAM_SAVEDATA"),
                            _tpsRm.GetString("OPTBOSCH_WELDPARAM_PROGRSWITCH"), MessageBoxIcon.Question, MessageBoxButtons.YesNo);

                }

                else //Enter if timer is unchanged or data is unchanged
                {
                    // The reader is reset and fetched again from the system before the new timer
                    // number is set and its objects are updated.
                    _ixdalinParams.resetAllData();
                    _ixdalinParams = _ixdalinSystem.ParamReader;

                    _valueIsChanged = false;

                    Text = GetMasterDialogText();
                    _ixdalinSystem.SetTimerNumber(_timerNum);
                    _ixdalinSystem.UpdateAllTimerObjects();
                    UpdateGui();
                    CheckAuthorization();
                }
        }

        catch (Exception exc) // Enter if any error condition happens
        {
            // Any error during the switch is reported with the exception text instead of being
            // ignored.
            GTPUMessageBox.Show(this, null, String.Format(_tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_TIMERCHANGEERROR"), exc.ToString()),
                _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"), MessageBoxIcon.Error, MessageBoxButtons.OK);
        }
        }
        /// <summary>
        /// Call back key for timer switching
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerSwitch_Callback(object sender, MessageBoxEventArgs e)
        {
            // Both answers finish the switch the same way: set the timer number, update its
            // objects, refresh the view and the caption. Only Yes writes the pending changes to
            // the timer first.
            if (e.DialogResult == DialogResult.Yes)
            {
                _valueIsChanged = false;
                _ixdalinSystem.saveToTimer();
                _ixdalinSystem.SetTimerNumber(_timerNum);
                _ixdalinSystem.UpdateAllTimerObjects();
                UpdateGui();
                Text = GetMasterDialogText();
                CheckAuthorization();
            }
            else
            {
                _valueIsChanged = false;
                _ixdalinSystem.SetTimerNumber(_timerNum);
                _ixdalinSystem.UpdateAllTimerObjects();
                UpdateGui();
                Text = GetMasterDialogText();
                CheckAuthorization();
            }

        }
        #endregion
    }
}
