/*
 * Extension method that collects every descendant control of type T, searching recursively to any
 * depth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VelreTix.Forms
{
    public static class WinFormsHelpers
    {
        public static List<T> GetAllControls<T>(this Control container) where T : Control
        {
            List<T> controls = new List<T>();

            if (container.Controls.Count > 0)
            {
                // Each level's direct matches come first, followed by the matches inside each
                // child in turn; a control with no children returns an empty list.
                controls.AddRange(container.Controls.OfType<T>());

                foreach (Control c in container.Controls)
                {
                    controls.AddRange(GetAllControls<T>(c));
                }
            }
            return controls;
        }
    }
}
