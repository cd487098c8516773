// Stand-in for the pendant SDK's list view: rows of 32 px under a header, a tap selects a row and
// a tap on the selected row activates it; scroll buttons at the right move the top item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ABB.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The pendant's list view.
    /// </summary>
    public class ListView : Control
    {
        #region Constants
        private const int _ROW_HEIGHT = 32;
        private const int _HEADER_HEIGHT = 28;
        private const int _SCROLL_WIDTH = 40;
        #endregion

        #region Fields
        private readonly List<ColumnHeader> _columns = new List<ColumnHeader>();
        private readonly ListViewItemCollection _items;
        private int _selectedIndex = -1;
        private int _topIndex;
        private View _view = View.Details;
        #endregion

        public ListView()
        {
            _items = new ListViewItemCollection(this);
            BackColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        #region Properties and events
        public List<ColumnHeader> Columns
        {
            get { return _columns; }
        }

        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        public bool ShowSelection { get; set; }
        /// <summary>
        /// This stub stores the value but never reads it, so at most one row is ever selected,
        /// whereas the pendant's list view lets several rows be selected when this is set.
        /// </summary>
        public bool MultiSelect { get; set; }
        /// <summary>
        /// This stub stores the value but never reads it and draws no item count, whereas the
        /// pendant's list view shows the number of items when this is set.
        /// </summary>
        public bool ShowNumberOfItems { get; set; }
        public bool Scrollable { get; set; }
        public bool SelectionEnabledOverScrollbuttons { get; set; }

        /// <summary>
        /// Details shows the columns under a header; List shows the item texts alone.
        /// </summary>
        public View View
        {
            get { return _view; }
            set
            {
                _view = value;
                Invalidate();
            }
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemActivate;

        /// <summary>
        /// Raised when the rows in sight change.
        /// </summary>
        public event EventHandler ScopeChange;

        /// <summary>
        /// The selected row, -1 for none.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= _items.Count)
                {
                    value = -1;
                }
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    Invalidate();
                    if (SelectedIndexChanged != null)
                    {
                        SelectedIndexChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public ListViewItem SelectedItem
        {
            get { return _selectedIndex >= 0 ? _items[_selectedIndex] : null; }
        }

        /// <summary>
        /// The first row in sight, null when the list is empty.
        /// </summary>
        public ListViewItem TopItem
        {
            get { return _items.Count > 0 ? _items[_topIndex] : null; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Scrolls so that the row is in sight.
        /// </summary>
        public void EnsureVisible(int index)
        {
            if (index < _topIndex)
            {
                SetTop(index);
            }
            else if (index >= _topIndex + VisibleRows)
            {
                SetTop(index - VisibleRows + 1);
            }
        }

        /// <summary>
        /// A tap on a row: selects it, or activates it when it is selected already.
        /// </summary>
        public void TapRow(int index)
        {
            if (index >= 0 && index == _selectedIndex)
            {
                if (ItemActivate != null)
                {
                    ItemActivate(this, EventArgs.Empty);
                }
            }
            else
            {
                SelectedIndex = index;
            }
        }

        private int HeaderHeight
        {
            get { return _view == View.Details ? _HEADER_HEIGHT : 0; }
        }

        private int VisibleRows
        {
            get { return Math.Max(1, (Height - HeaderHeight) / _ROW_HEIGHT); }
        }

        private bool CanScroll
        {
            get { return Scrollable && _items.Count > VisibleRows; }
        }

        private void SetTop(int top)
        {
            top = Math.Max(0, Math.Min(top, _items.Count - VisibleRows));
            if (top != _topIndex)
            {
                _topIndex = top;
                Invalidate();
                if (ScopeChange != null)
                {
                    ScopeChange(this, EventArgs.Empty);
                }
            }
        }

        internal Rectangle RowBounds(int index)
        {
            return new Rectangle(0, HeaderHeight + (index - _topIndex) * _ROW_HEIGHT, Width - (CanScroll ? _SCROLL_WIDTH : 0), _ROW_HEIGHT);
        }

        /// <summary>
        /// Keeps the selection and the top row inside the items after a change.
        /// </summary>
        internal void ItemsChanged()
        {
            if (_selectedIndex >= _items.Count)
            {
                _selectedIndex = -1;
            }
            _topIndex = Math.Max(0, Math.Min(_topIndex, _items.Count - VisibleRows));
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (CanScroll && e.X >= Width - _SCROLL_WIDTH)
            {
                SetTop(_topIndex + (e.Y < Height / 2 ? -VisibleRows : VisibleRows));
            }
            else if (e.Y >= HeaderHeight)
            {
                int row = _topIndex + (e.Y - HeaderHeight) / _ROW_HEIGHT;
                if (row < _items.Count)
                {
                    TapRow(row);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Brush text = new SolidBrush(Enabled ? ForeColor : Color.Gray);
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.LineAlignment = StringAlignment.Center;
            if (_view == View.Details)
            {
                g.FillRectangle(Brushes.Gainsboro, 0, 0, Width, _HEADER_HEIGHT);
                int x = 0;
                foreach (ColumnHeader column in _columns)
                {
                    g.DrawString(column.Text, Font, Brushes.Black, new RectangleF(x + 4, 0, column.Width - 4, _HEADER_HEIGHT), format);
                    x += column.Width;
                }
            }
            for (int i = _topIndex; i < _items.Count && i < _topIndex + VisibleRows; i++)
            {
                Rectangle row = RowBounds(i);
                if (i == _selectedIndex && ShowSelection)
                {
                    g.FillRectangle(Brushes.LightSteelBlue, row);
                }
                g.DrawLine(Pens.LightGray, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
                int x = 0;
                for (int c = 0; c < _items[i].SubItems.Count; c++)
                {
                    int width = _view == View.Details && c < _columns.Count ? _columns[c].Width : row.Width;
                    g.DrawString(_items[i].SubItems[c].Text, Font, text, new RectangleF(x + 4, row.Top, width - 4, _ROW_HEIGHT), format);
                    if (_view != View.Details || c >= _columns.Count)
                    {
                        break;
                    }
                    x += width;
                }
            }
            if (CanScroll)
            {
                format.Alignment = StringAlignment.Center;
                Rectangle up = new Rectangle(Width - _SCROLL_WIDTH, HeaderHeight, _SCROLL_WIDTH - 1, (Height - HeaderHeight) / 2 - 1);
                Rectangle down = new Rectangle(up.X, up.Bottom + 1, up.Width, up.Height);
                g.DrawRectangle(Pens.Gray, up);
                g.DrawRectangle(Pens.Gray, down);
                g.DrawString("\u25B2", Font, Brushes.Black, up, format);
                g.DrawString("\u25BC", Font, Brushes.Black, down, format);
            }
            text.Dispose();
            base.OnPaint(e);
        }
        #endregion
    }

    /// <summary>
    /// The items of a list view; setting one to null removes it.
    /// </summary>
    public class ListViewItemCollection : IEnumerable
    {
        private readonly List<ListViewItem> _list = new List<ListViewItem>();
        private readonly ListView _owner;

        internal ListViewItemCollection(ListView owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public ListViewItem this[int index]
        {
            get { return _list[index]; }
            set
            {
                if (value == null)
                {
                    RemoveAt(index);
                    return;
                }
                _list[index].Owner = null;
                value.Owner = _owner;
                _list[index] = value;
                _owner.ItemsChanged();
            }
        }

        public void Add(ListViewItem item)
        {
            Insert(_list.Count, item);
        }

        public void Insert(int index, ListViewItem item)
        {
            item.Owner = _owner;
            _list.Insert(index, item);
            _owner.ItemsChanged();
        }

        public void RemoveAt(int index)
        {
            _list[index].Owner = null;
            _list.RemoveAt(index);
            _owner.ItemsChanged();
        }

        public void Clear()
        {
            foreach (ListViewItem item in _list)
            {
                item.Owner = null;
            }
            _list.Clear();
            _owner.ItemsChanged();
        }

        public int IndexOf(ListViewItem item)
        {
            return _list.IndexOf(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToArray().GetEnumerator();
        }
    }

    /// <summary>
    /// A row of a list view; sub-item 0 is its own text.
    /// </summary>
    public class ListViewItem : IDisposable
    {
        private readonly ListViewSubItemCollection _subItems;

        public ListViewItem()
            : this(string.Empty)
        {
        }

        public ListViewItem(string text)
        {
            _subItems = new ListViewSubItemCollection(this);
            _subItems.Add(text);
        }

        internal ListView Owner { get; set; }

        public string Text
        {
            get { return _subItems[0].Text; }
            set { _subItems[0].Text = value; }
        }

        public ListViewSubItemCollection SubItems
        {
            get { return _subItems; }
        }

        public object Tag { get; set; }
        public int ImageIndex { get; set; }

        /// <summary>
        /// The row's place in its list, -1 outside one.
        /// </summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.Items.IndexOf(this); }
        }

        /// <summary>
        /// The row's rectangle in its list.
        /// </summary>
        public Rectangle Bounds
        {
            get { return Owner == null ? Rectangle.Empty : Owner.RowBounds(Index); }
        }

        /// <summary>
        /// A row holds no resources.
        /// </summary>
        public void Dispose()
        {
        }

        internal void Changed()
        {
            if (Owner != null)
            {
                Owner.Invalidate();
            }
        }
    }

    /// <summary>
    /// The texts of a row.
    /// </summary>
    public class ListViewSubItemCollection
    {
        private readonly List<ListViewSubItem> _list = new List<ListViewSubItem>();
        private readonly ListViewItem _item;

        internal ListViewSubItemCollection(ListViewItem item)
        {
            _item = item;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public ListViewSubItem this[int index]
        {
            get { return _list[index]; }
        }

        public void Add(string text)
        {
            ListViewSubItem subItem = new ListViewSubItem();
            subItem.Text = text;
            Add(subItem);
        }

        public void Add(ListViewSubItem subItem)
        {
            subItem.Item = _item;
            _list.Add(subItem);
            _item.Changed();
        }
    }

    /// <summary>
    /// One text of a row.
    /// </summary>
    public class ListViewSubItem
    {
        private string _text = string.Empty;

        internal ListViewItem Item { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                if (Item != null)
                {
                    Item.Changed();
                }
            }
        }
    }

    /// <summary>
    /// A column of a list view.
    /// </summary>
    public class ColumnHeader
    {
        public string Text { get; set; }
        public int Width { get; set; }
    }
}
