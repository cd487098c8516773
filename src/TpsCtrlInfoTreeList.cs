/*
 * Turns the TPS ListView into an indented tree list. Each item stores its nesting level, and its
 * text is padded with spaces for that level. AddTreeListItem appends level-0 items, and
 * InsertTreeListItem puts a child directly below the selected item. OnPaint draws a plus, minus or
 * dot icon at an x offset from the level, after the base painting.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;

using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;

namespace ABB.Robotics.Processes.Ixdalin
{
    public class TpsCtrlInfoTreeList: ABB.Robotics.Tps.Windows.Forms.ListView
    {
        #region Members
        //Icons for TreeList
        private Image _plusIcon;
        private Image _minusIcon;
        private Image _dotIcon;
        #endregion

        /// <summary>
        /// Values 0, 1 and 2 are matched against each item's ImageIndex in OnPaint.
        /// </summary>
        internal enum ImageIndexes
        { plusImage, minusImage, dotImage }

        private TpsResourceManager _tpsRM;

        #region Constructor
        public TpsCtrlInfoTreeList()
        {
            // Any failure while loading the icons is swallowed, leaving the icon fields null.
            try
            {
                _tpsRM = new TpsResourceManager();           
                InitializeComponent();
            }
            catch (Exception) { }
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            _plusIcon = _tpsRM.GetImage("tree-plus.png");
            _minusIcon = _tpsRM.GetImage("tree-minus.png");
            _dotIcon = _tpsRM.GetImage("tree-dot.png");
             
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        // Only the resource manager reference is dropped; the icon images are left
                        // as they are.
                        _tpsRM = null;
                    }
                    base.Dispose(disposing);
                }
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Needs a selected item; without one the cast or Level access throws and nothing is
        /// inserted. Text gets 8 spaces plus 2 per level of the parent, so a child of a level-1
        /// item gets 10 spaces and Level 2.
        /// </summary>
        public void InsertTreeListItem(string sName, int imageIndex, string subtext, object Tag)
        {
        	try{
				StringBuilder paddedName = new StringBuilder("        ");
				
		        for (int i = ((TpsCtrlInfoTreeListViewItem)this.SelectedItem).Level; i>0; i--) {
		            paddedName.Append("  ");
		        }
		        paddedName.Append(sName);
		
		        TpsCtrlInfoTreeListViewItem tvi = new TpsCtrlInfoTreeListViewItem(paddedName.ToString());
		        ListViewSubItem st = new ListViewSubItem();
		        st.Text = subtext;
		        tvi.SubItems.Add(st);
		        tvi.Level = ((TpsCtrlInfoTreeListViewItem)this.SelectedItem).Level + 1;
		        tvi.ImageIndex = imageIndex;
		        tvi.Tag = Tag;
		        this.Items.Insert(this.SelectedIndex + 1, tvi);	
        	}  catch ( Exception ) { }
        }
        /// <summary>
        /// Root items get a fixed 6-space indent and Level 0, and go to the end of the list.
        /// </summary>
        public void AddTreeListItem(string sName, int imageIndex, string subtext, object Tag) {
        	try{
		        TpsCtrlInfoTreeListViewItem tvi = new TpsCtrlInfoTreeListViewItem("      " + sName);
		        ListViewSubItem st = new ListViewSubItem();
		        st.Text = subtext;
		        tvi.SubItems.Add(st);
		        tvi.Level = 0;
		        tvi.ImageIndex = imageIndex;
		        tvi.Tag = Tag;
		        this.Items.Add(tvi);
        	}  catch ( Exception ) { }
        }


        #region OnPaint
        /// <summary>
        /// Draws icons inside each Listview item at correct level.
        /// </summary>
        /// <param name="pe"></param>

        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
                Image icon = _plusIcon;
                Rectangle iconSpace = new Rectangle(0, 0, 0, 0);
                ImageAttributes attr = new ImageAttributes();
                // Magenta pixels in the icons are drawn as transparent.
                attr.SetColorKey(Color.Magenta, Color.Magenta);

                foreach (TpsCtrlInfoTreeListViewItem tvi in this.Items)
                {
                    //check if item is actually visible 
                    if (this.TopItem.Index <= tvi.Index)
                    {
                        //switch icon based on the node type
                        switch ((ImageIndexes)tvi.ImageIndex)
                        {
                            case ImageIndexes.plusImage:
                                icon = _plusIcon;
                                break;
                            case ImageIndexes.minusImage:
                                icon = _minusIcon;
                                break;
                            case ImageIndexes.dotImage:
                                icon = _dotIcon;
                                break;

                        }

                        // Each row is taken as 32 pixels high. A level-2 item two rows below the
                        // top item is drawn at x = 22, y = 67.
                        int xPos = (tvi.Level * 10) + 2;
                        int yPos = ((tvi.Index - this.TopItem.Index) * 32) + 3;

                        iconSpace.X = xPos;
                        iconSpace.Y = yPos;
                        iconSpace.Width = icon.Width;
                        iconSpace.Height = icon.Height;

                        //draw the icon, image will have transparent pixels
                        pe.Graphics.DrawImage(icon, iconSpace, 0, 0, icon.Width, icon.Height,
                            GraphicsUnit.Pixel, attr);
                        
            
                    }
                }
                    
                attr.Dispose();
            }
            catch ( Exception ) { }
        }
		#endregion
    }

       
    #region TpsCtrlInfoTreeListViewItem
    /// <summary>
    /// A subclassed class that houses a node level indicator, used to position 
    /// the correct icon inside the tree list control.
    /// </summary>
    class TpsCtrlInfoTreeListViewItem : ABB.Robotics.Tps.Windows.Forms.ListViewItem
    {
        /// <summary>
        /// -1 until a level is assigned by one of the list's insert methods.
        /// </summary>
        private int _level = -1;

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public TpsCtrlInfoTreeListViewItem(string name)
            : base(name)
        {
        }
    }
    #endregion

}
