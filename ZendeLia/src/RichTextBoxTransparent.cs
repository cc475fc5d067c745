using System.Windows.Forms;

namespace ZendeLia
{
    /// <summary>
    /// A borderless rich text box drawn with the WS_EX_TRANSPARENT style, so the status strip's
    /// background shows through.
    /// </summary>
    public class RichTextBoxTransparent : RichTextBox
    {
        private const int WS_EX_TRANSPARENT = 0x20;

        public RichTextBoxTransparent()
        {
            BorderStyle = BorderStyle.None;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }
    }
}
