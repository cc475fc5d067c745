/*
 * Extension methods for ToolStrip items. GetToolStripResources walks a collection and goes down
 * into the items of every split button, drop-down button and menu item. DefaultClick gives buttons
 * named btnOk, btnYes, btnNo and btnCancel dialog behavior when HasEventHandler("EventClick")
 * returns false. It sets the form's DialogResult, closes the form, and reports whether it handled
 * the click.
 */
using System.Windows.Forms;

namespace ZendeLia
{
    public static class ZendeLiaToolStripEx
    {
      
        /// <summary>
        /// Walks the .Net ToolStrip object structure, including recursion for sub items
        /// </summary>
        /// <param name="theItems"></param>
        public static void GetToolStripResources(this ToolStripItemCollection theItems)
        {
            foreach (var item in theItems)
            {
                // A ToolStripMenuItem also counts as a ToolStripDropDownItem, but the checks are
                // separate ifs, so each type's items are walked.
                if (item is ToolStripSplitButton)
                    GetToolStripResources(((ToolStripSplitButton)item).DropDownItems);

                if (item is ToolStripDropDownButton)
                    GetToolStripResources(((ToolStripDropDownButton)item).DropDownItems);

                if (item is ToolStripMenuItem)
                    GetToolStripResources(((ToolStripMenuItem)item).DropDown.Items);
            }
        }

        /// <summary>
        /// True means the click is handled and the caller skips raising Click. This holds even when
        /// a failed validation keeps an OK or Yes form open.
        /// </summary>
        public static bool DefaultClick(this ToolStripButton theItem)
        {
            switch (theItem.Name)
            {
                case "btnOk":
                case "btnYes":
                case "btnNo":
                case "btnCancel":
                    // Works only when HasEventHandler("EventClick") returns false, the button sits
                    // on a strip, and that strip is inside a form.
                    if (!theItem.HasEventHandler("EventClick"))
                    {
                        var bar = theItem.GetToolStrip();
                        if (bar != null)
                        {
                            var form = bar.FindForm();
                            if (form != null)
                            {
                                // Children are validated first. OK and Yes leave the form open
                                // while validation fails; No and Cancel close it all the same.
                                if (!form.ValidateChildren() && (theItem.Name == "btnOk" || theItem.Name == "btnYes"))
                                    return true;
                                switch (theItem.Name)
                                {
                                    case "btnOk":
                                        form.DialogResult = DialogResult.OK;
                                        break;
                                    case "btnYes":
                                        form.DialogResult = DialogResult.Yes;
                                        break;
                                    case "btnNo":
                                        form.DialogResult = DialogResult.No;
                                        break;
                                    case "btnCancel":
                                        form.DialogResult = DialogResult.Cancel;
                                        break;
                                }
                                // The form closes with the DialogResult set just above, so
                                // ShowDialog returns that result.
                                form.Close();
                                return true;
                            }
                        }
                    }
                    break;
            }
            // Other names, a button with a handler, or a button not in a form give false, so the
            // caller raises Click as usual.
            return false;
        }
    }
}
