using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;

namespace IxtaZa
{
    public partial class Form5 : Form
    {
        /// <summary>
        /// Static fields outlive each Form5 instance, so window state persists across openings
        /// within the session.
        /// </summary>
        private static bool MoForm_lanDau = false;
        private static Point ViTriForm = new Point();
        private static int Radio1_Tag = 0;
        private static int Radio2_Tag = 2;
        /// <summary>
        /// Picked object ids are stored once each; duplicates are ignored.
        /// </summary>
        private static HashSet<ObjectId> _selectedIds = new HashSet<ObjectId>();
    }
}
