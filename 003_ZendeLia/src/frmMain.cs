using System;
using System.Windows.Forms;

namespace ZendeLia
{
    // Placeholder holding only what the database layer reads; the main window is written in its own issue.
    public partial class frmMain : Form
    {
        public static string WindowsUser => Environment.UserName;
    }
}
