// Stand-in for the pendant SDK's ABB.Robotics.Tps.Controls: the picture button, the group box
// and the number pad, drawn with Windows Forms.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Controls
{
    /// <summary>
    /// A button drawn as its up image, and as its down image while pressed.
    /// </summary>
    public class TpsCtrlPicButtonEx : Control
    {
        private bool _pressed;

        public TpsCtrlPicButtonEx()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Image UpImage { get; set; }
        public Image DownImage { get; set; }

        /// <summary>
        /// Raises Click when the button is enabled, as a tap does.
        /// </summary>
        public void PerformClick()
        {
            if (Enabled)
            {
                OnClick(EventArgs.Empty);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = _pressed ? DownImage : UpImage;
            if (image != null)
            {
                e.Graphics.DrawImage(image, ClientRectangle);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>
    /// A frame around a group of controls.
    /// </summary>
    public class TpsCtrlGroupBox : GroupBox
    {
    }

    /// <summary>
    /// A number pad that writes into its Target text box and closes with OK or Cancel; with
    /// DisplayLimits it shows Min and Max and takes OK only for a number between them. Closing
    /// puts it back at the place and size it was created with.
    /// </summary>
    public class TpsCtrlNumPadWrapper : UserControl
    {
        private readonly Label _limits = new Label();
        private readonly Button _point;
        private readonly Button _sign;
        private readonly Rectangle _home;

        public event EventHandler Closed;

        public TpsCtrlNumPadWrapper()
        {
            Size = new Size(240, 250);
            BackColor = Color.Gainsboro;
            BorderStyle = BorderStyle.FixedSingle;
            _limits.Location = new Point(4, 4);
            _limits.Size = new Size(230, 20);
            Controls.Add(_limits);
            string[] keys = { "7", "8", "9", "<", "4", "5", "6", "-", "1", "2", "3", ".", "0", "OK", "Cancel" };
            for (int i = 0; i < keys.Length; i++)
            {
                Button key = new Button();
                key.Text = keys[i];
                key.Name = keys[i];
                key.Location = new Point(4 + (i % 4) * 58, 28 + (i / 4) * 54);
                key.Size = new Size(i == 14 ? 112 : 54, 50);
                string pressed = keys[i];
                key.Click += delegate { Press(pressed); };
                Controls.Add(key);
            }
            _sign = (Button)Controls["-"];
            _point = (Button)Controls["."];
            Visible = false;
            _home = Bounds;
        }

        private bool _displayLimits;
        private double _min;
        private double _max;

        public TextBox Target { get; set; }
        public Font LimitFont { get; set; }
        public bool EnablePoint { get; set; }
        public bool EnableSign { get; set; }

        public bool DisplayLimits
        {
            get { return _displayLimits; }
            set
            {
                _displayLimits = value;
                ShowLimits();
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                ShowLimits();
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                ShowLimits();
            }
        }
        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// Closes the pad with that result; OK is refused for a text that is no number within the
        /// limits shown.
        /// </summary>
        public void Close(DialogResult result)
        {
            double value;
            if (result == DialogResult.OK && DisplayLimits
                && !(double.TryParse(Target.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value >= Min && value <= Max))
            {
                _limits.ForeColor = Color.Red;
                return;
            }
            DialogResult = result;
            Visible = false;
            Bounds = _home;
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            _limits.ForeColor = Color.Black;
            _point.Enabled = EnablePoint;
            _sign.Enabled = EnableSign;
            ShowLimits();
        }

        private void ShowLimits()
        {
            _limits.Font = LimitFont ?? Font;
            _limits.Text = _displayLimits ? "Min " + _min + "   Max " + _max : string.Empty;
        }

        private void Press(string key)
        {
            switch (key)
            {
                case "OK":
                    Close(DialogResult.OK);
                    break;
                case "Cancel":
                    Close(DialogResult.Cancel);
                    break;
                case "<":
                    Target.SelectionLength = 0;
                    Target.Text = Target.Text.Length > 0 ? Target.Text.Substring(0, Target.Text.Length - 1) : string.Empty;
                    break;
                default:
                    Target.SelectedText = key == "." ? CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator : key;
                    break;
            }
        }
    }
}
