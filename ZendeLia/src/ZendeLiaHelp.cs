using System.IO;
using System.Windows.Forms;
using ZendeLia.Properties;

namespace ZendeLia
{
    /// <summary>
    /// A Custom HelpProvider which handles checking for existance of the specified help docs
    /// </summary>
    public class ZendeLiaHelp : HelpProvider
    {
        #region Constructors

        /// <summary>
        /// Help Constructor
        /// </summary>
        public ZendeLiaHelp()
        {
            var strPath = "";

            // The help file name comes from resources and is looked up next to the running
            // executable; if the file is absent, HelpNamespace stays unset.
            strPath = Path.Combine(Application.StartupPath, Resources.app_Help); //look in the current EXE's directory for the help file

            if (!string.IsNullOrEmpty(strPath) && File.Exists(strPath)) //make sure that the help file has a path and that it actually exists on the file system
                HelpNamespace = strPath;
        }

        public override void SetHelpKeyword(Control ctl, string keyword)
        {
            // Keywords are only looked up as topics, so the navigator is switched before the
            // keyword is stored; any other navigator would read the keyword differently.
            if (GetHelpNavigator(ctl) != HelpNavigator.Topic)
                SetHelpNavigator(ctl, HelpNavigator.Topic);

            base.SetHelpKeyword(ctl, keyword);
        }
        #endregion
    }
}
