/*
 * Extends WinForms forms with showing, closing and saving their bounds. Show and ShowDialog pick
 * an owner when none is given, center the form over the owner by hand, copy the owner's icon and
 * hide a default icon. ShowDialog then hands off to ShowDialogSafe, which moves the call onto the
 * form's own thread. CloseDialogSafe does the same for closing. The two SavedBounds overloads turn
 * the normal-state bounds into an "X,Y,W,H" string and back, and the setter keeps a restored
 * window on a visible screen.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZendeLia
{
    public static class FormEx
    {
        /// <summary>
        /// These delegate types let the methods pass themselves to Control.Invoke, so they run
        /// again on the form's thread.
        /// </summary>
        private delegate void InvokeCloseDialogSafe(Form theForm);
        private delegate DialogResult InvokeShowDialogSafe(Form theForm, IWin32Window owner);

        #region Public Methods

        public static DialogResult ShowDialog(this Form theForm, IWin32Window owner, Icon Icon)
        {
            // With no owner, take the active form, else the first open form that can take focus,
            // else the first open form; if any of this throws, owner stays null and the dialog
            // shows without one.
            if (owner == null)
            {
                try
                {
                    var ownerForm = Form.ActiveForm;


                    if (ownerForm == null)
                    {
                        foreach (var f in Application.OpenForms.Cast<Form>())
                        {
                            if (f.CanFocus)
                            {
                                ownerForm = f;
                                break;
                            }
                        }
                    }

                    if (ownerForm == null && Application.OpenForms.Count > 0)
                    {
                        ownerForm = Application.OpenForms[0];
                    }

                    if (ownerForm != null)
                        owner = ownerForm;
                }
                catch
                {

                }
            }


            if (theForm.StartPosition == FormStartPosition.CenterParent && owner is Form)
            {
                // Only MDI owners get manual placement here; other owners keep CenterParent for
                // ShowDialog to handle.
                if (((Form)owner).IsMdiChild || ((Form)owner).IsMdiContainer)
                {
                    theForm.StartPosition = FormStartPosition.Manual;

                    // The midpoint offset is worked out in the owner's client coordinates and then
                    // converted to screen coordinates: an 800x600 owner and a 300x200 dialog give
                    // (250, 200) from the owner's client origin.
                    var theLocation = new Point((((Form) owner).Width/2) - (theForm.Width/2), (((Form) owner).Height/2) - (theForm.Height/2));
                    var thePoint = (((Form) owner).PointToScreen(theLocation));
                    theForm.Left = thePoint.X;
                    theForm.Top = thePoint.Y;
                }
            }

            // An explicit icon wins over the owner's icon.
            if (Icon != null)
            {
                theForm.Icon = Icon;
            }
            else if (owner is Form && ((Form)owner).Icon != null)
            {
                theForm.Icon = ((Form)owner).Icon;
            }

            // If the form's icon equals the icon of a freshly made Form, the icon is hidden rather
            // than shown.
            if (theForm.ShowIcon && Equals(theForm.Icon, new Form().Icon))
            {
                theForm.ShowIcon = false;
            }

            return theForm.ShowDialogSafe(owner);
        }

        public static void Restore(this Form form)
        {
            // SW_RESTORE = 9
            NativeMethods.ShowWindow(form.Handle, 9);
        }

        /// <summary>
        /// Uses the same owner, icon and icon-hiding steps as ShowDialog, but centers by hand over
        /// any Form owner, MDI or not, and shows the form modeless.
        /// </summary>
        public static void Show(this Form theForm, IWin32Window owner, Icon Icon)
        {
            if (owner == null)
            {
                try
                {
                    var ownerForm = Form.ActiveForm;


                    if (ownerForm == null)
                    {
                        foreach (var f in Application.OpenForms.Cast<Form>())
                        {
                            if (f.CanFocus)
                            {
                                ownerForm = f;
                                break;
                            }
                        }
                    }

                    if (ownerForm == null && Application.OpenForms.Count > 0)
                    {
                        ownerForm = Application.OpenForms[0];
                    }

                    if (ownerForm != null)
                        owner = ownerForm;
                }
                catch
                {

                }
            }

            if (theForm.StartPosition == FormStartPosition.CenterParent && owner is Form)
            {
                theForm.StartPosition = FormStartPosition.Manual;

                var theLocation = new Point((((Form)owner).Width / 2) - (theForm.Width / 2), (((Form)owner).Height / 2) - (theForm.Height / 2));
                var thePoint = (((Form)owner).PointToScreen(theLocation));
                theForm.Left = thePoint.X;
                theForm.Top = thePoint.Y;
            }

            if (Icon != null)
            {
                theForm.Icon = Icon;
            }
            else if (owner is Form && ((Form)owner).Icon != null)
            {
                theForm.Icon = ((Form)owner).Icon;
            }

            if (theForm.ShowIcon && Equals(theForm.Icon, new Form().Icon))
            {
                theForm.ShowIcon = false;
            }

            theForm.Show(owner);
        }

        /// <summary>
        /// On a thread other than the form's, the method calls itself again through Invoke and
        /// returns the dialog result from the form's thread.
        /// </summary>
        public static DialogResult ShowDialogSafe(this Form theForm, IWin32Window owner)
        {
            if (theForm.InvokeRequired)
            {
                return (DialogResult)theForm.Invoke(new InvokeShowDialogSafe(ShowDialogSafe), theForm, owner);
            }
            else
            {
                // A disposed form cannot be shown, so None is returned.
                if (theForm.IsDisposed) return DialogResult.None;

                // An owner on another thread is dropped, and so is an owner that is already
                // theForm.Owner or is theForm itself; ShowDialog throws when a form is passed as
                // its own owner.
                if (owner is Form && ((Form)owner).InvokeRequired)
                {
                    return theForm.ShowDialog();
                }
                else if (owner is Form && (theForm.Owner == (Form)owner || theForm == (Form)owner))
                {
                    return theForm.ShowDialog();
                }

                return theForm.ShowDialog(owner);
            }
        }

        /// <summary>
        /// When the call goes through Invoke from another thread, any exception it raises is
        /// swallowed.
        /// </summary>
        public static void CloseDialogSafe(this Form theForm)
        {
            if (theForm.IsDisposed) return;

            if (theForm.InvokeRequired)
            {
                try
                { theForm.Invoke(new InvokeCloseDialogSafe(CloseDialogSafe), theForm); }
                catch { }
            }
            else
            {
                theForm.Close();
            }
        }

        /// <summary>
        /// A maximized or minimized form uses RestoreBounds, so the string holds its normal-state
        /// bounds, e.g. "100,50,800,600"; empty bounds give null.
        /// </summary>
        public static string SavedBounds(this Form theForm)
        {
            var theBounds = (theForm.WindowState == FormWindowState.Normal ? theForm.DesktopBounds : theForm.RestoreBounds);

            if (theBounds.IsEmpty == false)
            {
                return string.Format("{0},{1},{2},{3}", theBounds.X, theBounds.Y, theBounds.Width, theBounds.Height);
            }

            return null;
        }

        /// <summary>
        /// Applies bounds written by the getter. Null, blank, or anything other than four
        /// comma-separated parts is ignored, and a part that is not an integer makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static void SavedBounds(this Form theForm, string Bounds)
        {
            if (string.IsNullOrWhiteSpace(Bounds)) return;

            var theBounds = Bounds.Split(',');
            if (theBounds.Count() != 4) return;

            var Rect = new Rectangle(Convert.ToInt32(theBounds[0]), Convert.ToInt32(theBounds[1]), Convert.ToInt32(theBounds[2]), Convert.ToInt32(theBounds[3]));
            var cornerFound = new[] { false, false, false, false };
            var Loaded = false;


            if (theForm.IsMdiChild)
            {
                // Drop to Normal, apply the bounds, then maximize again, so that un-maximizing
                // later returns to the saved bounds.
                if (theForm.WindowState == FormWindowState.Maximized)
                {
                    theForm.WindowState = FormWindowState.Normal;
                    theForm.StartPosition = FormStartPosition.Manual;
                    theForm.DesktopBounds = Rect;
                    theForm.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    // Each axis keeps its saved position only if the far edge stays inside the
                    // parent's size: with a parent width of 1000, Left 300 and Width 800 reach
                    // 1100, so Left becomes 0. The saved size is applied either way.
                    var ParentBound = theForm.MdiParent.DesktopBounds;
                    theForm.Left = (ParentBound.Width > Rect.Left + Rect.Width ? Rect.Left : 0);
                    theForm.Top = (ParentBound.Height > Rect.Top + Rect.Height ? Rect.Top : 0);
                    theForm.Width = Rect.Width;
                    theForm.Height = Rect.Height;
                }
            }
            else
            {
                // Same restore-then-maximize step as for MDI children, then return without
                // checking the screens.
                if (theForm.WindowState == FormWindowState.Maximized)
                {
                    theForm.WindowState = FormWindowState.Normal;
                    theForm.StartPosition = FormStartPosition.Manual;
                    theForm.Left = Rect.Left;
                    theForm.Top = Rect.Top;
                    theForm.Width = Rect.Width;
                    theForm.Height = Rect.Height;
                    theForm.WindowState = FormWindowState.Maximized;
                    return;
                }

                // Each corner must fall inside some screen's working area grown by 20 px per side.
                // Corners may lie on different screens; cornerFound remembers the ones already found.
                foreach (var screen in Screen.AllScreens)
                {
                    var ScreenRect = screen.WorkingArea;
                    ScreenRect.Inflate(20, 20);

                    if (cornerFound[0] == false && ScreenRect.Contains(Rect.TopLeft()))
                        cornerFound[0] = true;
                    if (cornerFound[1] == false && ScreenRect.Contains(Rect.TopRight()))
                        cornerFound[1] = true;
                    if (cornerFound[2] == false && ScreenRect.Contains(Rect.BottomLeft()))
                        cornerFound[2] = true;
                    if (cornerFound[3] == false && ScreenRect.Contains(Rect.BottomRight()))
                        cornerFound[3] = true;

                    if (cornerFound[0] && cornerFound[1] && cornerFound[2] && cornerFound[3])
                    {
                        theForm.WindowState = FormWindowState.Normal;
                        theForm.StartPosition = FormStartPosition.Manual;
                        theForm.DesktopBounds = Rect;
                        Loaded = true;
                        break;
                    }
                }

                // No set of screens held all four corners, so the form goes on the primary screen
                // with a 10% margin: a 1920x1080 screen gives Left 192, Top 108, Width 1536,
                // Height 864.
                if (!Loaded)
                {
                    foreach (var screen in Screen.AllScreens)
                    {
                        if (screen.Primary)
                        {
                            theForm.WindowState = FormWindowState.Normal;
                            theForm.StartPosition = FormStartPosition.Manual;
                            Rect = screen.Bounds;
                            theForm.Left = Convert.ToInt32(Rect.Width * .1);
                            theForm.Top = Convert.ToInt32(Rect.Height * .1);
                            theForm.Width = Convert.ToInt32(Rect.Width - (Rect.Width * .2));
                            theForm.Height = Convert.ToInt32(Rect.Height - (Rect.Height * .2));
                            break;
                        }
                    }
                }


            }

        }
        #endregion
    }
}
