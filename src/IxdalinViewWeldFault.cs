using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Xml;

using ABB.Robotics;
using ABB.Robotics.Tps.Taf;

using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.EventLogDomain;

namespace ABB.Robotics.Processes.Ixdalin
{
	/// <summary>
	/// Dialog derived from GTPUMasterDialog listing the latest weld fault event messages
	/// </summary>
	public class IxdalinViewWeldFault : ABB.Robotics.Tps.Windows.Forms.GTPUMasterDialog
	{
		private ABB.Robotics.Tps.Resources.TpsResourceManager	_tpsRm;

		private IxdalinSystem						_ixdalinSystem;

		private ABB.Robotics.Tps.Windows.Forms.ListView			_lvLastWeld;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader		_columnDateTime;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader		_columnTitle;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader		_columnActionTaken;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader		_columnType;

		private ABB.Robotics.Tps.Windows.Forms.MainMenu			_mainMenu;

		private System.Windows.Forms.Label						_lblToOpen;
		private EventMessage									_eventMessage;	

		private const int _maxNoOfWeldFaults = 20;  // max no of weld faults which can be shown

		private ABB.Robotics.Controllers.Controller	_controller; // GetController


		/// <summary>
		/// Constructor of IxdalinViewWeldFault
		/// </summary>
		public IxdalinViewWeldFault(IxdalinSystem ixdalinSys, ABB.Robotics.Tps.Resources.TpsResourceManager tpsRM)
		{
			_tpsRm = tpsRM;
			_ixdalinSystem = ixdalinSys;


			// Required for Windows Form Designer support
			MyInitializeComponent();

			// Add any constructor code after InitializeComponent call
			_controller = new ABB.Robotics.Controllers.Controller();
			// The handler is attached before the initial fill, so events written during the fill
			// are also delivered.
			_controller.EventLog.MessageWritten += new ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventHandler(anEventLog_MessageWritten);

			FillEventListWithCategory(CategoryType.IxdalinWelding);

		}// end constructor

		protected override void Dispose(bool disposing) 
		{
			// The IsDisposed check keeps a second Dispose call from unhooking and disposing twice.
			// The handler is removed before the controller is disposed.
			if (!IsDisposed && disposing) 
			{
				// Hook out
				_controller.EventLog.MessageWritten -= new ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventHandler(anEventLog_MessageWritten);

				if (_eventMessage   != null) { _eventMessage.Dispose(); _eventMessage = null; }
				// The listed messages are kept in the items' tags until the view closes.
				foreach (ABB.Robotics.Tps.Windows.Forms.ListViewItem item in _lvLastWeld.Items) { ((EventLogMessage)item.Tag).Dispose(); }
				if (_lvLastWeld		!= null) { _lvLastWeld.Dispose(); _lvLastWeld = null; }
				if (_lblToOpen		!= null) { _lblToOpen.Dispose(); _lblToOpen = null; }
				if (_controller		!= null) { _controller.Dispose(); _controller = null; }
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Visually initializes the component
		/// </summary>
		private void MyInitializeComponent() 
		{
			_lvLastWeld = new ABB.Robotics.Tps.Windows.Forms.ListView();
			
			_columnDateTime = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			_columnTitle = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			_columnActionTaken = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			_columnType = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();

			// label
			_lblToOpen = new System.Windows.Forms.Label();	
			_lblToOpen.Font = TpsFont.Font10b;
			_lblToOpen.Location = new System.Drawing.Point(0, 5);
			_lblToOpen.Size = new System.Drawing.Size(640,20);
			_lblToOpen.Text = _tpsRm.GetString("OPTBOSCH_FAULT_LBL_TAPTOOPEN");

			//lvLastWeldFaults
			_lvLastWeld.Columns.Add(_columnActionTaken);
			_lvLastWeld.Columns.Add(_columnTitle);
			_lvLastWeld.Columns.Add(_columnDateTime);
			_lvLastWeld.Columns.Add(_columnType);

			_lvLastWeld.ShowSelection = true;
			_lvLastWeld.ShowNumberOfItems = true;
			_lvLastWeld.Scrollable = true;
			_lvLastWeld.ForeColor = Color.Green;

			_lvLastWeld.Location = new System.Drawing.Point(0, 30);
			_lvLastWeld.Size = new System.Drawing.Size(640, 310);
			_lvLastWeld.View = System.Windows.Forms.View.Details;

			_lvLastWeld.ItemActivate += new EventHandler(_lvLastWeld_ItemActivate);

			// columns
			_columnActionTaken.Text = _tpsRm.GetString("OPTBOSCH_FAULT_COLHEAD_CODE");
			_columnActionTaken.Width = 50;
			_columnDateTime.Text = _tpsRm.GetString("OPTBOSCH_FAULT_COLHEAD_DATETIME");
			_columnDateTime.Width = 190;
			_columnTitle.Text = _tpsRm.GetString("OPTBOSCH_FAULT_COLHEAD_TITLE");
			_columnTitle.Width = 260;
			_columnType.Text = _tpsRm.GetString("OPTBOSCH_FAULT_COLHEAD_TYPE");
			_columnType.Width = 150;

			// Menu
			_mainMenu = new ABB.Robotics.Tps.Windows.Forms.MainMenu();
			Menu = _mainMenu;

			// dialog
			Text = _tpsRm.GetString("OPTBOSCH_FAULT_TXT_CAPTION");

			// place controls
			MainPanel.Controls.Add(_lvLastWeld); 
			MainPanel.Controls.Add(_lblToOpen);

			// enable cancel button
			CancelItemEnabled = true;
			CancelItem.Text = _tpsRm.GetString("OPTBOSCH_COMMON_TXT_CLOSE");
		}// end MyInitializeComponent

		
		private void FillEventListWithCategory(ABB.Robotics.Controllers.EventLogDomain.CategoryType cat)
		{
			EventLogCategory			category = null;

			try
			{
				// The fill starts from an empty list. If GetCategory or an enumeration step
				// throws, the exception is swallowed and the list keeps whatever was added so far.
				_lvLastWeld.Items.Clear();

				category = _controller.EventLog.GetCategory(cat);

				// A listed message stays as its item's tag; the others are disposed there.
				foreach (EventLogMessage categoryMessage in category.Messages)
				{
					AddEventMessageToListView(categoryMessage, false);
				}//end foreach (EventLogMessage categoryMessage in category.Messages)
			}//end try
			catch (System.Exception) 
			{
			}
			finally
			{
				if(null != category)
				{
					category.Dispose();
					category = null;
				}//end if
			}//end finally
		}// end FillEventListWithCategory

		private void AddEventMessageToListView(EventLogMessage msg, bool refresh)
		{
			EventLogMessage listMessage = null;

			try
			{
				// Only event numbers 600–749 are listed. Any other number in the category is
				// ignored without a message.
				if ((msg.Number >= 700 && msg.Number <= 749) || (msg.Number >= 600 && msg.Number <= 699))
				{
					// Layout is suspended only for live updates. The initial fill passes false and
					// adds items without a refresh per item.
					if (refresh) _lvLastWeld.SuspendLayout();

					ABB.Robotics.Tps.Windows.Forms.ListViewItem lvItem;
					lvItem = new ABB.Robotics.Tps.Windows.Forms.ListViewItem(msg.Number.ToString());
					lvItem.SubItems.Add(msg.Title);
					lvItem.SubItems.Add(msg.TimeStamp.ToString());
					lvItem.SubItems.Add(msg.Type.ToString());

					// save event message number
					lvItem.Tag = msg;

					// The list is kept newest first, so when it already holds _maxNoOfWeldFaults
					// items the last (oldest) one is dropped with its message to make room. The
					// count never goes above 20.
					int count = _lvLastWeld.Items.Count;
					if (count >= _maxNoOfWeldFaults)
					{
						((EventLogMessage)_lvLastWeld.Items[count-1].Tag).Dispose();
						_lvLastWeld.Items[count-1].Dispose();
						_lvLastWeld.Items.RemoveAt(count-1);
						count--;
					}//end if (count >= _maxNoOfWeldFaults)

					int index, prev;
					if (count == 0)
					{
						_lvLastWeld.Items.Add(lvItem);
					}
					else
					{
						// The new item goes just before the first listed entry with a smaller
						// sequence number. It is appended at the end only when it is older than
						// all of them. With sequences 9, 7 and a new 8, it is inserted at index 1,
						// before 7.
						for (index = 0; index < count; index++)
						{
							//get the sequence of the event messages currently in the list
							listMessage = (EventLogMessage) _lvLastWeld.Items[index].Tag;
							prev = listMessage.SequenceNumber;
							listMessage = null;
	
							if (msg.SequenceNumber > prev)
							{
								_lvLastWeld.Items.Insert(index, lvItem);
								break;
							}//end if

							if (index == count-1)
							{
								_lvLastWeld.Items.Add(lvItem);
								break;
							}//end if
						}//end for
					}//end if (count == 0)
					
					if (refresh) 
					{
						_lvLastWeld.ResumeLayout();
						_lvLastWeld.Refresh();
					}//end if (refresh) 
				}//end if ((msg.Number >= 700
				else
				{
					// A message that is not listed is not kept.
					msg.Dispose();
				}

			}//end try
			catch (System.Exception) 
			{
			}//end catch
			finally
			{
				if(null != listMessage)
				{
					listMessage.Dispose();
					listMessage = null;
				}//end if
			}//end finally
		}// end AddEventMessageToListView


		private void _lvLastWeld_ItemActivate(object sender, System.EventArgs e)
		{
			EventLogMessage eMsg = null;

			try
			{
				//Get event message
				eMsg = (EventLogMessage) _lvLastWeld.SelectedItem.Tag;

				// Only one detail dialog is kept. The previous one is disposed before a new one is
				// created for the tapped item.
				if(null != _eventMessage)
				{
					_eventMessage.Dispose();
					_eventMessage = null;
				}//end if
	
				_eventMessage = new EventMessage(_tpsRm);

				// The message stays with its item, so it is not disposed here.
				_eventMessage.ShowEvent(eMsg);
				_eventMessage.ShowMe(this);
			}//end try
			catch (System.Exception) 
			{
			}
		}// end _lvLastWeld_ItemActivate


		private void anEventLog_MessageWritten(object sender, ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventArgs e) 
		{
			// The event log raises MessageWritten on a thread other than the UI thread. Invoke
			// runs the filter on the dialog's thread and blocks until it returns, so the ListView
			// is only touched from the UI thread.
			this.Invoke(new EventHandler(FilterOutIxdalinWeldTimerEvents), new object[]{ sender, e});
		}// end anEventLog_MessageWritten


		private void FilterOutIxdalinWeldTimerEvents(object sender, System.EventArgs e)
		{
			EventLogMessage eMsg = null;

			try
			{
				// update new message
				ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventArgs margs = (ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventArgs)e;

				eMsg = margs.Message;

				// Only IxdalinWelding messages reach the list, which keeps or disposes them. Any
				// other message is disposed in finally.
				ABB.Robotics.Controllers.EventLogDomain.CategoryType cat = eMsg.CategoryType;

				if (cat == CategoryType.IxdalinWelding)
				{
					AddEventMessageToListView(eMsg, true);
					eMsg = null;
				}//end if (cat == CategoryType.IxdalinWelding)
			}//end try
			catch(System.Exception)
			{
			}
			finally
			{
				if(null != eMsg)
				{
					eMsg.Dispose();
					eMsg = null;
				}//end if
			}//end finally
		}// end FilterOutIxdalinWeldTimerEvents
	}//end public class IxdalinViewWeldFault


	/// <summary>
	/// Dialog derived from GTPUMasterDialog showing the details of one event message
	/// </summary>
	public class EventMessage : ABB.Robotics.Tps.Windows.Forms.GTPUMasterDialog
	{
		private System.Windows.Forms.Label						_lblMessageNumber;
		private System.Windows.Forms.Label						_lblMessageTitle;
		private System.Windows.Forms.Label						_lblMessageDate;
		private System.Windows.Forms.TextBox					_messageText;
		private System.Windows.Forms.PictureBox					_picBoxMessageType;

		private ABB.Robotics.Tps.Resources.TpsResourceManager	_tpsRM;

		private ABB.Robotics.Tps.Windows.Forms.MainMenu			_mainMenu;


		/// <summary>
		/// Constructor of EventMessage
		/// </summary>
		public EventMessage(ABB.Robotics.Tps.Resources.TpsResourceManager tpsRM)
		{
			_tpsRM = tpsRM;

			// Required for Windows Form Designer support
			MyInitializeComponent();
		}// end constructor

		protected override void Dispose(bool disposing) 
		{
			if (!IsDisposed && disposing) 
			{
				if (_lblMessageNumber	!= null) { _lblMessageNumber.Dispose(); _lblMessageNumber = null; }
				if (_lblMessageTitle	!= null) { _lblMessageTitle.Dispose(); _lblMessageTitle = null; }
				if (_lblMessageDate		!= null) { _lblMessageDate.Dispose(); _lblMessageDate = null; }
				if (_messageText		!= null) { _messageText.Dispose(); _messageText = null; }
				if (_picBoxMessageType	!= null) { _picBoxMessageType.Dispose(); _picBoxMessageType = null; }
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Visually initializes the component
		/// </summary>
		private void MyInitializeComponent() 
		{
			_lblMessageNumber	= new System.Windows.Forms.Label();
			_lblMessageTitle	= new System.Windows.Forms.Label();
			_lblMessageDate		= new System.Windows.Forms.Label();
			
			_messageText		= new System.Windows.Forms.TextBox();
			_picBoxMessageType	= new System.Windows.Forms.PictureBox();
			_mainMenu			= new ABB.Robotics.Tps.Windows.Forms.MainMenu();

			// _lblMessageCode
			_lblMessageNumber.Location = new System.Drawing.Point(16, 8);
			_lblMessageNumber.Size = new System.Drawing.Size(304,25);
			_lblMessageNumber.Text = "Event message - xxyyyy";
			_lblMessageNumber.Font = TpsFont.Font14;
			
			// _lblMessageTitle
			_lblMessageTitle.Location = new System.Drawing.Point(50, 64);
			_lblMessageTitle.Size = new System.Drawing.Size(510, 25);
			_lblMessageTitle.Text = "This is the area where the message title is presented.";
			_lblMessageTitle.Font = TpsFont.Font16;

			// _lblMessageDate
			_lblMessageDate.Location = new System.Drawing.Point(304, 8);
			_lblMessageDate.Size = new System.Drawing.Size(304,25);
			_lblMessageDate.Text = "This is the area where the message date is presented.";
			_lblMessageDate.TextAlign = ContentAlignment.TopRight;
			_lblMessageDate.Font = TpsFont.Font14;

			// _messageText
			_messageText.Location = new System.Drawing.Point(24, 104);
			_messageText.Multiline = true;
			_messageText.Enabled = true;
			_messageText.WordWrap = true;
			_messageText.ScrollBars = ScrollBars.Both;
			_messageText.Size = new System.Drawing.Size(592, 210);
			_messageText.Text = "This is the area where the message text will be presented.";		
			_messageText.Font = TpsFont.Font14;
			_messageText.BackColor = Color.White;

			// _picBoxMessageType
			_picBoxMessageType.Location = new System.Drawing.Point(16, 40);
			_picBoxMessageType.Size = new System.Drawing.Size(32, 32);
			
			// Menu
			Menu = _mainMenu;

			// dialog
			Text = _tpsRM.GetString("OPTBOSCH_EVENTMESSAGE_TXT_CAPTION");
			BackColor = Color.White;

			// add controls to dialog
			MainPanel.Controls.Add(_picBoxMessageType);
			MainPanel.Controls.Add(_messageText);
			MainPanel.Controls.Add(_lblMessageTitle);
			MainPanel.Controls.Add(_lblMessageDate);
			MainPanel.Controls.Add(_lblMessageNumber);

			// enable cancel button
			CancelItemEnabled = true;
			CancelItem.Text = _tpsRM.GetString("OPTBOSCH_COMMON_TXT_CLOSE");
		}// end MyInitializeComponent


		//private method
		private string DisplayBody(string xmlBody)
		{
			XmlParserContext inContext = new XmlParserContext(null, null, null, XmlSpace.None);
			// A null XmlResolver stops the reader from resolving external entities or DTDs
			// referenced in the message body.
			XmlTextReader reader = new XmlTextReader(xmlBody, XmlNodeType.Document, inContext);  
			if (reader != null) reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
			reader.XmlResolver = null;

			System.Text.StringBuilder strDisplayBody = new System.Text.StringBuilder();

			// Only Description, Consequences, Causes and Actions elements are shown, in document
			// order. Each one becomes its name, its text and a blank line. For example,
			// <Description>Low current</Description> gives "Description\r\nLow current\r\n\r\n".
			// Any other element is skipped.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				switch (reader.Name)
				{
					case "Description":
					{
						strDisplayBody.Append(String.Format("{0}\r\n{1}\r\n", reader.Name, reader.ReadString()));
						strDisplayBody.Append(String.Format("{0}\r\n", string.Empty));
						break;
					}
					case "Consequences":
					{
						strDisplayBody.Append(String.Format("{0}\r\n{1}\r\n", reader.Name, reader.ReadString()));
						strDisplayBody.Append(String.Format("{0}\r\n", string.Empty));
						break;
					}
					case "Causes":
					{
						strDisplayBody.Append(String.Format("{0}\r\n{1}\r\n", reader.Name, reader.ReadString()));
						strDisplayBody.Append(String.Format("{0}\r\n", string.Empty));
						break;
					}
					case "Actions":
					{
						strDisplayBody.Append(String.Format("{0}\r\n{1}\r\n", reader.Name, reader.ReadString()));
						strDisplayBody.Append(String.Format("{0}\r\n", string.Empty));
						break;
					}
				}//end switch (reader.Name)
			}//end while

			return strDisplayBody.ToString();
		}


		//public method
		public void ShowEvent(EventLogMessage eventMessage)
		{
			// Any failure while filling the dialog is swallowed, so the labels may show partly
			// updated values.
			try
			{
				//Set the PictureBox Image for displaying the severity of the message
				switch (eventMessage.Type)
				{
					// Types other than Error, Information and Warning leave the picture box image
					// unchanged.
					case EventLogEntryType.Error:
						_picBoxMessageType.Image = _tpsRM.GetImage("bostpu-error32.png");
						break;
					case  EventLogEntryType.Information:
						_picBoxMessageType.Image = _tpsRM.GetImage("bostpu-information32.png");
						break;
					case  EventLogEntryType.Warning:
						_picBoxMessageType.Image = _tpsRM.GetImage("bostpu-warningSign32.png");
						break;
				}//end switch

				//set the message text
				_messageText.Text = " ";

				//set the information labels
				_lblMessageNumber.Text = _tpsRM.GetString("OPTBOSCH_EVENTMESSAGE_LBL_EVENTMESS") + " " + eventMessage.Number;
				_lblMessageTitle.Text = eventMessage.Title;
				_lblMessageDate.Text = eventMessage.TimeStamp.ToString();

				// When Body is null, the text box keeps the single space set above.
				if(eventMessage.Body != null) _messageText.Text = this.DisplayBody(eventMessage.Body);
						
				Invalidate();
			}//end try
			catch (System.Exception) 
			{
			}//end catch
		}// end ShowEvent

	}//end public class EventMessage
}
