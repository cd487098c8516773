// Stand-in for the pendant SDK's ABB.Robotics.Tps.Windows.Forms: views, master dialogs, the menu
// bar, message boxes, fonts and the plain controls, drawn with Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Windows.Forms
{
    #region Views
    /// <summary>
    /// A pendant view: 640x390. Its window handle is created with it, so Invoke works before it
    /// is shown.
    /// </summary>
    public class TpsForm : ContainerControl
    {
        private bool _closing;

        /// <summary>
        /// Raised by CloseMe; a handler may close and dispose the view.
        /// </summary>
        public event CancelEventHandler Closing;

        public TpsForm()
        {
            Size = new Size(640, 390);
            BackColor = Color.White;
            CreateHandle();
        }

        /// <summary>
        /// Shows the view over its parent.
        /// </summary>
        public void ShowMe(Control parent)
        {
            Location = Point.Empty;
            parent.Controls.Add(this);
            BringToFront();
            Show();
        }

        /// <summary>
        /// Raises Closing and, unless cancelled, takes the view away from its parent.
        /// </summary>
        public void CloseMe()
        {
            if (_closing || IsDisposed)
            {
                return;
            }
            _closing = true;
            CancelEventArgs args = new CancelEventArgs();
            if (Closing != null)
            {
                Closing(this, args);
            }
            if (!args.Cancel && !IsDisposed)
            {
                Hide();
                if (Parent != null)
                {
                    Parent.Controls.Remove(this);
                }
            }
            _closing = false;
        }
    }

    /// <summary>
    /// A view with a main panel and a menu bar at the bottom that shows its menu and, when
    /// enabled, the action and cancel items.
    /// </summary>
    public class GTPUMasterDialog : TpsForm
    {
        private const int _MENUBAR_HEIGHT = 45;
        private readonly Panel _mainPanel;
        private readonly MenuBar _menuBar;
        private readonly MenuItem _actionItem = new MenuItem();
        private readonly MenuItem _cancelItem = new MenuItem();
        private MainMenu _menu;
        private bool _actionItemEnabled;
        private bool _cancelItemEnabled;

        public GTPUMasterDialog()
        {
            _mainPanel = new Panel();
            _mainPanel.Location = Point.Empty;
            _mainPanel.Size = new Size(Width, Height - _MENUBAR_HEIGHT);
            _menuBar = new MenuBar(this);
            _menuBar.Location = new Point(0, Height - _MENUBAR_HEIGHT);
            _menuBar.Size = new Size(Width, _MENUBAR_HEIGHT);
            Controls.Add(_mainPanel);
            Controls.Add(_menuBar);
            _actionItem.DockToRight = true;
            _cancelItem.DockToRight = true;
            _actionItem.Click += delegate(object sender, EventArgs e) { ActionItem_Click(sender, e); };
            _cancelItem.Click += delegate(object sender, EventArgs e) { CancelItem_Click(sender, e); };
        }

        public Panel MainPanel
        {
            get { return _mainPanel; }
        }

        public MainMenu Menu
        {
            get { return _menu; }
            set
            {
                _menu = value;
                _menuBar.Invalidate();
            }
        }

        public MenuItem ActionItem
        {
            get { return _actionItem; }
        }

        public MenuItem CancelItem
        {
            get { return _cancelItem; }
        }

        public bool ActionItemEnabled
        {
            get { return _actionItemEnabled; }
            set
            {
                _actionItemEnabled = value;
                _menuBar.Invalidate();
            }
        }

        public bool CancelItemEnabled
        {
            get { return _cancelItemEnabled; }
            set
            {
                _cancelItemEnabled = value;
                _menuBar.Invalidate();
            }
        }

        protected virtual void ActionItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        protected virtual void CancelItem_Click(object sender, EventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// The items the bar shows, left to right.
        /// </summary>
        internal List<MenuItem> BarItems()
        {
            List<MenuItem> left = new List<MenuItem>();
            List<MenuItem> right = new List<MenuItem>();
            if (_menu != null)
            {
                foreach (MenuItem item in _menu.MenuItems)
                {
                    (item.DockToRight ? right : left).Add(item);
                }
            }
            if (_actionItemEnabled)
            {
                right.Add(_actionItem);
            }
            if (_cancelItemEnabled)
            {
                right.Add(_cancelItem);
            }
            left.Add(null);
            left.AddRange(right);
            return left;
        }
    }

    /// <summary>
    /// Draws a dialog's menu bar: an item is a cell; a tap on an item with sub-items opens them
    /// as a menu.
    /// </summary>
    internal class MenuBar : Control
    {
        private const int _CELL_WIDTH = 106;
        private readonly GTPUMasterDialog _dialog;

        public MenuBar(GTPUMasterDialog dialog)
        {
            _dialog = dialog;
            BackColor = Color.Gainsboro;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            MenuItem.AnyChanged += OnItemChanged;
        }

        protected override void Dispose(bool disposing)
        {
            MenuItem.AnyChanged -= OnItemChanged;
            base.Dispose(disposing);
        }

        private void OnItemChanged(object sender, EventArgs e)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
        }

        /// <summary>
        /// Cells of the shown items: left items from the left edge, the others to the right edge.
        /// </summary>
        private List<KeyValuePair<Rectangle, MenuItem>> Cells()
        {
            List<MenuItem> items = _dialog.BarItems();
            int gap = items.IndexOf(null);
            List<KeyValuePair<Rectangle, MenuItem>> cells = new List<KeyValuePair<Rectangle, MenuItem>>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null)
                {
                    continue;
                }
                int x = i < gap ? i * _CELL_WIDTH : Width - (items.Count - i) * _CELL_WIDTH;
                cells.Add(new KeyValuePair<Rectangle, MenuItem>(new Rectangle(x, 0, _CELL_WIDTH - 1, Height - 1), items[i]));
            }
            return cells;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            foreach (KeyValuePair<Rectangle, MenuItem> cell in Cells())
            {
                e.Graphics.FillRectangle(Brushes.WhiteSmoke, cell.Key);
                e.Graphics.DrawRectangle(Pens.Gray, cell.Key);
                e.Graphics.DrawString(cell.Value.Text, Font, cell.Value.Enabled ? Brushes.Black : Brushes.Silver, cell.Key, format);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            foreach (KeyValuePair<Rectangle, MenuItem> cell in Cells())
            {
                MenuItem item = cell.Value;
                if (!cell.Key.Contains(e.Location) || !item.Enabled)
                {
                    continue;
                }
                if (item.MenuItems.Count == 0)
                {
                    // After the mouse event: the click may dispose the dialog.
                    BeginInvoke(new MethodInvoker(item.PerformClick));
                    return;
                }
                ContextMenuStrip menu = new ContextMenuStrip();
                foreach (MenuItem sub in item.MenuItems)
                {
                    ToolStripMenuItem entry = new ToolStripMenuItem(sub.Text);
                    entry.Checked = sub.Checked;
                    entry.Enabled = sub.Enabled;
                    MenuItem chosen = sub;
                    entry.Click += delegate { BeginInvoke(new MethodInvoker(chosen.PerformClick)); };
                    menu.Items.Add(entry);
                }
                menu.Show(this, new Point(cell.Key.X, 0), ToolStripDropDownDirection.AboveRight);
                return;
            }
        }
    }
    #endregion

    #region Menus
    /// <summary>
    /// The menu of a dialog.
    /// </summary>
    public class MainMenu
    {
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }
    }

    /// <summary>
    /// Menu items in order; adding one redraws the menu bars.
    /// </summary>
    public class MenuItemCollection : Collection<MenuItem>
    {
        protected override void InsertItem(int index, MenuItem item)
        {
            base.InsertItem(index, item);
            MenuItem.RaiseAnyChanged();
        }
    }

    /// <summary>
    /// An item of a menu bar, or of the menu an item opens.
    /// </summary>
    public class MenuItem
    {
        private static readonly object _changedLock = new object();
        private static EventHandler _anyChanged;
        private readonly MenuItemCollection _menuItems = new MenuItemCollection();
        private string _text = string.Empty;
        private bool _enabled = true;
        private bool _checked;

        public event EventHandler Click;

        /// <summary>
        /// Raised, on any thread, when any item's look changes.
        /// </summary>
        internal static event EventHandler AnyChanged
        {
            add
            {
                lock (_changedLock)
                {
                    _anyChanged += value;
                }
            }
            remove
            {
                lock (_changedLock)
                {
                    _anyChanged -= value;
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaiseAnyChanged();
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaiseAnyChanged();
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        public bool DockToRight { get; set; }

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Raises Click, as a tap on the item does.
        /// </summary>
        public void PerformClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        internal static void RaiseAnyChanged()
        {
            EventHandler handler;
            lock (_changedLock)
            {
                handler = _anyChanged;
            }
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
    #endregion

    #region Message box
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    /// <summary>
    /// Carries the button that closed a message box.
    /// </summary>
    public class MessageBoxEventArgs : EventArgs
    {
        private readonly DialogResult _dialogResult;

        public MessageBoxEventArgs(DialogResult dialogResult)
        {
            _dialogResult = dialogResult;
        }

        public DialogResult DialogResult
        {
            get { return _dialogResult; }
        }
    }

    /// <summary>
    /// A message box that does not block: its buttons close it and call the callback.
    /// </summary>
    public class GTPUMessageBox : Form
    {
        private readonly MessageBoxEventHandler _callback;
        private readonly Label _message;

        private GTPUMessageBox(MessageBoxEventHandler callback, string text, string caption, MessageBoxButtons buttons)
        {
            _callback = callback;
            Text = caption;
            ClientSize = new Size(420, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            _message = new Label();
            _message.Text = text;
            _message.Location = new Point(10, 10);
            _message.Size = new Size(400, 130);
            Controls.Add(_message);
            DialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                    results = new DialogResult[] { DialogResult.Yes, DialogResult.No };
                    break;
                case MessageBoxButtons.OKCancel:
                    results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel };
                    break;
                default:
                    results = new DialogResult[] { DialogResult.OK };
                    break;
            }
            for (int i = 0; i < results.Length; i++)
            {
                Button button = new Button();
                button.Text = results[i].ToString();
                button.Location = new Point(310 - i * 110, 150);
                button.Size = new Size(100, 40);
                DialogResult result = results[i];
                button.Click += delegate { Answer(result); };
                Controls.Add(button);
            }
        }

        /// <summary>
        /// The text the box shows.
        /// </summary>
        public string Message
        {
            get { return _message.Text; }
        }

        /// <summary>
        /// Shows the box and returns at once; callback may be null.
        /// </summary>
        public static void Show(Control owner, MessageBoxEventHandler callback, string text, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            new GTPUMessageBox(callback, text, caption, buttons).Show();
        }

        /// <summary>
        /// Closes the box as its button does and calls the callback.
        /// </summary>
        public void Answer(DialogResult result)
        {
            Close();
            if (_callback != null)
            {
                _callback(this, new MessageBoxEventArgs(result));
            }
        }
    }
    #endregion

    #region Controls
    /// <summary>
    /// A plain pendant control; it paints through its own buffer, so a paint handler may dispose
    /// the Graphics it is handed.
    /// </summary>
    public class TpsControl : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Bitmap buffer = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                Graphics graphics = Graphics.FromImage(buffer);
                graphics.Clear(BackColor);
                base.OnPaint(new PaintEventArgs(graphics, ClientRectangle));
                graphics.Dispose();
                e.Graphics.DrawImage(buffer, 0, 0);
            }
        }
    }

    /// <summary>
    /// The pendant's fonts, sized in pixels.
    /// </summary>
    public static class TpsFont
    {
        public static readonly Font Font9b = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold, GraphicsUnit.Pixel);
        public static readonly Font Font10b = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold, GraphicsUnit.Pixel);
        public static readonly Font Font13b = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Bold, GraphicsUnit.Pixel);
        public static readonly Font Font14 = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular, GraphicsUnit.Pixel);
        public static readonly Font Font16 = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Regular, GraphicsUnit.Pixel);
        public static readonly Font Font16b = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold, GraphicsUnit.Pixel);
    }

    /// <summary>
    /// The pendant's picture box.
    /// </summary>
    public class PictureBox : System.Windows.Forms.PictureBox
    {
    }

    /// <summary>
    /// The pendant's drop-down list; Items is a list with a capacity that the list shows.
    /// </summary>
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        private readonly ItemList _items;

        public ComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            _items = new ItemList(this);
        }

        public new ItemList Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The items; each change is shown by the drop-down list.
        /// </summary>
        public class ItemList : ArrayList
        {
            private readonly ComboBox _owner;

            internal ItemList(ComboBox owner)
            {
                _owner = owner;
            }

            public override void Insert(int index, object value)
            {
                base.Insert(index, value);
                ((System.Windows.Forms.ComboBox)_owner).Items.Insert(index, value);
            }

            public override void Clear()
            {
                base.Clear();
                ((System.Windows.Forms.ComboBox)_owner).Items.Clear();
            }
        }
    }
    #endregion
}
