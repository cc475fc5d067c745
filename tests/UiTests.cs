/*
 * Drives the application's WinForms dialogs and controls from xUnit tests by showing each form
 * modally and running a test action once the form is on screen. ShowDriven wraps FormEx.ShowDialog
 * with a Shown handler that queues the action through BeginInvoke and a 10-second watchdog timer.
 * It then rethrows any exception the action raised, after the dialog has returned. Find, Button
 * and AllControls locate controls and tool strip items by name through nested containers, and
 * ClickButton sends clicks the way a user's click reaches a strip. The tests cover Calendar,
 * ZendeLiaTextBox, TimeMenu and ZendeLiaToolStrip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZendeLia.Tests
{
    public class UiTests
    {
        /// <summary>
        /// Searches every descendant, not just direct children, and takes the first match; a name
        /// that matches nothing throws IndexOutOfRangeException.
        /// </summary>
        internal static Control Find(Control form, string name) => form.Controls.Find(name, true)[0];

        // The user's click on a dialog button as it reaches the strip (Mono's PerformClick does not).
        internal static void ClickButton(Form form, string name)
        {
            ToolStripItem button = Button(form, name);
            // A disabled button fails the test here instead of receiving a click the UI would
            // never deliver.
            Assert.True(button.Enabled);
            // OnItemClicked is protected, so it is reached by reflection on the item's owning
            // strip.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button.Owner, new object[] { new ToolStripItemClickedEventArgs(button) });
        }

        /// <summary>
        /// Looks in every ToolStrip anywhere in the form; the name indexer yields null on strips
        /// without the item, and First throws if no strip has it.
        /// </summary>
        internal static ToolStripItem Button(Form form, string name) => AllControls(form).OfType<ToolStrip>().Select(s => s.Items[name]).First(i => i != null);

        /// <summary>
        /// Depth-first list with each parent before its children; the root control itself is not
        /// included.
        /// </summary>
        internal static Control[] AllControls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(AllControls(x))).ToArray();

        // Shows the dialog the way frmLinkSetup does, runs drive once it is on screen, and closes it
        // with Cancel after 10 s should the drive not close it.
        internal static DialogResult ShowDriven(Form dialog, Action<Form> drive)
        {
            // Set when the action throws inside the message loop, so the failure is rethrown on
            // the test's call path once ShowDialog returns.
            Exception error = null;
            var watchdog = new Timer { Interval = 10000 };
            watchdog.Tick += (s, e) => { watchdog.Stop(); dialog.DialogResult = DialogResult.Cancel; dialog.Close(); };
            // BeginInvoke defers the action until the Shown handler has finished and the modal
            // loop is pumping messages.
            dialog.Shown += (s, e) => dialog.BeginInvoke(new Action(() =>
            {
                // Started only once the form is displayed, so the 10 seconds count from display.
                watchdog.Start();
                try { drive(dialog); } catch (Exception ex) { error = ex; dialog.DialogResult = DialogResult.Cancel; dialog.Close(); }
            }));
            DialogResult result = FormEx.ShowDialog(dialog, null, null);
            // Disposed so the timer cannot fire into a later test.
            watchdog.Dispose();
            if (error != null) throw error;
            return result;
        }

        /// <summary>
        /// Uses the same date format the tests expect Calendar to read back from its combo text.
        /// </summary>
        internal static string Text(DateTime d) => d.ToString(StaticMembers.dateFormat);

        [Fact]
        public void CalendarReturnsTheDateEntered()
        {
            var date = new DateTime(2024, 3, 5);
            using (var cal = new Calendar("Select Date", "Select or enter a date"))
            {
                Assert.Equal(DialogResult.OK, ShowDriven(cal, f => { Find(f, "cmbDate").Text = Text(date); ClickButton(f, "btnOk"); }));
                Assert.Equal(date, cal.DateTime);
            }
        }

        [Fact]
        public void CalendarRangeReturnsBothEndsAndRefusesAnEndBeforeTheStart()
        {
            using (var cal = new Calendar("Collect", "Select a date range", true))
            {
                bool refused = false;
                Assert.Equal(DialogResult.OK, ShowDriven(cal, f =>
                {
                    Find(f, "cmbDate").Text = Text(new DateTime(2024, 3, 5));
                    // An end of 1 March before the 5 March start must disable OK; the state is
                    // recorded here and asserted after the dialog closes.
                    Find(f, "cmbDate2").Text = Text(new DateTime(2024, 3, 1));
                    refused = !Button(f, "btnOk").Enabled;
                    Find(f, "cmbDate2").Text = Text(new DateTime(2024, 3, 9));
                    ClickButton(f, "btnOk");
                }));
                Assert.True(refused);
                Assert.Equal(new DateTime(2024, 3, 5), cal.DateTime);
                Assert.Equal(new DateTime(2024, 3, 9), cal.DateTimeThrough);
            }
        }

        [Fact]
        public void ModalTextBoxRaisesOnButtonClickOnlyFromItsButton()
        {
            using (var form = new Form())
            {
                var box = new ZendeLiaTextBox { ZendeLia_Mode = ZendeLiaTextBoxMode.Modal, Width = 200 };
                form.Controls.Add(box);
                int clicks = 0;
                box.OnButtonClick += (s, e) => clicks++;
                MethodInfo click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                ShowDriven(form, f =>
                {
                    // x = 20 lies away from the button at the right edge, so it must not raise
                    // OnButtonClick; OnMouseClick is protected, hence the reflection.
                    click.Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 20, 5, 0) });
                    Assert.Equal(0, clicks);
                    // x = Width - 5 falls on the button, giving the single expected click.
                    click.Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, box.Width - 5, 5, 0) });
                    f.Close();
                });
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void TimeMenuKeepsTheEndOfTheDayInItsRecentList()
        {
            var menu = new TimeMenu(null, 100, -1);
            var chosen = new List<TimeSpan>();
            menu.TimeMenuEvent += (s, e) => chosen.Add(e.time);
            // The menu's drop-down is a private field read through MainWindowSetup.Priv.
            var items = ((ToolStripDropDown)MainWindowSetup.Priv(menu, "cms")).Items;
            using (var form = new Form())
                ShowDriven(form, f =>
                {
                    menu.Show(new Point(10, 10));
                    // On the first show the end-of-day entry is the last item.
                    ToolStripItem endOfDay = items[items.Count - 1];
                    Assert.Equal("24:00", endOfDay.Text);
                    endOfDay.PerformClick();
                    // After 24:00 has been chosen, reopening must list it first as a recent entry.
                    menu.Show(new Point(10, 10));
                    Assert.Equal("24:00", items[0].Text);
                    items[0].PerformClick();
                    // Hides the drop-down before the form closes so it is not left open.
                    items[0].Owner.Hide();
                    f.Close();
                });
            // Each choice of 24:00 is reported as a full day, TimeSpan.FromDays(1), once per
            // click.
            Assert.Equal(new[] { TimeSpan.FromDays(1), TimeSpan.FromDays(1) }, chosen);
        }

        [Fact]
        public void ToolStripOkKeepsTheDialogOpenWhileAFieldIsInvalidAndTellsItemClickedSubscribers()
        {
            using (var form = new Form())
            {
                // A field that accepts whole numbers only, and the built-in OK button.
                var box = new TextBox { Top = 40 };
                // Validation fails unless the text parses as an int.
                box.Validating += (s, e) => e.Cancel = !int.TryParse(box.Text, out int n);
                var strip = new ZendeLiaToolStrip();
                strip.Items.Add(new ToolStripButton("OK") { Name = "btnOk" });
                form.Controls.Add(box);
                form.Controls.Add(strip);
                var clicked = new List<string>();
                strip.ItemClicked += (s, e) => clicked.Add(e.ClickedItem.Name);
                bool keptOpen = false;
                Assert.Equal(DialogResult.OK, ShowDriven(form, f =>
                {
                    box.Text = "ten";
                    ClickButton(f, "btnOk");
                    // After the refused click the form must still be visible with no result set.
                    keptOpen = f.Visible && f.DialogResult == DialogResult.None;
                    box.Text = "10";
                    ClickButton(f, "btnOk");
                }));
                Assert.True(keptOpen);
                // Both clicks, the refused one included, reach ItemClicked subscribers.
                Assert.Equal(new[] { "btnOk", "btnOk" }, clicked);
            }
        }

        [Fact]
        public void StatusStripSetToTheStaticMarkerNoLongerShowsTheOldText()
        {
            using (var form = new Form())
            {
                var strip = new ZendeLiaToolStrip { ZendeLia_IsStatus = true };
                form.Controls.Add(strip);
                ShowDriven(form, f =>
                {
                    strip.ZendeLia_StatusText = "Select date";
                    strip.ZendeLia_StatusText = "_static_";
                    f.Close();
                });
                // After the marker is set, no hosted control may still show the earlier text, and
                // a Label must be hosted.
                Assert.DoesNotContain(strip.Items.OfType<ToolStripControlHost>(), h => h.Control.Text == "Select date");
                Assert.Contains(strip.Items.OfType<ToolStripControlHost>(), h => h.Control is Label);
            }
        }
    }
}
