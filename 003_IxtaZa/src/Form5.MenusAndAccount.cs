/*
 * Handlers for the main form's menus, buttons and links: the cut/fill volume command, tree-node
 * actions on drawing entities, account and startup settings, and web pages opened in the browser.
 * The tree-node actions share one sequence. They enter user interaction, lock the document and
 * start a transaction. They read the whole List<TreeNodeData> stored under
 * "SYVENIX_TreeNode_BeMat", act on entities found through the handles of matching records, and
 * write the whole list back. Then they call XayLaiTreeView, commit, and regenerate the editor
 * after the transaction closes. Settings go to the registry through CL_Registry as the strings
 * "true"/"false", and logged-in links append the token loaded from CL_Credential.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using IxtaZa;
using IxtaZa.BrireNo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RadioButton = System.Windows.Forms.RadioButton;

namespace IxtaZa
{
    public partial class Form5 : System.Windows.Forms.Form
    {
        #region ĐƯỜNG MÉP & TAM GIÁC & LƯỚI Ô VUÔNG
        /// <summary>
        /// Computes cut/fill for design surfaces against a natural surface the user picks in
        /// Form10. First it reads the stored tree records and collects the natural surface's
        /// triangle faces. It sums the area of boundary polylines and enforces the Free-plan limit.
        /// Then, for each selected design surface, it interpolates grid-node elevations, computes
        /// cell volumes and appends two result records under that surface. Any early return leaves
        /// the transaction uncommitted, so nothing from this run is saved.
        /// </summary>
        private void tínhKLĐàoĐắpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When the usage check fails, the handler exits before the document is locked or any
            // transaction is opened.
            if (!KiemTraQuyenSuDung()) return;
            // Disposing this scope hands control back to the form after the drawing work,
            // including every early return below.
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Utils.SetFocusToDwgView();
                // A lock is needed because the database is modified from a form handler rather
                // than from inside a command.
                using (doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {

                        //------------------------ PHẦN INPUT -------------------------
                        List<string> tenBeMatTuNhien = new List<string>();
                        TreeNode selectedNode = treeView1.SelectedNode;

                        // Only top-level nodes are scanned, and only the direct children of the
                        // node named NodeId_GocTuNhien supply the choices shown in the dialog.
                        foreach (TreeNode node in treeView1.Nodes)
                        {
                            if (node.Name == NodeId_GocTuNhien)
                            {
                                foreach (TreeNode subNode in node.Nodes)
                                {
                                    tenBeMatTuNhien.Add(subNode.Text);
                                }
                            }
                        }

                        // The dialog's BMTN is the chosen natural surface name and LamTron is the
                        // rounding option passed to the volume calculation.
                        Form10 form10 = new Form10(tenBeMatTuNhien);
                        // ------------ XỬ LÝ DIALOG ------------------
                        if (form10.ShowDialog() != DialogResult.OK) return;

                        //------------------------ PHẦN XỬ LÝ -------------------------
                        List<Face> faces = new List<Face>();
                        // This one list is both the lookup source here and the collection that
                        // receives the new result records before it is saved back.
                        var listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                        // Stays empty until the record whose Text equals the chosen name is
                        // reached. A triangle record therefore matches only when it comes after
                        // its surface record in the stored order.
                        string NodeId_BMTN = "";
                        // Running total of every DUONGBAO polyline area, used only for the plan
                        // limit below.
                        double Dientichbaotho = 0;

                        foreach (TreeNodeData nodeData in listTreeNodesData)
                        {
                            // Tìm node bề mặt tự nhiên
                            if (nodeData.Text == form10.BMTN)
                            {
                                NodeId_BMTN = nodeData.NodeId;
                            }

                            // Lấy các mặt tam giác của bề mặt tự nhiên
                            if (nodeData.ParentId == NodeId_BMTN)
                            {
                                if (nodeData.NodeType == "TAMGIAC")
                                {
                                    foreach (string handle in nodeData.EntityHandles)
                                    {
                                        ObjectId obid = Functions.ConvertHandleToObjectId(db, handle);
                                        Face face = tr.GetObject(obid, OpenMode.ForRead) as Face;
                                        faces.Add(face);
                                    }
                                }
                            }
                            // This test does not depend on NodeId_BMTN, so boundary polylines
                            // under any surface in the stored list add to the total.
                            if (nodeData.NodeType == "DUONGBAO")
                            {
                                foreach (string handle in nodeData.EntityHandles)
                                {
                                    ObjectId obid = Functions.ConvertHandleToObjectId(db, handle);
                                    Polyline pline = tr.GetObject(obid, OpenMode.ForRead) as Polyline;
                                    // Entities that are not Polylines are skipped. Example:
                                    // boundaries of 1800 and 1500 give 3300, which exceeds 3000
                                    // and blocks a Free account.
                                    if (pline != null) Dientichbaotho += pline.Area;
                                }

                            }
                        }

                        // LICENSE
                        if (SYVENIX_Session.AccessTokenJson["loai_thue_bao"].ToString() == "Free" && Dientichbaotho > 3000)
                        {
                            // The limit is compared against Polyline.Area in drawing units, while
                            // the message speaks of square metres.
                            MessageBox.Show("Gói Free chỉ hỗ trợ san nền với tổng diện tích không vượt quá 3.000 m².\n\n" +
                                "Bạn có thể thử lại với lô đất có diện tích nhỏ hơn hoặc nâng cấp lên gói Standard/Pro để san nền không giới hạn diện tích.", "Vượt giới hạn gói Free",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            // Shows the account tab so the user sees the plan details; the
                            // following return abandons the transaction without changes.
                            tabControl1.SelectedTab = tabPage4;
                            return;
                        }


                        // Tìm thấy -> Lấy thông tin mặt tam giac-
                        List<TamGiac> LuoiTamGiac = Functions_SN.Get_info_LuoiTamGiacByFace(faces);

                        // ======= TÌM NODE ĐANG ĐƯỢC CHỌN TRONG TREE ==========
                        TreeNodeData selectedData = selectedNode.Tag as TreeNodeData;
                        // Design surfaces to process. A BE_MAT_THIET_KE_ROOT node contributes all
                        // its BE_MAT_THIET_KE children, and a single BE_MAT_THIET_KE node
                        // contributes itself. Any other node type leaves the list empty, so the
                        // loop does nothing and the commit writes no changes.
                        var selectedNodes = new List<TreeNode>();

                        if (selectedData.NodeType == "BE_MAT_THIET_KE_ROOT")
                        {
                            foreach (TreeNode child in selectedNode.Nodes)
                            {
                                var childData = child.Tag as TreeNodeData;
                                if (childData.NodeType == "BE_MAT_THIET_KE")
                                    selectedNodes.Add(child);
                            }
                        }
                        else if (selectedData.NodeType == "BE_MAT_THIET_KE")
                        {
                            selectedNodes.Add(selectedNode);
                        }

                        // 🔥 DUYỆT TẤT CẢ BỀ MẶT THIẾT KẾ ĐƯỢC CHỌN
                        foreach (TreeNode tn in selectedNodes)
                        {
                            // The result records use this NodeId as their ParentId, and the
                            // surface text is passed to both calculation steps.
                            TreeNodeData nodeData = tn.Tag as TreeNodeData;
                            string tenBeMat = tn.Text;

                            List<Face> faces_Thietke = new List<Face>();
                            List<ObjectId> OvuongObIds = new List<ObjectId>();

                            // Tìm thấy -> Lấy thông tin mặt tam giac- LuoiOVuong
                            foreach (TreeNode node2 in tn.Nodes)
                            {
                                var nodeData2 = node2.Tag as TreeNodeData;
                                // Triangle faces come from the surface's TAMGIAC child nodes and
                                // define the design elevation mesh.
                                if (nodeData2.NodeType == "TAMGIAC")
                                {
                                    foreach (string handle in nodeData2.EntityHandles)
                                    {
                                        ObjectId obid = Functions.ConvertHandleToObjectId(db, handle);
                                        Face face = tr.GetObject(obid, OpenMode.ForRead) as Face;
                                        faces_Thietke.Add(face);
                                    }
                                }
                                // Grid cells are collected only as ObjectIds here and are read
                                // into DaGiac polygons inside the same transaction.
                                if (nodeData2.NodeType == "OVUONG")
                                {
                                    foreach (string handle in nodeData2.EntityHandles)
                                    {
                                        ObjectId obid = Functions.ConvertHandleToObjectId(db, handle);
                                        OvuongObIds.Add(obid);
                                    }
                                }

                            }

                            List<DaGiac> LuoiOVuong = Functions_SN.Get_info_LuoiOVuongById(tr, OvuongObIds);
                            List<TamGiac> LuoiTamGiac_Thietke = Functions_SN.Get_info_LuoiTamGiacByFace(faces_Thietke);

                            // These checks run inside the loop, so a missing mesh on a later
                            // surface also discards results already built for earlier surfaces,
                            // because the transaction is never committed.
                            if (LuoiTamGiac.Count == 0)
                            {
                                MessageBox.Show("Không tìm thấy lưới tam giác bề mặt tự nhiên. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }

                            if (LuoiTamGiac_Thietke.Count == 0)
                            {
                                MessageBox.Show("Không tìm thấy lưới tam giác bề mặt thiết kế. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }

                            if (LuoiOVuong.Count == 0)
                            {
                                MessageBox.Show("Không tìm thấy lưới ô vuông. \nVui lòng kiểm tra lại.", "Thiếu bề mặt tự nhiên", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }

                            // Both maps are created fresh for each design surface. The
                            // interpolation step fills them, and the volume step reads them
                            // through the same "x,y" keys, so these two calls must stay in this
                            // order.
                            Dictionary<string, double> dictZ_TN = new Dictionary<string, double>(); // Key: "x,y", Value: cao độ tự nhiên
                            Dictionary<string, double> dictZ_TK = new Dictionary<string, double>(); // Key: "x,y", Value: cao độ thiết kế

                            // Returns the handles of the node entities it produced; their count is
                            // shown in the NODE_DATA record's text.
                            HashSet<string> handlesNut = Functions_SN.NoiSuyCaoDoNode_ToanBoLuoiOvuong(tr, db, ed, LuoiOVuong, LuoiTamGiac, LuoiTamGiac_Thietke, dictZ_TN, dictZ_TK, tenBeMat);
                            // Returns the handles of the per-cell entities, with values rounded
                            // according to the dialog's LamTron choice.
                            HashSet<string> handlesO = Functions_SN.TinhKhoiLuongCellToanBoLuoi(tr, db, ed, LuoiOVuong, dictZ_TN, dictZ_TK, form10.LamTron, tenBeMat);

                            // Lưu dữ liệu vào tree view
                            TreeNodeData celldata = new TreeNodeData();
                            // The text carries the handle count, for example "(120)" when 120 cell
                            // entities were produced.
                            celldata.Text = $"Dữ liệu ô ({handlesO.Count})";
                            celldata.ParentId = nodeData.NodeId;
                            // Format "N" gives 32 hex digits without hyphens, which keeps ids
                            // unique across repeated runs on the same surface.
                            celldata.NodeId = Guid.NewGuid().ToString("N");
                            celldata.NodeType = "CELL_DATA";
                            // Both new records get the child count taken before either is added to
                            // the tree, so they share the same Order value.
                            celldata.Order = tn.Nodes.Count;
                            celldata.EntityHandles = handlesO;
                            // The record is appended to the flat list, and the parent link is kept
                            // only through ParentId.
                            listTreeNodesData.Add(celldata);


                            TreeNodeData nutdata = new TreeNodeData();
                            nutdata.Text = $"Dữ liệu Nút ({handlesNut.Count})";
                            nutdata.ParentId = nodeData.NodeId;
                            nutdata.NodeId = Guid.NewGuid().ToString("N");
                            nutdata.NodeType = "NODE_DATA";
                            nutdata.Order = tn.Nodes.Count;
                            nutdata.EntityHandles = handlesNut;
                            listTreeNodesData.Add(nutdata);
                            // The full list is saved after each surface. Because the list keeps
                            // growing, each later save also includes records added for earlier
                            // surfaces.
                            Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                            XayLaiTreeView();
                        }
                        // A single commit covers every surface processed in the loop.
                        tr.Commit();
                    }
                }
            }
            // Regen runs after the lock and transaction are released, so the redraw shows the
            // committed entities.
            ed.Regen();
        }
        #endregion

        #region TREE VIEW
        /// <summary>
        /// Hides the drawing entities of the selected tree node and stores IsHidden = true on its
        /// record, so the hidden state is saved with the drawing.
        /// </summary>
        private void ảnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        //------------------------ PHẦN INPUT -------------------------
                        TreeNode selectedNode = treeView1.SelectedNode;
                        // The selected node's Tag holds the TreeNodeData whose NodeId identifies
                        // the stored record or records to change.
                        TreeNodeData nodeData = selectedNode.Tag as TreeNodeData;
                        var listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                        // The loop runs backward like the erase handler. Nothing is removed here,
                        // so the direction does not change the result.
                        for (int i = listTreeNodesData.Count - 1; i >= 0; i--)
                        {
                            if (listTreeNodesData[i].NodeId == nodeData.NodeId)
                            {
                                if (listTreeNodesData[i].EntityHandles.Count > 0)
                                {
                                    foreach (string handle in listTreeNodesData[i].EntityHandles)
                                    {
                                        ObjectId id = Functions.ConvertHandleToObjectId(db, handle);

                                        // Handles that no longer resolve to a live object are
                                        // skipped, so stale records do not stop the rest from
                                        // being hidden.
                                        if (id.IsNull || !id.IsValid)
                                        {
                                            // Handle không còn trong bản vẽ – có thể log hoặc bỏ qua
                                            continue;
                                        }

                                        // Opened for write because Visible is changed; objects
                                        // that are not Entities, and erased ones, are left alone.
                                        Entity ent_temp = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                                        if (ent_temp != null && !ent_temp.IsErased)
                                        {
                                            ent_temp.Visible = false;
                                        }
                                    }
                                }
                                // Set even when the record has no handles, so the flag follows the
                                // user's action rather than the entity count.
                                listTreeNodesData[i].IsHidden = true;
                            }
                        }
                        // The red colour is set on the current node before the tree is rebuilt
                        // from the saved records.
                        selectedNode.ForeColor = System.Drawing.Color.Red;


                        // The whole list is saved, not just the changed record, because the store
                        // holds one combined list.
                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                        XayLaiTreeView();
                        tr.Commit();
                    }
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Reverse of the hide handler: makes the selected node's entities visible again and stores
        /// IsHidden = false.
        /// </summary>
        private void hiệnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        //------------------------ PHẦN INPUT -------------------------
                        var selectedNode = treeView1.SelectedNode;
                        TreeNodeData nodeData = selectedNode.Tag as TreeNodeData;
                        var listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                        for (int i = listTreeNodesData.Count - 1; i >= 0; i--)
                        {
                            if (listTreeNodesData[i].NodeId == nodeData.NodeId)
                            {
                                if (listTreeNodesData[i].EntityHandles.Count > 0)
                                {
                                    foreach (string handle in listTreeNodesData[i].EntityHandles)
                                    {
                                        ObjectId id = Functions.ConvertHandleToObjectId(db, handle);

                                        // Handles that no longer resolve are skipped, as in the
                                        // hide handler.
                                        if (id.IsNull || !id.IsValid)
                                        {
                                            // Handle không còn trong bản vẽ – có thể log hoặc bỏ qua
                                            continue;
                                        }

                                        // Write access is needed to set Visible, and erased
                                        // entities are not touched.
                                        Entity ent_temp = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                                        if (ent_temp != null && !ent_temp.IsErased)
                                        {
                                            ent_temp.Visible = true;
                                        }
                                    }
                                }
                                // The flag is cleared even when no entity was found, which keeps
                                // the stored state in line with the command.
                                listTreeNodesData[i].IsHidden = false;
                            }
                        }


                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                        XayLaiTreeView();
                        tr.Commit();
                    }
                }
            }
            ed.Regen();
        }
        #endregion
        #region CẤU HÌNH
        /// <summary>
        /// Reloads form data through RefreshData when the combo selection changes. No user
        /// interaction scope is used because nothing is picked in the drawing.
        /// </summary>
        private void comboBox7_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    RefreshData(tr);
                    tr.Commit();
                }
            }
        }

        #endregion

        #region TAB PHẦN MỀM KHÁC
        /// <summary>
        /// With UseShellExecute, the system's default browser opens the registration page.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/dang-ky/") { UseShellExecute = true });

        }

        #endregion

        #region ADMIN XỬ LÝ TRÊN FORM CÁ NHÂN
        /// <summary>
        /// Diagnostic command that lets the user pick a single-line text entity and prints its
        /// placement properties to the command line. It also marks Position as "1" and
        /// AlignmentPoint as "2" through CL_Ve.Point3D_STT, so the two points can be compared on
        /// screen.
        /// </summary>
        private void button32_Click(object sender, EventArgs e)
        {
            // These locals shadow the form's doc, db and ed fields and always take the currently
            // active document.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            try
            {
                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo =
                    new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nChọn DBText/Attribute cần test: ");

                // The reject message has to be set before AddAllowedClass, because AddAllowedClass
                // refuses to filter without one.
                peo.SetRejectMessage("\nĐối tượng phải là DBText hoặc Attribute.");
                peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.DBText), true);
                Autodesk.AutoCAD.EditorInput.PromptEntityResult per = ed.GetEntity(peo);

                // Cancel or Escape ends the test before any transaction is opened.
                if (per.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    return;

                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.DatabaseServices.DBText txt =
                        tr.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                        as Autodesk.AutoCAD.DatabaseServices.DBText;

                    // A null result ends the test, and disposing the uncommitted transaction
                    // leaves the drawing unchanged.
                    if (txt == null) return;


                    ed.WriteMessage("\n========== DBTEXT TEST ==========");
                    ed.WriteMessage("\nTextString = " + txt.TextString);
                    ed.WriteMessage("\nPosition = " + txt.Position.ToString());
                    CL_Ve.Point3D_STT(txt.Position, "1");
                    ed.WriteMessage("\nAlignmentPoint = " + txt.AlignmentPoint.ToString());
                    CL_Ve.Point3D_STT(txt.AlignmentPoint, "2");
                    ed.WriteMessage("\nHorizontalMode = " + txt.HorizontalMode.ToString());
                    ed.WriteMessage("\nVerticalMode = " + txt.VerticalMode.ToString());
                    ed.WriteMessage("\nHeight = " + txt.Height.ToString());
                    ed.WriteMessage("\nWidthFactor = " + txt.WidthFactor.ToString());
                    ed.WriteMessage("\nRotation = " + txt.Rotation.ToString());
                    ed.WriteMessage("\nOblique = " + txt.Oblique.ToString());
                    ed.WriteMessage("\nNormal = " + txt.Normal.ToString());
                    // For non-default alignments, text placement follows AlignmentPoint rather
                    // than Position, which is why both markers are drawn.
                    ed.WriteMessage("\nIsDefaultAlignment = " + txt.IsDefaultAlignment.ToString());
                    ed.WriteMessage("\n================================");

                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                // Errors are only written to the command line and not rethrown, so a failure never
                // reaches the form.
                ed.WriteMessage("\nLỗi: " + ex.Message);
            }
        }

        #endregion
        #region TAB THÔNG TIN TÀI KHOẢN
        /// <summary>
        /// Each keystroke writes the current text to the "email" registry value, so the last typed
        /// address is what is kept.
        /// </summary>
        private void textBox5_TextChanged(object sender, EventArgs e)
        {
            CL_Registry.SaveRegistry("email", textBox5.Text);

        }

        /// <summary>
        /// Toggles the password box between masked and plain text. hienMatKhau records the current
        /// mode, and the button caption names the next action.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            // UseSystemPasswordChar takes precedence over PasswordChar, so both branches clear it
            // first for PasswordChar to have any effect.
            if (hienMatKhau)
            {
                // Clear "use-system" option first
                textBox6.UseSystemPasswordChar = false;
                textBox6.PasswordChar = '●';
                hienMatKhau = false;
                button7.Text = "Hiện";
            }
            else
            {
                textBox6.UseSystemPasswordChar = false;
                // '\0' turns masking off and shows the password in plain text.
                textBox6.PasswordChar = '\0';
                hienMatKhau = true;
                button7.Text = "Ẩn";
            }
        }

        /// <summary>
        /// Stores the remember-login choice as the strings "true" or "false" under "nho_dang_nhap".
        /// </summary>
        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox4.Checked)
            {
                CL_Registry.SaveRegistry("nho_dang_nhap", "true");
            }
            else
            {
                CL_Registry.SaveRegistry("nho_dang_nhap", "false");
            }
        }



        /// <summary>
        /// Appends the stored refresh token to the query string so the opened page can identify the
        /// signed-in account.
        /// </summary>
        private void linkLabel6_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/danh-muc/phan-mem-san-nen-brireno/?token=" + CL_Credential.Load("syvenix_refresh_token")) { UseShellExecute = true });
        }

        /// <summary>
        /// Logs out: it ends the account session through CL_TaiKhoan, clears the in-memory session,
        /// turns off remember-login and switches the UI to the signed-out state.
        /// </summary>
        private void button27_Click(object sender, EventArgs e)
        {
            CL_TaiKhoan.DangXuat(SYVENIX_LoginConfig.Config);
            SYVENIX_Session.Clear();
            // If the box was ticked, unticking it also raises checkBox4_CheckedChanged, which
            // saves "false" before the explicit save on the next line.
            checkBox4.Checked = false;
            CL_Registry.SaveRegistry("nho_dang_nhap", "false");
            CapNhatUIChuaDangNhap();

            // After logout, the form switches to the account tab where the user can sign in again.
            tabControl1.SelectedTab = tabPage4;
        }

        /// <summary>
        /// Opens the support chat page in the default browser.
        /// </summary>
        private void linkLabel5_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://zalo.me/1000000000000000001") { UseShellExecute = true });
        }

        /// <summary>
        /// Only switches tabs; no account data is reloaded here.
        /// </summary>
        private void thôngTinTàiKhoảnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage4;
        }
        #endregion

        #region TAB TRỢ GIÚP
        /// <summary>
        /// Opens the related product's page, carrying the stored refresh token in the query string.
        /// </summary>
        private void ixtaZaPhầnMềmPhânLớpĐắpNềnĐườngToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/danh-muc/phan-mem-phan-lop-ixtaza/?token=" + CL_Credential.Load("syvenix_refresh_token")) { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the same product page as linkLabel6, also with the refresh token appended.
        /// </summary>
        private void nângCấpBảnQuyềnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/danh-muc/phan-mem-san-nen-brireno/?token=" + CL_Credential.Load("syvenix_refresh_token")) { UseShellExecute = true });
        }

        /// <summary>
        /// Reuses the logout button's handler so both entry points follow the same steps.
        /// </summary>
        private void đăngXuấtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            button27_Click(button27, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the affiliate page with the refresh token appended.
        /// </summary>
        private void afiliateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/affiliate//?token=" + CL_Credential.Load("syvenix_refresh_token")) { UseShellExecute = true });
        }
        /// <summary>
        /// Opens a second chat contact in the default browser.
        /// </summary>
        private void linkLabel23_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://zalo.me/0000000000") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the vendor home page.
        /// </summary>
        private void linkLabel7_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the product documentation.
        /// </summary>
        private void linkLabel8_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/docs/brireno") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the vendor's TikTok video channel.
        /// </summary>
        private void button82_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.tiktok.com/@example_account") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the vendor's YouTube channel.
        /// </summary>
        private void button83_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the vendor's Facebook profile.
        /// </summary>
        private void button84_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.facebook.com/profile.php?id=10000000000000") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the feedback page.
        /// </summary>
        private void linkLabel15_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/gop-y/") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the update history page, the same target as the menu item below.
        /// </summary>
        private void linkLabel19_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/lich-su-cap-nhat-brireno/") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the documentation from the help menu.
        /// </summary>
        private void hướngDẫnSửDụngToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/docs/brireno/") { UseShellExecute = true });
        }

        /// <summary>
        /// Switches to the support tab instead of opening a page.
        /// </summary>
        private void liênHệHỗTrợToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabPage5;
        }

        /// <summary>
        /// Same target as linkLabel19, reached from the help menu.
        /// </summary>
        private void lịchSửCậpNhậtPhiênBảnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/lich-su-cap-nhat-brireno/") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the product page without a token, unlike the account-tab link.
        /// </summary>
        private void giớiThiệuBrireNoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/danh-muc/phan-mem-san-nen-brireno/") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the vendor's about page.
        /// </summary>
        private void giớiThiệuValmeNixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/gioi-thieu/") { UseShellExecute = true });
        }
        /// <summary>
        /// Opens the documentation section on registration.
        /// </summary>
        private void linkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/docs/brireno/#dang-ky") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the affiliate page without a token.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/affiliate/") { UseShellExecute = true });

        }

        /// <summary>
        /// Opens the documentation section on buying a licence.
        /// </summary>
        private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://vendor.example/docs/brireno/#mua-ban-quyen") { UseShellExecute = true });

        }
        #endregion
        #region KHỞI ĐỘNG AUTOCAD
        /// <summary>
        /// Registers or unregisters loading at startup for every installed CAD version and records
        /// the choice under "KhoiDongCungAutocad". The menu item below performs the same two steps.
        /// </summary>
        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox5.Checked)
            {
                CL_Registry.DangKyKhoiDongChoMoiPhienBanCad();
                CL_Registry.SaveRegistry("KhoiDongCungAutocad", "true");
            }
            else
            {
                CL_Registry.HuyDangKyChoMoiPhienBanCad();
                CL_Registry.SaveRegistry("KhoiDongCungAutocad", "false");
            }
        }
        #endregion

        #region CLICK CHUỘT PHẢI
        // =============================================
        // TREE VIEW - Click phải
        // =============================================
        private void chọnTrênBảnVẽToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Puts the selected node's live entities into the editor's implied selection so they
            // show as selected in the drawing. The stored list is written back unchanged apart
            // from what XayLaiTreeView does.
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        //------------------------ PHẦN INPUT -------------------------
                        TreeNode selectedNode = treeView1.SelectedNode;
                        TreeNodeData nodeData = selectedNode.Tag as TreeNodeData;
                        var listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                        for (int i = listTreeNodesData.Count - 1; i >= 0; i--)
                        {
                            if (listTreeNodesData[i].NodeId == nodeData.NodeId)
                            {
                                if (listTreeNodesData[i].EntityHandles.Count > 0)
                                {
                                    List<ObjectId> listObjectIds = new List<ObjectId>();
                                    foreach (string handle in listTreeNodesData[i].EntityHandles)
                                    {
                                        ObjectId id = Functions.ConvertHandleToObjectId(db, handle);

                                        // Stale handles are skipped so that only resolvable ids
                                        // reach the selection.
                                        if (id.IsNull || !id.IsValid)
                                        {
                                            // Handle không còn trong bản vẽ – có thể log hoặc bỏ qua
                                            continue;
                                        }
                                        Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                                        // Erased or non-Entity objects are left out of the
                                        // selection array.
                                        if (ent != null && !ent.IsErased)
                                        {
                                            listObjectIds.Add(id);
                                        }
                                    }
                                    // Called once per matching record, so if several records share
                                    // the NodeId, the last call decides the selection.
                                    ed.SetImpliedSelection(listObjectIds.ToArray());
                                }
                            }
                        }
                        selectedNode.ForeColor = System.Drawing.Color.Red;


                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                        XayLaiTreeView();
                        tr.Commit();
                    }
                }
            }
            ed.Regen();
        }

        /// <summary>
        /// Lets the user pick polylines and adds them to the tree as "Lỗ thủng " nodes.
        /// acceptDxfTypes restricts ThemDoiTuongVaoTreeView to the "Polyline" type.
        /// </summary>
        private void thêmĐườngLỗThủngLướiÔVuôngToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        List<string> acceptDxfTypes = new List<string> { "Polyline" };
                        ThemDoiTuongVaoTreeView(tr, db, ed, treeView1, "Lỗ thủng ", acceptDxfTypes);
                        XayLaiTreeView();
                        tr.Commit();
                    }
                }
            }
            ed.Regen();
        }
        #endregion

        #region XÓA TRÊN BẢN VẼ
        /// <summary>
        /// Erases the selected node's entities and removes its record from the stored list. Only
        /// records with exactly that NodeId are removed; records that name it as ParentId are left
        /// in place.
        /// </summary>
        private void xóaKhỏiBảnVẽToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    //------------------------ PHẦN INPUT -------------------------
                    TreeNode selectedNode = treeView1.SelectedNode;
                    TreeNodeData nodeData = selectedNode.Tag as TreeNodeData;
                    var listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                    // Iterating backward lets RemoveAt(i) run without skipping the next record.
                    for (int i = listTreeNodesData.Count - 1; i >= 0; i--)
                    {
                        if (listTreeNodesData[i].NodeId == nodeData.NodeId)
                        {
                            if (listTreeNodesData[i].EntityHandles.Count > 0)
                            {
                                foreach (string handle in listTreeNodesData[i].EntityHandles)
                                {
                                    ObjectId id = Functions.ConvertHandleToObjectId(db, handle);

                                    if (id.IsNull || !id.IsValid)
                                    {
                                        // Handle không còn trong bản vẽ – có thể log hoặc bỏ qua
                                        continue;
                                    }
                                    // openErased false; already-erased objects are also checked on
                                    // the next line so that Erase is not called twice.
                                    DBObject objEntity = tr.GetObject(id, OpenMode.ForWrite, false);
                                    if (objEntity != null && !objEntity.IsErased)
                                    {
                                        objEntity.Erase();
                                    }
                                }
                            }
                            // The record is removed even when some of its handles could not be
                            // resolved.
                            listTreeNodesData.RemoveAt(i);
                        }
                    }


                    // Saving before the rebuild means the rebuilt tree no longer shows the removed
                    // node.
                    Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                    XayLaiTreeView();
                    tr.Commit();
                }
            }
            ed.Regen();
        }
        #endregion


        // =============================================
        // MENU STRIP - Click
        // =============================================
        private void khởiĐộngCùngAutocadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Mirrors checkBox5: reads the item's Checked state as it stands when the click is
            // handled, then registers or unregisters startup and saves the flag.
            if (khởiĐộngCùngAutocadToolStripMenuItem.Checked)
            {
                CL_Registry.DangKyKhoiDongChoMoiPhienBanCad();
                CL_Registry.SaveRegistry("KhoiDongCungAutocad", "true");
            }
            else
            {
                CL_Registry.HuyDangKyChoMoiPhienBanCad();
                CL_Registry.SaveRegistry("KhoiDongCungAutocad", "false");
            }
        }

        /// <summary>
        /// Standard form disposal: designer components are released only on an explicit Dispose,
        /// and the base Form then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
