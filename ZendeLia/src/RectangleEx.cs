using System.Drawing;

namespace ZendeLia
{
    public static class RectangleEx
    {
#region Methods

        public static Point TopLeft(this Rectangle theRect)
        {
            return new Point(theRect.Left, theRect.Top);
        }

        public static Point TopRight(this Rectangle theRect)
        {
            // Right is X + Width, one past the last column, so this corner lies just outside the
            // rectangle. Bottom behaves the same way.
            return new Point(theRect.Right, theRect.Top);
        }

        public static Point BottomLeft(this Rectangle theRect)
        {
            return new Point(theRect.Left, theRect.Bottom);
        }

        public static Point BottomRight(this Rectangle theRect)
        {
            return new Point(theRect.Right, theRect.Bottom);
        }

        public static Rectangle OffsetX(this Rectangle theRect, int x)
        {
            return new Rectangle(theRect.X + x, theRect.Y, theRect.Width, theRect.Height);
        }

        public static Rectangle OffsetY(this Rectangle theRect, int y)
        {
            return new Rectangle(theRect.X, theRect.Y + y, theRect.Width, theRect.Height);
        }

        /// <summary>
        /// Rectangle is a struct, so the caller's value stays unchanged and a fitted copy is
        /// returned. The size is clamped to the bounds before shifting, so a shift can always bring
        /// it inside.
        /// </summary>
        public static Rectangle FitIntoRectangle(this Rectangle theRect, Rectangle rectangle)
        {
            // 'when rectangle is empty then throw exception
            if (rectangle.IsEmpty) throw new System.ArgumentException();

            // 'shrink the rectangle to fit in parent
            // 'we may be placing the tooltip near bottom of the parent so height has to adjust
            // 'when height does not fit in parent
            if (theRect.Height > rectangle.Height)
                theRect.Height = rectangle.Height;

            // 'then if you offset the rectangle to make it fit the rectangle
            // Move it down or up
            if (theRect.Top < rectangle.Top) theRect.Offset(0, rectangle.Top - theRect.Top);
            // For example, y 550 with height 100 inside bounds 0..600 moves up 50 to y 500.
            if (theRect.Bottom > rectangle.Bottom) theRect.Offset(0, rectangle.Bottom - theRect.Bottom);

            // 'Move it left and right
            if (theRect.Width > rectangle.Width) theRect.Width = rectangle.Width;
            // Left is checked before Right, and the earlier width clamp keeps the second shift
            // from undoing the first.
            if (theRect.Left < rectangle.Left) theRect.Offset(rectangle.Left - theRect.Left, 0);
            if (theRect.Right > rectangle.Right) theRect.Offset(rectangle.Right - theRect.Right, 0);

            // 'return the result
            return theRect;
        }
#endregion
    }
}
