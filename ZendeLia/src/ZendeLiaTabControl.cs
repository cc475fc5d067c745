/*
 * Extends the tab control so its tab strip can be hidden and its keyboard tab switching turned
 * off. When HideTabs is set, Multiline is pinned to true and DisplayRectangle covers the whole
 * control, so pages fill the space the tabs used. Otherwise DisplayRectangle works out the content
 * area from alignment, appearance, item size and row count. PreventTabSwitching is read only by
 * OnKeyDown, which swallows the Ctrl+Tab and Ctrl+Page keys before the base control can change the
 * selected tab.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZendeLia
{
    [ToolboxBitmap(typeof(TabControl))]
    public class ZendeLiaTabControl : TabControl
    {
        #region Variables

        private bool m_HideTabs;
        private bool _preventTabSwitching;

        #endregion Variables
        #region Properties

        /// <summary>
        /// RefreshProperties.All makes the designer property grid reload every property after a
        /// change, so the forced Multiline value shows up at once.
        /// </summary>
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool HideTabs
        {
            get { return m_HideTabs; }
            set
            {
                // UpdateStyles runs only on a real change, and hiding the tabs forces Multiline,
                // which the Multiline override also pins while tabs are hidden.
                if (m_HideTabs != value)
                {
                    m_HideTabs = value;

                    if (value)
                        this.Multiline = true;

                    this.UpdateStyles();
                }
            }
        }

        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool PreventTabSwitching
        {
            // Has no effect until a key press reaches OnKeyDown; the tabs can still be changed
            // with the mouse or in code.
            get { return _preventTabSwitching; }
            set
            {
                _preventTabSwitching = value; //Don't allow switching tabs with Ctrl+Tab, Ctrl+PageDown, or Ctrl+PageUp
            }
        }

        /// <summary>
        /// Fixes bug in property grid if we make multiline tabs.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool Multiline
        {
            // This property hides the base Multiline rather than overriding it. It reads true
            // while HideTabs is on, whatever the base holds.
            get
            {
                if (HideTabs) return true;
                return base.Multiline;
            }
            set
            {
                if (HideTabs) //Temporarily prevent user from randomly toggling multiline when tabs are hidden.  It throws the display rectangle off.
                    base.Multiline = true;
                else
                    base.Multiline = value;
            }
        }

        public override Rectangle DisplayRectangle
        {
            get
            {
                // With hidden tabs there is no strip and no border inset, so the page gets the
                // full client area from (0, 0).
                if (HideTabs)
                    return new Rectangle(0, 0, Width, Height);

                var tabStripHeight = 0;
                int itemHeight;
                // TabAlignment runs Top, Bottom, Left, Right, so the first two stack rows
                // vertically and use ItemSize.Height, while side tabs are turned and take their
                // thickness from ItemSize.Width.
                if (Alignment <= TabAlignment.Bottom)
                    itemHeight = ItemSize.Height;
                else
                    itemHeight = ItemSize.Width;

                // Normal tabs: 5 + 18 × 2 = 41 for ItemSize.Height 18 and two rows. Button tabs
                // add 3 per row: (3 + 18) × 2 = 42.
                if (Appearance == TabAppearance.Normal)
                    tabStripHeight = 5 + itemHeight * RowCount;
                else
                    tabStripHeight = (3 + itemHeight) * RowCount;

                // With top tabs on a 300×200 control and a 41-pixel strip, this gives (4, 41, 292,
                // 155). A 4-pixel border is kept on every side without tabs.
                switch (Alignment)
                {
                    case TabAlignment.Bottom:
                        return new Rectangle(4, 4, Width - 8, Height - tabStripHeight - 4);
                    case TabAlignment.Left:
                        return new Rectangle(tabStripHeight, 4, Width - tabStripHeight - 4, Height - 8);
                    case TabAlignment.Right:
                        return new Rectangle(4, 4, Width - tabStripHeight - 4, Height - 8);
                    default:
                        return new Rectangle(4, tabStripHeight, Width - 8, Height - tabStripHeight - 4);
                }
            }
        }

        #endregion Properties
        #region Event Handlers

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Every control added, usually a TabPage, gets the system control color before the
            // base handler runs.
            e.Control.BackColor = SystemColors.Control;
            base.OnControlAdded(e);
        }

        protected override void OnKeyDown(KeyEventArgs e) //Prevents the user from switching tabs via keyboard shortcuts
        {
            if (_preventTabSwitching)
            {
                // The Control bit is tested in KeyData, so Ctrl+Shift+Tab is matched too.
                if ((e.KeyCode == Keys.Tab && (e.KeyData & Keys.Control) != Keys.None) || //Ctrl+Tab
                    (e.KeyCode == Keys.PageUp && (e.KeyData & Keys.Control) != Keys.None) || //Ctrl+PageUp
                    (e.KeyCode == Keys.PageDown && (e.KeyData & Keys.Control) != Keys.None)) //Ctrl+PageDown
                {
                    // Handled is set and the base handler is skipped, so the selected tab stays as
                    // it is.
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyDown(e);
        }
        #endregion Event Handlers
    }

}
