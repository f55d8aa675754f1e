/*
 * Handles Form5's events for choosing surface layers, drawing plot boundaries and listing
 * earthwork volumes in the active drawing. Most handlers follow one pattern: focus the drawing
 * view, lock the document, open a transaction, read or write layer names through CL_Xrecord keys,
 * commit, then regenerate. Layer names saved under keys such as SYVENIX_BMTN, SYVENIX_BMTK and
 * SYVENIX_Layer_TaoDuongBaoOVuong are shared state. The pickers write them, labels mirror them,
 * and button5 and button18 read them back. RefreshData reads cell records stored on entities and
 * fills listView1, filtered by the plot that button9 offers in comboBox7.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;



namespace IxtaZa
{
    public partial class Form5 : Form
    {
        /// <summary>
        /// Computes volumes over the selected grid. Both saved surface layers must be set, and the
        /// selection must contain triangles on each layer and cells on SYVENIX_Layer_LuoiOvuong.
        /// Otherwise a message is shown and the method returns before Commit, so nothing it drew or
        /// changed is kept.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            // Moves focus from the modeless form to the drawing window before any editor or
            // database work.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            // A modeless form runs outside a command, so the document must be locked before the
            // database can be changed.
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    string tenLayerBMTN = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTN");
                    string tenLayerBMTK = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
                    // soLeLamTron is fixed at 3 here. RefreshData does not use it; it takes its
                    // digit count from comboBox1.
                    int soLeLamTron = 3;
                    // Kiểm tra các giá trị
                    if (string.IsNullOrEmpty(tenLayerBMTN))
                    {
                        System.Windows.Forms.MessageBox.Show("Vui lòng chọn layer \"Lưới tam giác bề mặt tự nhiên\"", "Thiếu layer", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                    if (string.IsNullOrEmpty(tenLayerBMTK))
                    {
                        System.Windows.Forms.MessageBox.Show("Vui lòng chọn layer \"Lưới tam giác bề mặt thiết kế\"", "Thiếu layer", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return;
                    }
                    // One selection feeds all three lookups below, each with a different layer
                    // name. The meshes and the grid therefore have to be picked in the same
                    // selection.
                    List<EntInfo> entselected = Functions.Get_Ent_Selected(tr, ed);
                    List<TamGiac> danhSachBMTN = Functions_SN.Get_info_LuoiTamGiac(tenLayerBMTN, entselected);
                    List<TamGiac> danhSachBMTK = Functions_SN.Get_info_LuoiTamGiac(tenLayerBMTK, entselected);
                    List<DaGiac> danhSachODat = Functions_SN.Get_info_LuoiOVuong(tr, "SYVENIX_Layer_LuoiOvuong", entselected);

                    // The three checks run in order, and the first empty list ends the handler. An
                    // empty grid is reported only after both meshes are found.
                    if (danhSachBMTN.Count == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Không tìm thấy lưới tam giác bề mặt tự nhiên. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return;
                    }
                    if (danhSachBMTK.Count == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Không tìm thấy lưới tam giác bề mặt thiết kế. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return;
                    }
                    if (danhSachODat.Count == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Không tìm thấy lưới ô vuông. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Both dictionaries start empty. They are handed first to
                    // NoiSuyCaoDoNode_ToanBoLuoiOvuong and then to TinhKhoiLuongCellToanBoLuoi,
                    // which reads what the first call leaves in them, so the order of the two
                    // calls must stay.
                    Dictionary<string, double> d_dinhOVuong_CaoDoTuNhien = new Dictionary<string, double>();
                    Dictionary<string, double> d_dinhOVuong_CaoDoThietKe = new Dictionary<string, double> ();
                    // noi suy
                    Functions_SN.NoiSuyCaoDoNode_ToanBoLuoiOvuong(tr, db, ed, danhSachODat, danhSachBMTN, danhSachBMTK, d_dinhOVuong_CaoDoTuNhien,
                        d_dinhOVuong_CaoDoThietKe, "");
                    Functions_SN.TinhKhoiLuongCellToanBoLuoi(tr, db, ed, danhSachODat, d_dinhOVuong_CaoDoTuNhien, d_dinhOVuong_CaoDoThietKe,
                    soLeLamTron, "");
                    // Commit is reached only when every check passed. Any earlier return disposes
                    // the transaction uncommitted, which discards its changes.
                    tr.Commit();
                }
            }
            // Regen runs after the transaction is closed so the drawing shows the committed
            // entities.
            ed.Regen();
        }

        /// <summary>
        /// Draws a boundary polyline for the plot named in comboBox6 on that plot's own layer and
        /// tags the polyline with the plot name. For example, plot "Lo A" gives layer
        /// "SYVENIX_Layer_BaoLuoiOVuong_Lo A". An empty comboBox6 still works but yields the bare
        /// prefix as the layer name.
        /// </summary>
        private void button18_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    List<EntInfo> entselected = Functions.Get_Ent_Selected(tr, ed);
                    // With an empty selection the handler ends before any layer is created.
                    if (entselected.Count == 0) return;
                    bool coPl3d = false;

                    string tenLoDat = comboBox6.Text;
                    string LayerBaoLoOVuong = "SYVENIX_Layer_BaoLuoiOVuong_" + tenLoDat;
                    // tao layer neu chua co
                    Functions.TaoLayerNeuChuaCo(tr, db, LayerBaoLoOVuong, 2);

                    ObjectId plBaoLuoiOVuong_DaChon = ObjectId.Null;
                    // Each 3D polyline on the layer shown in label31 is flattened, moved to the
                    // plot layer and drawn. When several match, all are drawn, but only the last
                    // one's id is kept and tagged.
                    foreach (var item in entselected)
                    {
                        // Null entries in the selection list are skipped.
                        if (item == null) continue;
                        if (item.layer == label31.Text && item.type == "Polyline3d")
                        {
                            Polyline pl = Functions_SN.Convert_PL3d_To_PL(tr, item.pl3d);
                            pl.Layer = LayerBaoLoOVuong;
                            Functions.DrawEntity(pl, tr, db);

                            // The id is read after DrawEntity because an entity not yet added to a
                            // database has a null ObjectId.
                            plBaoLuoiOVuong_DaChon = pl.Id;
                            coPl3d = true;
                        }
                    }

                    // With no chosen 3D polyline, the boundary falls back to the outline of the
                    // design triangle mesh on the layer the user saved for the design surface, or
                    // on "syvenix_bmtk", where button2 builds it, when none is saved.
                    if (!coPl3d)
                    {
                        string tenLayerBMTK = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
                        List<TamGiac> danhSachBMTK = Functions_SN.Get_info_LuoiTamGiac(string.IsNullOrEmpty(tenLayerBMTK) ? "syvenix_bmtk" : tenLayerBMTK, entselected);
                        // The layer name is passed to LayDuongBaoTuLuoiTamGiac and also set again
                        // on the returned polyline before it is drawn.
                        Polyline plBaoTamGiac = Functions_SN.LayDuongBaoTuLuoiTamGiac(danhSachBMTK, LayerBaoLoOVuong);
                        plBaoTamGiac.Layer = LayerBaoLoOVuong;
                        Functions.DrawEntity(plBaoTamGiac, tr, db);
                        plBaoLuoiOVuong_DaChon = plBaoTamGiac.Id;
                    }

                    // The plot name from comboBox6 is stored on the boundary entity under
                    // "SYVENIX_TenLoDat"; that is how a boundary is later tied to its plot.
                    if (plBaoLuoiOVuong_DaChon != ObjectId.Null)
                    {
                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt(tr, plBaoLuoiOVuong_DaChon, tenLoDat, "SYVENIX_TenLoDat");
                    }




                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Saves the layer for hole outlines under SYVENIX_DuongBaoLoThung. The save is undone if
        /// the name equals the boundary layer shown in label25, since the message requires the two
        /// layers to differ.
        /// </summary>
        private void button19_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_LayerName(db, ed, "SYVENIX_DuongBaoLoThung");
                    string daluu = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoLoThung");
                    // The comparison runs after the save, so a clash is first stored and then
                    // removed by RemoveWithKey.
                    if (daluu == label25.Text)
                    {
                        System.Windows.Forms.MessageBox.Show("Layer \"Lỗ Thủng\" không được trùng layer \"Đường bao\" \nVui lòng chuyển pl lỗ thủng sang layer khác", "Trùng layer", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_DuongBaoLoThung");
                    }
                    // label29 is reloaded after the possible removal, so it matches what is stored
                    // under the key.
                    label29.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoLoThung");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Saves the layer read as "SYVENIX_BMTN". It rejects the layer if it equals the other
        /// surface layer shown in label27, which keeps the two meshes apart for button5.
        /// </summary>
        private void button16_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_LayerName(db, ed, "SYVENIX_BMTN");
                    string daluu = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTN");
                    if (daluu == label27.Text)
                    {
                        System.Windows.Forms.MessageBox.Show("Layer \"Lưới tam giác bề mặt tự nhiên\" không được trùng layer \"Lưới tam giác bề mặt thiết kế\" \nVui lòng kiểm tra lại", "Trùng layer", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_BMTN");
                    }
                    // label26 is reloaded after the possible removal. button17 compares against
                    // this label, so the two checks rely on each other's labels.
                    label26.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTN");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Saves the layer read as "SYVENIX_BMTK" and rejects it if it matches label26, the layer
        /// saved by button16.
        /// </summary>
        private void button17_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_LayerName(db, ed, "SYVENIX_BMTK");
                    string daluu = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
                    if (daluu == label26.Text)
                    {
                        System.Windows.Forms.MessageBox.Show("Layer \"Lưới tam giác bề mặt thiết kế\" không được trùng layer \"Lưới tam giác bề mặt tự nhiên\" \nVui lòng kiểm tra lại", "Trùng layer", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_BMTK");
                    }
                    label27.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
                    // label31 is also set to this layer, so button18 looks for 3D boundary
                    // polylines on the design-surface layer unless button20 later replaces
                    // label31.
                    label31.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_BMTK");
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Saves the layer that button18 scans for 3D polylines and shows it in label31. No clash
        /// check is made. button17 also writes label31, so whichever handler ran last decides the
        /// layer button18 uses.
        /// </summary>
        private void button20_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.Save_LayerName(db, ed, "SYVENIX_Layer_TaoDuongBaoOVuong");
                    label31.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_Layer_TaoDuongBaoOVuong");

                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Double-clicking the label clears the stored hole layer and refreshes the label from the
        /// now-cleared key.
        /// </summary>
        private void label29_DoubleClick(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_DuongBaoLoThung");
                    label29.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_DuongBaoLoThung");

                    tr.Commit();
                }
            }
            ed.Regen();
        }

        private void button13_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Rebuilds comboBox7 from the children of every top-level tree node titled "Bề mặt thiết
        /// kế". The HashSet drops repeated plot names, so each name appears once after the "Tất cả"
        /// entry.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    HashSet<string> dsTenLoDat = new HashSet<string>();
                    foreach (System.Windows.Forms.TreeNode node in treeView1.Nodes)
                    {
                        if (node.Text == "Bề mặt thiết kế")
                        {
                            // Duyệt qua các Node con (Cells) của Node Bề mặt thiết kế

                            foreach (System.Windows.Forms.TreeNode cellNode in node.Nodes)
                            {
                                dsTenLoDat.Add(cellNode.Text);
                            }
                        }
                    }
                    comboBox7.Items.Clear();
                    // "Tất cả" always comes first. RefreshData treats that exact text as "no plot
                    // filter".
                    comboBox7.Items.Add("Tất cả");
                    foreach (var tenLo in dsTenLoDat)
                    {
                        comboBox7.Items.Add(tenLo);
                    }
                    // Index 0 is the "Tất cả" entry added above, so the box always starts
                    // unfiltered.
                    comboBox7.SelectedIndex = 0;
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Clears and refills listView1 using the caller's transaction. It reads the tree data
        /// stored under "SYVENIX_TreeNode_BeMat", follows every handle in its CELL_DATA nodes and
        /// adds one row per entity that carries a "SYVENIX_CellInfo_An_Block" record. The three
        /// checkboxes are reset to unchecked with fixed captions on every call.
        /// </summary>
        private void RefreshData(Transaction tr)
        {
            checkBox1.Checked = false;
            checkBox2.Checked = false;
            checkBox3.Checked = false;
            checkBox1.Text = "Tất cả";
            checkBox2.Text = "Chỉ đào";
            checkBox3.Text = "Chỉ đắp";
            // comboBox1 selects the decimal digits: index 0 gives 1, 1 gives 2 and 2 gives 3. Any
            // other index, including -1 with nothing selected, keeps the default of 2.
            int finalDigits = 2;
            if (comboBox1.SelectedIndex == 0)
            {
                finalDigits = 1;
            }
            else if (comboBox1.SelectedIndex == 1)
            {
                finalDigits = 2;
            }
            if (comboBox1.SelectedIndex == 2)
            {
                finalDigits = 3;
            }
            // The list is cleared before the stored data is read. When no tree data exists, the
            // list stays empty and the columns are not refitted.
            listView1.Items.Clear();
            int count = 1;
            HashSet<string> dsTenLoDat = new HashSet<string>();
            List<TreeNodeData> treeNodeData_BeMat = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
            if (treeNodeData_BeMat == null || treeNodeData_BeMat.Count == 0) return;
            foreach (var item in treeNodeData_BeMat)
            {
                if (item.NodeType == "CELL_DATA")
                {
                    foreach (string ehandle in item.EntityHandles)
                    {
                        // Each stored handle is turned back into an ObjectId in this database
                        // before its record is read. Entities without the record yield null and
                        // are skipped.
                        ObjectId id = Functions.ConvertHandleToObjectId(db, ehandle);
                        CellData cellData = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<CellData>(tr, id, "SYVENIX_CellInfo_An_Block");
                        if (cellData != null)
                        {
                            // Unless "Tất cả" is chosen, cells whose TenLoDat differs from
                            // comboBox7's text are skipped.
                            if (comboBox7.Text != "Tất cả" && cellData.TenLoDat != comboBox7.Text)
                            {
                                continue;
                            }
                            // A cell's signed Volume fills exactly one of the two values, and the
                            // other stays 0. A positive volume goes to giatriduong; zero or a
                            // negative volume goes to giatriam.
                            double giatriam=0;
                            double giatriduong = 0;
                            if (cellData.Volume > 0)
                            {
                                giatriduong = cellData.Volume;
                            }
                            else
                            {
                                giatriam = cellData.Volume;
                            }
                            // Magnitudes below 0.001 print as "-". For example, a Volume of
                            // -12.3456 with 2 digits gives "-12.35" in the negative column and "-"
                            // in the positive one, while 0.0004 shows "-" in both.
                            string xuatam = Math.Abs(giatriam) < 0.001 ? "-" : giatriam.ToString($"F{finalDigits}");
                            string xuatduong = Math.Abs(giatriduong) < 0.001 ? "-" : giatriduong.ToString($"F{finalDigits}");
                            dsTenLoDat.Add(cellData.TenLoDat);
                            // Column order is plot name, cell name, DH, area, negative volume,
                            // positive volume. DH and Area are printed with the same digit count
                            // as the volumes.
                            Functions.AddRowToListView(listView1, count.ToString(), new string[]
                                {
                        cellData.TenLoDat,
                        cellData.Name,
                        cellData.DH.ToString($"F{finalDigits}"),
                        cellData.Area.ToString($"F{finalDigits}"),
                        xuatam,
                        xuatduong
                                });
                            // count rises only for rows actually added, so filtered or missing
                            // cells leave no gaps in the numbering.
                            count++;
                        }
                    }

                }
            }
            // Columns are fitted once, after all rows are in.
            Form1.AutoFitColumnsListView(listView1, 0);
        }

        /// <summary>
        /// Adds layers to the list stored under "SYVENIX_Layers_BMTN". The whole stored list is
        /// then reloaded into listBox1, so the box mirrors the saved list rather than only the new
        /// picks.
        /// </summary>
        private void button21_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // SNAPMODE is switched off before SaveList_Layers runs.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPMODE", 0);
                    CL_Xrecord.SaveList_Layers(db, ed, "SYVENIX_Layers_BMTN");
                    listBox1.Items.Clear();
                    foreach (var layer in CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTN"))
                    {
                        listBox1.Items.Add(layer);
                    }
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Removes the layer selected in listBox1 from the list stored under "SYVENIX_Layers_BMTN"
        /// and sets that layer's lineweight to ByLayer. The box is then rebuilt from the stored
        /// list.
        /// </summary>
        private void button22_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // SelectedIndex -1 means nothing is selected. In that case only a message is
                    // shown, and the transaction still commits with no changes.
                    if (listBox1.SelectedIndex != -1)
                    {
                        // Lấy giá trị của mục được chọn trong ListBox
                        string selectedItem = listBox1.SelectedItem.ToString();
                        // The lineweight reset happens before the name is removed from the stored
                        // list.
                        Functions.Set_LineWeight_TheoLayer(selectedItem, LineWeight.ByLayer);
                        CL_Xrecord.RemoveLayerFromXrecordByNameWithKey(tr, db, ed, selectedItem, "SYVENIX_Layers_BMTN");
                        List<string> danhsachxoa = CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTN");

                        listBox1.Items.Clear();
                        foreach (var layer in danhsachxoa)
                        {
                            listBox1.Items.Add(layer);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Vui lòng chọn một Layer để xóa!");
                    }
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Does the same as button21 for the list stored under "SYVENIX_Layers_BMTK", shown in
        /// listBox2.
        /// </summary>
        private void button23_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPMODE", 0);
                    CL_Xrecord.SaveList_Layers(db, ed, "SYVENIX_Layers_BMTK");
                    List<string> layerNames = CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTK");
                    listBox2.Items.Clear();
                    foreach (var layer in layerNames)
                    {
                        listBox2.Items.Add(layer);
                    }
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Does the same as button22 for listBox2 and the list stored under "SYVENIX_Layers_BMTK".
        /// </summary>
        private void button24_Click(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    if (listBox2.SelectedIndex != -1)
                    {
                        // Lấy giá trị của mục được chọn trong ListBox
                        string selectedItem = listBox2.SelectedItem.ToString();
                        Functions.Set_LineWeight_TheoLayer(selectedItem, LineWeight.ByLayer);
                        CL_Xrecord.RemoveLayerFromXrecordByNameWithKey(tr, db, ed, selectedItem, "SYVENIX_Layers_BMTK");
                        List<string> danhsachxoa = CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTK");

                        listBox2.Items.Clear();
                        foreach (var layer in danhsachxoa)
                        {
                            listBox2.Items.Add(layer);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Vui lòng chọn một Layer để xóa!");
                    }
                    tr.Commit();
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Runs only when radioButton4 becomes checked, and comboBox2's item decides which of
        /// panel1, panel2 and panel3 is shown. The mesh and "Taluy" cases also set button2's
        /// caption. The "Đường đồng mức" case leaves the caption as it was.
        /// </summary>
        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton4.Checked)
            {
                if (comboBox2.SelectedItem == "Lưới tam giác") // tạo lưới tam giác
                {
                    button2.Text = "Tạo lưới tam giác bề mặt thiết kế";
                    panel1.Visible = true;
                    panel2.Visible = false;
                    panel3.Visible = false;
                }

                if (comboBox2.SelectedItem == "Đường đồng mức")
                {
                    panel1.Visible = false;
                    panel2.Visible = true;
                    panel3.Visible = false;
                }

                // tạo taluy
                if (comboBox2.SelectedItem == "Taluy")
                {
                    panel1.Visible = false;
                    panel2.Visible = false;
                    panel3.Visible = true;
                    button2.Text = "Tạo taluy thiết kế";
                } else if (comboBox2.SelectedItem == "---Vui lòng chọn---")
                {
                    panel1.Visible = false;
                    panel2.Visible = false;
                    panel3.Visible = false;
                }
            }
        }

        /// <summary>
        /// Runs only when radioButton3 becomes checked. Unlike radioButton4, the mesh case hides
        /// all three panels, and the "Taluy" case shows panel3 without changing button2's caption.
        /// </summary>
        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            
            if (radioButton3.Checked)
            {
                if (comboBox2.SelectedItem == "Lưới tam giác") // tạo lưới tam giác
                {
                    button2.Text = "Tạo lưới tam giác bề mặt tự nhiên";
                    panel1.Visible = false;
                    panel2.Visible = false;
                    panel3.Visible = false;
                }

                if (comboBox2.SelectedItem == "Đường đồng mức")
                {
                    panel1.Visible = false;
                    panel2.Visible = true;
                    panel3.Visible = false;
                }

                // tạo taluy
                if (comboBox2.SelectedItem == "Taluy")
                {
                    panel1.Visible = false;
                    panel2.Visible = false;
                    panel3.Visible = true;
                } else if (comboBox2.SelectedItem == "---Vui lòng chọn---")
                {
                    panel1.Visible = false;
                    panel2.Visible = false;
                    panel3.Visible = false;
                }
            }
        }

        /// <summary>
        /// Double-clicking the label clears the value stored under "SYVENIX_Layers_ChanTaLuy" and
        /// shows what the key holds afterwards.
        /// </summary>
        private void label9_DoubleClick(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CL_Xrecord.RemoveWithKey(db, ed, "SYVENIX_Layers_ChanTaLuy");
                    label9.Text = CL_Xrecord.LoadStringWithKey("SYVENIX_Layers_ChanTaLuy");

                    tr.Commit();
                }
            }
            ed.Regen();
        }

    }
}
