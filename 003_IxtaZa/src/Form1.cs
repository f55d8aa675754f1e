using System;
using System.Windows.Forms;

namespace IxtaZa
{
    /// <summary>
    /// Holder of the list helper RefreshData calls.
    /// </summary>
    public static class Form1
    {
        /// <summary>
        /// Sizes every column to the wider of its header and its content, plus the given extra
        /// width in pixels.
        /// </summary>
        public static void AutoFitColumnsListView(ListView listView, int themRong)
        {
            listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            int[] rongTieuDe = new int[listView.Columns.Count];
            for (int i = 0; i < rongTieuDe.Length; i++) rongTieuDe[i] = listView.Columns[i].Width;
            listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            for (int i = 0; i < rongTieuDe.Length; i++)
                listView.Columns[i].Width = Math.Max(rongTieuDe[i], listView.Columns[i].Width) + themRong;
        }
    }
}
