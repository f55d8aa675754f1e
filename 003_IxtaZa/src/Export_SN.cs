/*
 * Writes cut-and-fill quantities per cell into a copy of an Excel template with EPPlus, grouped by
 * land lot, then saves it where the user picks and can open it. A static constructor hooks
 * assembly resolution first, so EPPlus can be loaded from the add-in folder. XuatExcelDonGian
 * wraps ThucHienGhiExcel, which first widens the per-cell sheet to fit the largest node count.
 * Then, for each lot, it fills the per-cell sheet, defines workbook names over that block, and
 * builds per-row, per-column and summary sheets from SUMIF formulas on those names. Column indexes
 * and running row counters are shared across the lot loop, so each lot's blocks stack below the
 * previous ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Diagnostics;
using System.Reflection;

namespace IxtaZa
{
    /// <summary>
    /// Stateless helper whose only shared state is the AssemblyResolve handler registered once for
    /// the whole AppDomain.
    /// </summary>
    class Export_SN
    {
        /// <summary>
        /// Runs before the first use of any static member, so the handler is in place before
        /// XuatExcelDonGian runs.
        /// </summary>
        static Export_SN()
        {
            AppDomain.CurrentDomain.AssemblyResolve += GiaiQuyetThieuDLL;
        }

        // Hàm xử lý khi không tìm thấy DLL EPPlus
        static Assembly GiaiQuyetThieuDLL(object sender, ResolveEventArgs args)
        {
            // Any failure here is swallowed and null is returned, which lets the runtime report
            // the original load failure instead of an error from this handler.
            try
            {
                // Tách lấy tên file, ví dụ: "EPPlus, Version=..." -> "EPPlus"
                string nameAssembly = new AssemblyName(args.Name).Name;
                
                // Kiểm tra xem có phải đang tìm EPPlus không
                if (nameAssembly.Contains("EPPlus"))
                {
                    // Stays empty if the add-in folder can't be found, which sends control to the
                    // fixed fallback folder below.
                    string pathDll = "";
                    try
                    {
                        // The folder of the running add-in assembly, where the EPPlus DLL is
                        // expected to sit beside it.
                        string folderAddin = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        if (!string.IsNullOrEmpty(folderAddin))
                        {
                            pathDll = Path.Combine(folderAddin, nameAssembly + ".dll");
                        }
                    }
                    catch { pathDll = ""; }

                    // Nếu lỗi đường dẫn hoặc không tìm thấy file, dùng đường dẫn cứng
                    if (string.IsNullOrEmpty(pathDll) || !File.Exists(pathDll))
                    {
                        // Fallback used when the add-in folder is unknown or has no such DLL.
                        pathDll = Path.Combine(@"C:\Users\user\Documents\IxtaZa\bin\Debug", nameAssembly + ".dll");
                    }

                    // Nạp DLL từ đường dẫn đã tìm
                    if (File.Exists(pathDll))
                    {
                        // Loading from a byte array instead of a path means the DLL file on disk
                        // is not held open by this load.
                        return Assembly.Load(File.ReadAllBytes(pathDll));
                    }
                }
            }
            catch
            {
                // Bỏ qua lỗi nếu có
            }

            // Returned for every assembly other than EPPlus, and when no EPPlus file was found.
            return null;
        }

        /// <summary>
        /// Public entry point: it catches any exception from the export, including a failed EPPlus
        /// load, and shows the full exception text in a message box.
        /// </summary>
        public static void XuatExcelDonGian(List<CellData> li_cell_data, List<NodeData> li_node_data, bool is_dao, bool is_dap, int lamTron)
        {
            try
            {
                ThucHienGhiExcel(li_cell_data, li_node_data, is_dao, is_dap, lamTron);
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Có lỗi xảy ra: " + e, "Lỗi Hệ Thống");
            }
        }

        /// <summary>
        /// Returns early, without writing anything, when either list is empty, the template is
        /// missing or the save dialog is cancelled. lamTron is the number of decimals used by every
        /// Math.Round, every ROUND formula and the number format.
        /// </summary>
        private static void ThucHienGhiExcel(List<CellData> li_cell_data, List<NodeData> li_node_data, bool is_dao, bool is_dap, int lamTron)
        {
            // This guarantees at least one cell, which the maxNodesPerCell computation below
            // relies on.
            if (li_cell_data.Count == 0)
            {
                Functions.WriteMessage("Không có dữ liệu ô");
                return;
            }

            if (li_node_data.Count == 0)
            {
                Functions.WriteMessage("Không có dữ liệu nút");
                return;
            }

            // Định dạng số
            string str_number_format = "#,##0.00";
            // Only 1, 2 and 3 change the format; any other value keeps two decimals, e.g. lamTron
            // 0 still shows "#,##0.00".
            if (lamTron == 1) str_number_format = "#,##0.0";
            if (lamTron == 2) str_number_format = "#,##0.00";
            if (lamTron == 3) str_number_format = "#,##0.000";

            // Cấu hình cột
            int endCol_C_Header = 12;
            // Last used column on the per-column sheet (C2) and the per-row sheet (R), and on the
            // summary sheet (T) in the next line; endCol_C_Header grows later by the node columns
            // inserted into sheet C.
            int endCol_C = 7;
            int endCol_R = 7;
            int endCol_T = 6;

            // Tìm file template trực tiếp trong folder lệnh
            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            string executionFolder = "";
            try
            {
                // If the folder can't be derived, the fixed fallback folder is used, as in the
                // resolve handler.
                executionFolder = Path.GetDirectoryName(assemblyLocation);
            }
            catch
            {
                executionFolder = @"C:\Users\user\Documents\IxtaZa\bin\Debug";
            }

            // Dùng SYVENIX_Temp.xlsx trực tiếp trong folder command
            string sourceFilePath = Path.Combine(executionFolder, "SYVENIX_Temp.xlsx");
            // The template is opened read-only by ExcelPackage and the result is written to a new
            // file, so the template itself is not changed.
            FileInfo sourceFile = new FileInfo(sourceFilePath);

            if (!sourceFile.Exists)
            {
                MessageBox.Show("Không tìm thấy file template Excel!", "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // ---------------- MỞ HỘP THOẠI LƯU ----------------
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "Excel Files (*.xlsx)|*.xlsx";
            saveDialog.FileName = "KetQua_Norralia_EPPlus.xlsx";
            
            // The chosen path is only read after the workbook is built; nothing is written if the
            // user cancels.
            if (saveDialog.ShowDialog() != DialogResult.OK) return;

            // ---------------- BẮT ĐẦU GHI EXCEL ----------------
            using (ExcelPackage package = new ExcelPackage(sourceFile))
            {
                // 1. Lấy danh sách tên Lô đất (Unique)
                HashSet<string> listTenLoDat = new HashSet<string>();
                // Duplicates collapse, so each lot gets exactly one block in every sheet.
                foreach (var cell in li_cell_data)
                {
                    listTenLoDat.Add(cell.TenLoDat);
                }

                // 2. Khởi tạo biến vị trí dòng (Đa lô đất)
                int currentRow_TH = 3;
                
                // Each sheet keeps its own row cursor because the header templates differ in
                // height; the summary sheet starts at row 3, below its template header.
                int currentRow_C1 = 1;

                int currentRow_R1 = 1;
                
                int currentRow_C2 = 1;

                // 3. Lấy Worksheet và Names
                ExcelWorksheet wsTH = package.Workbook.Worksheets["Tổng hợp"];
                // These sheets and names must exist in the template. Only the three header names
                // and sh_cell_dinh1 are null-checked before copying.
                ExcelWorksheet wsC = package.Workbook.Worksheets["KL theo ô"];
                ExcelWorksheet wsR = package.Workbook.Worksheets["KL theo hàng"];
                ExcelWorksheet wsC2 = package.Workbook.Worksheets["KL theo cột"];

                var rng_sh_header_cell = package.Workbook.Names["sh_cell_header"];
                var rng_sh_header_col = package.Workbook.Names["sh_col_header"];
                var rng_sh_header_row = package.Workbook.Names["sh_row_header"];
                var rng_sh_cell_dinh1 = package.Workbook.Names["sh_cell_dinh1"];

                // Tính toán số lượng đỉnh
                int maxNodesPerCell = int.MinValue;
                // Counts, for each cell, the nodes of the same lot whose listCellName contains the
                // cell's name. The largest count sets how many node column pairs sheet C needs.
                foreach(string tenLoDat in listTenLoDat)
                {
                    foreach (var cell in li_cell_data)
                    {
                        if (cell.TenLoDat != tenLoDat) continue;
                        else
                        {
                            int nodesInCell = 0;
                            foreach (var nod in li_node_data)
                            {
                                if (nod.listCellName.Contains(cell.Name) && nod.TenLoDat == tenLoDat) nodesInCell++;
                            }
                            if (nodesInCell > maxNodesPerCell) maxNodesPerCell = nodesInCell;
                        }
                    }
                }

                // Each node after the first needs two extra columns (natural and design level).
                // With at most 4 nodes per cell, 6 columns go in at column 8. maxNodesPerCell stays
                // int.MinValue only when there are no cells, and that case returns earlier.
                int countAdd = (maxNodesPerCell - 1) * 2;
                // Inserts countAdd columns at column 8, copying the style of column 7, then sets
                // the same font on them.
                wsC.InsertColumn(8, countAdd, 7);
                for(int iterCol=8; iterCol<8+countAdd; iterCol++)
                {
                    wsC.Column(iterCol).Style.Font.Name = "Arial";
                    wsC.Column(iterCol).Style.Font.Size = 12f;
                }
                    
                int col_dinh1 = 8;
                // Labels the extra node column pairs in header row 2, starting with "Đỉnh 2" at
                // column 8, then "Đỉnh 3" at column 10, and so on; the first node keeps the
                // template columns 6 and 7. With no sh_cell_dinh1 name, no labels are written.
                for (int i = 0; i < maxNodesPerCell - 1; i++)
                {
                    if (rng_sh_cell_dinh1 != null)
                    {
                        rng_sh_cell_dinh1.Copy(wsC.Cells[currentRow_C1 + 1, col_dinh1]);
                        wsC.Cells[currentRow_C1 + 1, col_dinh1].Value = string.Format("Đỉnh {0}", i + 1 + 1);
                        col_dinh1 += 2;
                    }   
                }
                    
                // With 4 nodes per cell, countAdd is 6, so the header width becomes 18.
                endCol_C_Header += countAdd;


                // Serial number of the lot on the summary sheet.
                int iterTab = 1;
                // ---------------- VÒNG LẶP CHÍNH (QUA TỪNG LÔ ĐẤT) ----------------
                foreach (string tenLoDat in listTenLoDat)
                {
                    // Excel defined names can't contain spaces, so this form is used in every name
                    // and in every formula that refers to them.
                    string tenLoHopLe = tenLoDat.Replace(" ", "_");
                    // ================= SHEET C =================
                    if (rng_sh_header_cell != null)
                    {
                        // Each lot block starts with a fresh copy of the template header, whose
                        // title cell is then overwritten with the lot name.
                        Functions_Epplus.CopyRange(rng_sh_header_cell, wsC.Cells[currentRow_C1, 1]);
                    }
                    wsC.Cells[currentRow_C1, 1].Value = "BẢNG KHỐI LƯỢNG THEO Ô - " + tenLoDat.ToUpper();
                    currentRow_C1 += rng_sh_header_cell.Rows;

                    int count_4 = 1;
                    // First body row of this lot; the SUM formulas and the named ranges start
                    // here.
                    int C_C1 = currentRow_C1;
                    // Value columns sit just after the node columns: with countAdd 6, DH is column
                    // 14, cut area and volume are 15 and 16, and fill area and volume are 17 and
                    // 18.
                    int col_DH = 8 + countAdd;
                    int col_Sdao = 9 + countAdd;
                    int col_Vdao = 10 + countAdd;

                    int col_Sdap = 11 + countAdd;
                    int col_Vdap = 12 + countAdd;

                    for (int i = 0; i < li_cell_data.Count; i++)
                    {
                        CellData cell = li_cell_data[i];
                        
                        // ---- KIỂM TRA THUỘC LÔ ĐẤT HIỆN TẠI ----
                        if (cell.TenLoDat != tenLoDat) continue; 

                        // Công thức S(+) và V(+)
                        string addressDH = wsC.Cells[currentRow_C1, col_DH].Address;
                        string addressSdao = wsC.Cells[currentRow_C1, col_Sdao].Address;
                        string addressSdap = wsC.Cells[currentRow_C1, col_Sdap].Address;

                        bool is_viet = false; // tùy chỉnh: nếu viết thì sẽ đánh dấu hoàn thành
                        
                        // Trường hợp V < 0
                        if (cell.Volume < 0 && is_dap == false)
                        {
                            // Negative volume goes to the cut columns unless only fill was
                            // requested (is_dap). Positive volume goes to the fill columns unless
                            // only cut was requested (is_dao). A cell with zero volume gets no
                            // row.
                            wsC.Cells[currentRow_C1, col_Sdao].Value = Math.Round(cell.Area, lamTron, MidpointRounding.AwayFromZero);
                            // Volume is a live formula, DH times area rounded to lamTron, e.g.
                            // ROUND(N5*O5,2) with the columns from the example above.
                            wsC.Cells[currentRow_C1, col_Vdao].Formula = string.Format("ROUND({0}*{1},{2})", addressDH, addressSdao, lamTron);
                            is_viet = true;
                        }
                        // Trường hợp V > 0
                        if (cell.Volume > 0 && is_dao == false)
                        {
                            wsC.Cells[currentRow_C1, col_Sdap].Value = Math.Round(cell.Area, lamTron, MidpointRounding.AwayFromZero);
                            wsC.Cells[currentRow_C1, col_Vdap].Formula = string.Format("ROUND({0}*{1},{2})", addressDH, addressSdap, lamTron);
                            is_viet = true;
                        }

                        // Ghi dữ liệu bổ sung nếu có ít nhất 1 điều kiện được thỏa mãn
                        if (is_viet)
                        {
                            // 3. Ghi cao độ Z Nút
                            int curCol_zTN = 0;

                            // Node heights fill column pairs from column 6 in node-list order:
                            // natural level, then design level. A cell with fewer nodes than the
                            // maximum leaves its trailing pairs empty.
                            foreach (var nod in li_node_data)
                            {
                                if (nod.TenLoDat != tenLoDat) continue;
                                if (nod.listCellName.Contains(cell.Name))
                                {
                                    // For the third matching node, curCol_zTN is 4, so its levels
                                    // go to columns 10 and 11.
                                    int col_TN = curCol_zTN + 6;
                                    int col_TK = curCol_zTN + 7;
                                    wsC.Cells[currentRow_C1, col_TN].Value = Math.Round(nod.zTN,lamTron,MidpointRounding.AwayFromZero);
                                    wsC.Cells[currentRow_C1, col_TK].Value = Math.Round(nod.zTK,lamTron,MidpointRounding.AwayFromZero);
                                    curCol_zTN += 2;
                                }
                            }

                            // Only rows that got cut or fill data advance the row and the serial
                            // number, so skipped cells leave no gaps.
                            wsC.Cells[currentRow_C1, 1].Value = count_4;
                            wsC.Cells[currentRow_C1, 2].Value = cell.TenLoDat;
                            wsC.Cells[currentRow_C1, 3].Value = cell.Name;
                            wsC.Cells[currentRow_C1, 4].Value = cell.Row;
                            wsC.Cells[currentRow_C1, 5].Value = Functions_SN.ConvertNumberToText(cell.Col);
                            wsC.Cells[currentRow_C1, col_DH].Value = Math.Round(cell.DH, lamTron, MidpointRounding.AwayFromZero);

                            // After the loop, currentRow_C1 points at the first free row, which
                            // becomes the total row of this lot.
                            currentRow_C1++;
                            count_4++;
                        }
                    }

                    // Dòng tổng cho sheet C
                    wsC.Cells[currentRow_C1, 1].Value = "Tổng";
                    wsC.Cells[currentRow_C1, 2].Value = tenLoDat;

                    // Sums from the first body row to the row above the total, e.g. SUM(O5:O12)
                    // for eight written cells.
                    wsC.Cells[currentRow_C1, col_Sdao].Formula = $"SUM({wsC.Cells[C_C1, col_Sdao].Address}:{wsC.Cells[currentRow_C1 - 1, col_Sdao].Address})";
                    wsC.Cells[currentRow_C1, col_Vdao].Formula = $"SUM({wsC.Cells[C_C1, col_Vdao].Address}:{wsC.Cells[currentRow_C1 - 1, col_Vdao].Address})";
                    wsC.Cells[currentRow_C1, col_Sdap].Formula = $"SUM({wsC.Cells[C_C1, col_Sdap].Address}:{wsC.Cells[currentRow_C1 - 1, col_Sdap].Address})";
                    wsC.Cells[currentRow_C1, col_Vdap].Formula = $"SUM({wsC.Cells[C_C1, col_Vdap].Address}:{wsC.Cells[currentRow_C1 - 1, col_Vdap].Address})";
                    wsC.Row(currentRow_C1).Style.Font.Bold = true;

                    //Đặt tên 
                    package.Workbook.Names.Add("range_row_" + tenLoHopLe, wsC.Cells[string.Format(@"D{0}:D{1}",C_C1, currentRow_C1)]);
                    package.Workbook.Names.Add("range_col_" + tenLoHopLe, wsC.Cells[string.Format(@"E{0}:E{1}",C_C1, currentRow_C1)]);
                    package.Workbook.Names.Add("S_dao_" + tenLoHopLe, wsC.Cells[C_C1, col_Sdao, currentRow_C1, col_Sdao]);
                    package.Workbook.Names.Add("V_dao_" + tenLoHopLe, wsC.Cells[C_C1, col_Vdao, currentRow_C1, col_Vdao]);
                    package.Workbook.Names.Add("S_dap_" + tenLoHopLe, wsC.Cells[C_C1, col_Sdap, currentRow_C1, col_Sdap]);
                    package.Workbook.Names.Add("V_dap_" + tenLoHopLe, wsC.Cells[C_C1, col_Vdap, currentRow_C1, col_Vdap]);
                    package.Workbook.Names.Add("Tong_S_dao_" + tenLoHopLe, wsC.Cells[currentRow_C1, col_Sdao]);
                    package.Workbook.Names.Add("Tong_V_dao_" + tenLoHopLe, wsC.Cells[currentRow_C1, col_Vdao]);
                    package.Workbook.Names.Add("Tong_S_dap_" + tenLoHopLe, wsC.Cells[currentRow_C1, col_Sdap]);
                    package.Workbook.Names.Add("Tong_V_dap_" + tenLoHopLe, wsC.Cells[currentRow_C1, col_Vdap]);

                    // Kẻ bảng và định dạng cho khối C
                    var rng_C = wsC.Cells[C_C1, 1, currentRow_C1, endCol_C_Header];
                    // Alternating fill and borders cover the body and the total row. The whole
                    // block, including the total row, is also what the named ranges above refer
                    // to.
                    Functions_Epplus.ToMauXenKe(rng_C);
                    if (li_cell_data.Count > 0)
                    {
                        Functions_Epplus.KeBang(rng_C);
                    }
                    // Leaves one empty row between lot blocks.
                    currentRow_C1=currentRow_C1+2;
                    

                    // ================= SHEET R VÀ C2 =================
                    // Tìm tọa độ các ô và làm sạch trùng lặp
                    HashSet<int> listRows = new HashSet<int>();
                    // Distinct row indexes and column indexes, taken from every cell in the input
                    // list; they drive the lines of the per-row and per-column sheets.
                    HashSet<int> listCols = new HashSet<int>();

                    for (int i = 0; i < li_cell_data.Count; i++)
                    {
                        CellData cellInSheetR = li_cell_data[i];
                        listRows.Add(cellInSheetR.Row);
                        listCols.Add(cellInSheetR.Col);
                    }

                    // Sheet Hàng (R)
                    int count_rc_2 = 1;

                    if (rng_sh_header_row != null)
                    {
                        Functions_Epplus.CopyRange(rng_sh_header_row, wsR.Cells[currentRow_R1, 1]);
                    }
                    wsR.Cells[currentRow_R1, 1].Value = "BẢNG KHỐI LƯỢNG THEO HÀNG - " + tenLoDat.ToUpper();
                    currentRow_R1 += rng_sh_header_row.Rows;
                    
                    int C_R1 = currentRow_R1;

                    foreach (int rowVal in listRows)
                    {
                        int count_rc_1 = 0;

                        double S_DAO_TEMP = 0, S_DAP_TEMP = 0, V_DAO_TEMP = 0, V_DAP_TEMP = 0;

                        foreach (var cellInRow in li_cell_data)
                        {
                            double DD = Math.Round(cellInRow.DH,lamTron,MidpointRounding.AwayFromZero);
                            double Area = Math.Round(cellInRow.Area,lamTron,MidpointRounding.AwayFromZero);
                            double volume = Math.Round(DD * Area, lamTron, MidpointRounding.AwayFromZero);
                            
                            if (cellInRow.Row == rowVal)
                            {
                                count_rc_1 += 1;
                                if(volume > 0) // đắp
                                {
                                    S_DAP_TEMP += Area;
                                    V_DAP_TEMP += volume;
                                }
                                else // đào
                                {
                                    S_DAO_TEMP += Area;
                                    V_DAO_TEMP += volume;
                                }
                            }
                        }
                        
                        wsR.Cells[currentRow_R1, 1].Value = count_rc_2;
                        wsR.Cells[currentRow_R1, 2].Value = rowVal;
                        // The count includes every cell in the input list that has this row index.
                        wsR.Cells[currentRow_R1, 3].Value = count_rc_1;
                        // E.g. lot "Lo_A", sheet row 5, lamTron 2 gives
                        // ROUND(SUMIF(range_row_Lo_A,B5,S_dao_Lo_A),2). It sums the cut areas on
                        // sheet C whose row-index column D equals the value in B5. These formulas
                        // need the names defined above for the same lot.
                        wsR.Cells[currentRow_R1, 4].Formula = string.Format("ROUND(SUMIF(range_row_{0},B{1},S_dao_{2}),{3})", tenLoHopLe, currentRow_R1, tenLoHopLe, lamTron);
                        wsR.Cells[currentRow_R1, 5].Formula = string.Format("ROUND(SUMIF(range_row_{0},B{1},V_dao_{2}),{3})", tenLoHopLe, currentRow_R1, tenLoHopLe, lamTron);
                        wsR.Cells[currentRow_R1, 6].Formula = string.Format("ROUND(SUMIF(range_row_{0},B{1},S_dap_{2}),{3})", tenLoHopLe, currentRow_R1, tenLoHopLe, lamTron);
                        wsR.Cells[currentRow_R1, 7].Formula = string.Format("ROUND(SUMIF(range_row_{0},B{1},V_dap_{2}),{3})", tenLoHopLe, currentRow_R1, tenLoHopLe, lamTron);

                        count_rc_2++;
                        currentRow_R1++;
                    }

                    // Totals cover columns D to G of this lot's rows only, from C_R1 to the row
                    // above.
                    wsR.Cells[currentRow_R1, 1].Value = "Tổng";
                    wsR.Cells[currentRow_R1, 4].Formula = $"SUM(D{C_R1}:D{currentRow_R1 - 1})";
                    wsR.Cells[currentRow_R1, 5].Formula = $"SUM(E{C_R1}:E{currentRow_R1 - 1})";
                    wsR.Cells[currentRow_R1, 6].Formula = $"SUM(F{C_R1}:F{currentRow_R1 - 1})";
                    wsR.Cells[currentRow_R1, 7].Formula = $"SUM(G{C_R1}:G{currentRow_R1 - 1})";
                    wsR.Row(currentRow_R1).Style.Font.Bold = true;

                    // Block formatting covers the body and the total row, not the copied header.
                    var rng_R = wsR.Cells[C_R1, 1, currentRow_R1, endCol_R];
                    Functions_Epplus.KeBang(rng_R);
                    Functions_Epplus.ToMauXenKe(rng_R);
                    // One blank row separates lot blocks on this sheet too.
                    currentRow_R1=currentRow_R1+2;
                    
                    //Cột
                    int count_rc_3 = 1;

                    if (rng_sh_header_col != null)
                    {
                        Functions_Epplus.CopyRange(rng_sh_header_col, wsC2.Cells[currentRow_C2, 1]);
                    }
                    wsC2.Cells[currentRow_C2, 1].Value = "BẢNG KHỐI LƯỢNG THEO CỘT - " + tenLoDat.ToUpper();
                    currentRow_C2 += rng_sh_header_col.Rows;

                    int C_C2_Body = currentRow_C2;

                    foreach (int colVal in listCols)
                    {
                        int count_rc_4 = 0;
                        double S_DAO_TEMP = 0, S_DAP_TEMP = 0, V_DAO_TEMP = 0, V_DAP_TEMP = 0;

                        foreach (var cellInCol in li_cell_data)
                        {
                            double DD = Math.Round(cellInCol.DH,lamTron,MidpointRounding.AwayFromZero);
                            double Area = Math.Round(cellInCol.Area,lamTron,MidpointRounding.AwayFromZero);
                            double volume = Math.Round(DD * Area, lamTron, MidpointRounding.AwayFromZero);
                            
                            if (cellInCol.Col == colVal)
                            {
                                count_rc_4 += 1;
                                if(volume > 0) // đắp
                                {
                                    S_DAP_TEMP += Area;
                                    V_DAP_TEMP += volume;
                                }
                                else // đào
                                {
                                    S_DAO_TEMP += Area;
                                    V_DAO_TEMP += volume;
                                }
                            }
                        }

                        wsC2.Cells[currentRow_C2, 1].Value = count_rc_3;
                        // The column label is written through the same conversion as column E on
                        // sheet C, so the SUMIF below compares like with like.
                        wsC2.Cells[currentRow_C2,2].Value = Functions_SN.ConvertNumberToText(colVal);
                        wsC2.Cells[currentRow_C2,3].Value = count_rc_4;
                        // Same scheme as the per-row sheet, but matched against range_col_, the
                        // column-label column E of sheet C.
                        wsC2.Cells[currentRow_C2,4].Formula = string.Format("ROUND(SUMIF(range_col_{0},B{1},S_dao_{2}),{3})", tenLoHopLe, currentRow_C2, tenLoHopLe, lamTron);
                        wsC2.Cells[currentRow_C2,5].Formula = string.Format("ROUND(SUMIF(range_col_{0},B{1},V_dao_{2}),{3})", tenLoHopLe, currentRow_C2, tenLoHopLe, lamTron);
                        wsC2.Cells[currentRow_C2,6].Formula = string.Format("ROUND(SUMIF(range_col_{0},B{1},S_dap_{2}),{3})", tenLoHopLe, currentRow_C2, tenLoHopLe, lamTron);
                        wsC2.Cells[currentRow_C2,7].Formula = string.Format("ROUND(SUMIF(range_col_{0},B{1},V_dap_{2}),{3})", tenLoHopLe, currentRow_C2, tenLoHopLe, lamTron);
                        
                        count_rc_3 += 1;
                        currentRow_C2 += 1;
                    }

                    wsC2.Cells[currentRow_C2, 1].Value = "Tổng";
                    // Totals only this lot's lines, from C_C2_Body to the row above.
                    wsC2.Cells[currentRow_C2, 4].Formula = $"SUM(D{C_C2_Body}:D{currentRow_C2 - 1})";
                    wsC2.Cells[currentRow_C2, 5].Formula = $"SUM(E{C_C2_Body}:E{currentRow_C2 - 1})";
                    wsC2.Cells[currentRow_C2, 6].Formula = $"SUM(F{C_C2_Body}:F{currentRow_C2 - 1})";
                    wsC2.Cells[currentRow_C2, 7].Formula = $"SUM(G{C_C2_Body}:G{currentRow_C2 - 1})";
                    wsC2.Row(currentRow_C2).Style.Font.Bold = true;

                    var rng_C2 = wsC2.Cells[C_C2_Body, 1, currentRow_C2, endCol_C];
                    Functions_Epplus.KeBang(rng_C2);
                    Functions_Epplus.ToMauXenKe(rng_C2);
                    currentRow_C2 = currentRow_C2+2;
                    
                    // Ghi sheet tổng hợp

                    wsTH.Cells[currentRow_TH, 1].Value = iterTab;
                    // Columns 3 to 6 hold a bare defined name as the formula, so each shows the
                    // single total cell of that lot's sheet C block.
                    wsTH.Cells[currentRow_TH, 2].Value = tenLoDat;
                    wsTH.Cells[currentRow_TH, 3].Formula = "Tong_S_dao_" + tenLoHopLe;
                    wsTH.Cells[currentRow_TH, 4].Formula = "Tong_V_dao_" + tenLoHopLe;
                    wsTH.Cells[currentRow_TH, 5].Formula = "Tong_S_dap_" + tenLoHopLe;
                    wsTH.Cells[currentRow_TH, 6].Formula = "Tong_V_dap_" + tenLoHopLe;

                    iterTab ++;
                    currentRow_TH++;
                }
                
                // Tổng tất cả
                wsTH.Cells[currentRow_TH, 1].Value = "Tổng";
                // Grand total over every lot line, from row 3 to the last one written.
                wsTH.Cells[currentRow_TH, 3].Formula = string.Format("SUM(C{0}:C{1})", 3, currentRow_TH-1);
                wsTH.Cells[currentRow_TH, 4].Formula = string.Format("SUM(D{0}:D{1})", 3, currentRow_TH-1);
                wsTH.Cells[currentRow_TH, 5].Formula = string.Format("SUM(E{0}:E{1})", 3, currentRow_TH-1);
                wsTH.Cells[currentRow_TH, 6].Formula = string.Format("SUM(F{0}:F{1})", 3, currentRow_TH-1);

                wsTH.Row(currentRow_TH).Style.Font.Bold = true;
                // Borders and alternating fill cover every lot line and the grand-total row.
                var rangeTH = wsTH.Cells[3, 1, currentRow_TH, endCol_T];
                Functions_Epplus.KeBang(rangeTH);
                Functions_Epplus.ToMauXenKe(rangeTH);

                // Canh giữa
                var rngC1 = wsC.Cells[4, 1, currentRow_C1, 5];
                // The start rows are fixed, and each range runs to the final row cursor, so all
                // lot blocks, headers between them included, get centred.
                var rngC2_Canh = wsC2.Cells[3, 1, currentRow_C2, 3];
                var rngR2 = wsR.Cells[3, 1, currentRow_R1, 3];
                var rngTH = wsTH.Cells[3, 1, currentRow_TH, 2];

                Functions_Epplus.CanLe(rngC1, ExcelHorizontalAlignment.Center);
                Functions_Epplus.CanLe(rngC2_Canh, ExcelHorizontalAlignment.Center);
                Functions_Epplus.CanLe(rngR2, ExcelHorizontalAlignment.Center);
                Functions_Epplus.CanLe(rngTH, ExcelHorizontalAlignment.Center);

                // Định dạng số
                if (li_cell_data.Count > 0)
                {
                    // Numbers are formatted from column 6 onward on sheet C, so node heights, DH,
                    // areas and volumes all use str_number_format.
                    var rnC = wsC.Cells[4, 6, currentRow_C1, endCol_C_Header];
                    Functions_Epplus.DinhDangSo(rnC, str_number_format);

                    var rngC2 = wsC2.Cells[3, 4, currentRow_C2, endCol_C];
                    Functions_Epplus.DinhDangSo(rngC2, str_number_format);

                    var rngR = wsR.Cells[3, 4, currentRow_R1, endCol_R];
                    Functions_Epplus.DinhDangSo(rngR, str_number_format);

                    var rngTH2 = wsTH.Cells[3, 3, currentRow_TH, endCol_T];
                    Functions_Epplus.DinhDangSo(rngTH2, str_number_format);
                }

                // AutoFit
                var rng1 = wsC.Cells[4, 1, currentRow_C1, endCol_C_Header];
                // The ranges end at the last row cursor, so all lot blocks are measured.
                Functions_Epplus.AutoFitColumns(rng1, 13d);

                var rng2 = wsR.Cells[2, 1, currentRow_R1, endCol_R];
                Functions_Epplus.AutoFitColumns(rng2, 13d);

                var rng2_C = wsC2.Cells[2, 1, currentRow_C2, endCol_C];
                Functions_Epplus.AutoFitColumns(rng2_C, 13d);

                var rng4 = wsTH.Cells[2, 1, currentRow_TH, endCol_T];
                Functions_Epplus.AutoFitColumns(rng4, 13d);

                // ---------------- LƯU FILE ----------------
                FileInfo destFile = new FileInfo(saveDialog.FileName);

                // Kiểm tra file có đang bị mở không
                if (destFile.Exists)
                {
                    try 
                    { 
                        // Deleting first turns a file held open in Excel into an IOException,
                        // which is reported before any save is tried.
                        destFile.Delete(); 
                    } 
                    catch (IOException) 
                    { 
                        MessageBox.Show("File '" + destFile.Name + "' đang mở nên không thể ghi đè.\nVui lòng đóng file Excel và thử lại!", "Cảnh Báo", MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                        return; 
                    }
                }

                package.SaveAs(destFile);

                // Shown only after SaveAs returns.
                DialogResult result = MessageBox.Show(
                    "Đã lưu file tại \"" + destFile.FullName + "\"\n\nBạn có muốn mở file ngay không?", 
                    "Xuất dữ liệu thành công!", 
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    try
                    {
                        // ProcessStartInfo giúp chỉ định rõ việc mở bằng app mặc định
                        System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(destFile.FullName);
                        // Shell execute opens the .xlsx with the application associated with that
                        // extension.
                        psi.UseShellExecute = true;
                        System.Diagnostics.Process.Start(psi);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("Không thể mở file tự động: " + ex.Message, "Thông Báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }   
}
