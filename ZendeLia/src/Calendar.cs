/*
 * A modal dialog that lets the user pick one date, or a from/through range shown as two
 * side-by-side month calendars, with an optional time of day. The chosen values live in _DateTime1
 * and _DateTime2. Calendar clicks, typed or recent-list text in the combo boxes, the time box
 * (read one second after typing stops) and a time drop-down menu all write these fields and push
 * them back to the other controls. The Frozen flags stop the text-to-calendar and calendar-to-text
 * updates from feeding each other endlessly. Callers set Type, then the dates, show the form, and
 * read DateTime and DateTimeThrough after an OK close, which also records the picked dates in a
 * recent-date list shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;

namespace ZendeLia
{
    /// <summary>
    /// Carries the time chosen in the drop-down time menu back to tm1_TimeMenuEvent or
    /// tm2_TimeMenuEvent.
    /// </summary>
    public class TimeMenuArgs : EventArgs
    {
        /// <summary>
        /// Offset from the start of the day; the handlers add its TotalMinutes to the date part of
        /// the stored value.
        /// </summary>
        public TimeSpan time;
        public TimeMenuArgs(TimeSpan time)
        {
            this.time = time;
        }
    }

    public partial class Calendar : Form
    {
        /// <summary>
        /// Date hides the time boxes; DateTime and DateOrDateTime show them and differ in how a
        /// zero time is read and in how the public properties normalise the stored values.
        /// </summary>
        public enum DateType { Date, DateTime, DateOrDateTime};

        /// <summary>
        /// Only created at run time, not inside the designer; Calendar_Load calls it to set the
        /// help keyword.
        /// </summary>
        private ZendeLiaHelp help = null;

        /// <summary>
        /// Set only by the three-argument constructor; when true, a second calendar, date box and
        /// time box are built and the OK button is enabled only for an ordered range.
        /// </summary>
        bool Range = false;

        /// <summary>
        /// Created only in range mode, so it stays null for a single-date dialog.
        /// </summary>
        private MonthCalendar monthCalendar2;

        private ComboBox cmbDate2;

        /// <summary>
        /// Static, so every Calendar shares it: newest first, date only, at most five entries,
        /// filled by addRecent.
        /// </summary>
        private static List<DateTime> recent = new List<DateTime>();

        private ZendeLiaTextBox tbTime2;

        /// <summary>
        /// Becomes the window caption in Calendar_Load; null or empty falls back to "Calendar".
        /// </summary>
        private string _Title = null;
        private string _Text = null;

        /// <summary>
        /// Re-entrancy guards for each side: while one update method is writing a control, the
        /// update in the other direction that its change event triggers skips its work.
        /// </summary>
        bool Frozen1 = false;
        bool Frozen2 = false;

        /// <summary>
        /// Read in Calendar_Load and by the property accessors, so it has to be set before the
        /// dates are assigned and before the form is shown.
        /// </summary>
        public DateType Type = DateType.Date;

        #region DateTime

        /// <summary>
        /// The default DateTime value means "not set"; Calendar_Load replaces it with Now or Today.
        /// </summary>
        private DateTime _DateTime1 = new DateTime();
        /// <summary>
        /// The start of the selection; each read and write is normalised through DateTimeEx
        /// according to Type, except DateOrDateTime, which is passed through unchanged.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                switch (Type)
                {
                    case DateType.Date:
                        return DateTimeEx.DateHourly(_DateTime1);

                    case DateType.DateTime:
                        return DateTimeEx.ToDateTimeHourly(_DateTime1);

                    default:
                        return _DateTime1;
                }
            }
            // The stored value depends on Type at the time of assignment, so changing Type
            // afterwards does not rewrite it, only the normalisation applied on read.
            set
            {
                switch (Type)
                {
                    case DateType.Date:
                        _DateTime1 = DateTimeEx.DateHourly(value);
                        break;


                    case DateType.DateTime:
                        _DateTime1 = DateTimeEx.ToDateTimeHourly(value);
                        break;

                    default:
                        _DateTime1 = value;
                        break;
                }
            }
        }

        private DateTime _DateTime2 = new DateTime();
        /// <summary>
        /// The end of a range; read with the same Type-based normalisation as DateTime.
        /// </summary>
        public DateTime DateTimeThrough
        {
            get
            {
                switch (Type)
                {
                    case DateType.Date:
                        return DateTimeEx.DateHourly(_DateTime2);

                    case DateType.DateTime:
                        return DateTimeEx.ToDateTimeHourly(_DateTime2);

                    default:
                        return _DateTime2;
                }
            }
            // Every branch stores the value as given, so for this property normalisation happens
            // only when it is read.
            set
            {
                switch (Type)
                {
                    case DateType.Date:
                        _DateTime2 = value;
                        break;

                    case DateType.DateTime:
                        _DateTime2 = value;
                        break;


                    default:
                        _DateTime2 = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Relative text typed into the first date box, starting with "+" or "-"; while it is
        /// non-empty, the update methods show it instead of the formatted date.
        /// </summary>
        private string _date1Relative = null;
        /// <summary>
        /// Lets a caller preset relative text before showing the dialog or read back what the user
        /// typed.
        /// </summary>
        public string Date1Relative
        {
            get
            {
                return _date1Relative;
            }
            set
            {
                _date1Relative = value;
            }
        }

        private string _date2Relative = null;
        public string Date2Relative
        {
            get
            {
                return _date2Relative;
            }
            set
            {
                _date2Relative = value;
            }
        }

        #endregion DateTime

        /// <summary>
        /// Single-date dialog with an empty title and text.
        /// </summary>
        public Calendar()
            : this("", "") { }

        /// <summary>
        /// Builds a single-date dialog; the range version below repeats these steps instead of
        /// chaining to this one.
        /// </summary>
        public Calendar(string Title, string Text)
        {
            InitializeComponent();

            // fix the month calendar control children moving weird
            {
                // The GetClassLong/SetClassLong pair adds CS_DBLCLKS to the window class of the
                // calendar so it receives double-click messages; reading Handle also forces the
                // native control to be created here.
                int GCLP_STYLE = -26;
                int CS_DBLCLKS = 0x0008;
                int curStyle = NativeMethods.GetClassLong(monthCalendar1.Handle, GCLP_STYLE);
                NativeMethods.SetClassLong(monthCalendar1.Handle, GCLP_STYLE, curStyle | CS_DBLCLKS);
            }

            // In this mode the box's button raises OnButtonClick, which Calendar_Load wires to the
            // time drop-down menu.
            tbTime.ZendeLia_Mode = ZendeLiaTextBoxMode.ButtonClickDropDown;

            // initialize recent list
            if (Calendar.recent.Count() == 0)
            {
                // Seeds the shared list with today only the first time any Calendar is built in
                // the process.
                addRecent(DateTime.Today);
            }

            _Title = Title;
            _Text = Text;

            // create the help provider
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                this.help = new ZendeLiaHelp();
            }
        }

        /// <summary>
        /// Same setup as the two-argument constructor, plus the second set of controls when Range
        /// is true.
        /// </summary>
        public Calendar(string Title, string Text, bool Range)
        {
            InitializeComponent();

            // fix the month calendar control children moving weird
            {
                int GCLP_STYLE = -26;
                int CS_DBLCLKS = 0x0008;
                int curStyle = NativeMethods.GetClassLong(monthCalendar1.Handle, GCLP_STYLE);
                NativeMethods.SetClassLong(monthCalendar1.Handle, GCLP_STYLE, curStyle | CS_DBLCLKS);
            }

            tbTime.ZendeLia_Mode = ZendeLiaTextBoxMode.ButtonClickDropDown;

            // initialize recent list
            if (Calendar.recent.Count() == 0)
            {
                addRecent(DateTime.Today);
            }

            _Title = Title;
            _Text = Text;
            this.Range = Range;


            if (this.Range)
            {
                // Right edge of the first calendar, X plus width. The form grows by this amount
                // and each second control sits this far to the right of its twin, so with the
                // calendar at X 12 and right edge R the second one starts at 12 + R, leaving the
                // same 12-pixel gap as the left margin.
                int width = monthCalendar1.Bounds.Right;
                Bounds = new Rectangle(Bounds.Location, new Size(Bounds.Width + width, Bounds.Height));

                this.monthCalendar2 = new MonthCalendar();
                monthCalendar1.Parent.Controls.Add(monthCalendar2);
                this.monthCalendar2.Location = new Point(monthCalendar1.Location.X + width, monthCalendar1.Location.Y);
                this.monthCalendar2.MaxSelectionCount = 1;
                this.monthCalendar2.Name = "monthCalendar2";
                this.monthCalendar2.TabIndex = 102;
                // Placeholder like the designer's; Calendar_Load sets the real today date.
                this.monthCalendar2.TodayDate = new DateTime(0);
                this.monthCalendar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.monthCalendar2_MouseDown);
                this.monthCalendar2.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar2_DateChanged);

                // fix the month calendar control children moving weird
                {
                    int GCLP_STYLE = -26;
                    int CS_DBLCLKS = 0x0008;
                    // Same double-click class style as the first calendar, applied through the
                    // second calendar's handle.
                    int curStyle = NativeMethods.GetClassLong(monthCalendar2.Handle, GCLP_STYLE);
                    NativeMethods.SetClassLong(monthCalendar2.Handle, GCLP_STYLE, curStyle | CS_DBLCLKS);
                }

                cmbDate2 = new ComboBox();
                cmbDate.Parent.Controls.Add(cmbDate2);
                cmbDate2.FormattingEnabled = true;
                cmbDate2.Location = new System.Drawing.Point(cmbDate.Location.X + width, cmbDate.Location.Y);
                cmbDate2.Name = "cmbDate2";
                cmbDate2.Size = new System.Drawing.Size(100, 21);
                cmbDate2.TabIndex = 103;
                // Same events as the first date box, so typed text updates _DateTime2 and leaving
                // the box reformats it.
                this.cmbDate2.Leave += new System.EventHandler(this.Date2_Leave);
                this.cmbDate2.TextChanged += new System.EventHandler(this.Date2_TextChanged);

                // Hidden until Calendar_Load decides, from Type, whether a time is edited.
                this.tbTime2 = new ZendeLiaTextBox();
                tbTime.Parent.Controls.Add(tbTime2);
                this.tbTime2.Location = new System.Drawing.Point(tbTime.Location.X + width, tbTime.Location.Y);
                this.tbTime2.Name = "tbTime2";
                this.tbTime2.Size = new System.Drawing.Size(100, 20);
                this.tbTime2.TabIndex = 104;
                this.tbTime2.Visible = false;
                tbTime2.ZendeLia_Mode = ZendeLiaTextBoxMode.ButtonClickDropDown;

            }

            // create the help provider
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                this.help = new ZendeLiaHelp();
            }
        }

        /// <summary>
        /// Runs once when the form is shown and pushes the caller's Type and dates into the
        /// controls. The time handlers are attached here rather than in the constructor because
        /// they depend on Type.
        /// </summary>
        private void Calendar_Load(object sender, EventArgs e)
        {
            this.Text =  string.IsNullOrEmpty(_Title) ? "Calendar" : _Title;

            // Ties the F1 help of this form to the Calendar topic.
            help.SetHelpKeyword(this, "Calendar.htm");

            // The window icon is built from a DevExpress 16x16 image through GetHicon. The icon is
            // copied, so the bitmap and the icon handle are released.
            Bitmap windowIcon = new Bitmap(DevExpress.Images.ImageResourceCache.Default.GetImageById("calendar", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Png));
            System.IntPtr hIcon = windowIcon.GetHicon();
            base.Icon = (Icon)Icon.FromHandle(hIcon).Clone();
            NativeMethods.DestroyIcon(hIcon);
            windowIcon.Dispose();

            // The status strip tells the user whether one date or a range is expected.
            toolStrip.ZendeLia_StatusText = this.Range ? "Select date range" : "Select date";

            btnOk.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("CheckBox", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Png);

            // recent dates
            for (int i = 0; i < recent.Count; i++)
            {
                // Recent dates are listed newest first, in the same format the date box shows, so
                // choosing one parses back to that date.
                cmbDate.Items.Add(recent[i].ToStringHourly());
                if (this.Range)
                {
                    cmbDate2.Items.Add(recent[i].ToStringHourly());
                }
            }

            // initiallize left calendar start date
            monthCalendar1.TodayDate = DateTime.Today;

            // An unset date defaults to the current moment for DateTime dialogs, keeping the time
            // of day, and to midnight today otherwise.
            if (_DateTime1 == new DateTime())
            {
                if (Type == DateType.DateTime)
                {
                    _DateTime1 = DateTime.Now;
                }
                else
                {
                    _DateTime1 = DateTime.Today;
                }
            }

            // The designer attached this handler already; it is taken off first so it runs once.
            monthCalendar1.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.monthCalendar1_MouseDown);
            monthCalendar1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.monthCalendar1_MouseDown);

            tbTime.Visible = Type != DateType.Date;
            if (Type != DateType.Date)
            {
                tbTime.Visible = true;
                // The button opens the time menu; typing restarts the one-second timer that reads
                // the box.
                this.tbTime.OnButtonClick += new System.EventHandler(this.tbTime1_OnButtonClick);
                this.tbTime.TextChanged += new System.EventHandler(this.tbTime1_TextChanged);
            }
            else
            {
                tbTime.Visible = false;
            }

            // Writing cmbDate.Text here raises Date1_TextChanged, which re-parses the text and
            // calls UpdateCalendar1; that is how the calendar gets its initial selection.
            UpdateAllText1();



            // initiallize right calendar start date
            if (this.Range)
            {
                monthCalendar2.TodayDate = DateTime.Today;

                if (_DateTime2 == new DateTime())
                {
                    if (Type == DateType.DateTime)
                    {
                        _DateTime2 = DateTime.Now;
                    }
                    else
                    {
                        _DateTime2 = DateTime.Today;
                    }
                }

                // The constructor attached this handler already; it is taken off first so it runs once.
                monthCalendar2.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.monthCalendar2_MouseDown);
                monthCalendar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.monthCalendar2_MouseDown);
                tbTime2.Visible = Type != DateType.Date;
                if (Type != DateType.Date)
                {
                    tbTime2.Visible = true;
                    this.tbTime2.OnButtonClick += new System.EventHandler(this.tbTime2_OnButtonClick);
                    this.tbTime2.TextChanged += new System.EventHandler(this.tbTime2_TextChanged);
                }
                else
                {
                    tbTime2.Visible = false;
                }

                UpdateAllText2();

                // OK starts enabled only if the from date does not come after the through date,
                // both read through the normalising properties.
                btnOk.Enabled = this.DateTime <= this.DateTimeThrough;
            }

        }

        /// <summary>
        /// Validates pending edits and, on an OK close, records the selected calendar dates as
        /// recent.
        /// </summary>
        private void Calendar_FormClosing(object sender, FormClosingEventArgs e)
        {
            // make sure text boxes are valid
            this.ValidateChildren();

            if (Range)
            {
                // Cancelling the close keeps the dialog open so the user can fix a reversed range;
                // this check uses the raw fields.
                if (this.DialogResult == System.Windows.Forms.DialogResult.OK && _DateTime2 < _DateTime1)
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Records the calendar selections, not the stored times. In range mode the second
                // date is added last and ends up first, so with a list holding day C and a range
                // from day A to day B, the list becomes B, A, C.
                addRecent(monthCalendar1.SelectionStart);
                if (Range)
                {
                    addRecent(monthCalendar2.SelectionStart);

                }
            }
        }

        /// <summary>
        /// KeyPreview is on, so the form sees Escape before the child controls do.
        /// </summary>
        private void Calendar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // A first Escape only closes the open date drop-down; a second one closes the form
                // without OK, so no dates are recorded.
                if (cmbDate.DroppedDown)
                {
                    cmbDate.DroppedDown = false;
                }
                else
                {
                    this.Close();
                }
            }
        }
        #region Time

        /// <summary>
        /// Opens the time menu below the time box, as wide as the box, with the current time of day
        /// in Tag; the choice comes back through tm1_TimeMenuEvent.
        /// </summary>
        private void tbTime1_OnButtonClick(Object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;

            TimeMenu tm = new TimeMenu(null, tb.Width, -1);
            tm.TimeMenuEvent += tm1_TimeMenuEvent;
            tm.Tag = _DateTime1.TimeOfDay;
            tm.Show(tb.Parent.RectangleToScreen(tb.Bounds).BottomLeft());
        }

        /// <summary>
        /// Created on first use and reused; it makes the time box parse only after typing pauses.
        /// </summary>
        Timer tbTime1Timer = null;
        /// <summary>
        /// Each change stops and restarts the 1000 ms timer, so the text is read one second after
        /// the last keystroke.
        /// </summary>
        private void tbTime1_TextChanged(Object sender, EventArgs e)
        {
            if (tbTime1Timer != null)
            {
                tbTime1Timer.Stop();
            }
            if (tbTime1Timer == null)
            {
                tbTime1Timer = new Timer();
                tbTime1Timer.Tick += new EventHandler(TbTime1Timer_Tick);
                tbTime1Timer.Interval = 1000;
            }
            tbTime1Timer.Start();
        }

        /// <summary>
        /// Rebuilds _DateTime1 from its date part plus the parsed time, then rewrites the boxes in
        /// canonical form.
        /// </summary>
        private void TbTime1Timer_Tick(Object sender, EventArgs e)
        {
            TimeSpan ts = tbTime.Text.ToTimeSpan(true);
            // In DateTime mode a zero time, including an empty box, becomes one day, so the value
            // lands on midnight at the end of the chosen day rather than its start.
            if (Type == DateType.DateTime && ts == new TimeSpan())
            {
                ts = new TimeSpan(1, 0, 0, 0);
            }

            // In DateOrDateTime mode an empty box keeps the value date-only, while an explicit
            // zero time such as "0:00" is read as end of day like in DateTime mode.
            if (Type == DateType.DateOrDateTime && !string.IsNullOrEmpty(tbTime.Text) && ts == new TimeSpan())
            {
                ts = new TimeSpan(1, 0, 0, 0);
            }

            _DateTime1 = DateTimeEx.DateHourly(_DateTime1).AddMinutes(ts.TotalMinutes);
            if (ts != new TimeSpan())
            {
                // Only values that carry a time are normalised as a date-time; a zero offset
                // leaves the plain date.
                _DateTime1 = DateTimeEx.ToDateTimeHourly(_DateTime1);
            }
            UpdateAllText1();

            if (tbTime1Timer != null)
            {
                // Stopping here makes each burst of typing cause one parse; UpdateAllText1 writes
                // the box only when its text differs, so a restart from that write finds the text
                // already canonical.
                tbTime1Timer.Stop();
            }
        }

        /// <summary>
        /// Second-date counterpart of tbTime1_OnButtonClick, answered by tm2_TimeMenuEvent.
        /// </summary>
        private void tbTime2_OnButtonClick(Object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;

            TimeMenu tm = new TimeMenu(null, tb.Width, -1);
            tm.TimeMenuEvent += tm2_TimeMenuEvent;
            tm.Tag = _DateTime2.TimeOfDay;
            tm.Show(tb.Parent.RectangleToScreen(tb.Bounds).BottomLeft());
        }

        Timer tbTime2Timer = null;
        /// <summary>
        /// Same one-second restart as for the first time box.
        /// </summary>
        private void tbTime2_TextChanged(Object sender, EventArgs e)
        {
            if (tbTime2Timer != null)
            {
                tbTime2Timer.Stop();
            }
            if (tbTime2Timer == null)
            {
                tbTime2Timer = new Timer();
                tbTime2Timer.Tick += new EventHandler(TbTime2Timer_Tick);
                tbTime2Timer.Interval = 1000;
            }
            tbTime2Timer.Start();
        }

        /// <summary>
        /// Same parsing and zero-time rules as TbTime1Timer_Tick, applied to the through date.
        /// </summary>
        private void TbTime2Timer_Tick(Object sender, EventArgs e)
        {
            TimeSpan ts = tbTime2.Text.ToTimeSpan(true);
            if (Type == DateType.DateTime && ts == new TimeSpan())
            {
                ts = new TimeSpan(1, 0, 0, 0);
            }

            if (Type == DateType.DateOrDateTime && !string.IsNullOrEmpty(tbTime2.Text) && ts == new TimeSpan())
            {
                ts = new TimeSpan(1, 0, 0, 0);
            }

            _DateTime2 = DateTimeEx.DateHourly(_DateTime2).AddMinutes(ts.TotalMinutes);
            if (ts != new TimeSpan())
            {
                _DateTime2 = DateTimeEx.ToDateTimeHourly(_DateTime2);
            }
            UpdateAllText2();

            if (tbTime2Timer != null)
            {
                tbTime2Timer.Stop();
            }
        }

        /// <summary>
        /// Keeps the date part and replaces the time with the menu choice. The rewritten time box
        /// text also restarts the one-second timer, which re-reads the same value.
        /// </summary>
        private void tm1_TimeMenuEvent(object sender, TimeMenuArgs e)
        {
            _DateTime1 = DateTimeEx.DateHourly(_DateTime1).AddMinutes(e.time.TotalMinutes).ToDateTimeHourly();
            UpdateAllText1();
        }

        /// <summary>
        /// Second-date counterpart of tm1_TimeMenuEvent.
        /// </summary>
        private void tm2_TimeMenuEvent(object sender, TimeMenuArgs e)
        {
            _DateTime2 = DateTimeEx.DateHourly(_DateTime2).AddMinutes(e.time.TotalMinutes).ToDateTimeHourly();
            UpdateAllText2();
        }

        #endregion Time

        #region Date

        /// <summary>
        /// Updates the first date text from the calendar selection.
        /// </summary>
        private void UpdateText1()
        {
            // Called after a calendar click or when the date box loses focus. Setting cmbDate.Text
            // fires Date1_TextChanged, whose UpdateCalendar1 call sees Frozen1 and does not move
            // the calendar back.
            if (!Frozen1)
            {
                Frozen1 = true;

                // update text box
                try
                {
                    // The source is the calendar selection, not _DateTime1, so leaving the box
                    // replaces partial typing with the selected date.
                    string newText = DateTimeEx.ToStringHourly(monthCalendar1.SelectionStart.Date);
                    if (!string.IsNullOrEmpty(_date1Relative))
                    {
                        // Relative text such as "+3" stays visible in place of the formatted date.
                        cmbDate.Text = _date1Relative;
                    }
                    else if (!newText.Equals(cmbDate.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        cmbDate.Text = newText;
                    }
                }
                catch { }

                Frozen1 = false;
            }

            // Recomputed even when frozen, so the OK state follows every change.
            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        /// <summary>
        /// Second-date counterpart of UpdateText1, using Frozen2, cmbDate2 and monthCalendar2.
        /// </summary>
        private void UpdateText2()
        {
            if (!Frozen2)
            {
                Frozen2 = true;

                // update text box
                try
                {
                    string newText = DateTimeEx.ToStringHourly(monthCalendar2.SelectionStart.Date);
                    if (!string.IsNullOrEmpty(_date2Relative))
                    {
                        cmbDate2.Text = _date2Relative;
                    }
                    else if (!newText.Equals(cmbDate2.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        cmbDate2.Text = newText;
                    }
                }
                catch { }

                Frozen2 = false;
            }

            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        /// <summary>
        /// Shows _DateTime1 in the date and time boxes. It sets no Frozen flag, so a changed date
        /// text goes through Date1_TextChanged and also moves the calendar.
        /// </summary>
        private void UpdateAllText1()
        {
            //date
            {
                string newText = DateTimeEx.ToStringHourly(DateTimeEx.DateHourly(_DateTime1));

                if (!string.IsNullOrEmpty(_date1Relative))
                {
                    cmbDate.Text = _date1Relative;
                }
                else if (!newText.Equals(cmbDate.Text, StringComparison.OrdinalIgnoreCase))
                {
                    cmbDate.Text = newText;
                }
            }

            // time
            if (Type != DateType.Date)
            {
                string newText = DateTimeEx.TimeOfDayHourly(_DateTime1).ToString(null, true);
                // Skipping equal text avoids a TextChanged event that would restart the one-second
                // timer.
                if (!newText.Equals(tbTime.Text, StringComparison.OrdinalIgnoreCase))
                {
                    tbTime.Text = newText;
                }

            }

            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        /// <summary>
        /// Second-date counterpart of UpdateAllText1.
        /// </summary>
        private void UpdateAllText2()
        {
            //date
            {
                string newText = DateTimeEx.ToStringHourly(DateTimeEx.DateHourly(_DateTime2));

                if (!string.IsNullOrEmpty(_date2Relative))
                {
                    cmbDate2.Text = _date2Relative;
                }
                else if (!newText.Equals(cmbDate2.Text, StringComparison.OrdinalIgnoreCase))
                {
                    cmbDate2.Text = newText;
                }
            }

            // time
            if (Type != DateType.Date)
            {
                string newText = DateTimeEx.TimeOfDayHourly(_DateTime2).ToString(null, true);
                if (!newText.Equals(tbTime2.Text, StringComparison.OrdinalIgnoreCase))
                {
                    tbTime2.Text = newText;
                }

            }

            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        /// <summary>
        /// Called when one of the date1 text or time change.
        /// Updates the calendar
        /// </summary>
        private void UpdateCalendar1()
        {
            // Skipped while UpdateText1 is writing the box, because the calendar is already the
            // source of that text.
            if (!Frozen1)
            {
                Frozen1 = true;
                try
                {
                    DateTime newDate = DateTimeEx.DateHourly(_DateTime1);
                    // SetDate is called only on a real difference, since it raises DateChanged and
                    // with it UpdateText1.
                    if (newDate != monthCalendar1.SelectionStart)
                    {
                        monthCalendar1.SetDate(newDate);
                    }
                }
                catch { }

                Frozen1 = false;
            }
            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        /// <summary>
        /// Second-date counterpart of UpdateCalendar1, guarded by Frozen2.
        /// </summary>
        private void UpdateCalendar2()
        {
            if (!Frozen2)
            {
                Frozen2 = true;
                try
                {
                    DateTime newDate = DateTimeEx.DateHourly(_DateTime2);
                    if (newDate != monthCalendar2.SelectionStart)
                    {
                        monthCalendar2.SetDate(newDate);
                    }
                }
                catch { }
                Frozen2 = false;
            }
            if (Range)
            {
                btnOk.Enabled = (this.DateTime <= this.DateTimeThrough);
            }
        }

        #endregion Date

        /// <summary>
        /// Replaces the date part of _DateTime1 with the parsed text and keeps its time of day.
        /// </summary>
        private void Date1_TextChanged(object sender, EventArgs e)
        {
            TimeSpan ts = DateTimeEx.TimeOfDayHourly(_DateTime1);
            this._DateTime1 = DateTimeEx.DateHourly(StringEx.ToDateTime(cmbDate.Text, false)).AddMinutes(ts.TotalMinutes);
            // Only when the result is not the default DateTime is the relative text updated;
            // otherwise the previous relative text is kept.
            if (this._DateTime1 != new DateTime())
            {
                // Text of at least two characters starting with "+" or "-" is kept as relative
                // text, so "+3" is kept but "+" alone is not.
                if (cmbDate.Text.Length > 1 && (cmbDate.Text.StartsWith("+") || cmbDate.Text.StartsWith("-")))
                {
                    _date1Relative = cmbDate.Text;
                }
                else
                {
                    _date1Relative = null;
                }
            }
            // Moves the calendar to the new date unless UpdateText1 caused this change.
            UpdateCalendar1();
        }

        /// <summary>
        /// When focus leaves the box, its text is rewritten from the calendar selection, or from
        /// the relative text.
        /// </summary>
        private void Date1_Leave(object sender, EventArgs e)
        {
            UpdateText1();
        }

        /// <summary>
        /// Second-date counterpart of Date1_TextChanged.
        /// </summary>
        private void Date2_TextChanged(object sender, EventArgs e)
        {
            TimeSpan ts = DateTimeEx.TimeOfDayHourly(_DateTime2);
            this._DateTime2 = DateTimeEx.DateHourly(StringEx.ToDateTime(cmbDate2.Text, false)).AddMinutes(ts.TotalMinutes);
            if (this._DateTime2 != new DateTime())
            {
                if (cmbDate2.Text.Length > 1 && (cmbDate2.Text.StartsWith("+") || cmbDate2.Text.StartsWith("-")))
                {
                    _date2Relative = cmbDate2.Text;
                }
                else
                {
                    _date2Relative = null;
                }
            }
            UpdateCalendar2();
        }

        private void Date2_Leave(object sender, EventArgs e)
        {
            UpdateText2();
        }

        /// <summary>
        /// A calendar pick is shown in the date box and, through that box's TextChanged, stored in
        /// _DateTime1.
        /// </summary>
        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            UpdateText1();
        }

        private void monthCalendar1_MouseDown(object sender, MouseEventArgs e)
        {

            // A double click on a date cell accepts the dialog at once. In range mode FormClosing
            // still refuses a reversed range.
            if (e.Clicks >= 2 && monthCalendar1.HitTest(e.X, e.Y).HitArea == MonthCalendar.HitArea.Date)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
                return;
            }

            // Shift plus a click on the today link selects the fixed date in the SetDate call
            // below.
            if ((ModifierKeys == Keys.Shift) && (monthCalendar1.HitTest(e.X, e.Y).HitArea == MonthCalendar.HitArea.TodayLink))
            {
                this.monthCalendar1.SetDate(new DateTime(2020, 1, 1));
            }
        }

        /// <summary>
        /// Second-calendar counterpart of monthCalendar1_DateChanged.
        /// </summary>
        private void monthCalendar2_DateChanged(object sender, DateRangeEventArgs e)
        {
            UpdateText2();
        }

        /// <summary>
        /// Same double-click accept and Shift shortcut as monthCalendar1_MouseDown, for the second
        /// calendar.
        /// </summary>
        private void monthCalendar2_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.Clicks >= 2 && monthCalendar2.HitTest(e.X, e.Y).HitArea == MonthCalendar.HitArea.Date)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
                return;
            }

            if ((ModifierKeys == Keys.Shift) && (monthCalendar2.HitTest(e.X, e.Y).HitArea == MonthCalendar.HitArea.TodayLink))
            {
                this.monthCalendar2.SetDate(new DateTime(2020, 1, 1));
            }
        }

        /// <summary>
        /// Adds the given date to the recent date list.  If the date already exists in the list, it is moved to the
        /// top of the list.  If there are more dates than the length of the list, the last date is dropped
        /// </summary>
        void addRecent(DateTime dt)
        {
            // Only the date is kept, so two times on the same day count as one entry and Remove
            // finds the earlier copy.
            dt = dt.Date;
            recent.Remove(dt);
            recent.Insert(0, dt);

            // For example, a sixth date pushes the list to six entries, and RemoveAt(5) drops the
            // oldest one.
            while (recent.Count() > 5)  // maximum number of days in the list
            {
                recent.RemoveAt(5);
            }
        }
    }
}
