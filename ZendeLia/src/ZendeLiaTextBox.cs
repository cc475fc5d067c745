/*
 * Builds an edit box out of an outer TextBox, which is user-painted, and an inner borderless
 * TextBox that takes the typing. The inner Text is data-bound two ways to the outer Text. The mode
 * decides if a 17-pixel button is drawn in a 21-pixel strip at the right edge. Mouse moves over
 * that strip switch the hover state and redraw. Clicks in it raise OnButtonClick or, in Calendar
 * mode, open a date dialog. Clicks elsewhere give the inner box the caret. ModeChanged, OnResize
 * and OnCreateControl have to agree on the inner width, which is Width − 6 or Width − 21.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

namespace ZendeLia
{
    public class ZendeLiaTextBox : TextBox
    {
        #region Variables
        /// <summary>
        /// Last mouse position inside the control; it is set back to (0, 0) when the mouse leaves.
        /// </summary>
        private Point _MouseLoc = new Point(0,0);
        public string ZendeLia_CalendarTitle = "";
        /// <summary>
        /// True while the pointer X is past Width − 21. OnPaint uses it to draw the hot state, and
        /// a change in it is what triggers a redraw.
        /// </summary>
        private bool _isMouseOverButton;

        /// <summary>
        /// Added as a child only in OnCreateControl, with TabStop off, so focus reaches it through
        /// OnGotFocus and not through tab order.
        /// </summary>
        private System.Windows.Forms.TextBox _Tbox = new System.Windows.Forms.TextBox();

        private ZendeLiaTextBoxMode _Mode;
        private bool _displayHourly;
        private bool _enableButton = true;
        /// <summary>
        /// The parent whose Paint this box listens to.
        /// </summary>
        private Control _paintParent;
        #endregion Variables
        #region Properties

		/// <summary>
		/// Both boxes get the same menu, so a right-click on the inner box or on the visible border
		/// shows it.
		/// </summary>
		public override System.Windows.Forms.ContextMenu ContextMenu
		{

			get
			{

				return base.ContextMenu;

			}

			set
			{

				_Tbox.ContextMenu = value;

				base.ContextMenu = value;

			}

		}

        public TextBox InnerBox
        {
            get
            {
                return _Tbox;
            }
        }

        [DefaultValue(ZendeLiaTextBoxMode.Normal)]
        public ZendeLiaTextBoxMode ZendeLia_Mode
        {
            get
            {
                return _Mode;
            }
            // ModeChanged runs on every set, even with the same value, so layout and password
            // settings are applied again.
            set
            {
                _Mode = value;
                ModeChanged();
            }
        }

        /// <summary>
        /// Read by the binding format, the Calendar dialog type and the date parsing, so all three
        /// stay on date-only or on date-and-time together.
        /// </summary>
        [DefaultValue(false)]
        public bool ZendeLia_DisplayHourly
        {
            get
            {
                return _displayHourly;
            }
            set
            {
                _displayHourly = value;
            }
        }

        /// <summary>
        /// When false, a click in the button strip counts as a text-area click: the caret moves and
        /// nothing else happens.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableButton
        {
            get { return _enableButton; }
            set { _enableButton = value; }
        }

        public override int MaxLength
        {
            get { return base.MaxLength; }
            // Both boxes are set, so the inner box, where the typing happens, enforces the same
            // limit.
            set { _Tbox.MaxLength = base.MaxLength = value; }
        }
        #endregion Properties
        #region Event Handlers
        /// <summary>
        /// If anything is subscribed, the Calendar dialog is not shown even in Calendar mode.
        /// </summary>
        public event EventHandler OnButtonClick;
        #endregion Event Handlers

        public ZendeLiaTextBox()
        {
            // UserPaint is needed for OnPaint to draw the button strip over the native text box.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ContainerControl, true);

        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is passed straight to the inner box, and the base handler is not called.
            _Tbox.Select();
        }

        protected override void OnCreateControl()
        {
            // The child is added before ModeChanged, so its size and location are set on a box
            // that is already parented.
            Controls.Add(_Tbox);
            _Tbox.TabStop = false;
            ModeChanged();
            _Tbox.BorderStyle = BorderStyle.None;

            // The Text binding and the handlers are added only once, because OnCreateControl can
            // run again when the handle is recreated.
            if (_Tbox.DataBindings.OfType<Binding>().Count(x => x.PropertyName.Equals("Text")) == 0)
            {
                // The inner Text follows the outer Text, and _Tbox_TextChanged writes it back on
                // each change.
                _Tbox.DataBindings.Add("Text", this, "Text");

                // The same handler checks the date when either box validates.
                Validating += _Tbox_Validating;
                _Tbox.TextChanged += _Tbox_TextChanged;
                _Tbox.Validating += _Tbox_Validating;
            }

            base.OnCreateControl();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            // The old parent is unhooked first, so a control that is moved is not redrawn by a
            // parent it has left.
            if (_paintParent != null)
                _paintParent.Paint -= ZendeLiaTextBox_PaintNeeded;

            _paintParent = Parent;
            if (Parent != null)
                Parent.Paint += ZendeLiaTextBox_PaintNeeded;

            base.OnParentChanged(e);
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            foreach (Binding bind in DataBindings)
            {
                // Only Calendar mode changes the bindings. In en-US with hourly on, the format
                // becomes "M/d/yyyy h:mm tt", and a null value shows as an empty string.
                if (_Mode == ZendeLiaTextBoxMode.Calendar)
                {
                    var datePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                    var timePattern = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    bind.FormatString = _displayHourly ? datePattern + " " + timePattern : datePattern;
                    bind.FormattingEnabled = true;
                    bind.NullValue = "";
                }
            }

            base.OnBindingContextChanged(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // With a Width of 100, plain and password boxes get 94 pixels; the other modes get 79,
            // which leaves the 21-pixel button strip.
            if (_Mode == ZendeLiaTextBoxMode.Normal || _Mode == ZendeLiaTextBoxMode.Password)
                _Tbox.Width = Width - (2 * 3);
            else
                _Tbox.Width = Width - (17 + 4);

            base.OnResize(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var doRefresh = false;
            // Refresh runs only when the pointer crosses the button edge. With a Width of 100,
            // that is between X 79 and X 80.
            if (_isMouseOverButton != (e.Location.X > (Width - (17 + 4))))
                doRefresh = true;

            _MouseLoc = e.Location;

            if (e.Location.X > (Width - (17 + 4)))
            {
                _isMouseOverButton = true;
                Cursor = Cursors.Arrow;
            }
            else
            {
                _isMouseOverButton = false;
                Cursor = Cursors.IBeam;
            }

            if (doRefresh)
                Refresh();

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The hover state is cleared and the control redrawn, so the button goes back to its
            // normal look.
            _isMouseOverButton = false;
            _MouseLoc.X = 0;
            _MouseLoc.Y = 0;
            Refresh();
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The inner box mirrors the outer state first, and SetBackColor runs after the base
            // handler.
            _Tbox.Enabled = Enabled;
            base.OnEnabledChanged(e);
            SetBackColor();
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            _Tbox.ReadOnly = ReadOnly;
            base.OnReadOnlyChanged(e);
            SetBackColor();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Plain and password modes draw nothing here, and an empty clip skips all drawing.
            if (_Mode != ZendeLiaTextBoxMode.Normal && _Mode != ZendeLiaTextBoxMode.Password)
            {
                if (!e.ClipRectangle.IsEmpty)
                {
                    // The button is 17 pixels wide and sits 21 pixels from the right edge,
                    // spanning the full height; drawing stays inside the clip.
                    var buttonRect = new Rectangle((Width - (17 + 4)), 0, 17, ClientSize.Height);
                    // The split-button look is used only when visual styles define that element.
                    // Read-only counts like disabled in this branch.
                    if (_Mode == ZendeLiaTextBoxMode.ButtonClickDropDown
                        && VisualStyleRenderer.IsSupported
                        && VisualStyleRenderer.IsElementDefined(VisualStyleElement.ToolBar.SplitButtonDropDown.Normal))
                    {
                        if (Enabled && !ReadOnly)
                        {
                            if (_isMouseOverButton)
                                ComboBoxRenderer.DrawDropDownButton(e.Graphics, buttonRect, ComboBoxState.Hot);
                            else
                            {
                                // The non-hover split-button background is drawn 2 pixels lower
                                // than the hot combo button.
                                buttonRect.Offset(0, 2);
                                var renderer = new VisualStyleRenderer(VisualStyleElement.ToolBar.SplitButtonDropDown.Normal);
                                renderer.DrawBackground(e.Graphics, buttonRect);
                            }
                         }
                        else
                            ComboBoxRenderer.DrawDropDownButton(e.Graphics, buttonRect, ComboBoxState.Disabled);
                    }
                    else
                    {
                        // Here ReadOnly is not looked at; only Enabled picks the state.
                        if ((_Mode == ZendeLiaTextBoxMode.DropDownList
                                || _Mode == ZendeLiaTextBoxMode.ButtonClickDropDown) && VisualStyleRenderer.IsSupported)
                        {
                            if (Enabled)
                            {
                                if (_isMouseOverButton)
                                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, buttonRect, ComboBoxState.Hot);
                                else
                                    ComboBoxRenderer.DrawDropDownButton(e.Graphics, buttonRect, ComboBoxState.Normal);
                            }
                            else
                                ComboBoxRenderer.DrawDropDownButton(e.Graphics, buttonRect, ComboBoxState.Disabled);
                        }
                        else if (_Mode == ZendeLiaTextBoxMode.Modal || _Mode == ZendeLiaTextBoxMode.Calendar)
                        {
                            if (Enabled)
                            {
                                if (_isMouseOverButton)
                                    ButtonRenderer.DrawButton(e.Graphics, buttonRect, PushButtonState.Hot);
                                else
                                    ButtonRenderer.DrawButton(e.Graphics, buttonRect, PushButtonState.Normal);
                            }
                            else
                                ButtonRenderer.DrawButton(e.Graphics, buttonRect, PushButtonState.Disabled);
                        }
                        else
                            ButtonRenderer.DrawButton(e.Graphics, buttonRect, PushButtonState.Disabled);
                    }
                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    // The ellipsis image goes 5 pixels in from the button corner for modes that
                    // are not drop-downs, over both push-button and disabled looks.
                    if (_Mode != ZendeLiaTextBoxMode.DropDownList && _Mode != ZendeLiaTextBoxMode.ButtonClickDropDown)
                    {
                        var rSpot = new Rectangle(buttonRect.X + 5, buttonRect.Y + 5, 7, 8);
                        e.Graphics.DrawImageUnscaled(Properties.Resources.dotdotdot, rSpot.Location);
                    }
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The click area starts at Width - 21, the same as the one used to detect hover.
            if (_enableButton && _Mode != ZendeLiaTextBoxMode.Normal && _Mode != ZendeLiaTextBoxMode.Password && e.X > Width - (17 + 4))
            {
                if (OnButtonClick != null)
                    OnButtonClick(this, new EventArgs());
                else if (_Mode == ZendeLiaTextBoxMode.Calendar && !ReadOnly)
                {
                    // The dialog opens on the current date when Text is not empty, and uses
                    // date-and-time when hourly is on.
                    using (var cal = new Calendar())
                    {
                        if (_displayHourly)
                            cal.Type = Calendar.DateType.DateTime;

                        if (Text.Length != 0)
                            cal.DateTime = Text.ToDateTime(_displayHourly);

                        var form = FindForm();
                        if (FormEx.ShowDialog(cal, form, form?.Icon) == DialogResult.OK)
                        {
                            var dt = cal.DateTime;
                            if (_displayHourly)
                                Text = DateTimeEx.ToStringForceHourly(dt);
                            else
                                Text = DateTimeEx.ToStringHourly(dt);
                            // Each binding is written at once after OK, so the source gets the
                            // picked date without waiting for validation.
                            foreach (Binding bind in DataBindings) bind.WriteValue();
                        }
                    }
                }
            }
            else
            {
                // Clicks outside the button put the caret at the end of the inner text with no
                // selection.
                _Tbox.Select();
                _Tbox.SelectionStart = _Tbox.TextLength;
                _Tbox.SelectionLength = 0;
            }
            base.OnMouseClick(e);
        }
        /// <summary>
        /// We override this in order to be able to tab down to this control
        /// while it is in the GetNextControl Linq on a FlowLayoutPanel that is deeper
        /// than the default parent/child relationship
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only plain Tab and Shift+Tab are handled here; Ctrl+Tab and other keys go straight
            // to the base.
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
            {
                var bGoingForward = true;
                if ((keyData & Keys.Modifiers) == Keys.Shift)
                    bGoingForward = false;

                // The search starts three levels up, at a FlowLayoutPanel, so it can reach
                // controls outside this control's own parent.
                if (Parent.Parent != null && Parent.Parent.Parent != null && (Parent.Parent.Parent is FlowLayoutPanel))
                {
                    // Null results, controls that are not tab stops and disabled controls are
                    // skipped; GetNextControl is called again from each one in turn.
                    var nextControl = Parent.Parent.Parent.GetNextControl(this, bGoingForward);

                    while (nextControl == null || nextControl.TabStop == false || nextControl.Enabled == false) nextControl = Parent.Parent.Parent.GetNextControl(nextControl, bGoingForward);

                    if (nextControl != null)
                    {
                        nextControl.Select();
                        // Returning true marks the key as handled, so the default tab handling
                        // does not move focus again.
                        return true;
                    }
                }
                else
                {
                    // Without the FlowLayoutPanel ancestor, the whole form's tab order is searched
                    // the same way.
                    var form = FindForm();
                    if (form != null)
                    {
                        var nextControl = form.GetNextControl(this, bGoingForward);

                        while (nextControl == null || nextControl.TabStop == false || nextControl.Enabled == false) nextControl = form.GetNextControl(nextControl, bGoingForward);

                        if (nextControl != null)
                        {
                            nextControl.Select();
                            return true;
                        }
                    }
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Private Methods
        private void _Tbox_TextChanged(object sender, EventArgs e)
        {
            // This writes the inner box's first binding, the Text binding added in
            // OnCreateControl, so the outer Text follows each keystroke.
            if (_Tbox.DataBindings.Count > 0)
                _Tbox.DataBindings[0].WriteValue();
        }

        private void _Tbox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only editable Calendar boxes are checked. Text that parses is rewritten in the
            // standard form.
            if (_Mode == ZendeLiaTextBoxMode.Calendar && !ReadOnly)
            {
                try
                {
                    var dt = _Tbox.Text.ToDateTime(_displayHourly);
                    _Tbox.Text = dt.ToStringHourly();
                }
                catch
                {
                    // On a parse failure the text is selected and validation is cancelled, so
                    // focus stays here until the date is fixed.
                    _Tbox.SelectAll();
                    e.Cancel = true;
                }
            }
        }

        private void ZendeLiaTextBox_PaintNeeded(object sender, PaintEventArgs e)
        {
            // When the parent repaints, this control is invalidated, so the button strip is drawn
            // again over it.
            Invalidate();
        }

        private void SetBackColor()
        {
            // ButtonFace is used when the control is disabled or read-only, and Window otherwise.
            if (!Enabled || ReadOnly)
            {
                _Tbox.BackColor = SystemColors.ButtonFace;
                BackColor = SystemColors.ButtonFace;
            }
            else
            {
                _Tbox.BackColor = SystemColors.Window;
                BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Sets the inner box width to match OnResize: Width − 6 for plain and password, Width − 21
        /// for the modes with a button.
        /// </summary>
        private void ModeChanged()
        {
            if (_Mode == ZendeLiaTextBoxMode.Normal || _Mode == ZendeLiaTextBoxMode.Password)
            {
                _Tbox.Location = new Point(0, 0);
                _Tbox.Width = Width - (2 * 3);
            }
            else
            {
                _Tbox.Location = new Point(0, 0);
                _Tbox.Width = Width - (17 + 4);
            }

            if (_Mode == ZendeLiaTextBoxMode.DropDownList)
            {
                // DropDownList makes both boxes read-only. Leaving that mode later does not clear
                // the flag.
                _Tbox.ReadOnly = true;
                ReadOnly = true;
            }

            if (_Mode == ZendeLiaTextBoxMode.Password)
            {
                _Tbox.PasswordChar = '•';
                // UseSystemPasswordChar takes precedence over PasswordChar, so the system mask
                // char is what shows.
                _Tbox.UseSystemPasswordChar = true;
            }
            else
            {
                _Tbox.PasswordChar = '\0';
                _Tbox.UseSystemPasswordChar = false;
            }
        }
        #endregion Private Methods
    }
}
