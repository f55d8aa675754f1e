/*
 * Handlers on Form5 that build a rotated square grid clipped to boundary polylines, import points
 * from a file, and store the user's picks and settings as text under string keys through
 * CL_Xrecord. The grid command (button3) reads the boundary and hole layers from label25 and
 * label29, the cell size from textBox1 and textBox2, and the angle from textBox4. Those labels and
 * boxes are filled by button15_Click_1, button14_Click_1 and the TextChanged handlers, and each of
 * these also writes its value to the store. Point import takes two steps: button12 stores a file
 * path under a key, then button10 reads that path back and draws either points or elevation texts.
 * Most handlers follow the same sequence: start user interaction, lock the document, run a
 * transaction, commit, then regen.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace IxtaZa
{

    public partial class Form5 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the grid. It checks the inputs, collects the boundary and hole polylines from the
        /// selection, and computes one grid frame rotated about the first boundary's first vertex.
        /// It then walks cell by cell over the combined extents of the boundaries in that frame,
        /// intersects each cell with every boundary minus the holes, and appends the resulting
        /// pieces to a dedicated layer with cell data attached.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            using (var interaction = ed.StartUserInteraction(this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // An empty boundary-layer label means button15_Click_1 has not stored a
                        // layer yet. The return happens inside the transaction, which is disposed
                        // without Commit.
                        if (label25.Text == "")
                        {
                            MessageBox.Show("Vui lòng chọn layer chứa đường bao ranh giới cần tạo lưới ô vuông", "Chưa chọn đường bao", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        // Cell sizes that cannot be parsed fall back to 0 instead of aborting
                        // here. The size check further down then rejects them, so the angle error
                        // is reported first when both are bad.
                        if (!Double.TryParse(textBox2.Text, out double cellHeight))
                        {
                            cellHeight = 0;
                        }
                        if (!Double.TryParse(textBox1.Text, out double cellWidth))
                        {
                            cellWidth = 0;
                        }
                        double gocxoay_Degree = 0;

                        // The angle is in degrees and must parse, so an empty box stops the
                        // command.
                        if (!double.TryParse(textBox4.Text, out gocxoay_Degree))
                        {
                            MessageBox.Show("Giá trị góc xoay không hợp lệ!");
                            return;
                        }

                        if (cellWidth <= 0 || cellHeight <= 0)
                        {
                            MessageBox.Show("Kích thước ô lưới không hợp lệ!");
                            return;
                        }

                        // The layer is created before anything is selected. Its name must match
                        // the one assigned to each cell piece further down.
                        Functions.TaoLayerNeuChuaCo(tr, db, "SYVENIX_Layer_LuoiOvuong", 7);

                        // Each EntInfo supplies the layer, type and polyline that the loop below
                        // tests. The layer and type are compared as plain strings.
                        List<EntInfo> Ents_tat_ca = Functions.Get_Ent_Selected(tr, ed);

                        // The current UCS is saved before the editor is switched to the grid
                        // frame, so it can be set back before Commit.
                        Matrix3d oldUcs = ed.CurrentUserCoordinateSystem;
                        Matrix3d gridUcs = Matrix3d.Identity;
                        bool hasGridUcs = false;

                        // Stays null until a boundary polyline is found. While it is null, no grid
                        // is drawn and the command only restores the UCS and commits.
                        Extents3d? combinedExtents = null;
                        List<Polyline> listPlBaoRG = new List<Polyline>();
                        List<Polyline> listPlLoThung = new List<Polyline>();
                        foreach (var ent in Ents_tat_ca)
                        {
                            // A non-polyline object on the boundary layer aborts the whole
                            // command. This happens before the UCS is changed, so nothing needs
                            // restoring.
                            if (ent == null)
                                continue;
                            // [A]-- GHI ĐƯỜNG BAO ĐÃ CHỌN BẰNG PLINE VÀO LIST, LÀM RNG BÊN TRONG
                            if (label25.Text == ent.layer)
                            {
                                if (ent.type != "Polyline")
                                {
                                    ed.WriteMessage($"\nĐường bao tạo lưới ô vuông không phải Polyline. Vui lòng kiểm tra lại!");
                                    return;
                                }
                            }

                            // NEU LA PLINE
                            if (ent.type == "Polyline")
                            {
                                // A polyline on the hole layer is only collected here. The same
                                // hole list is later subtracted from every boundary.
                                if (label29.Text == ent.layer)
                                {
                                    // Đưa vào danh sách cần trừ khỏi Region
                                    listPlLoThung.Add(ent.pl);
                                }

                                if (label25.Text == ent.layer)
                                {
                                    Polyline plineBaoO = ent.pl;
                                    if (plineBaoO == null)
                                        continue;

                                    // Every polyline on the boundary layer is clipped separately
                                    // later, but all of them share one grid frame and one extents
                                    // box.
                                    listPlBaoRG.Add(plineBaoO);

                                    // Tính góc xoay và ma trận trans
                                    if (!hasGridUcs)
                                    {
                                        // Converts degrees to radians for Matrix3d.Rotation, e.g.
                                        // 30 degrees gives 30 × π/180 ≈ 0.5236.
                                        double angleRad = gocxoay_Degree * (Math.PI / 180.0);
                                        Point3d startPoint = plineBaoO.GetPoint3dAt(0);
                                        // The pivot is vertex 0 of the first boundary met in
                                        // selection order. Boundaries found later reuse this
                                        // matrix, so their cells line up with that first boundary.
                                        gridUcs = Matrix3d.Rotation(angleRad, Vector3d.ZAxis, startPoint);
                                        hasGridUcs = true;
                                    }

                                    // Tạo bản sao polyline
                                    using (Polyline plClone = plineBaoO.Clone() as Polyline)
                                    {
                                        // The clone is moved by the inverse rotation so its
                                        // axis-aligned extents are measured in the rotated frame.
                                        // For example, at 90 degrees about the origin the world
                                        // point (0,10) maps to (10,0). The clone is never added to
                                        // the drawing, so the using block disposes it.
                                        if (plClone != null)
                                        {
                                            // Đưa vào không gian ngầm cục bộ
                                            plClone.TransformBy(gridUcs.Inverse());

                                            // Lấy lưới bao (lưới chữ nhật bao ngoài)
                                            Extents3d currentExt = plClone.GeometricExtents;
                                            // Extents3d is a struct, so AddExtents has to run on a
                                            // local copy that is then stored back into the
                                            // nullable. Calling it through .Value would change a
                                            // temporary copy only.
                                            if (!combinedExtents.HasValue)
                                                combinedExtents = currentExt;
                                            else
                                            {
                                                var tempExt = combinedExtents.Value;
                                                tempExt.AddExtents(currentExt);
                                                combinedExtents = tempExt;
                                            }
                                        }
                                    }
                                }
                            }
                        } // foreach (var ent in Ents_tat_ca)

                        // The editor UCS follows the grid frame while the cells are built, and is
                        // set back to the saved matrix before Commit.
                        if (hasGridUcs)
                        {
                            ed.CurrentUserCoordinateSystem = gridUcs;
                        }

                        //tạo lưới os 
                        if (combinedExtents.HasValue)
                        {
                            // These corners are in grid-frame coordinates. Each cell corner below
                            // is offset from min and mapped back to world by gridUcs.
                            Point3d min = combinedExtents.Value.MinPoint;
                            Point3d max = combinedExtents.Value.MaxPoint;

                            double totalWidth = Math.Abs(max.X - min.X);
                            double totalHeight = Math.Abs(max.Y - min.Y);
                            // Used only to scale the progress bar. For a width of 25 with cells of
                            // 10, the count is ceil(2.5) = 3.
                            int totalCols = (int)Math.Ceiling(totalWidth / cellWidth); //tính số lượng ô folim
                            int totalRows = (int)Math.Ceiling(totalHeight / cellHeight);

                            int totalCells = totalCols * totalRows;
                            int currentProgress = 0;
                            int lastPercent = 0;
                            double progress = 0;
                            int progressPercent = 0;
                            // The current space is opened for write once and receives every cell
                            // piece appended in the loops below.
                            BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            int rowCount = 0;

                            // The loops step by the cell size from 0 while the offset is at most
                            // the total size. A width of 25 with cells of 10 gives offsets 0, 10
                            // and 20, so the last column overshoots the extents. A width of
                            // exactly 20 also gives three columns, one more than the computed
                            // count.
                            for (double yIndex = 0; yIndex <= totalHeight; yIndex += cellHeight)
                            {
                                int colCount = 0;

                                for (double xIndex = 0.0; xIndex <= totalWidth; xIndex += cellWidth)
                                {
                                    // In grid-frame order the corners are lower-left, upper-left,
                                    // upper-right and lower-right, all at the Z of the extents
                                    // minimum.
                                    Point3d p1_local = new Point3d(min.X + xIndex, min.Y + yIndex, min.Z);
                                    Point3d p2_local = new Point3d(min.X + xIndex, min.Y + yIndex + cellHeight, min.Z);
                                    Point3d p3_local = new Point3d(min.X + cellWidth + xIndex, min.Y + yIndex + cellHeight, min.Z);
                                    Point3d p4_local = new Point3d(min.X + cellWidth + xIndex, min.Y + yIndex, min.Z);

                                    // Maps each corner from the grid frame back to world
                                    // coordinates, which rotates the cell about the pivot by the
                                    // chosen angle.
                                    Point3d p1_abs = p1_local.TransformBy(gridUcs);
                                    Point3d p2_abs = p2_local.TransformBy(gridUcs);
                                    Point3d p3_abs = p3_local.TransformBy(gridUcs);
                                    Point3d p4_abs = p4_local.TransformBy(gridUcs);

                                    var ptsList = new List<Point3d> { p1_abs, p2_abs, p3_abs, p4_abs };
                                    // The cell outline is built from the four world corners. If it
                                    // comes back null, no region is built, but the progress and
                                    // column counters still advance.
                                    Polyline pol = CL_Ve.PL_AO(ptsList, true);

                                    if (pol != null)
                                    {
                                        // These two messages are written for every cell, before
                                        // and after its region is made.
                                        ed.WriteMessage($"\n[A] Tao rg_cell");
                                        Region rgGridCell = Functions.ConvertPolylineToRegion(pol);
                                        ed.WriteMessage($"\n[B] Xong rg_cell");

                                        // Xử lý giao nhiều vùng
                                        if (rgGridCell != null)
                                        {
                                            // Quét từng pline viền ranh giới cần bao 
                                            if (listPlBaoRG.Count > 0)
                                            {
                                                // The boundary region and the hole regions are
                                                // rebuilt for every cell. The intersection is
                                                // therefore recomputed per cell and per boundary.
                                                foreach (Polyline Pline_BaoRanhGioi in listPlBaoRG)
                                                { 
                                                    if (Pline_BaoRanhGioi == null)
                                                        continue;


                                                    // Region conversion is given a closed outline.
                                                    // Setting Closed changes the boundary in the drawing
                                                    // itself, and that change is committed with the
                                                    // transaction. Only the first pass actually changes
                                                    // it.
                                                    if (!Pline_BaoRanhGioi.Closed)
                                                    {
                                                        Pline_BaoRanhGioi.UpgradeOpen();
                                                        Pline_BaoRanhGioi.Closed = true;
                                                        Pline_BaoRanhGioi.DowngradeOpen();
                                                    }
                                                    //Region_1
                                                    Region rgRanhGioi = Functions.ConvertPolylineToRegion(Pline_BaoRanhGioi);

                                                    // Collects the hole regions for this boundary. They
                                                    // are disposed in the finally block whether or not
                                                    // the subtraction throws.
                                                    List<Region> listRegion_CanTru = new List<Region>();

                                                    // Trừ đi lỗ hổng
                                                    // Region_lo_hong

                                                    try //finall
                                                    {
                                                        if (listPlLoThung.Count > 0)
                                                        {
                                                            foreach (Polyline pline_lo_hong in listPlLoThung)
                                                            {
                                                                // Hole polylines are closed in the drawing in the
                                                                // same way as boundaries before being turned into
                                                                // regions.
                                                                if (!pline_lo_hong.Closed)
                                                                {
                                                                    pline_lo_hong.UpgradeOpen();
                                                                    pline_lo_hong.Closed = true;
                                                                    pline_lo_hong.DowngradeOpen();
                                                                }


                                                                Region rg_lo_hong_temp = Functions.ConvertPolylineToRegion(pline_lo_hong);


                                                                // A hole that yields no region is left out of the
                                                                // subtraction instead of stopping the command.
                                                                if (rg_lo_hong_temp != null) listRegion_CanTru.Add(rg_lo_hong_temp);
                                                            }
                                                            // Functions.TruNhieuVungRegion is given the boundary
                                                            // region together with the hole regions collected
                                                            // above. It runs only when at least one hole
                                                            // polyline exists.
                                                            Functions.TruNhieuVungRegion(rgRanhGioi, listRegion_CanTru);


                                                        }
                                                    }
                                                    finally
                                                    {
                                                        // Only the hole regions are disposed here. The
                                                        // boundary region is still needed for the
                                                        // intersection below.
                                                        foreach (Region rg_cantru in listRegion_CanTru)
                                                        {
                                                            if (rg_cantru != null)
                                                                rg_cantru.Dispose();
                                                        }
                                                    } // try , finall        


                                                    //Lay giao
                                                    //Region_2
                                                    Region rgGiao_cell_baoranhgioi = Functions.LayVungGiaoRegion(rgGridCell, rgRanhGioi);

                                                    // A null intersection means this cell adds nothing
                                                    // for this boundary, and the loop moves on to the
                                                    // next boundary.
                                                    if (rgGiao_cell_baoranhgioi != null)
                                                    {
                                                        // PHÂN RÃ POLYLINE TỪ giao , mang về 1 list
                                                        // An thuộc tính vào Pline
                                                        List<Polyline> Pline_ProcessGiao = Functions.ConvertRegionToPolylines(rgGiao_cell_baoranhgioi, tr, db, ed);
                                                        // One cell can yield several polylines. Each becomes
                                                        // its own entity with its own record, all sharing
                                                        // the same Row, Col and name.
                                                        foreach (Polyline pli in Pline_ProcessGiao)
                                                        {
                                                            // The layer is assigned before AppendEntity. The
                                                            // polyline must be in the database, with a valid Id,
                                                            // before data can be attached to it below.
                                                            pli.Layer = "SYVENIX_Layer_LuoiOvuong";
                                                            currentSpace.AppendEntity(pli);
                                                            tr.AddNewlyCreatedDBObject(pli, true);

                                                            Point3d? center = null;
                                                            // The centroid comes from a temporary region built
                                                            // from the appended piece. The finally block
                                                            // disposes it even if the centroid call throws, and
                                                            // TrongTam is left unset when no region is made.
                                                            Region rg = Functions.ConvertPolylineToRegion(pli);
                                                            if (rg != null)
                                                            {
                                                                try
                                                                {
                                                                    center = Functions.Get_TrongTamRegion(rg);
                                                                }
                                                                finally
                                                                {
                                                                    rg.Dispose();
                                                                }
                                                            }


                                                            DaGiac cellInfo = new DaGiac();
                                                            
                                                            // Row and Col are 1-based copies of the loop
                                                            // counters. The cell name is the column text from
                                                            // Functions_SN.ConvertNumberToText followed by the
                                                            // row number.
                                                            cellInfo.Row = rowCount + 1;
                                                            cellInfo.Col = colCount + 1;
                                                            // The nominal cell size is stored, not the size of
                                                            // the clipped piece. The actual piece is described
                                                            // by NumberVertex and Area.
                                                            cellInfo.Width_nguyenBan = cellWidth;
                                                            cellInfo.Height_nguyenBan = cellHeight;
                                                            cellInfo.NumberVertex = pli.NumberOfVertices;
                                                            cellInfo.Cell_Name = $"{Functions_SN.ConvertNumberToText(colCount + 1)}{rowCount + 1}";
                                                            cellInfo.Area = pli.Area;
                                                            // Copies the lot name stored on the boundary
                                                            // polyline, so pieces from different boundaries keep
                                                            // separate names.
                                                            cellInfo.TenLoDat = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<string>(tr, Pline_BaoRanhGioi.Id, "SYVENIX_TenLoDat");
                                                            if (center.HasValue) cellInfo.TrongTam = center.Value;

                                                            // The record is attached under a fixed key. Other
                                                            // code can read the cell data back from each grid
                                                            // polyline by that key.
                                                            Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt<DaGiac>(tr, pli.Id, cellInfo, "SYVENIX_CellInfo_An_DaGiac");
                                                        }
                                                        // The intersection region has served only as the
                                                        // source of the polylines, so it is disposed once
                                                        // they are appended.
                                                        rgGiao_cell_baoranhgioi.Dispose();
                                                    }
                                                    // The boundary and intersection regions are never
                                                    // added to the drawing either.
                                                    if (rgRanhGioi != null) rgRanhGioi.Dispose();
                                                }
                                            }
                                            rgGridCell.Dispose();
                                        }
                                        // The temporary outline and its region are never added to
                                        // the drawing, so they are disposed after each cell.
                                        pol.Dispose();
                                    }
                                    // Progress is counted per cell, including cells with no
                                    // outline. Because the loops can visit more cells than
                                    // totalCells, the percentage is capped at 100.
                                    currentProgress++;
                                    if (totalCells > 0)
                                    {
                                        progress = ((double)currentProgress / totalCells) * 100.0;
                                        progressPercent = (int)progress;
                                        progressPercent = Math.Min(progressPercent, 100);

                                        // UpdateProgress runs only when the whole percentage
                                        // rises, which limits calls to at most one per percent.
                                        if (progressPercent > lastPercent)
                                        {
                                            lastPercent = progressPercent;
                                            Functions.UpdateProgress(lastPercent);
                                        }
                                    }
                                    // colCount restarts at 0 for each row, so Col numbering begins
                                    // again at 1 on every row.
                                    colCount++;
                                }

                                rowCount++;
                            }
                        }
                        // Restore UCS
                        ed.CurrentUserCoordinateSystem = oldUcs;
                        // The UCS is restored just before Commit on the normal path. The early
                        // returns above all happen before the UCS is changed.
                        tr.Commit();
                    }
                }
            }
            // Regen runs after the lock and the interaction scope have closed, so the new grid is
            // redrawn.
            ed.Regen();
        }

        /// <summary>
        /// An empty template of the handler sequence used elsewhere: user interaction, focus on the
        /// drawing, document lock, a transaction that commits with no changes, then regen.
        /// </summary>
        private void 
        mẫu()
        {
            using (var interaction = ed.StartUserInteraction(this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        tr.Commit();
                    }
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Step one of point import. It only records the chosen file path under a key for button10
        /// to read later. Cancelling the file dialog leaves the stored path unchanged.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)
        {
            // Bước 1: Chọn file Excel chứa list điểm tọa độ
            string excelPath = Functions_SN.SelectFileAndShowPath(label14);
            if (string.IsNullOrEmpty(excelPath)) return;
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, excelPath, "duong_dan_list_point_import");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Focusing the button and validating child controls first commits any value still being
        /// typed in numericUpDown1 before it is read as the size.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            button10.Focus();
            this.ValidateChildren();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // With no stored path the handler still commits and regens, but draws nothing
                    // and shows no message.
                    string path_excel = CL_Xrecord.LoadStringWithKey("duong_dan_list_point_import");
                    if (!string.IsNullOrEmpty(path_excel))
                    {
                        // Bước 2: Duyệt từng dòng trong sheet (các điểm tọa độ)
                        List<Point3d> points = Functions_SN.ReadPointsFromFile(path_excel);
                        // numericUpDown1 sets the point size or the text height, depending on
                        // which drawing mode is chosen.
                        double size_text =(double) numericUpDown1.Value;
                        // The combo selection chooses the drawing mode. Either branch also updates
                        // label15's caption to match.
                        if (comboBox3.SelectedItem == (object)"Point3d")
                        {
                            label15.Text = "Cỡ point";
                            CL_Ve.ListPoint3D_OnlyPoints(points, size_text, "syvenix_pt_tn");
                        }
                        else if (comboBox3.SelectedItem == (object)"DBText")
                        {
                            label15.Text = "Cỡ chữ";
                            foreach (Point3d p in points)
                            {
                                // Each point becomes a text showing its Z value, placed at the
                                // point on layer syvenix_pt_tn.
                                Functions.DBText(tr, db, p.Z.ToString(), p, size_text, 8, "syvenix_pt_tn", "hk_romans_style", "romans");
                            }
                        }
                        // Reports the number of points read from the file. It is shown even when
                        // neither mode matched and nothing was drawn.
                        MessageBox.Show($"Đã tạo thành công {points.Count} điểm trên bản vẽ", "Tạo điểm thành công", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Stores the new size under a key on every change. The isProcessingValue flag makes a
        /// re-entrant change return at once.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (isProcessingValue)
                return;

            try
            {
                isProcessingValue = true;

                using (var interaction = ed.StartUserInteraction(this))
                {
                    Utils.SetFocusToDwgView();
                    using (doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            // The value is stored as its decimal ToString text, so any reader has
                            // to parse it back.
                            CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, numericUpDown1.Value.ToString(), "CoTextTaoDiemImPort");
                            tr.Commit();
                        }
                    }
                }
                ed.Regen();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are caught, and they are written to the debug
                // output. Other exceptions propagate, but the finally block still clears the flag.
                System.Diagnostics.Debug.WriteLine("Lỗi cập nhật cấu hình: " + ex.Message);
            }
            finally
            {
                // Clearing the flag in finally ensures an error cannot leave later value changes
                // ignored for good.
                isProcessingValue = false;
            }
        }

        /// <summary>
        /// Records the type name and layer of one picked object as the natural-surface source. An
        /// unsupported type stores a message text instead of a type name, but its layer is still
        /// stored.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Bắt đầu nếu cần ngắt giao diện
            using (var interaction = ed.StartUserInteraction(this))
            {
                Utils.SetFocusToDwgView();
                //Sử dụng khoá bản vẽ an toàn trong AutoCad
                using (doc.LockDocument())
                {
                    // Chọn đối tượng
                    PromptEntityOptions selectionOptions = new PromptEntityOptions("\nChọn một đối tượng (Line, Polyline, Point, Block, Text):");
                    PromptEntityResult selectionResult = ed.GetEntity(selectionOptions);
                    // A cancelled or failed pick returns before any transaction starts.
                    if (selectionResult.Status != PromptStatus.OK)
                        return;
                    using (Transaction tr2 = db.TransactionManager.StartTransaction())
                    {
                        // Mở và đọc đối tượng đã chọn
                        Entity ent = tr2.GetObject(selectionResult.ObjectId, OpenMode.ForRead) as Entity;
                        if (ent != null)
                        {
                            // Kiểm tra kiểu đối tượng

                            if (ent is DBText)
                            {
                                // Đối tượng là DBText
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "DBText", "syvenix_type_BMTN");
                            }
                            else if (ent is DBPoint)
                            {
                                // Đối tượng là DBPoint
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "DBPoint", "syvenix_type_BMTN");
                            }
                            else if (ent is Line)
                            {
                                // Đối tượng là Line
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Line", "syvenix_type_BMTN");
                            }
                            else if (ent is Polyline)
                            {
                                // Đối tượng là Pline
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Polyline", "syvenix_type_BMTN");
                            }
                            else if (ent is BlockReference)
                            {
                                // Đối tượng là BlockRef
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "BlockReference", "syvenix_type_BMTN");
                            }

                            else
                            {
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Không hỗ trợ loại đối tượng đã chọn.", "syvenix_type_BMTN");
                                ed.WriteMessage("\nĐối tượng đã chọn không đúng loại yêu cầu!");
                            }
                            // The label is refreshed from the store rather than from the branch
                            // taken, so it shows whatever was last written under the key.
                            label19.Text = CL_Xrecord.LoadStringWithKey("syvenix_type_BMTN");

                            // ghi doc mode
                            CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, ent.Layer, "syvenix_pttn");

                            // The layer caption is taken from LayerNamesDoc.SYVENIX_pttn rather
                            // than read back from the key just written.
                            label7.Text = LayerNamesDoc.SYVENIX_pttn;
                        }
                        tr2.Commit();
                    }
                }
            }
            ed.Regen();
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void radioButton1_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void radioButton2_MouseClick(object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// Changes only label15's caption. Any other selection leaves it as it was.
        /// </summary>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox3.SelectedItem == (object)"Point3d")
            {
                label15.Text = "Cỡ point";
            }
            else if (comboBox3.SelectedItem == (object)"DBText")
            {
                label15.Text = "Cỡ chữ";
            }
        }

        /// <summary>
        /// Switches the panels for the chosen surface task. The picker for the design source
        /// (label32, button11, label9) is enabled only in triangle-mesh mode with radioButton4
        /// checked.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox2.SelectedItem == (object)"Lưới tam giác")
            {
                panel1.Visible = true;
                panel2.Visible = false;
                panel3.Visible = false;
                panel4.Enabled = true;
                // The button text follows whichever surface radio button is checked. If neither is
                // checked, the previous text stays.
                if (radioButton3.Checked)
                {
                    button2.Text = "Tạo lưới tam giác bề mặt tự nhiên";
                }
                if (radioButton4.Checked)
                {
                    button2.Text = "Tạo lưới tam giác bề mặt thiết kế";
                }
                textBox3.Enabled = false;
                radioButton3.Enabled = true;
                if(radioButton4.Checked)
                {
                    label32.Enabled = true;
                    button11.Enabled = true;
                    label9.Enabled = true;
                }else
                {
                    label32.Enabled = false;
                    button11.Enabled = false;
                    label9.Enabled = false;
                }
            }
            if (comboBox2.SelectedItem == (object)"Đường đồng mức")
            {
                panel1.Visible = false;
                panel2.Visible = true;
                panel3.Visible = false;
                panel4.Enabled = true;
                button2.Text = "Tạo đường đồng mức";
                textBox3.Enabled = true;
                radioButton3.Enabled = true;
                label32.Enabled = false;
                button11.Enabled = false;
                label9.Enabled = false;
            }
            if (comboBox2.SelectedItem == (object)"Taluy")
            {
                panel1.Visible = false;
                panel2.Visible = false;
                panel3.Visible = true;
                panel4.Enabled = true;
                button2.Text = "Tạo taluy";
                textBox3.Enabled = false;
                // Taluy mode forces the design surface: it checks radioButton4 and disables
                // radioButton3 so it cannot be switched back. The other modes enable radioButton3
                // again.
                radioButton4.Checked = true;
                radioButton3.Enabled = false;
                label32.Enabled = false;
                button11.Enabled = false;
                label9.Enabled = false;
            }else if (comboBox2.SelectedItem == (object)"---Vui lòng chọn---")
            {
                // The placeholder entry disables panel4 and hides all three panels, leaving no
                // task active.
                panel4.Enabled= false;
                panel1.Visible = false;
                panel2.Visible = false;
                panel3.Visible = false;
                textBox3.Enabled = false;
                label32.Enabled = false;
                button11.Enabled = false;
                label9.Enabled = false;
            }
        }

        /// <summary>
        /// Same flow as button4_Click, but for the design surface. It also accepts Polyline3d,
        /// writes the type under the design-surface key, and stores the picked layer under the
        /// slope-toe key shown in label9.
        /// </summary>
        private void button11_Click(object sender, EventArgs e)
        {
            // Bắt đầu nếu cần ngắt giao diện
            using (var interaction = ed.StartUserInteraction(this))
            {
                Utils.SetFocusToDwgView();
                //Sử dụng khoá bản vẽ an toàn trong AutoCad
                using (doc.LockDocument())
                {
                    // Chọn đối tượng
                    PromptEntityOptions selectionOptions = new PromptEntityOptions("\nChọn một đối tượng (Line, Polyline, Polyline3d, Point, Block, Text):");
                    // A cancelled pick returns before any transaction starts, so nothing is
                    // written.
                    PromptEntityResult selectionResult = ed.GetEntity(selectionOptions);
                    if (selectionResult.Status != PromptStatus.OK)
                        return;
                    using (Transaction tr2 = db.TransactionManager.StartTransaction())
                    {
                        // Mở và đọc đối tượng đã chọn
                        Entity ent = tr2.GetObject(selectionResult.ObjectId, OpenMode.ForRead) as Entity;
                        if (ent != null)
                        {
                            // Kiểm tra kiểu đối tượng

                            if (ent is DBText)
                            {
                                // Đối tượng là DBText
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "DBText", "syvenix_type_BMTK");
                            }
                            else if (ent is DBPoint)
                            {
                                // Đối tượng là DBPoint
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "DBPoint", "syvenix_type_BMTK");
                            }
                            else if (ent is Line)
                            {
                                // Đối tượng là Line
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Line", "syvenix_type_BMTK");
                            }
                            else if (ent is Polyline)
                            {
                                // Đối tượng là Polyline
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Polyline", "syvenix_type_BMTK");
                            }
                            else if (ent is Polyline3d)
                            {
                                // Đối tượng là Pline3d
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Polyline3d", "syvenix_type_BMTK");
                            }
                            else if (ent is BlockReference)
                            {
                                // Đối tượng là BlockRef
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "BlockReference", "syvenix_type_BMTK");
                            }

                            else
                            {
                                CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, "Không hỗ trợ loại đối tượng đã chọn.", "syvenix_type_BMTK");
                                ed.WriteMessage("\nĐối tượng đã chọn không đúng loại yêu cầu! Chỉ hỗ trợ các đối tượng kiểu: Text/Point/Poplyline/3D Polyline");
                            }

                            // ghi doc mode

                            CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, ent.Layer, "SYVENIX_Layers_ChanTaLuy");

                            label9.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_Layers_ChanTaLuy");
                        }
                        tr2.Commit();
                    }
                }
            }
            ed.Regen();
        }

        private void button15_Click(object sender, EventArgs e)
        {

        }

        private void button14_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Measures an angle with Functions_SN.TinhGocNghieng_Do and stores it under the grid-angle
        /// key. Assigning textBox4.Text raises textBox4_TextChanged whenever the text changes, and
        /// that handler writes the same key again in its own lock and transaction.
        /// </summary>
        private void button14_Click_1(object sender, EventArgs e)
        {
            Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // 🔍 Tính góc nghiêng
                    double gocNghieng = Functions_SN.TinhGocNghieng_Do(ed);

                    // 💾 Lưu vào Xrecord
                    CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, gocNghieng.ToString(), "SYVENIX_LuoiOvuong_GocXoay");
                    textBox4.Text = gocNghieng.ToString();

                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Picks the boundary polyline for the grid and stores its layer name. The layer is stored
        /// before the type check, so a rejected object still leaves its layer under the key, though
        /// the label is not refreshed on that path.
        /// </summary>
        private void button15_Click_1(object sender, EventArgs e)
        {
            Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                PromptEntityOptions opts = new PromptEntityOptions("\nChọn đối tượng Polyline 2D để lấy tên layer: ");
                PromptEntityResult res = ed.GetEntity(opts);
                if (res.Status != PromptStatus.OK)
                    return;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Lấy Entity
                    Entity ent = tr.GetObject(res.ObjectId, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        string layerNamebaoo = ent.Layer;
                        ed.WriteMessage($"\nTên Layer của Polyline là: {layerNamebaoo}");
                        CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, layerNamebaoo, "SYVENIX_DuongBaoTaoLuoiOvuong");
                    }
                    // Kiểm tra xem đối tượng có phải là Polyline 2D không
                    string rxClassName = ent.GetRXClass().Name;
                    // The DXF name POLYLINE covers both 2D and 3D old-style polylines. For that
                    // reason 3D polylines are excluded by class name, and then only LWPOLYLINE or
                    // a 2D POLYLINE passes.
                    string dxfName = ent.GetRXClass().DxfName;

                    // AcDb3dPolyline là tên đối tượng 3D Polyline.
                    // LWPOLYLINE là tên DXF cho Polyline 2D, POLYLINE cho Polyline cũ . vi tri dxf khác nhau do nó là 2 đối tượng riêng biệt nha , do đó
                    // ta cần check 2 đối tượng riêng biệt
                    if (rxClassName == "AcDb3dPolyline" || (dxfName != "LWPOLYLINE" && dxfName != "POLYLINE"))
                    {
                        MessageBox.Show("Đối tượng được chọn không phải là Polyline!\nĐường bao phải là Polyline\nVui lòng chọn lại.",
                                        "Cảnh báo",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        return;
                    }
                    // Check layer trùng
                    string duongBaoLayer = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoTaoLuoiOvuong");
                    // The boundary and hole layers must differ, because the grid loop tests each
                    // polyline against both labels. On a clash the stored key is removed rather
                    // than kept.
                    if (duongBaoLayer == label29.Text) 
                    {
                        MessageBox.Show("Layer \"Đường bao\" không được trùng layer \"Lỗ thủng\" \nVui lòng chuyển pl đường bao sang layer khác", "Trùng layer",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_DuongBaoTaoLuoiOvuong"); 
                    }
                    // label25 is refreshed from the store after any removal. button3 reads this
                    // label as the boundary layer.
                    label25.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoTaoLuoiOvuong");

                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Each edit writes the raw text, unparsed, under the cell-height key, followed by a regen.
        /// Invalid text is stored as typed and rejected only when the grid is built.
        /// </summary>
        private void textBox2_TextChanged(object sender, EventArgs e)
        {
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // ✅ Ghi dữ liệu người dùng nhập vào XRecord (dưới dạng chuỗi)
                    CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, textBox2.Text, "SYVENIX_LuoiOvuong_SizeCell_Y");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Writes the raw cell-width text on every change. Parsing and the positive-size check
        /// happen in button3.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // ✅ Ghi dữ liệu người dùng nhập vào XRecord (dưới dạng chuỗi)
                    CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, textBox1.Text, "SYVENIX_LuoiOvuong_SizeCell_X");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Writes the raw angle text under the same key that button14_Click_1 uses, so the latest
        /// edit wins.
        /// </summary>
        private void textBox4_TextChanged(object sender, EventArgs e)
        {
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, textBox4.Text, "SYVENIX_LuoiOvuong_GocXoay");
                    tr.Commit();
                }
            }
            ed.Regen();
        }
    }
}
