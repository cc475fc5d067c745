using System.Drawing;
using System.Windows.Forms;

namespace ZendeLia
{
    /// <summary>
    /// Provides a custom ContextMenuStrip, with a Width and Height
    /// to allow the ability to have a larger menu than required by a ToolStrip.
    /// If you want to change ItemWidth or ItemHeight after the form/control is
    /// rendered you will need to construct a new ZendeLiaContextMenuStrip control
    /// to use it.
    /// </summary>
    public class ZendeLiaContextMenuStrip : ContextMenuStrip
    {
        private int _ItemWidth;
        /// <summary>
        /// Gets the defined width of each item; or 0 if not defined.
        /// </summary>
        public int ItemWidth { get { return _ItemWidth; } }

        private int _ItemHeight;
        /// <summary>
        /// Gets the defined height of each item; or 0 if not defined.
        /// </summary>
        public int ItemHeight { get { return _ItemHeight; } }

        /// <summary>
        /// Constructs a new ZendeLiaContextMenuStrip with the passed in Width and Height.
        /// A width or height of 0 defers to the default calculation of
        /// the ToolStrip.
        /// </summary>
        /// <param name="Font">The font for the menu items of this ContextMenuStrip.</param>
        /// <param name="ItemWidth">The width of the menu items</param>
        /// <param name="ItemHeight">The height of the menu items</param>
        public ZendeLiaContextMenuStrip(Font Font, int ItemWidth, int ItemHeight) : base()
        {
            // MaxItemSize is overridden below, so any image margin would be drawn as an empty
            // strip beside every item.
            ShowImageMargin = false; //Since image margin is a ToolStrip property and we are overriding the maximum ToolStrip item size, a blank/empty image margin will be displayed.  Hide it to protect against this.
            if (Font != null) this.Font = Font;
            _ItemWidth = ItemWidth;
            // A negative height falls back to the font's line height, while zero stays zero and so
            // defers to the ToolStrip default in MaxItemSize.
            _ItemHeight = ItemHeight >= 0 ? ItemHeight : this.Font.Height;
        }

        /// <summary>
        /// Override's MaxItemSize property to provide these items with a Width and Height
        /// </summary>
        protected override Size MaxItemSize
        { 
            get
            {
                // Each dimension is checked on its own: with width 200 and height 0, the result is
                // 200 by the base height.
                int width = _ItemWidth > 0 ? _ItemWidth : base.MaxItemSize.Width;
                int height = _ItemHeight > 0 ? _ItemHeight : base.MaxItemSize.Height;

                return new Size(width, height);
            }
        }
    }
}
