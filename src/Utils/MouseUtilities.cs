using System.Windows;

using Cursor = System.Windows.Forms.Cursor;

namespace Intel.EVLEVIA.Utils
{
    public static class MouseUtilities
    {
        /// <summary>
        /// The pointer's position on the screen, in pixels.
        /// </summary>
        public static Point GetCursorPosition()
        {
            var position = Cursor.Position;
            return new Point(position.X, position.Y);
        }
    }
}
