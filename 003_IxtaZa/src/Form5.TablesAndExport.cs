/*
 * Turns the cell data stored in the drawing into reports, and handles several other Form5
 * controls. button26_Click reads the TreeNodeData list, follows each CELL_DATA handle to the
 * CellData record on its entity, and rounds and sums the values by column, by row or by cell. It
 * then passes the strings, with widths from TinhChieuRongCacCot, to Functions.CreateTableManual at
 * a picked point. button8_Click gathers the CellData and NodeData that match the items checked in
 * listView1 and hands them to Export_SN.XuatExcelDonGian; checkBox1 checks every item, while
 * checkBox2 and checkBox3 check items by the sign of SubItems[3]. The other handlers sign in and
 * fill the account view, erase entities by layer and type, and edit the name list in comboBox6,
 * using button texts as their mode. The handlers that open a transaction lock the document first,
 * and they share the form's doc, db and ed fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal.PropertyPages;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.LayerManager;
using IxtaZa;

namespace IxtaZa
{
    public partial class Form5 : System.Windows.Forms.Form
    {
        #region Event_Form
        /// <summary>
        /// Builds one of three tables from the CellData of all CELL_DATA nodes, filtered by
        /// comboBox7: radioButton1 groups by Col, radioButton2 groups by Row, and radioButton5
        /// gives one row per cell. Cancelling the point prompt, or finding no cells, returns before
        /// Commit. The transaction is then aborted when disposed, and ed.Regen is skipped.
        /// </summary>
        private void button26_Click(object sender, EventArgs e)
        {
            Utils.SetFocusToDwgView();
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // coChu comes from numericUpDown3. It is the font size fed to the width
                    // estimate, and coChu and coChu * 3 are both passed to CreateTableManual.
                    double coChu = (double)(numericUpDown3.Value);
                    // soLe is the number of decimal places, used both for rounding and for the
                    // "F{soLe}" format. It defaults to 2 when comboBox1 has no selection or a
                    // selection past index 2.
                    int soLe = 2;
                    if (comboBox1.SelectedIndex == 0)
                    {
                        soLe = 1;
                    }
                    else if (comboBox1.SelectedIndex == 1)
                    {
                        soLe = 2;
                    }
                    if (comboBox1.SelectedIndex == 2)
                    {
                        soLe = 3;
                    }
                    //-----------------------------------------------------------------//

                    //tạo một tùy chọn nhập điểm
                    PromptPointOptions opts = new PromptPointOptions("\nChọn một điểm bất kỳ trên màn hình để đặt bảng khối lượng: ");

                    // lấy kết quả nhập điểm
                    PromptPointResult result = ed.GetPoint(opts);
                    // Stays null unless the prompt returns OK, so diemDatBang.Value below is only read
                    // after a successful pick.
                    Point3d? diemDatBang = null;
                    //nếu chọn mà cad ko hủy lệnh
                    if (result.Status == PromptStatus.OK)
                    {
                        // hiển thị toạ độ điểm bằng hàm writemessage
                        diemDatBang = result.Value;
                        // Coordinates are echoed with three decimals whatever soLe is.
                        ed.WriteMessage($"\nTọa độ điểm đã chọn: X = {diemDatBang.Value.X:F3}, Y = {diemDatBang.Value.Y:F3}, Z = {diemDatBang.Value.Z:F3}");
                    }
                    else
                    {
                        ed.WriteMessage("\nĐã hủy lệnh");
                        return;
                    }
                    //--------------------------Lấy dữ liệu cell_info------------------------------//
                    List<TreeNodeData> dsTreeNode = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(trans, db, "SYVENIX_TreeNode_BeMat");
                    List<ObjectId> cellIds = new List<ObjectId>();
                    // Only nodes whose NodeType is exactly "CELL_DATA" contribute. Their handles
                    // are added in tree order, so cellIds, and then dsCell, follow that order.
                    foreach (TreeNodeData item in dsTreeNode)
                    {
                        if (item.NodeType == "CELL_DATA")
                        {
                            foreach (var item2 in item.EntityHandles)
                            {
                                ObjectId oi = Functions.ConvertHandleToObjectId(db, item2);
                                cellIds.Add(oi);
                            }
                        }
                    }
                    // dsHang and cot collect the distinct Row and Col numbers of the kept cells.
                    // Being sets, they drop repeats, so five cells in columns 1, 1, 2, 3, 3 give
                    // cot.Count = 3.
                    HashSet<int> dsHang = new HashSet<int>();//tập hợp hàng
                    HashSet<int> cot = new HashSet<int>();//tập hợp cột
                    List<CellData> dsCell = new List<CellData>();
                    foreach (var item in cellIds)
                    {
                        CellData cell;
                        cell = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<CellData>(trans, item, "SYVENIX_CellInfo_An_Block");
                        // Entities whose record read gives null are skipped, so dsCell can be
                        // shorter than cellIds.
                        if (cell == null) continue;
                        // The text "Tất cả" keeps every cell. Any other comboBox7 text keeps only
                        // cells whose TenLoDat equals it exactly, so a name no cell carries leaves
                        // dsCell empty and leads to the warning below.
                        if (comboBox7.Text == "Tất cả")
                        {
                            dsHang.Add(cell.Row);
                            cot.Add(cell.Col);
                            dsCell.Add(cell);
                        }
                        else
                        {
                            if (cell.TenLoDat == comboBox7.Text)
                            {
                                dsHang.Add(cell.Row);
                                cot.Add(cell.Col);
                                dsCell.Add(cell);
                            }
                        }
                    }
                    // This check runs after the point pick, so the user picks a point before
                    // learning that there is no data.
                    if (dsCell.Count == 0)
                    {
                        MessageBox.Show("Chưa có dữ liệu khối lượng các ô. Vui lòng tạo khối lượng ô vuông trước!", "Chưa có dữ liệu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    // The totals are sums of values already rounded per group. For example, column
                    // sums of 1.234 and 2.345 at soLe = 2 give 1.23 + 2.35 = 3.58, not the rounded
                    // raw sum 3.58 or 3.579.
                    double tongKLDao = 0;//tổng k lượng đào
                    double tongKLDap = 0;//tổng k lượng đắp
                    double tongDTDao = 0;//tổng diện tích đào
                    double tongDTDap = 0;//tổng diện tích đắp
                    if (radioButton1.Checked)
                    {
                        // One label column, one column per distinct Col, then the unit and total
                        // columns. With three columns of cells, soCot = 6, and headers ends with
                        // the same 1 + 3 + 2 entries.
                        int soCot = cot.Count + 3;
                        // Rows 0 to 3 hold the four labelled quantities. This table has no totals
                        // row; the totals go in the last column instead.
                        int hang = 4;
                        string[,] rows_data = new string[hang, soCot];
                        rows_data[0, 0] = "Khối lượng đào";
                        rows_data[1, 0] = "Khối lượng đắp";
                        rows_data[2, 0] = "Diện tích đào";
                        rows_data[3, 0] = "Diện tích đắp";
                        List<string> headers = new List<string>();
                        headers.Add("Hạng mục");
                        int i = 1;
                        // Columns appear in the order cot enumerates them, which a HashSet does
                        // not sort. Each pass scans all of dsCell, so the work grows as columns
                        // times cells.
                        foreach (var item1 in cot)
                        {
                            headers.Add(Functions_SN.ConvertNumberToText(item1)); //Hàm đổi tên cột từ số sang chữ
                            double klDao = 0;
                            double klDap = 0;
                            double dtDao = 0;
                            double dtDap = 0;
                            foreach (CellData item2 in dsCell)
                            {
                                if (item2.Col == item1)
                                {
                                    // Height difference and area are each rounded before they are
                                    // multiplied, and the product is rounded again. For example,
                                    // with DH = -0.125, Area = 10.004 and soLe = 2: dh = -0.13, dienTich =
                                    // 10.00, kl = -1.30.
                                    double dh = Math.Round(item2.DH, soLe, MidpointRounding.AwayFromZero);
                                    double dienTich = Math.Round(item2.Area, soLe, MidpointRounding.AwayFromZero);
                                    double kl = Math.Round(dh * dienTich, soLe, MidpointRounding.AwayFromZero);
                                    // A zero kl falls into the else branch here, so its area is
                                    // added to dtDap; the row and per-cell tables skip a kl of
                                    // zero. Example: with DH = 0.004 and soLe = 2, dh rounds to
                                    // 0.00 and kl = 0, and that cell's area counts in dtDap only
                                    // in this table.
                                    if (kl < 0)
                                    {
                                        klDao += kl;
                                        dtDao += dienTich;
                                    }
                                    else
                                    {
                                        klDap += kl;
                                        dtDap += dienTich;
                                    }
                                }
                            }
                            // Each sum is rounded again because adding rounded doubles can drift,
                            // as 0.1 + 0.2 gives 0.30000000000000004. The rounded value is both
                            // printed and added to the totals.
                            double klDaoTron = Math.Round(klDao, soLe, MidpointRounding.AwayFromZero);
                            double klDapTron = Math.Round(klDap, soLe, MidpointRounding.AwayFromZero);
                            double dtDaoTron = Math.Round(dtDao, soLe, MidpointRounding.AwayFromZero);
                            double dtDapTron = Math.Round(dtDap, soLe, MidpointRounding.AwayFromZero);
                            rows_data[0, i] = klDaoTron.ToString($"F{soLe}");
                            rows_data[1, i] = klDapTron.ToString($"F{soLe}");
                            rows_data[2, i] = dtDaoTron.ToString($"F{soLe}");
                            rows_data[3, i] = dtDapTron.ToString($"F{soLe}");
                            i++;
                            tongKLDao += klDaoTron;
                            tongKLDap += klDapTron;
                            tongDTDao += dtDaoTron;
                            tongDTDap += dtDapTron;
                        }
                        // After the loop, i equals cot.Count + 1, which is the unit column. i + 1
                        // is the last column, soCot - 1, so the array bounds match the size set
                        // above.
                        rows_data[0, i] = "m3";
                        rows_data[1, i] = "m3";
                        rows_data[2, i] = "m2";
                        rows_data[3, i] = "m2";
                        rows_data[0, i + 1] = tongKLDao.ToString($"F{soLe}");
                        rows_data[1, i + 1] = tongKLDap.ToString($"F{soLe}");
                        rows_data[2, i + 1] = tongDTDao.ToString($"F{soLe}");
                        rows_data[3, i + 1] = tongDTDap.ToString($"F{soLe}");
                        // These two headers line up with the unit column i and the total column i
                        // + 1, so headers has exactly soCot entries.
                        headers.Add("Đơn vị");
                        headers.Add("Tổng");
                        //tính tstoan mục kích thước phù hợp
                        List<double> chieuRongCot = TinhChieuRongCacCot(headers, rows_data, coChu);
                        // The title ends with the comboBox7 text, the same text that filtered
                        // dsCell, so an unfiltered table is titled with "Tất cả".
                        Functions.CreateTableManual(db, trans, diemDatBang.Value, hang, soCot, coChu * 3, chieuRongCot, "Phải", coChu, headers, rows_data, "Bảng khối lượng theo cột - " + comboBox7.Text); //tạo bảng
                    }
                    else if (radioButton2.Checked)
                    {
                        // Five fixed columns, and one row per distinct Row plus a final totals
                        // row. Cells in rows 1, 2 and 4 give hang = 4, with the totals at index 3.
                        int soCot = 5;
                        int hang = dsHang.Count + 1;
                        string[,] rows_data = new string[hang, soCot];
                        List<string> headers = new List<string>();
                        headers.Add("Hàng");
                        headers.Add("Khối lượng đào (m3)");
                        headers.Add("Khối lượng đắp (m3)");
                        headers.Add("Diện tích đào (m2)");
                        headers.Add("Diện tích đắp (m2)");
                        int i = 0;
                        // Row order follows the enumeration of dsHang. Each row scans all of
                        // dsCell, and the row number is written to column 0 after the four values.
                        foreach (var item1 in dsHang)
                        {
                            double klDao = 0;
                            double klDap = 0;
                            double dtDao = 0;
                            double dtDap = 0;
                            foreach (CellData item2 in dsCell)
                            {
                                if (item2.Row == item1)
                                {
                                    double dh = Math.Round(item2.DH, soLe, MidpointRounding.AwayFromZero);
                                    double dienTich = Math.Round(item2.Area, soLe, MidpointRounding.AwayFromZero);
                                    double kl = Math.Round(dh * dienTich, soLe, MidpointRounding.AwayFromZero);
                                    if (kl < 0)
                                    {
                                        klDao += kl;
                                        dtDao += dienTich;
                                    }
                                    else if (kl > 0)
                                    {
                                        klDap += kl;
                                        dtDap += dienTich;
                                    }
                                }
                            }
                            double klDaoTron = Math.Round(klDao, soLe, MidpointRounding.AwayFromZero);
                            double klDapTron = Math.Round(klDap, soLe, MidpointRounding.AwayFromZero);
                            double dtDaoTron = Math.Round(dtDao, soLe, MidpointRounding.AwayFromZero);
                            double dtDapTron = Math.Round(dtDap, soLe, MidpointRounding.AwayFromZero);
                            rows_data[i, 1] = klDaoTron.ToString($"F{soLe}");
                            rows_data[i, 2] = klDapTron.ToString($"F{soLe}");
                            rows_data[i, 3] = dtDaoTron.ToString($"F{soLe}");
                            rows_data[i, 4] = dtDapTron.ToString($"F{soLe}");
                            tongKLDao += klDaoTron;
                            tongKLDap += klDapTron;
                            tongDTDao += dtDaoTron;
                            tongDTDap += dtDapTron;
                            rows_data[i, 0] = item1.ToString();
                            i++;
                        }
                        // After the loop, i equals dsHang.Count, the last index of rows_data, and
                        // that row receives the totals.
                        rows_data[i, 0] = "Tổng";
                        rows_data[i, 1] = tongKLDao.ToString($"F{soLe}");
                        rows_data[i, 2] = tongKLDap.ToString($"F{soLe}");
                        rows_data[i, 3] = tongDTDao.ToString($"F{soLe}");
                        rows_data[i, 4] = tongDTDap.ToString($"F{soLe}");
                        //tính tstoan mục kích thước phù hợp
                        List<double> chieuRongCot = TinhChieuRongCacCot(headers, rows_data, coChu);
                        Functions.CreateTableManual(db, trans, diemDatBang.Value, hang, soCot, coChu * 3, chieuRongCot, "Phải", coChu, headers, rows_data, "Bảng khối lượng theo hàng - " + comboBox7.Text); //tạo bảng
                    }
                    else if (radioButton5.Checked)
                    {
                        // Seven columns, and one row per kept cell plus the totals row. Cells are
                        // not merged by Row or Col here, so each CellData gets its own numbered
                        // row.
                        int soCot = 7;
                        int hang = dsCell.Count + 1;
                        string[,] rows_data = new string[hang, soCot];
                        List<string> headers = new List<string>();
                        headers.Add("STT");
                        headers.Add("Tên ô");
                        headers.Add("Cao độ trung bình");
                        headers.Add("Khối lượng đào (m3)");
                        headers.Add("Khối lượng đắp (m3)");
                        headers.Add("Diện tích đào (m2)");
                        headers.Add("Diện tích đắp (m2)");
                        int i = 0;
                        foreach (CellData item2 in dsCell)
                        {
                            double klDao = 0;
                            double klDap = 0;
                            double dtDao = 0;
                            double dtDap = 0;
                            // Each cell's rounded kl goes into exactly one of klDao or klDap by
                            // its sign. The other pair stays 0, and at soLe = 2 it prints as
                            // "0.00".
                            double dh = Math.Round(item2.DH, soLe, MidpointRounding.AwayFromZero);
                            double dienTich = Math.Round(item2.Area, soLe, MidpointRounding.AwayFromZero);
                            double kl = Math.Round(dh * dienTich, soLe, MidpointRounding.AwayFromZero);
                            if (kl < 0)
                            {
                                klDao = kl;
                                dtDao = dienTich;
                            }
                            else if (kl > 0)
                            {
                                klDap = kl;
                                dtDap = dienTich;
                            }
                            double klDaoTron = Math.Round(klDao, soLe, MidpointRounding.AwayFromZero);
                            double klDapTron = Math.Round(klDap, soLe, MidpointRounding.AwayFromZero);
                            double dtDaoTron = Math.Round(dtDao, soLe, MidpointRounding.AwayFromZero);
                            double dtDapTron = Math.Round(dtDap, soLe, MidpointRounding.AwayFromZero);
                            // (i + 1) numbers the rows from 1, while i indexes rows_data from 0.
                            rows_data[i, 0] = (i + 1).ToString();
                            rows_data[i, 1] = item2.Name;
                            // This column shows the unrounded DH formatted to soLe places, while the
                            // volume columns use the rounded dh.
                            rows_data[i, 2] = item2.DH.ToString($"F{soLe}");
                            rows_data[i, 3] = klDaoTron.ToString($"F{soLe}");
                            rows_data[i, 4] = klDapTron.ToString($"F{soLe}");
                            rows_data[i, 5] = dtDaoTron.ToString($"F{soLe}");
                            rows_data[i, 6] = dtDapTron.ToString($"F{soLe}");
                            tongKLDao += klDaoTron;
                            tongKLDap += klDapTron;
                            tongDTDao += dtDaoTron;
                            tongDTDap += dtDapTron;
                            i++;
                        }
                        // The totals row leaves columns 1 and 2 null. The width estimate treats
                        // null text as fontSize * 2.
                        rows_data[i, 0] = "Tổng";
                        rows_data[i, 3] = tongKLDao.ToString($"F{soLe}");
                        rows_data[i, 4] = tongKLDap.ToString($"F{soLe}");
                        rows_data[i, 5] = tongDTDao.ToString($"F{soLe}");
                        rows_data[i, 6] = tongDTDap.ToString($"F{soLe}");
                        //tính tstoan mục kích thước phù hợp
                        List<double> chieuRongCot = TinhChieuRongCacCot(headers, rows_data, coChu);
                        Functions.CreateTableManual(db, trans, diemDatBang.Value, hang, soCot, coChu * 3, chieuRongCot, "Phải", coChu, headers, rows_data, "Bảng khối lượng theo ô - " + comboBox7.Text); //tạo bảng
                    }
                    // Commit also runs when none of the three radio buttons is checked; in that
                    // case no table is built.
                    trans.Commit();
                }
            }
            ed.Regen();
        }
        /// <summary>
        /// Returns one width per column of rows_data: the largest TinhChieuRongText estimate among
        /// that column's header and all its rows. Headers past the column count are ignored, and
        /// columns without a header use their rows only. Example at fontSize 2.5: header "Tổng"
        /// gives 4 * 2.5 * 0.65 + 7.5 = 14 and value "123.45" gives 17.25, so the column gets
        /// 17.25.
        /// </summary>
        private static List<double> TinhChieuRongCacCot(List<string> headers, string[,] rows_data, double fontSize)
        {
            int countRow = rows_data.GetLength(0); // Lấy số dòng
            int columnCount = rows_data.GetLength(1); // Lấy số cột

            List<double> chieuRongCacCot = new List<double>();

            for (int j = 0; j < columnCount; j++)
            {
                // Starting from 0, a column with no header and no rows would get width 0. Every
                // table built in button26_Click has at least one row.
                double maxWidth = 0; // Giá trị rộng lớn nhất trong cột này

                // Kiểm tra header tồn tại và tính rộng của nó
                if (headers != null && j < headers.Count)
                {
                    double headerWidth = TinhChieuRongText(headers[j], fontSize);
                    if (headerWidth > maxWidth)
                        maxWidth = headerWidth;
                }

                // Duyệt từng hàng trong cột
                for (int i = 0; i < countRow; i++)
                {
                    // Null cells, such as the blank totals cells of the per-cell table, count as
                    // fontSize * 2. That is below the 3.65 * fontSize of any one-character string,
                    // so they never widen a column that holds text.
                    double textWidth = TinhChieuRongText(rows_data[i, j], fontSize);

                    if (textWidth > maxWidth)
                        maxWidth = textWidth;
                }
                chieuRongCacCot.Add(maxWidth);
            }
            return chieuRongCacCot;
        }

        /// <summary>
        /// This is a rough width estimate, not a measured one. With fontSize 2.5, "123.45" gives 6
        /// * 2.5 * 0.65 + 7.5 = 17.25.
        /// </summary>
        private static double TinhChieuRongText(string text, double fontSize)
        {
            // Null or empty text returns a fixed width with no margin added; at fontSize 2.5 that
            // is 5.
            if (string.IsNullOrEmpty(text))
                return fontSize * 2;

            // Hệ số rộng trung bình cho mỗi ký tự
            double hesoRong = 0.65;
            // Lề trái + phải = fontSize×3
            double doRongMargin = fontSize * 3;

            // Width grows linearly with the character count and ignores glyph shapes, so "WWW" and
            // "iii" get the same estimate.
            return (text.Length * fontSize * hesoRong) + doRongMargin;
        }

        /// <summary>
        /// Exports the cells checked in listView1, plus each node whose listCellName names one of
        /// them under the same TenLoDat, through Export_SN.XuatExcelDonGian. Returning on an empty
        /// selection skips both Commit and ed.Regen.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    List<CellData> cells = new List<CellData>();
                    List<NodeData> nodes = new List<NodeData>();
                    List<CheckedCellData> checkedcell = new List<CheckedCellData>();

                    // Xây dựng danh sách ô đã chọn
                    foreach (ListViewItem item in listView1.CheckedItems)
                    {
                        CheckedCellData checkedRow = new CheckedCellData();
                        checkedRow.TenLoDat = item.SubItems[1].Text;
                        checkedRow.TenO = item.SubItems[2].Text;
                        checkedcell.Add(checkedRow);
                    }

                    if (checkedcell.Count == 0)
                    {
                        MessageBox.Show("Vui lòng chọn ít nhất 1 ô cần xuất dữ liệu", "Chưa chọn ô nào", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    List<TreeNodeData> dsTreeNode = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(trans, db, "SYVENIX_TreeNode_BeMat");
                    // Duyệt qua tất cả CellData và kiểm tra xem có trong danh sách checked không
                    foreach (TreeNodeData item1 in dsTreeNode)
                    {
                        if (item1.NodeType == "CELL_DATA")
                        {
                            foreach (string item2 in item1.EntityHandles)
                            {
                                ObjectId id = Functions.ConvertHandleToObjectId(db, item2);
                                CellData cell = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<CellData>(trans, id, "SYVENIX_CellInfo_An_Block");
                                if (cell != null)
                                {
                                    bool shouldInclude = false;

                                    // Kiểm tra xem ô này có trong danh sách đã chọn không
                                    foreach (CheckedCellData checkedItem in checkedcell)
                                    {
                                        // Both comparisons are exact string equality, so the list
                                        // text must match the stored CellData values character for
                                        // character.
                                        if (checkedItem.TenLoDat == cell.TenLoDat && checkedItem.TenO == cell.Name)
                                        {
                                            shouldInclude = true;
                                            break;
                                        }
                                    }

                                    if (shouldInclude)
                                    {
                                        cells.Add(cell);
                                    }
                                }
                            }
                        }
                        if (item1.NodeType == "NODE_DATA")
                        {
                            foreach (string item2 in item1.EntityHandles)
                            {
                                ObjectId id = Functions.ConvertHandleToObjectId(db, item2);
                                NodeData node = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<NodeData>(trans, id, "SYVENIX_NodeInfo_An_Block");
                                if (node != null)
                                {
                                    bool shouldInclude = false;
                                    // Kiểm tra xem Node này có trong danh sách đã chọn không
                                    foreach (CheckedCellData checkedItem in checkedcell)
                                    {
                                        // The break stops at the first match, so each node handle
                                        // adds at most one entry, however many checked cells the
                                        // node lists.
                                        if (checkedItem.TenLoDat == node.TenLoDat && node.listCellName.Contains(checkedItem.TenO))
                                        {
                                            shouldInclude = true;
                                            break;
                                        }
                                    }

                                    if (shouldInclude)
                                    {
                                        nodes.Add(node);
                                    }
                                }
                            }
                        }
                    }
                    // Unlike button26_Click, which uses SelectedIndex, this reads comboBox1.Text.
                    // Any text other than the three listed keeps 2 places.
                    int soLe = 2;
                    if (comboBox1.Text == "0.0") soLe = 1;
                    if (comboBox1.Text == "0.00") soLe = 2;
                    if (comboBox1.Text == "0.000") soLe = 3;
                    //xử lý tạo bảng
                    Export_SN.XuatExcelDonGian(cells, nodes, checkBox2.Checked, checkBox3.Checked, soLe);
                    trans.Commit();
                }
            }
            ed.Regen();
        }

        private void tabPage3_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Calls button9_Click directly, with button9 as sender and EventArgs.Empty, on each switch
        /// into tabPage3. Switching to any other tab does nothing.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedTab == tabPage3)
            {
                // Đồng bộ dữ liệu hiển thị khi vào tab
                button9_Click(button9, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Every change of comboBox1's selection, including one made in code, reruns button9_Click.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            button9_Click(button9, EventArgs.Empty);
        }
        /// <summary>
        /// checkBox2 and checkBox3 must be unchecked first. If either was checked, its own handler
        /// runs and unchecks every list item, and that has to happen before the loop below checks
        /// them all. Unchecking checkBox1 clears every item, but its text keeps the last count.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox1.Checked)
            {
                checkBox2.Checked = false;
                checkBox3.Checked = false;
                checkBox2.Text = "Chỉ đào";
                checkBox3.Text = "Chỉ đắp";
                // After the loop, count equals listView1.Items.Count, and it is shown in the box
                // text, for example "Tất cả (12)".
                int count = 0;
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Checked = true;
                    count++;
                }
                checkBox1.Text = $"Tất cả ({count})";
            }
            else
            {
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Checked = false;
                }
            }
        }

        /// <summary>
        /// Checks only items whose SubItems[3] text parses as a negative number. Clearing checkBox1
        /// and checkBox3 first lets their handlers run their uncheck-all branches before this loop
        /// sets its own selection.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox2.Checked)
            {
                int count = 0;
                checkBox1.Checked = false;
                checkBox3.Checked = false;

                checkBox1.Text = "Tất cả";
                checkBox3.Text = "Chỉ đắp";
                foreach (ListViewItem item in listView1.Items)
                {
                    // Each item is unchecked first and rechecked only if its value parses, using
                    // the current culture, and is below zero. Unparsable text and a value of
                    // exactly 0 stay unchecked, so zero rows are picked only by checkBox1.
                    item.Checked = false;
                    // Lấy giá trị chênh lệch từ cột thứ 3 (index 3)
                    string csValue = item.SubItems[3].Text;

                    // Chuyển đổi sang số để so sánh
                    if (double.TryParse(csValue, out double chenhCao))
                    {
                        // Nếu giá trị âm (<0) thì tick chọn
                        if (chenhCao < 0)
                        {
                            item.Checked = true;
                            count++;
                        }
                    }
                }
                // With values -1.2, 0 and 0.5, the text becomes "Chỉ đào (1)".
                checkBox2.Text = $"Chỉ đào ({count})";
            }
            else
            {

                // Unchecking this box, whether by the user or by another box's handler, clears
                // every item.
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Checked = false;
                }
            }
        }

        /// <summary>
        /// Mirrors checkBox2_CheckedChanged for strictly positive values. With -1.2, 0 and 0.5,
        /// only the 0.5 item is checked, and the text reads "Chỉ đắp (1)".
        /// </summary>
        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox3.Checked)
            {
                int count = 0;
                checkBox1.Checked = false;
                checkBox2.Checked = false;
                checkBox1.Text = "Tất cả";
                checkBox2.Text = "Chỉ đào";
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Checked = false;
                    // Lấy giá trị chênh lệch từ cột thứ 3 (index 3)
                    string csValue = item.SubItems[3].Text;

                    // Chuyển đổi sang số để so sánh
                    if (double.TryParse(csValue, out double chenhCao))
                    {
                        // Nếu giá trị dương (>0) thì tick chọn
                        if (chenhCao > 0)
                        {
                            item.Checked = true;
                            count++;
                        }
                    }
                }
                checkBox3.Text = $"Chỉ đắp ({count})";
            }
            else
            {

                // Same clear-all as in checkBox2's handler, so only the box being checked decides
                // the final selection.
                foreach (ListViewItem item in listView1.Items)
                {
                    item.Checked = false;
                }
            }
        }
        /// <summary>
        /// Signs in with CL_TaiKhoan.DangNhap, using SYVENIX_LoginConfig.Config and the texts of
        /// textBox5 and textBox6. On failure, r.ThongBao is shown and nothing else changes. On
        /// success, the session fields are filled before CapNhatUIDaDangNhap, which reads
        /// AccessTokenJson and RefreshTokenJson back from SYVENIX_Session.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            LoginResult r = CL_TaiKhoan.DangNhap(
                SYVENIX_LoginConfig.Config,
                textBox5.Text,
                textBox6.Text
            );

            if (!r.ThanhCong)
            {
                MessageBox.Show(
                    r.ThongBao,
                    "Đăng nhập thất bại",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }
            //--- Lưu vào biến
            SYVENIX_Session.IsLogin = true;
            SYVENIX_Session.AccessToken = r.AccessToken;
            SYVENIX_Session.RefreshToken = r.RefreshToken;
            SYVENIX_Session.AccessTokenJson = r.AccessTokenJson;
            SYVENIX_Session.RefreshTokenJson = r.RefreshTokenJson;

            // --- Lưu vào Registry
            CL_Registry.SaveRegistry("email", textBox5.Text);
            // checkBox4.Checked is stored as the text "True" or "False", the forms bool.ToString
            // produces, next to textBox5's text under "email".
            CL_Registry.SaveRegistry("nho_dang_nhap", checkBox4.Checked.ToString());
            // ---- Cập nhật UI
            CapNhatUIDaDangNhap();
        }
        /// <summary>
        /// Hides groupBox10, shows groupBox11 at (20, 20) and fills its labels from the token JSON
        /// values. The linkLabel6 and linkLabel9 choice at the end reads label44, so label44 must
        /// be set before that check.
        /// </summary>
        private void CapNhatUIDaDangNhap()
        {
            groupBox10.Visible = false; // Ẩn form đăng nhập/đăng ký
            groupBox11.Visible = true;  // Hiện thông tin tài khoản
                                        // groupBox11 hiển thị bên trái
            groupBox11.Location = new Point(20, 20);
            // tên
            label40.Text = SYVENIX_Session.AccessTokenJson["ten"].ToString();

            // email
            label42.Text = SYVENIX_Session.AccessTokenJson["email"].ToString();

            // loại thuê bao
            label44.Text = SYVENIX_Session.AccessTokenJson["loai_thue_bao"].ToString();

            // ngày hết hạn token (AccessToken)
            label46.Text = SYVENIX_Session.AccessTokenJson["exp"].ToString();

            // Số ngày còn lại của thuê bao (RefreshToken)
            string thoiHan = SYVENIX_Session.RefreshTokenJson["exp_db"].ToString();
            // label46 shows the access token's "exp" value as stored. label48 instead shows what
            // Functions.ThoiHanConLai returns for the refresh token's "exp_db" text.
            label48.Text = Functions.ThoiHanConLai(thoiHan);

            // Địa Chỉ MAC của máy
            label50.Text = KiemTraPhanCung.GetMacAddress();

            //Sửa dòng tên của cửa sổ
            this.Text = "BrireNo - Phần mềm san nền - V" + SYVENIX_Version.phienBan + " " + SYVENIX_Session.AccessTokenJson["loai_thue_bao"].ToString();

            //Sửa Bản quyền ở tab thông tin
            label53.Text = "Version " + SYVENIX_Version.phienBan;

            // Trim and ToLower let values such as " Free" or "FREE" match. Only "free" after that
            // shows linkLabel6; every other value shows linkLabel9.
            if (label44.Text.Trim().ToLower() == "free")
            {
                linkLabel6.Visible = true;
                linkLabel9.Visible = false;
            }
            else
            {
                linkLabel6.Visible = false;
                linkLabel9.Visible = true;
            }
        }
        /// <summary>
        /// Restores the sign-in view and the not-signed-in title. The account labels keep their
        /// last text while groupBox11 is hidden.
        /// </summary>
        private void CapNhatUIChuaDangNhap()
        {
            groupBox10.Visible = true; // Hiện form đăng nhập
            groupBox11.Visible = false; // Ẩn thông tin tài khoản
            // Sửa form
            this.Text = "BrireNo - Phần mềm san nền - V" + SYVENIX_Version.phienBan + " Chưa đăng nhập";
        }
        /// <summary>
        /// Erases entities chosen by comparing comboBox5.Text with the Ti_XoaCellNode,
        /// Ti_XoaPlCell, Ti_XoaBMTN and Ti_XoaBMTK fields. Each branch lists every entity with
        /// Functions.Get_Ent_All and erases those whose layer and type strings match exactly, case
        /// included. Any other combo text erases nothing but still commits.
        /// </summary>
        private void button28_Click(object sender, EventArgs e)
        {
            Utils.SetFocusToDwgView();

            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (comboBox5.Text == Ti_XoaCellNode)
                    {
                        // Lấy tất cả Entity
                        List<EntInfo> s = Functions.Get_Ent_All(trans, db);
                        foreach (EntInfo item in s)
                        {
                            if (item == null) continue;

                            // This branch erases five layer and type pairs together. An entity of
                            // another type on one of these layers, such as a Polyline on a
                            // BlockReference layer, is kept.
                            if ((item.layer == "SYVENIX_Layer_Node_Block" && item.type == "BlockReference") ||
                                (item.layer == "SYVENIX_pl_ghi_chu_node_bien" && item.type == "Polyline") ||
                                (item.layer == "SYVENIX_Cell_info_dao" && item.type == "BlockReference") ||
                                (item.layer == "SYVENIX_Cell_info_dap" && item.type == "BlockReference") ||
                                (item.layer == "SYVENIX_Layer_LuoiOvuong_split" && item.type == "Polyline"))
                            {
                                Entity ent = trans.GetObject(item.id, OpenMode.ForWrite) as Entity;
                                if (ent != null)
                                {
                                    // Erase(true) only takes effect in the drawing once the
                                    // transaction commits below.
                                    ent.Erase(true);
                                }
                            }
                        }
                        // The message box appears while the transaction is still open, before
                        // Commit runs.
                        MessageBox.Show("Đã xóa toàn bộ cao độ các nút và khối lượng các ô", "Đã xóa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (comboBox5.Text == Ti_XoaPlCell)
                    {
                        // Lấy tất cả Entity
                        List<EntInfo> s = Functions.Get_Ent_All(trans, db);
                        foreach (EntInfo item in s)
                        {
                            if (item == null) continue;

                            if (item.layer == "SYVENIX_Layer_LuoiOvuong" && item.type == "Polyline")
                            {
                                Entity ent = trans.GetObject(item.id, OpenMode.ForWrite) as Entity;
                                if (ent != null)
                                {
                                    ent.Erase(true);
                                }
                            }
                        }
                        MessageBox.Show("Đã xóa toàn bộ lưới ô vuông", "Đã xóa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (comboBox5.Text == Ti_XoaBMTN)
                    {
                        // Lấy tất cả Entity
                        List<EntInfo> s = Functions.Get_Ent_All(trans, db);
                        foreach (EntInfo item in s)
                        {
                            if (item == null) continue;

                            // Only entities of type "Face" on layer "syvenix_bmtn" are erased;
                            // other entity types on that layer stay.
                            if (item.layer == "syvenix_bmtn" && item.type == "Face")
                            {
                                Entity ent = trans.GetObject(item.id, OpenMode.ForWrite) as Entity;
                                if (ent != null)
                                {
                                    ent.Erase(true);
                                }
                            }
                        }
                        MessageBox.Show("Đã xóa toàn bộ lưới tam giác bề mặt tự nhiên", "Đã xóa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (comboBox5.Text == Ti_XoaBMTK)
                    {
                        // Lấy tất cả Entity
                        List<EntInfo> s = Functions.Get_Ent_All(trans, db);
                        foreach (EntInfo item in s)
                        {
                            if (item == null) continue;

                            // Same rule as the branch above, for "Face" entities on layer
                            // "syvenix_bmtk".
                            if (item.layer == "syvenix_bmtk" && item.type == "Face")
                            {
                                Entity ent = trans.GetObject(item.id, OpenMode.ForWrite) as Entity;
                                if (ent != null)
                                {
                                    ent.Erase(true);
                                }
                            }
                        }
                        MessageBox.Show("Đã xóa toàn bộ lưới tam giác bề mặt thiết k", "Đã xóa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    trans.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Locks the document and opens a transaction around
        /// Functions.DocDuLieuAnEnt_TuXRecord_NguoiDungChon, which takes no arguments. The
        /// transaction is never committed, so it is aborted when disposed.
        /// </summary>
        private void button31_Click(object sender, EventArgs e)
        {
            Utils.SetFocusToDwgView();

            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //Lấy dữ liệu và hiển thị vào listview
                    Functions.DocDuLieuAnEnt_TuXRecord_NguoiDungChon();
                }
            }
            ed.Regen();
        }

        // ---- Sửa comboBox trang ptdem

        private void button29_Click(object sender, EventArgs e)
        {
            // Lưu lại vị trí item đang được chọn trước khi edit
            int currentIndex = comboBox6.SelectedIndex;

            // button29 and button30 form one mode switch driven by their texts. button29 "Sửa"
            // starts editing the selected name and turns button30 into "Hủy"; button30 "Thêm"
            // starts adding and turns button29 into "Hủy". comboBox6 keeps its selection while
            // hidden, so in the "Lưu" state currentIndex still points at the item being edited.
            if (button29.Text == "Sửa")
            {
                textBox9.Text = comboBox6.Text;
                textBox9.Visible = true;
                comboBox6.Visible = false;
                button29.Text = "Lưu";
                button30.Text = "Hủy";
            }
            else if (button29.Text == "Lưu")
            {
                string newText = textBox9.Text.Trim();
                // Saving an empty or whitespace-only name keeps the old item and only restores the
                // view. As on the add path, the edited list is written to the drawing Xrecord.
                if (!string.IsNullOrEmpty(newText))
                {
                    // Nếu tìm được item cũ -> Thay thế tại đúng vị trí đó
                    if (currentIndex >= 0 && currentIndex < comboBox6.Items.Count)
                    {
                        // Replacing by index keeps the item in its position. This path does not
                        // check whether newText already appears elsewhere in the list.
                        comboBox6.Items[currentIndex] = newText;
                        // Quan trọng: Thiết lập lại SelectedIndex để vẫn chọn mục đó
                        comboBox6.SelectedIndex = currentIndex;
                    }
                    else
                    {
                        // Trường hợp dự phòng: Nếu không tìm thấy (ít khi xảy ra ở đây)
                        if (!comboBox6.Items.Contains(newText))
                        {
                            // With no selection (index -1), the edit falls back to adding the
                            // name, at most once.
                            comboBox6.Items.Add(newText);
                        }
                        comboBox6.SelectedItem = newText;
                    }
                    // The whole item list is saved under "SYVENIX_ListTenLoDat", not only the
                    // edited name.
                    CL_Xrecord.Save_ListString_WithKey_NoSelect(db, comboBox6.Items.Cast<object>().Select(i => i.ToString()).ToList(), "SYVENIX_ListTenLoDat");
                }

                // Trả lại trạng thái giao diện
                textBox9.Visible = false;
                comboBox6.Visible = true;
                // These texts must be restored exactly, because the next click picks its branch by
                // comparing them.
                button29.Text = "Sửa";
                button30.Text = "Thêm";
            }
            else if (button29.Text == "Hủy")
            {
                // Hủy thì không làm gì cả, hiển thị lại comboBox
                textBox9.Visible = false;
                // Reached when button30 started an add. Cancelling discards textBox9's text and
                // leaves comboBox6 unchanged.
                comboBox6.Visible = true;
                button29.Text = "Sửa";
                button30.Text = "Thêm";
            }
        }

        /// <summary>
        /// Mirrors button29_Click for adding a name. Saving an empty name shows a warning and
        /// returns with the text box still open and both buttons still in add mode.
        /// </summary>
        private void button30_Click(object sender, EventArgs e)
        {
            if (button30.Text == "Thêm")
            {
                // Mở textBox để nhập mới
                textBox9.Text = "";
                textBox9.Visible = true;
                comboBox6.Visible = false;
                button30.Text = "Lưu";
                button29.Text = "Hủy";
                textBox9.Focus();
            }
            else if (button30.Text == "Lưu")
            {
                string newText = textBox9.Text.Trim();

                if (string.IsNullOrEmpty(newText))
                {
                    MessageBox.Show("Vui lòng nhập tên lô đất mới!", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    textBox9.Focus();
                    return;
                }

                // Thêm vào comboBox nếu chưa tồn tại
                if (!comboBox6.Items.Contains(newText))
                {
                    // Contains compares with each item's Equals, which is case-sensitive for
                    // strings, so a name that differs only in case is added as a new entry.
                    comboBox6.Items.Add(newText);
                }
                // Selecting the name covers both a new and an existing entry, so the combo shows
                // what was typed in either case.
                comboBox6.SelectedItem = newText;

                // Trả lại trạng thái ban đầu
                textBox9.Visible = false;
                comboBox6.Visible = true;
                button30.Text = "Thêm";
                button29.Text = "Sửa";

                // Lưu danh sách lô đất vào Xrecord
                List<string> ListTenLo = new List<string>();
                // Null items are skipped here, while button29's save path calls ToString on every
                // item.
                foreach (var item in comboBox6.Items)
                {
                    if (item != null)
                    {
                        ListTenLo.Add(item.ToString());
                    }
                }
                // Both save paths write to the same "SYVENIX_ListTenLoDat" key.
                CL_Xrecord.Save_ListString_WithKey_NoSelect(db, ListTenLo, "SYVENIX_ListTenLoDat");
            }
            else if (button30.Text == "Hủy")
            {
                // Hủy thì không làm gì cả, hiển thị lại comboBox
                textBox9.Visible = false;
                // Reached when button29 started an edit. Cancelling keeps the old name.
                comboBox6.Visible = true;
                button29.Text = "Sửa";
                button30.Text = "Thêm";
            }
        }
        /// <summary>
        /// A WinForms TreeView does not move its selection on a right-click by itself. Selecting
        /// the clicked node first makes treeView1.SelectedNode that node while contextMenuStrip1 is
        /// open. Other mouse buttons do nothing here.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                treeView1.SelectedNode = e.Node;

                contextMenuStrip1.Show(treeView1, e.Location);
            }
        }
        #endregion
    }
}
