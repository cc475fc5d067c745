/*
 * Extends ToolStrip so it can act as a status bar that shows bold text in a hosted control. When
 * the status flag is on, StatusLayout hides the grip, switches to table layout, sets padding and
 * info color, and adds the host item. StatusLayout runs again from InitLayout and OnCreateControl.
 * The strip hides itself when the status text is empty and no other items exist. Item clicks go to
 * DefaultClick, which may close the form. WndProc makes sure a left-button up message always has a
 * down message before it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZendeLia
{
    [ToolboxBitmap(typeof(ToolStrip))]
    public class ZendeLiaToolStrip : ToolStrip
    {
        #region Variables
        /// <summary>
        /// Win32 message IDs for left mouse button down and up.
        /// </summary>
        private const UInt32 WM_LBUTTONDOWN = 0x0201;
        private const UInt32 WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// This host is replaced by a Label host when the "_static_" value is assigned.
        /// </summary>
        private ToolStripControlHost _status = new ToolStripControlHost(new RichTextBoxTransparent());
        private bool _IsStatus;
        private bool _UseInfoColor = true;
		/// <summary>
		/// Static, so a button-down seen by any ZendeLiaToolStrip counts for every other one until
		/// a button-up clears it.
		/// </summary>
		private static bool _down;
		#endregion Variables
		#region Properties
		/// <summary>
		/// Returns null once the host has been swapped for a Label.
		/// </summary>
		public RichTextBoxTransparent ZendeLia_StatusTextControl
        {
            get
            {
                if (!(_status.Control is RichTextBoxTransparent))
                    return null;

                return (RichTextBoxTransparent)_status.Control;
            }
        }

        [DefaultValue(false)]
        public bool ZendeLia_IsStatus
        {
            get { return _IsStatus; }
            set { _IsStatus = value; }
        }

        [DefaultValue(true)]
        public bool ZendeLia_UseInfoColor
        {
            get { return _UseInfoColor; }
            set { _UseInfoColor = value; }
        }

        [DefaultValue("")]
        public string ZendeLia_StatusText
        {
            get { return _status.Text; }
            set
            {
                if (!DesignMode && _IsStatus) 
                {
                    // The marker value "_static_" swaps the host for a plain Label with empty
                    // text. The old host leaves Items here, and StatusLayout adds the new one.
                    if ("_static_".Equals(value))
                    {
                        Items.Remove(_status);
                        _status = new ToolStripControlHost(new Label());
                        _status.Text = string.Empty;
                        StatusLayout();
                    }
                    else
                    {
                        _status.Text = value;
                    }
                    // The strip stays visible while other items exist. With only the status item
                    // and empty text, as after "_static_", it hides.
                    Visible = Items.Count > 1 || !string.IsNullOrEmpty(_status.Text);
                }
                else
                    _status.Text = value;
            }
        }
        #endregion Properties

        private void StatusLayout()
        {
            // Each step checks the current state first, so calling it from InitLayout and again
            // from OnCreateControl adds the host only once.
            if (_IsStatus)
            {
                GripStyle = ToolStripGripStyle.Hidden;
                Stretch = true;
                // An existing Flow layout is kept; any other layout style becomes Table.
                if (LayoutStyle != ToolStripLayoutStyle.Table && LayoutStyle != ToolStripLayoutStyle.Flow)
                    LayoutStyle = ToolStripLayoutStyle.Table;

                Padding = new Padding(7);

                if (_UseInfoColor)
                    BackColor = SystemColors.Info;

                // A new bold Font is built only when the font is not bold already.
                if (!_status.Font.Bold)
                    _status.Font = new Font(_status.Font, FontStyle.Bold);

                if (!Items.Contains(_status))
                {
                    Items.Add(_status);

                    // Scroll bars are turned off only on a rich text host, and only when it is
                    // first added.
                    if (_status.Control is RichTextBoxTransparent)
                        ((RichTextBoxTransparent)_status.Control).ScrollBars = RichTextBoxScrollBars.None;
                }
            }
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            StatusLayout();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            StatusLayout();
            if (!DesignMode && _IsStatus)
                Visible = Items.Count > 1 || !string.IsNullOrEmpty(_status.Text);

            // Walks every nested drop-down item at run time, but not in the designer.
            if (!DesignMode)
                Items.GetToolStripResources();

        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            // Click is raised unless the item is a ToolStripButton whose DefaultClick reports it
            // handled the click.
            if (!((e.ClickedItem is ToolStripButton) && ((ToolStripButton)e.ClickedItem).DefaultClick()))
                OnClick(e);
        }

        protected override void WndProc(ref Message m)
        {
            // For an unmatched button-up, a button-down is sent to the base first, so it sees a
            // full press and release.
            if (m.Msg == WM_LBUTTONUP && !_down) // suppress up-clicks that were not preceded by down click in the in the toolstrip
            {
                m.Msg = (int)WM_LBUTTONDOWN; //fake a down-click
                base.WndProc(ref m);
                m.Msg = (int)WM_LBUTTONUP;
            }

            if (m.Msg == WM_LBUTTONDOWN)
            {
                _down = true;
            }

            // Cleared after every button-up, whether the down was real or sent above.
            if (m.Msg == WM_LBUTTONUP) //this occurs if up-click was valid, or we already faked one. either way we are OK to forget that we clicked down
            {
                _down = false;
            }

            base.WndProc(ref m);
        }

    }
}
