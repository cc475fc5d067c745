using System.Security;
using System.Windows.Forms;

namespace ZendeLia
{
    // Placeholder with the members Pervasive.CreateDbName uses; the dialog is written in the dialogs issue.
    public partial class frmSecureLogin : Form
    {
        public frmSecureLogin(string serverName) { }
        public string InfoText { get; set; }
        public SecureString Username { get; } = new SecureString();
        public SecureString Password { get; } = new SecureString();
    }
}
