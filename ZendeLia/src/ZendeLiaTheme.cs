using DevExpress.LookAndFeel;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZendeLia
{
    public static class ZendeLiaTheme
    {
        public static void ApplyAppTheme()
        {
            // Set the main skin color for the application(dark blue) as default
            var clr = Color.FromArgb(0, 0x76, 0xfc); 

            // Must use UserLookAndFeel for the XtraBar Theme, LookAndFeel for non skin color stuff


            switch (Path.GetFileNameWithoutExtension(Application.ExecutablePath).ToLower())
            {
                case "antero":
                    clr = Color.FromArgb(203, 248, 180);
                    break;
                case "opcddeinterface":
                    clr = Color.FromArgb(245, 113, 96);
                    break;
                case "historianinterface":
                case "maxkey":
                    clr = Color.FromArgb(255, 235, 200);
                    break;
            }

            UserLookAndFeel.Default.UseDefaultLookAndFeel = false;
            // The Office 2016 Colorful skin name is assigned after SetSkinStyle, so it is the skin
            // in effect when the mask colour is applied.
            UserLookAndFeel.Default.SetSkinStyle("Office 2013");
            UserLookAndFeel.Default.SkinName = "Office 2016 Colorful";
            UserLookAndFeel.Default.SkinMaskColor = clr;
        }

    }
}
