using System;
using ABB.Robotics.Tps.Resources;

namespace ABB.Robotics.Processes.Ixdalin 
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for IxdalinProgressBar.
	/// </summary>
	public class IxdalinProgressBar : System.Windows.Forms.Control
	{
		#region Private Data

		/// <summary>
		/// The value and both levels are percentages from 0 to 100. The setters keep them inside
		/// that range.
		/// </summary>
		private float _currentValue;
		private float _valueWarning;
		private float _valueAlert;
		private Color _colorOk;
		private Color _colorWarning;
		private Color _colorAlert;
	
		// Used to be able to identify what electrode this progressbar belongs to
		private int _electrodeNumber;
		
		// Mandatory for visual studio
		private System.ComponentModel.Container components = null;
		
		// Used to draw text in the middle of the control
		private StringFormat _format = new StringFormat();

		#endregion

		#region Public Methods

		/// <summary>
		/// By default the bar is green up to 75%, yellow above 75% and red above 90%.
		/// </summary>
		public IxdalinProgressBar()
		{
			InitializeComponent();
			_colorOk = Color.Green;
			_colorWarning = Color.Yellow;
			_colorAlert = Color.Red;
			_valueWarning = 75;
			_valueAlert = 90;
			
			// Center the text during drawing
			_format.LineAlignment = StringAlignment.Center;

			// When clicking we will need to be able to know who that was
            this.Click += new EventHandler(IxdalinProgressBar_Click);
		}

		public int ElectrodeNo
		{
			get { return _electrodeNumber;}
			set { _electrodeNumber = value;}
		}

		public float WarningValue
		{
			get { return _valueWarning; } 
			set 
			{	
				// An out-of-range level becomes 100, so the bar never switches to that level's
				// colour.
				if (value < 0 || value > 100)
				{
					// The value is out of the range, just continue as if was normal (100%)
					_valueWarning = 100;
				}
				else
				{
					_valueWarning = value;
				}
				// A shown bar is painted again with the new level.
				Invalidate();
			} 
		}

		public float AlertValue
		{
			get { return _valueAlert; } 
			set 
			{	
				if (value < 0 || value > 100)
				{
					// The value is out of the range, just continue as if was normal (100%)
					_valueAlert = 100;
				}
				else
				{
					_valueAlert = value;
				}
				Invalidate();
			} 
		}

		public float Value
		{
			get { return _currentValue; } 
			set 
			{	
				// An out-of-range value becomes 0, which OnPaint shows as an empty bar with no
				// text.
				if (value < 0 || value > 100)
				{
					// The value is out of the range, show an empty bar (0%)
					_currentValue = 0;
				}
				else
				{
					_currentValue = value;
				}
				Invalidate();
			} 
		}

		#endregion

		#region Private Methods

		private void IxdalinProgressBar_Click(object sender, EventArgs e)
		{
			// To enable the double click/select event also through the progress
			//  bars integrated into the listview.
			IxdalinProgressBar mySelf = sender as IxdalinProgressBar;
			// Tag holds the owning ListViewItem, and Parent must be the Tps ListView that the bar
			// was added to.
			ABB.Robotics.Tps.Windows.Forms.ListViewItem selectedItem = (mySelf.Tag as ABB.Robotics.Tps.Windows.Forms.ListViewItem);
			if (selectedItem!=null)
				((ABB.Robotics.Tps.Windows.Forms.ListView)(this.Parent)).SelectedIndex = selectedItem.Index; 
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			// In normal state the bar is green
			SolidBrush myBrushOk = new SolidBrush(_colorOk);
			SolidBrush textBrush = new SolidBrush(Color.Black);

			// Create a pen to be used when drawing the outline of the progress bar
			Pen borderPen = new Pen(Color.Black);
			borderPen.Width = 1;
			
			// Draw a line around the control, otherwise itwill be hard to distinguish it
			// from the empty part of the control (in white)
			Rectangle r = ClientRectangle; 
			// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the right
			// and bottom edges inside the control.
			r.Height -= 1;
			r.Width -= 1;
			
			// Create a rectangle designating how the progress bar will be drawn
			// inside the outlined rectangle
			Rectangle r2 = ClientRectangle; 
			// Leaves a one pixel margin so the fill does not paint over the border.
			r2.Inflate(-1, -1);

			pe.Graphics.DrawRectangle(borderPen, r);

			if (_currentValue>0)
			{
				// We have a value above zero, draw the bar
				double width = r2.Width / 100.0;
				double drawSize = width * _currentValue;
				
				// Create a rectangle that shows how much should be filled
				Rectangle filledRect = new Rectangle(r2.X, r2.Y, Convert.ToInt16(drawSize), r2.Height);

				if (_currentValue > _valueWarning && _currentValue < _valueAlert )
				{
					myBrushOk.Color = _colorWarning;	// Yellow
				}
				else if (_currentValue >= _valueAlert)
				{
					myBrushOk.Color = _colorAlert;		// Red
				}
				pe.Graphics.FillRectangle(myBrushOk, filledRect);
			
				// Also draw the text within the control
				pe.Graphics.DrawString(string.Format("  {0}%", _currentValue.ToString()), Font, textBrush, r2, _format);
			}

			base.OnPaint(pe);
			// Free resources
			borderPen.Dispose();
			myBrushOk.Dispose();
			textBrush.Dispose();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
