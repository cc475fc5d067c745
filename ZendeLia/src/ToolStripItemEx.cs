using System.Windows.Forms;

namespace ZendeLia
{
    /// <summary>
    /// ToolStripItem Extensions
    /// </summary>
    public static class ToolStripItemEx
    {
        /// <summary>
        /// Find parent toolstrip of this item.
        /// </summary>
        /// <param name="theItem">ToolStripItem to find parent for.</param>
        public static ToolStrip GetToolStrip(this ToolStripItem theItem)
        {
            // ToolStripOverflow is itself a ToolStrip, so it is skipped here and resolved to the
            // strip that owns the overflow button.
            var theParent = theItem.Owner;

            if (theParent is ToolStrip && !(theParent is ToolStripOverflow))
                return theParent;

            theParent = theItem.GetCurrentParent();

            if (theParent is ToolStripOverflow && ((ToolStripOverflow)theParent).OwnerItem != null)
                theParent = ((ToolStripOverflow)theParent).OwnerItem.GetCurrentParent();
            
            // Null when the item has no owner and no current parent.
            return theParent;
        }
    }
}
