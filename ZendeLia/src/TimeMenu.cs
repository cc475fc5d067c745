using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace ZendeLia
{
    /// <summary>
    /// Context menu for picking a time of day. A click on a time item raises TimeMenuEvent with
    /// that time and moves it to the top of the recent list.
    /// </summary>
    public class TimeMenu
    {
        /// <summary>
        /// Static, so all TimeMenu instances share one list. It holds at most 5 times, newest
        /// first, with seconds cut off.
        /// </summary>
        private static List<TimeSpan> recent = new List<TimeSpan>();
        private ZendeLiaContextMenuStrip cms;
        public int iPeriods = 24;
        public object Tag;
        /// <summary>
        /// 25 hour submenus, indexes 0 to 24. Index 24 exists because the last period ends at
        /// 24:00.
        /// </summary>
        ZendeLiaContextMenuStrip[] cmsMinute = new ZendeLiaContextMenuStrip[25];
        public TimeMenu(Font Font, int ItemWidth, int ItemHeight)
        {
            cms = new ZendeLiaContextMenuStrip(Font, ItemWidth, ItemHeight);
        }
        public delegate void TimeMenuEventHandler(object sender, TimeMenuArgs e);
        public event TimeMenuEventHandler TimeMenuEvent;
        public void Show(Point coordinates)
        {
            // Show needs a subscriber. Without one it throws before building any items.
            if (TimeMenuEvent == null)
            {
                throw new NotImplementedException();
            }
            
            cms.Items.Clear();

            if (coordinates.IsEmpty)
            {
                coordinates = System.Windows.Forms.Cursor.Position;
            }

            int periods = this.iPeriods;

            // The period count is chosen per call from the keys held when Show runs. Shift gives
            // 96 periods (every 15 minutes), Ctrl+Shift gives 1440 (every minute). The iPeriods
            // field is left unchanged.
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    periods = 24 * 60; // Set as many periods as there are minutes in a day.
                }
                else
                {
                    periods = 24 * 4; // Set periods for every 15 minutes
                }
            }

            for (int i = 0; i < recent.Count; i++)
            {
                // Add 5 most recent times.
                cms.Items.Add(recent[i].ToString(null, true), null, this.cms_Click).Tag = recent[i];
            }
            if (cms.Items.Count > 0)
            {
                cms.Items.Add(new ToolStripSeparator());
            }
            // Add current time.
            TimeSpan tsCurrent = DateTime.Now.TimeOfDay;
            cms.Items.Add(tsCurrent.ToString(null, true), null, this.cms_Click).Tag = tsCurrent;
            cms.Items.Add(new ToolStripSeparator());

            if (periods == 24) // one per hour
            {
                for (int i = 0; i < periods; i++)
                {
                    // Items are period ends, not starts. With 24 periods, i = 0 gives 60 minutes
                    // (1:00) and i = 23 gives 24:00.
                    int mins = (i + 1) * (24 * 60 / periods);
                    TimeSpan ts = new TimeSpan(mins / 60, mins % 60, 0);
                    cms.Items.Add(ts.ToString(null, true), null, this.cms_Click).Tag = ts;
                }
            }
            else
            {    // this works for each minute and each 15 minutes

                // The submenus are rebuilt on every Show because the top-level items were cleared
                // above.
                for (int i = 0; i <= 24; i++)
                {
                    // The submenus of the previous Show are released first.
                    cmsMinute[i]?.Dispose();
                    cmsMinute[i] = new ZendeLiaContextMenuStrip(cms.Font, cms.ItemWidth, cms.ItemHeight);
                }

                for (int i = 0; i < periods; i++)
                {
                    // The step is 1440 / periods in whole minutes. With 96 periods, i = 3 gives
                    // 60 minutes and submenu (4 * 24) / 96 = 1, so 1:00 opens the hour-1 list. i =
                    // 95 lands in submenu 24.
                    int mins = (i + 1) * (24 * 60 / periods);  // Convert i periods to a time-based period in minutes.
                    TimeSpan ts = new TimeSpan(mins / 60, mins % 60, 0);  // Take minutes and break up into 'Xhr:YYm' format.
                    // Add item to the correct hour submenu.
                    cmsMinute[(i + 1) * 24 / periods].Items.Add(ts.ToString(null, true), null, this.cms_Click).Tag = ts;
                }
                for (int i = 0; i <= 24; i++)
                {
                    ToolStripMenuItem hourItem = new ToolStripMenuItem(new TimeSpan(i, 0, 0).ToString(null, true));  // Create hour submenus.
                    hourItem.DropDown = cmsMinute[i];
                    cms.Items.Add(hourItem);
                }
            }

            cms.Show(coordinates);
        }

        private void cms_Click(object sender, EventArgs e)
        {
            // Only time items have a Tag and this handler, so the Tag check is the guard before
            // the TimeSpan cast.
            if (((ToolStripMenuItem)sender).Tag != null)
            {
                if (TimeMenuEvent != null)
                {
                    TimeMenuEvent(this, new TimeMenuArgs((TimeSpan)((ToolStripMenuItem)sender).Tag));
                }

                // Add time to recently used list.
                addRecent((TimeSpan)((ToolStripMenuItem)sender).Tag);

            }
        }

        private void addRecent(TimeSpan ts)
        {
            // The current-time item carries seconds. Cutting them off lets Remove match a menu
            // entry for the same minute.
            ts = new TimeSpan(ts.Days, ts.Hours, ts.Minutes, 0); // strip seconds and milliseconds for easier matching.
            // Removing before inserting moves a time already in the list to the front instead of
            // adding a duplicate.
            recent.Remove(ts);
            recent.Insert(0, ts);

            while (recent.Count() > 5) // Don't let recent list grow too long.
            {
                recent.RemoveAt(5);
            }
        }
    }
}
