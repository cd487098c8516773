using System;
using System.Threading;
using System.Windows.Forms;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ListView = ABB.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = ABB.Robotics.Tps.Windows.Forms.ListViewItem;
using ColumnHeader = ABB.Robotics.Tps.Windows.Forms.ColumnHeader;
using MenuItem = ABB.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = ABB.Robotics.Tps.Windows.Forms.MainMenu;

namespace ABB.Robotics.Processes.Ixdalin
{
	/// <summary>
	/// Pre warning view.
	/// </summary>
	public class IxdalinViewPreWarning : GTPUMasterDialog, IDisposable
	{
		#region Private Structures

		/// <summary>
		/// One row of the list. Every field is a float, filled by the worker thread from telegrams
		/// 1002 and 1151.
		/// </summary>
		public struct PreWarningData
		{
			public float ElectrodeNo;
			public float RemParts;
			public float Wear;
			public float Status;
			public float MaxWear1;
			public float WarningWear1;
			public float MaxDress;
			public float DressRequest;
		}
		#endregion

		#region Private Constants

		/// <summary>
		/// These offsets place the bars over the rows. The first row is 31 px below the list top,
		/// and each further row is 32 px lower.
		/// </summary>
		private const int _LISTVIEW_START_OFFSET = 31;	// Where is the first item placed
		private const int _LISTVIEW_ITEM_OFFSET = 32;	// Offset for each item (Y-direction)

		#endregion

		#region Private Data
		//Operating mode
		private CtrlOperatingMode _opMode;

		//Threading related datamembers
		private AutoResetEvent _requestElectrodeInfo = new AutoResetEvent(false);
		private AutoResetEvent _resetElectrode = new AutoResetEvent(false);
		
		private TpsResourceManager _tpsRm;
		private IxdalinSystem _ixdalinSystem;
		
		private bool _isAuthorized = true;

		private ListView _lvPreWarning;							// The listview widget

		// The columns to be used, used when inserting new electrodes and progressbars
		private ColumnHeader _columnElectrode;					
		private ColumnHeader _columnRemParts;
		private ColumnHeader _columnStatus;
    	
		// The menu items that are attached to the view
		private MenuItem _tiView;
		private MenuItem _timer1;	
		private MenuItem _timer2;
		private MenuItem _timer3;
		private MenuItem _timer4;

		private MainMenu _mainMenu;
		private MenuItem _upDateView;
		private MenuItem _upResetView;

		private int _timerNum;									// What timer is used
		/// <summary>
		/// Static, so every instance of this view shares the selected timer text.
		/// </summary>
		private static string _selectedTimer;					// What timer is selected to be displayed

		/// <summary>
		/// Keeps the handlers from being attached or removed twice.
		/// </summary>
		bool _isSubscribing;									// flag
		#endregion

		#region Public Methods

		public IxdalinViewPreWarning(IxdalinSystem ixdalinSys, TpsResourceManager tpsRM, CtrlOperatingMode opMode)
		{
			_tpsRm = tpsRM;
			_ixdalinSystem = ixdalinSys;
			_timerNum = _ixdalinSystem.UITimerNum;
			_opMode = opMode;

			// The controls and menu must exist before Subscribe. The handlers must be attached
			// before object 1002 is requested, or its reply could be missed.
			MyInitializeComponent();
			Subscribe();

			// Fetch the current status for electrode weardown
			_ixdalinSystem.RequestSpecificObject(1002,0);
			Controller con = new Controller();
			// Without this grant, CheckAuthorization disables the list, so no electrode can be
			// selected.
			_isAuthorized = con.AuthorizationSystem.CheckDemandGrant(Grant.ModifyRapidDataValue);
			con.Dispose();
			con = null;
			
			if (!_isAuthorized)
			{
				GTPUMessageBox.Show(this, null, string.Format(_tpsRm.GetString("VIEWUAS_TXT_ACCDENIEDMSG")), _tpsRm.GetString("VIEWFPSYS_TXT_UASVIEWLEVEL"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
			
			CheckAuthorization();
		}

		protected override void Dispose( bool disposing )
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					// The handlers are removed before the wait handles are closed, so a late reply
					// cannot signal a closed event.
					UnSubscribe();
					_requestElectrodeInfo.Close();
					_resetElectrode.Close();
					if (null != _lvPreWarning)
					{
						_lvPreWarning.Dispose();
						_lvPreWarning = null;
					}
				
				}
			}

			base.Dispose (disposing);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Reset starts disabled and is enabled only by a selection or a mode change outside
		/// automatic mode. The timer menu exists only with more than one weld timer. Column widths
		/// of 200 + 100 + 340 fill the 640 px list.
		/// </summary>
		private void MyInitializeComponent()
		{
			// 
			// The pre warning list view control
			// 
			_lvPreWarning = new ABB.Robotics.Tps.Windows.Forms.ListView();
			_columnElectrode = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			_columnRemParts = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			_columnStatus = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			// Add the columns to the list view
			this._lvPreWarning.Columns.Add(_columnElectrode);
			this._lvPreWarning.Columns.Add(_columnRemParts);
			this._lvPreWarning.Columns.Add(_columnStatus);

			this._lvPreWarning.ShowSelection = true;
			this._lvPreWarning.MultiSelect = false;			// Only allow one line be selected at the same time
			this._lvPreWarning.ShowNumberOfItems = true;	// Shows the number of items within the listview
			this._lvPreWarning.Scrollable = true;			// Add a scrollbar if needed
			this._lvPreWarning.ForeColor = System.Drawing.Color.Green;
			this._lvPreWarning.Location = new System.Drawing.Point(0, 0);
			this._lvPreWarning.Size = new System.Drawing.Size(640, 340);
			this._lvPreWarning.View = System.Windows.Forms.View.Details;
			// Listen to some events
			this._lvPreWarning.ScopeChange += new EventHandler(_lvPreWarning_ScopeChange);
			this._lvPreWarning.SelectedIndexChanged +=new EventHandler(_lvPreWarning_SelectedIndexChanged);
			// 
			// The Column header in the Pre Warning List View Control
			// 
			this._columnElectrode.Text = _tpsRm.GetString("OPTBOSCH_PREWARNING_COLHEAD_ELECTRODE");
			this._columnElectrode.Width = 200;
			this._columnRemParts.Text = _tpsRm.GetString("OPTBOSCH_PREWARNING_COLHEAD_REMPARTS");
			this._columnRemParts.Width = 100;
			this._columnStatus.Text = _tpsRm.GetString("OPTBOSCH_PREWARNING_COLHEAD_STATUS");
			this._columnStatus.Width = 340;

			this._mainMenu = new MainMenu();
			
			// 
			// The Reset item to the right on the menubar
			// 
			_upResetView = new MenuItem();
			_upResetView.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_RESET");
			_upResetView.DockToRight = true;
			_upResetView.Enabled = false;
			_upResetView.Click +=new EventHandler(_upResetView_Click);
			_mainMenu.MenuItems.Add(_upResetView);
			// 
			// The update item to the right on the Menubar
			// 
			_upDateView = new MenuItem();
			_upDateView.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_UPDATE");
			_upDateView.DockToRight = true;
			_upDateView.Click +=new EventHandler(_upDateView_Click);
			_mainMenu.MenuItems.Add(_upDateView);

			int noOfTimers = _ixdalinSystem.NoOfWeldTimers;
			// 
			// The Timer item in the menubar
			// 
			if (noOfTimers>1)
			{
				_tiView = new MenuItem();
				_tiView.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER");
				_tiView.DockToRight = true;
				_mainMenu.MenuItems.Add(_tiView);

				// 
				// The Timer 1 item in the timer part of the menubar
				// 
				_timer1 = new MenuItem();
				_timer1.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER")+"1";
				_timer1.Click += new EventHandler(this._onTimer_Click);
				_timer1.DockToRight = true;
				_tiView.MenuItems.Add(_timer1);
			
				// 
				// The Timer 2 item in the timer part of the menubar
				// 
				if (noOfTimers > 1)
				{
					_timer2 = new MenuItem();
					_timer2.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER")+"2";
					_timer2.Click += new EventHandler(_onTimer_Click);
					_tiView.MenuItems.Add(_timer2);
				}
			
				// 
				// The Timer 3 item in the timer part of the menubar
				// 
				if (noOfTimers >2)
				{
					_timer3 = new MenuItem();
					_timer3.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER")+"3";
					_timer3.Click += new EventHandler(_onTimer_Click);
					_tiView.MenuItems.Add(_timer3);
				}
			
				// 
				// The Timer 4 item in the timer part of the menubar
				// 
				if (noOfTimers >3)
				{
					_timer4 = new MenuItem();
					_timer4.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_TIMER")+"4";
					_timer4.Click += new EventHandler(_onTimer_Click);
					_tiView.MenuItems.Add(_timer4);
				}
				// Check what timer to enable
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

			// Place the new listview to be displayed in the view
			this.MainPanel.Controls.Add(this._lvPreWarning);

			// Change the Cancel menu text so that it reads Close instead
			this.CancelItemEnabled = true;
			this.CancelItem.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_CLOSE");
		}

		/// <summary>
		/// The timer suffix, as in "caption - Timer2", is added only when there is more than one
		/// weld timer.
		/// </summary>
		private string GetMasterDialogText()
		{
			int noOfTimers = _ixdalinSystem.NoOfWeldTimers;
			if (noOfTimers > 1)
			{
				if (_selectedTimer != String.Empty)
				{
					return String.Format("{0} {1} {2}", (_tpsRm.GetString("OPTBOSCH_PREWARNING_TXT_CAPTION")), "-", _selectedTimer);
				}
				else
				{
					return String.Format("{0}", (_tpsRm.GetString("OPTBOSCH_PREWARNING_TXT_CAPTION")));
				}
			}
			return String.Format("{0}", (_tpsRm.GetString("OPTBOSCH_PREWARNING_TXT_CAPTION")));
     	}

		private void Subscribe()
		{
			try
			{
				if (_isSubscribing == false)
				{
					_ixdalinSystem.GlobalState.OperatingModeChanged += new EventHandler(on_OperatingModeChanged);
					_ixdalinSystem.loadedObj += new LoadedObjEventHandler(ParamReader_loadedObj);
					_ixdalinSystem.SaveReplyRecived += new EventHandler(_ixdalinSystem_SaveReplyRecived);
					_isSubscribing = true;
				}
			}
			catch (Exception)
			{}
		}
		
		private void UnSubscribe()
		{
			try
			{
				if (_isSubscribing == true)
				{
					// Removing a new delegate with the same target and method detaches the one
					// added in Subscribe.
					_ixdalinSystem.GlobalState.OperatingModeChanged -= new EventHandler(on_OperatingModeChanged);
					_ixdalinSystem.loadedObj -= new LoadedObjEventHandler(ParamReader_loadedObj);
					_ixdalinSystem.SaveReplyRecived -= new EventHandler(_ixdalinSystem_SaveReplyRecived);
					_isSubscribing = false;
				}
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Runs on the UI thread through BeginInvoke. The sender is the list built by the worker
		/// thread, in row order.
		/// </summary>
		private void UpdateListView(object sender, EventArgs e)
		{
			PreWarningData prewarn;
			System.Collections.Generic.List<PreWarningData> preWarnList = (System.Collections.Generic.List<PreWarningData>)sender;
			try
			{	
				_lvPreWarning.SuspendLayout();

				// Only add items to the listview if there are more items (electrodes) than
				//  before. Makes no sense to change all the items for each refresh
				if (_lvPreWarning.Items.Count != preWarnList.Count)
				{
					// Any change in the count, up or down, rebuilds every row and bar.
					InitListView(preWarnList.Count);
				}

				foreach( ListViewItem item in _lvPreWarning.Items)
				{
					// The row index maps to the list index, not to the electrode number, because
					// electrodes without wear are left out.
					prewarn = preWarnList[item.Index];

					item.Text = prewarn.ElectrodeNo.ToString();
					item.SubItems[1].Text = prewarn.RemParts.ToString();
					
					// Fetch the progressbar to be updated from the specific listview item tag
					IxdalinProgressBar bar = item.Tag as IxdalinProgressBar;
					
					if (bar != null)
					{
						try
						{
							bar.Value = prewarn.Wear;
							bar.ElectrodeNo = Convert.ToInt32(prewarn.ElectrodeNo);

							// Calculate the maximum wear on this electrode
							float maxWear2 =((prewarn.MaxWear1 * prewarn.MaxDress) + prewarn.MaxWear1);
							float realWear = prewarn.Wear * maxWear2 / 100;
							// Convert.ToInt32 rounds to the nearest integer before the integer
							// division.
							int dressNum = Convert.ToInt32(realWear)/Convert.ToInt32(prewarn.MaxWear1);
							float warningWear = prewarn.MaxWear1*(dressNum+1)-prewarn.WarningWear1;
							// Set the warning value among the progress bars
							float warningValue = (warningWear/maxWear2)*100;							
							bar.WarningValue = warningValue;
							float alertValue = ((maxWear2 - prewarn.MaxWear1)/maxWear2)*100;
							bar.AlertValue = alertValue;
						}
						catch (DivideByZeroException)
						{
							// Only the integer division throws, when MaxWear1 rounds to 0. Both
							// levels at 100 keep the bar green.
							bar.AlertValue = 100;
							bar.WarningValue = 100;

						}
						catch (Exception)
						{
							throw;
						}
					}
				}
				// The selection is cleared after each refresh, so Reset stays disabled until an
				// electrode is picked again. Update becomes usable again.
				_lvPreWarning.SelectedIndex = -1;
				_upResetView.Enabled = false;
				_upDateView.Enabled=true;	
			}
			catch (Exception)
			{
			}
			finally
			{
				// Refresh the list of items
				
				_lvPreWarning.ResumeLayout();
				// Restores the wait cursor that was set when telegram 1002 arrived.
				Cursor.Current = Cursors.Default;
			}
		}

		private void DisposeAllProgressBars()
		{
			IxdalinProgressBar bar;
			// Loop through all the listview items, dispose of existing progressbars
			foreach( ListViewItem item in _lvPreWarning.Items)
			{
				// Fetch the progressbar to be disposed of/deleted
				bar = item.Tag as IxdalinProgressBar;
				if (bar != null)
				{
					bar.Dispose();
				}
			}
		}

		private void InitListView(int NoOfActiveElectrodes)
		{
			try
			{	
				// First , delete all progress bars in the listview and remove eventual items
				DisposeAllProgressBars();
				// The bars are disposed first, while they can still be reached through the item
				// tags.
				_lvPreWarning.Items.Clear();

				_lvPreWarning.SuspendLayout();
				
				ListViewItem newItem;
				// For every used electrode add a progress bar and stuff
				for (int e=0; e < NoOfActiveElectrodes; e++)
				{
					// Another electrode found, add it to the listview
					newItem = new ABB.Robotics.Tps.Windows.Forms.ListViewItem();
					// Placeholder texts. UpdateListView overwrites them.
					newItem.Text = "Electrode " + e.ToString();
					newItem.SubItems.Add("remparts" + e.ToString());
					_lvPreWarning.Items.Add(newItem);
					
					// To be able to identify the progressbar with a ListViewItem more easily,
					//  I store the ListViewItem		
					IxdalinProgressBar bar = CreateProgressBar(newItem, e);
					// The item and the bar point at each other. item.Tag gives the bar, and
					// bar.Tag gives the item for the bar's click handler.
					newItem.Tag = bar;
					
					// Add the progress bar as a sub item to the listview
					// For some reason SubItems.Add did not work (it added a subitem but it 
					//  was not visible) and I had to use controls instead
					_lvPreWarning.Controls.Add(bar);
				}
			}
			catch (Exception)
			{}
		}

		private IxdalinProgressBar CreateProgressBar(ABB.Robotics.Tps.Windows.Forms.ListViewItem item, int index)
		{
			// A progress bar to be placed in a listview as a subitem in column 3
			IxdalinProgressBar bar = new IxdalinProgressBar();
		
			// Move it to the column with remaining parts so that it will appear 
			int newXpos = 25 + _lvPreWarning.Location.X + _columnElectrode.Width + _columnRemParts.Width;
			// Example: for index 2 with the list at the origin, X is 25+200+100 = 325, inside the
			// status column, and Y is 31 + 2*32 = 95.
			int newYPos = _lvPreWarning.Location.Y + _LISTVIEW_START_OFFSET + (index * _LISTVIEW_ITEM_OFFSET);
			
			bar.Location = new System.Drawing.Point(newXpos, newYPos);
			bar.Name = string.Empty;
			bar.Tag = item;

			bar.Size = new System.Drawing.Size(200,25);
			bar.ElectrodeNo = index+1;	// One larger than pure index for display purpose

			return bar;
		}

		// Added to only used pre warning view
		private void CheckAuthorization()
		{
			if(!_isAuthorized)
			{
				_lvPreWarning.Enabled = false;
			}
		}

		/// <summary>
		/// Runs on a worker thread and blocks on each 1151 reply, which the loadedObj handler
		/// signals.
		/// </summary>
		private void hadleElectrodeTelegramWorkThread()
		{
			PreWarningData	preWarn;							// Collects data during loop
			
			// This collection will be added to the UpdateListView function as event arguments
			System.Collections.Generic.List<PreWarningData> preWarnList = new System.Collections.Generic.List<PreWarningData>();
			
			byte[] telegram = _ixdalinSystem.ParamReader.AllObjects[1002].telegram;
			byte[] electrodeTelegram;
			int offset = ParameterReader.OFFSET;			
			int noOfElectrodes = _ixdalinSystem.ParamReader.AllObjects[1002].Length/6;
			int remainingParts = noOfElectrodes;
			int maxElectrodes = _ixdalinSystem.MaxNoElectrodes;

			try
			{
				for (int i = 0; i < noOfElectrodes; i++)
				{
					// Given the actual wear & status of every electrode, check the remaining parts
					// in another array and see if a warning or not should appear
				
					// Run through the telegram which look like ( 7a 80 06 04 prio status wear wear...)
					int ptr = (noOfElectrodes * 2) + i *2 + offset;
					// Integer division by 100 truncates toward zero. An electrode whose result is not
					// above 0 is skipped.
					long wear = System.BitConverter.ToInt16(telegram,ptr)/100;
				
					if (wear>0)
					{
						preWarn = new PreWarningData();
						preWarn.ElectrodeNo = i;
						preWarn.Wear = wear;

						ptr = i * 2 + offset;
						preWarn.Status = System.BitConverter.ToInt16(telegram, ptr);
						ptr = (noOfElectrodes * 4) + i *2 + offset;
						preWarn.RemParts = System.BitConverter.ToInt16(telegram, ptr);

						// Request electrode specific data too
						_ixdalinSystem.RequestSpecificObject(1151, i);
						if (_requestElectrodeInfo.WaitOne(2000, false))
						{
							electrodeTelegram = _ixdalinSystem.ParamReader.AllObjects[1151].telegram;
							// These 32-bit values are divided by 10 as integers before being stored.
							preWarn.MaxWear1 = System.BitConverter.ToInt32(electrodeTelegram, 10+offset)/10; 
							preWarn.MaxDress = System.BitConverter.ToInt16(electrodeTelegram, 14+offset);
							preWarn.WarningWear1 = System.BitConverter.ToInt32(electrodeTelegram, 2+offset)/10;
							preWarn.DressRequest = System.BitConverter.ToInt32(electrodeTelegram, 28+offset)/10; 
						
							// Add electrode information to the collection
							preWarnList.Add(preWarn);
						}
						else
						{
							// If any reply takes longer than 2 s, the whole refresh is dropped and
							// nothing is posted to the list; Update becomes usable again.
							BeginInvoke(new _emptyDelegate(this.EndWait));
							return;
						}
					}
				}
				// Update the listview with the new values, only when done so
				BeginInvoke(new EventHandler(UpdateListView), new object[] {preWarnList, EventArgs.Empty});
			}
			catch (ObjectDisposedException)
			{
				// The view was closed while the worker waited: its wait handle is closed.
			}
			catch (InvalidOperationException)
			{
				// The view was closed before the result could be posted.
			}
		}

		/// <summary>
		/// Posted by the worker threads when they end without a list update: Update is usable
		/// again and the wait cursor ends.
		/// </summary>
		private void EndWait()
		{
			_upDateView.Enabled = true;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Disables a menu item on the UI thread for the worker and listener threads.
		/// </summary>
		private void DisableItem(object sender, EventArgs e)
		{
			((MenuItem)sender).Enabled = false;
		}
	
		/// <summary>
		/// Worker thread. It reads object 1153 for the selected electrode, zeroes bytes 6-9 and
		/// 18-19, and saves it.
		/// </summary>
		private void ResetCountersThread()
		{
			try
			{
				// Reset the values
				_ixdalinSystem.RequestSpecificObject(1153,_ixdalinSystem.ElectrodeNumber);
				// Waits up to 1 s for the 1153 reply. On timeout, nothing is changed.
				if (_resetElectrode.WaitOne(1000, false))
				{

					int offset = ParameterReader.OFFSET;
					byte[] ArrTmp = _ixdalinSystem.ParamReader.AllObjects[1153].telegram;
            
					// Change the electrode date
					ArrTmp[6 + offset] = 0;
					ArrTmp[7 + offset] = 0;
					ArrTmp[8 + offset] = 0;
					ArrTmp[9 + offset] = 0;
            
					ArrTmp[18 + offset] = 0;
					ArrTmp[19 + offset] = 0;

					// Marking the object as changed is what makes saveElectrodeReset write it back.
					_ixdalinSystem.ParamReader.AllObjects[1153].status = ObjectDataStatus.changed;
			
					_ixdalinSystem.saveElectrodeReset();
					// avoid multiple clicks 
					BeginInvoke(new EventHandler(DisableItem), new object[] {_upResetView, EventArgs.Empty});
				}
				else
				{
					BeginInvoke(new _emptyDelegate(this.EndWait));
				}
			}
			catch (ObjectDisposedException)
			{
				// The view was closed while the reset waited: its wait handle is closed.
			}
			catch (InvalidOperationException)
			{
				// The view was closed before the reset could be posted.
			}
		}

		private void _ixdalinSystem_SaveReplyRecived(object sender, EventArgs e)
		{
			// The save reply marks the saved object unLoaded, so an unLoaded 1153 means the reset
			// was saved. Reloading 1002 makes the bars show the cleared counters.
			if ( _ixdalinSystem.ParamReader.AllObjects[1153].status == ObjectDataStatus.unLoaded)
			{
				_ixdalinSystem.RequestSpecificObject(1002,0);
				// Update stays disabled until UpdateListView enables it again. This runs on the
				// listener thread, so the menu is changed on the UI thread.
				BeginInvoke(new EventHandler(DisableItem), new object[] {_upDateView, EventArgs.Empty});
			}
		}
		
		private void ParamReader_loadedObj(object sender, LoadedObjEventArgs e)
		{
			// Wait for the electrode telegram
			if  (e.obj == 1002)
			{
                Cursor.Current = Cursors.WaitCursor;
				// Start a new thread to handle the electrode timer information
				Thread electrodeWorkThread = new Thread(new ThreadStart (this.hadleElectrodeTelegramWorkThread));
				electrodeWorkThread.Start();
			}
			else if (e.obj == 1151)
			{
				_requestElectrodeInfo.Set();
			}
			else if (e.obj == 1153)
			{
				_resetElectrode.Set();
			}
		}
		
		private void on_OperatingModeChanged(object sender, EventArgs e)
		{
			_opMode = _ixdalinSystem.GlobalState.OperatingMode;
			
			// Enable the reset when not in automatic mode and the user may modify the data
			if (_opMode != CtrlOperatingMode.Auto && _isAuthorized)
			{
				// This only enables Reset. The next refresh or selection change can disable it
				// again.
				_upResetView.Enabled = true;
			}
			else
			{
				_upResetView.Enabled = false;
			}
		}

		private void _lvPreWarning_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// If we are right in the middle of updating the electrodes in the ListView
			//  we will get a null reference exception. Check for that.
			if (_lvPreWarning.SelectedItem != null)
			{
				IxdalinProgressBar selBar = _lvPreWarning.SelectedItem.Tag as IxdalinProgressBar;
				if (selBar != null)
				{
					// The chosen electrode is stored in the system object, where the reset thread
					// and the confirmation text read it.
					_ixdalinSystem.ElectrodeNumber = selBar.ElectrodeNo;
					if (_opMode != CtrlOperatingMode.Auto)
						_upResetView.Enabled = true;
				}
				else
					_upResetView.Enabled = false;
			}
			else
				_upResetView.Enabled = false;
		}

		private void _upResetView_Click(object sender, System.EventArgs e)
		{
			GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.ResetSwitch_Callback), _tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_RESETELECTRODEVALUE") + " " + _ixdalinSystem.ElectrodeNumber.ToString(),
				_tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_RESETELECTRODE"), MessageBoxIcon.Warning, MessageBoxButtons.OKCancel);
		}

		private void ResetSwitch_Callback(object sender, MessageBoxEventArgs e)
		{
			// Check the message box reply
			if (e.DialogResult == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				// The reset runs on its own thread so the UI is not held while it waits for the
				// 1153 reply.
				Thread resetThread = new Thread(new ThreadStart(this.ResetCountersThread));
				resetThread.Start();
			}
		}

		private void _lvPreWarning_ScopeChange(object sender, System.EventArgs e)
		{
			// Somewhere in the code, the listview scope is changed  (tab stop focus)
			// and because of this the items visible in the listview is changed. We
			// need to adapt for this, to make the listview look good.
			try
			{
				foreach (ListViewItem item in _lvPreWarning.Items)
				{
					IxdalinProgressBar bar = item.Tag as IxdalinProgressBar;
					if (bar != null)
					{
						// Get the Y position of the bar, that is placed where the original
						//  position was, but with an offset. The listview is moved two lines up/down
						//  when scope is changed
						int offset;
						int topIndex = _lvPreWarning.TopItem.Index;
						// Rows above the top item are moved five rows up, out of sight: y = 31 -
						// 160 = -129 for a list at the origin. Visible rows are placed by their
						// distance from the top item, so the row at top+3 lands at y 127.
						if (item.Index < topIndex)
							offset = -5;
						else
							offset = item.Index - topIndex;

						int y = _lvPreWarning.Location.Y + _LISTVIEW_START_OFFSET + (offset * _LISTVIEW_ITEM_OFFSET);
						bar.Location = new System.Drawing.Point(bar.Location.X, y);
						
						// Make sure it looks nice. Otherwise, scrolling downwards will leave
						// a large white rectangle and scrolling upwards will lead to odd wires 
						bar.Invalidate();
					}
				}
			}
			catch
			{
			}
		}

		private void _upDateView_Click(object sender, EventArgs e)
		{
			try
			{	
				// Fetch the current status for electrode wear down
				_ixdalinSystem.RequestSpecificObject(1002,0);
			}
			finally
			{
			    // Disabled even if the request throws, until UpdateListView enables it again.
			    _upDateView.Enabled = false;
			}
		}

		protected override void CancelItem_Click(object sender, System.EventArgs e)
		{
			base.CancelItem_Click (sender, e);
		}

		private void _onTimer_Click(Object sender, EventArgs e)
		{
			// The old number is kept so a click on the timer already selected causes no reload.
			int timer = _timerNum;
			try
			{
				// Check where the text field says
				if (sender == _timer1)
				{
					_selectedTimer = _timer1.Text;
					_timer1.Checked = true;
					_timerNum = 1;
					_ixdalinSystem.SetTimerNumber(_timerNum);

					if (_timer2 != null)
						_timer2.Checked = false;
					if (_timer3 != null)
						_timer3.Checked = false;
					if (_timer4 != null)
						_timer4.Checked = false;
				}
				else if (sender == _timer2)
				{
					_selectedTimer = _timer2.Text;
					_timerNum = 2;
					_ixdalinSystem.SetTimerNumber(_timerNum);
					_timer1.Checked = false;
					_timer2.Checked = true;
					
					if (_timer3 != null)
						_timer3.Checked = false;
					if (_timer4 != null)
						_timer4.Checked = false;
				}
				else if (sender == _timer3)
				{
					_selectedTimer = _timer3.Text;
					_timerNum = 3;
					_ixdalinSystem.SetTimerNumber(_timerNum);

					_timer1.Checked = false;
					_timer2.Checked = false;
					_timer3.Checked = true;
					
					if (_timer4 != null)
						_timer4.Checked = false;
				}
				else if (sender == _timer4)
				{
					_selectedTimer = _timer4.Text;
					_timerNum = 4;
					_ixdalinSystem.SetTimerNumber(_timerNum);
					_timer1.Checked = false;
					_timer2.Checked = false;
					_timer3.Checked = false;
					_timer4.Checked = true;
				}

				// Only change the timer in software if it is different from the one in the drop
				//  down menu.
				if (_timerNum!=timer)
				{
					// After a change, the caption, the electrode list and the timer init object
					// are all refreshed for the new timer.
					_ixdalinSystem.SetTimerNumber(_timerNum);
					this.Text = GetMasterDialogText();

					_ixdalinSystem.RequestSpecificObject(1002,0);
					_ixdalinSystem.RequestTimerInitObject();
				}
			}
			catch(Exception ex)
			{
				GTPUMessageBox.Show(this, null, String.Format(_tpsRm.GetString("OPTBOSCH_MSGBOX_TXT_TIMERCHANGEERROR"), ex.ToString()), _tpsRm.GetString("OPTBOSCH_MSGBOX_CAPTION_UNEXPECTED"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		#endregion
	}
}
