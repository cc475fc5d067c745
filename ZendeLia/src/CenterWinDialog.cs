using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ZendeLia
{
    /// <summary>
    /// Centres the next message box (dialog class "#32770") of this thread over the owner:
    /// using (new CenterWinDialog(this)) MessageBox.Show(...);
    /// </summary>
    public class CenterWinDialog : IDisposable
    {
        private int mTries = 0;
        private Form mOwner;

        public CenterWinDialog(Form owner)
        {
            mOwner = owner;
            // The message box is created inside MessageBox.Show, so the search runs from its
            // message loop.
            owner.BeginInvoke(new MethodInvoker(findDialog));
        }

        private void findDialog()
        {
            // Enumerate windows to find the message box
            if (mTries < 0) return;
            NativeMethods.EnumThreadWndProc callback = new NativeMethods.EnumThreadWndProc(checkWindow);
            if (NativeMethods.EnumThreadWindows(NativeMethods.GetCurrentThreadId(), callback, IntPtr.Zero))
            {
                // Not found yet: try again a few times.
                if (++mTries < 10) mOwner.BeginInvoke(new MethodInvoker(findDialog));
            }
        }

        private bool checkWindow(IntPtr hWnd, IntPtr lp)
        {
            // Checks if <hWnd> is a dialog
            StringBuilder sb = new StringBuilder(260);
            NativeMethods.GetClassName(hWnd, sb, sb.Capacity);
            if (sb.ToString() != "#32770") return true;
            // Got it
            Rectangle frmRect = new Rectangle(mOwner.Location, mOwner.Size);
            NativeMethods.RECT dlgRect;
            NativeMethods.GetWindowRect(hWnd, out dlgRect);
            NativeMethods.MoveWindow(hWnd,
                frmRect.Left + (frmRect.Width - dlgRect.Right + dlgRect.Left) / 2,
                frmRect.Top + (frmRect.Height - dlgRect.Bottom + dlgRect.Top) / 2,
                dlgRect.Right - dlgRect.Left,
                dlgRect.Bottom - dlgRect.Top, true);
            return false;
        }

        public void Dispose()
        {
            mTries = -1;
        }
    }
}
