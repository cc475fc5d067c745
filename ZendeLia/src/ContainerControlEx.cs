using System.Windows.Forms;

namespace ZendeLia
{
    public static class ContainerControlEx
    {
        /// <summary>
        ///     Gets the  contained control that has input focus.
        /// </summary>
        /// <returns>
        ///     The control that has focus, otherwise returns the first focusable control on the form.
        /// </returns>
        public static Control ControlWithFocus(this ContainerControl theControl)
        {
            var theParent = (Control) theControl;

            // Descends through nested ActiveControl chains and returns the deepest control
            // reached. When nothing inside is active, the starting container itself is returned.
            while (true)
            {
                while (theParent is ContainerControl)
                {
                    var theActiveControl = ((ContainerControl) theParent).ActiveControl;

                    // Stops when nothing is active or a container reports itself as active, which
                    // would otherwise loop forever.
                    if (theActiveControl == null) break;
                    if (theParent.Equals(theActiveControl)) break;

                    theParent = theActiveControl;
                }

                if (theParent is SplitContainer)
                {
                    var theActiveControl = ((SplitContainer) theParent).ActiveControl;

                    if (theActiveControl != null && theParent.Equals(theActiveControl) == false)
                    {
                        theParent = theActiveControl;
                        continue;
                    }
                }

                return theParent;
            }
        }
    }
}
