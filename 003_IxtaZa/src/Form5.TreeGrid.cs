/*
 * Lets the user build and grid the design surfaces listed in treeView1, and checks that the
 * current login may use the tool. One handler draws an outline for each selected surface, from
 * slope 3D polylines or from triangle faces. Another handler cuts that outline into a rotated grid
 * of cells, leaving out hole polylines. Both handlers read the tree list stored under
 * "SYVENIX_TreeNode_BeMat", append one node for each surface and write the list back. They do this
 * inside a single locked transaction that commits only after every surface is done. The grid
 * handler finds its outline through the DUONGBAO node that the outline handler created, so the
 * outline must be built first.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using IxtaZa;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.AutoCAD;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
namespace IxtaZa
{
    public partial class Form5: Form
    {
        #region Tạo Lưới
        /// <summary>
        /// Draws one outline for each design surface selected in treeView1 and records it as a
        /// DUONGBAO child node. Selecting the root node processes every BE_MAT_THIET_KE child, and
        /// selecting a surface processes only that surface. Any other node type gives an empty
        /// list, so nothing is drawn, but the transaction still commits and the drawing is
        /// regenerated.
        /// </summary>
        void tạoLướiÔVuôngToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The user-interaction scope lets the drawing work while this form is open, and moving
            // focus to the drawing view makes the new entities and the regen show there.
            using (ed.StartUserInteraction(this))
            {
                Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
                // The document is locked because this runs from a form event rather than from a
                // command, and the transaction below writes entities and dictionary data.
                using (DocumentLock acLckDoc = doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // The layer must exist, with color index 2, before any outline's Layer
                        // property is set to its name further down.
                        Functions.TaoLayerNeuChuaCo(tr, db, "SYVENIX_Layer_BaoLuoiOVuong",2);
                        TreeNode node = treeView1.SelectedNode;
                        // This assumes a node is selected and that its Tag is a TreeNodeData. With
                        // no selection, the next line throws.
                        TreeNodeData data = node.Tag as TreeNodeData;
                        List<TreeNode> listBeMats = new List<TreeNode>();
                        // Tìm bề mặt thiết kế
                        if (data.NodeType == "BE_MAT_THIET_KE_ROOT")
                        {
                            foreach (TreeNode node1 in node.Nodes)
                            {
                                TreeNodeData data1 = node1.Tag as TreeNodeData;
                                if (data1.NodeType == "BE_MAT_THIET_KE")
                                    listBeMats.Add(node1);
                            }
                        }
                        else if (data.NodeType == "BE_MAT_THIET_KE")
                        {
                            listBeMats.Add(node);

                        }
                        foreach (TreeNode node2 in listBeMats)
                        {
                            TreeNodeData data2 = node2.Tag as TreeNodeData;
                            // This is reset per surface but not per child node. Once any slope
                            // polyline child or one triangle child has drawn an outline, every
                            // triangle child of the same surface is skipped.
                            bool isTaoThanhCong = false;
                            Handle handleDuongBao = new Handle();
                            // Làm găng hình polyline trước
                            foreach (TreeNode node_child in node2.Nodes.Cast<TreeNode>().OrderBy(n => (n.Tag as TreeNodeData).NodeType == "TALUY" ? 0 : 1))
                            {
                                TreeNodeData data_child = node_child.Tag as TreeNodeData;
                                // Only TALUY children whose text contains "PL3D" qualify. One flat
                                // outline is drawn for each handle, but handleDuongBao keeps only
                                // the last one.
                                if (data_child.NodeType == "TALUY" && data_child.Text.Contains("PL3D"))
                                {
                                    HashSet<string> polyhandles = data_child.EntityHandles;
                                    // Không có thi thôi, không tạo thành công
                                    foreach (string polyhandle in polyhandles)
                                    {
                                        ObjectId id = Functions.ConvertHandleToObjectId(db, polyhandle);
                                        Polyline3d pl3d = tr.GetObject(id, OpenMode.ForRead) as Polyline3d;
                                        // The 3D polyline is turned into a plain Polyline because
                                        // the grid command later opens the outline as a Polyline
                                        // and builds a region from it.
                                        Polyline pl = Functions_SN.Convert_PL3d_To_PL(tr, pl3d);
                                        pl.Layer = "SYVENIX_Layer_BaoLuoiOVuong";
                                        Functions.DrawEntity(pl, tr, db);
                                        // The handle is read after DrawEntity because a new entity
                                        // has no usable handle until it has been added to the
                                        // database.
                                        handleDuongBao = pl.Handle;
                                        isTaoThanhCong = true;
                                    }

                                }
                                // Chưa có polyline thì làm găng hình tam giác
                                if (!isTaoThanhCong)
                                {
                                    // Fallback path: every face of the triangle child is collected
                                    // and turned into TamGiac data, and LayDuongBaoTuLuoiTamGiac
                                    // builds their outer outline on the outline layer.
                                    if (data_child.NodeType == "TAMGIAC" && data_child.Text.Contains("Tam giác"))
                                    {
                                        HashSet<string> facehandles = data_child.EntityHandles;
                                        List<Face> faces = new List<Face>();
                                        // Không có thì thôi, không tạo thành công
                                        foreach(string facehandle in facehandles)
                                        {
                                            ObjectId id = Functions.ConvertHandleToObjectId(db, facehandle);
                                            Face face = tr.GetObject(id, OpenMode.ForRead) as Face;
                                            faces.Add(face);
                                        }    
                                        // Lấy thông tin bề mặt
                                        List<TamGiac> tamGiacs = Functions_SN.Get_info_LuoiTamGiacByFace(faces);
                                        // Lấy đường bao của tam giác
                                        Polyline duongBao = Functions_SN.LayDuongBaoTuLuoiTamGiac(tamGiacs, "SYVENIX_Layer_BaoLuoiOVuong");
                                        Functions.DrawEntity(duongBao, tr, db);
                                        handleDuongBao = duongBao.Handle;
                                        isTaoThanhCong = true;
                                        // Tên bề mặt
                                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt<string>(tr, duongBao.Id, node2.Text, "SYVENIX_TenLoDat");
                                    }
                                }
                            }
                            // Đọc dữ liệu node tổng 
                            List<TreeNodeData> listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                            // Thêm dữ liệu

                            TreeNodeData newData = new TreeNodeData();
                            // The full tree list is read again for each surface and written back
                            // with one more entry, so entries added for earlier surfaces in the
                            // same click are kept.
                            newData.Text = "Bao lưới ô vuông (1)";
                            newData.ParentId = data2.NodeId;
                            newData.NodeId = Guid.NewGuid().ToString("N");
                            // Using the current child count as Order places the new node after the
                            // surface's existing children.
                            newData.Order = node2.Nodes.Count;
                            newData.NodeType = "DUONGBAO";
                            // If neither path drew anything, handleDuongBao still holds the
                            // default new Handle(), and that is the value stored here.
                            newData.EntityHandles.Add(handleDuongBao.ToString());
                            listTreeNodesData.Add(newData);
                            
                            Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong<List<TreeNodeData>>(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                            // XayLaiTreeView runs once per surface, while the transaction is still
                            // open.
                            XayLaiTreeView();
                        }

                        // Nothing is saved until this commit. An exception before this point
                        // disposes the transaction without committing, which aborts every change
                        // made in it.
                        tr.Commit();
                    }
                }



            }
            // Regen runs after the lock and the transaction are released, so the committed
            // outlines are shown.
            ed.Regen();
        }
        /// <summary>
        /// Asks Form9 for the cell spacing along X and Y and a rotation angle in degrees. It then
        /// cuts each selected surface's outline into a grid rotated by that angle, subtracts the
        /// holes, draws the pieces and records them as an OVUONG node.
        /// </summary>
        void tạoLướiÔVuôngToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            IxtaZa.BrireNo.Form9 form = new IxtaZa.BrireNo.Form9();
            // Any result other than OK disposes the dialog and leaves the drawing untouched.
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                form.Dispose();
                return;
            }

            // The three values are copied out before the dialog is disposed.
            double Khoangcach_X = form.KC_X;
            double Khoangcach_Y = form.KC_Y;
            double Goc_xoay = form.Goc_Xoay;
            form.Dispose();
            using (DocumentLock acLckDoc = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The same selection rule as the outline command applies: the root node
                    // expands to its surface children, and a single surface is used as is.
                    TreeNode node = treeView1.SelectedNode;
                    TreeNodeData data = node.Tag as TreeNodeData;
                    List<TreeNode> listBeMats = new List<TreeNode>();
                    // Tìm bề mặt thiết kế
                    if (data.NodeType == "BE_MAT_THIET_KE_ROOT")
                    {
                        foreach (TreeNode node1 in node.Nodes)
                        {
                            TreeNodeData data1 = node1.Tag as TreeNodeData;
                            if (data1.NodeType == "BE_MAT_THIET_KE")
                                listBeMats.Add(node1);
                        }
                    }
                    else if (data.NodeType == "BE_MAT_THIET_KE")
                    {
                        listBeMats.Add(node);

                    }
                    foreach (TreeNode node2 in listBeMats)
                    {
                        TreeNodeData data2 = node2.Tag as TreeNodeData;

                        // Chứa các o vuông đã chia
                        HashSet<string> o_vuong = new HashSet<string>();
                        // Chứa các lỗ thủng
                        List<Polyline> loThungList = new List<Polyline>();
                        // Chứa đối tượng cần tạo ô vuông 
                        List<Polyline> duongBaoList = new List<Polyline>();

                        // Tạo Layer
                        Functions.TaoLayerNeuChuaCo(tr, db, "SYVENIX_Layer_LuoiOvuong", 7);
                        // Lưu trữ CS
                        Matrix3d savedUcs = ed.CurrentUserCoordinateSystem;


                        // Lưu trữ góc xoay
                        Matrix3d matrix_Quay = Matrix3d.Identity;
                        bool hasRotation = false;
                        // Phục vụ quay
                        Extents3d? extents3D = null;
                        ObjectId id_duongbao_matbang = ObjectId.Null;
                        // Duyệt những dữ liệu đã chọn
                        foreach (TreeNode node3 in node2.Nodes)
                        {
                            TreeNodeData data3 = node3.Tag as TreeNodeData;
                            // Tìm đường bao
                            if (data3.NodeType == "DUONGBAO")
                            {
                                // Only the first handle of a DUONGBAO node is used. If the surface
                                // has several DUONGBAO children, a later one overwrites the id, so
                                // the last one in child order wins.
                                foreach (string handle_poly in data3.EntityHandles)
                                {
                                    
                                    id_duongbao_matbang = Functions.ConvertHandleToObjectId(db, handle_poly);

                                    break;
                                }
                            }

                            // Hole children are found by NodeType "Lỗ thủng Polyline". Each of
                            // their handles is opened as a Polyline and kept for the whole cell
                            // loop.
                            if (data3.NodeType == "Lỗ thủng Polyline")
                            {
                                foreach (string handle_poly in data3.EntityHandles)
                                {
                                    ObjectId id = Functions.ConvertHandleToObjectId(db, handle_poly);
                                    Polyline po = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                                    loThungList.Add(po);
                                }
                            }
                        }
                                // Tìm đường bao dựa trên handle

                                Polyline po_boundary = null;
                        // Without an outline, a message goes to the command line and no extents
                        // are computed, so no cells are drawn. An OVUONG entry with a count of 0
                        // is still saved further down.
                        if (!id_duongbao_matbang.IsNull)
                        {
                            po_boundary = tr.GetObject(id_duongbao_matbang, OpenMode.ForRead) as Polyline;
                            if (po_boundary != null)
                                duongBaoList.Add(po_boundary);

                        }
                        else
                        {
                            ed.WriteMessage($"\n Đường bao = null {id_duongbao_matbang}");
                        }

                        

                        //// Tìm đường bao phù hợp với góc cạnh lần đầu tiên
                        if (!hasRotation && po_boundary != null)
                        {
                            // Degrees are converted to radians, for example 30° × π/180 ≈ 0.5236
                            // rad. The grid then turns about the Z axis around the outline's first
                            // vertex.
                            double gocXoayRad = Goc_xoay * (Math.PI / 180.0);
                            Point3d startPoint = po_boundary.GetPoint3dAt(0);
                            matrix_Quay = Matrix3d.Rotation(gocXoayRad, Vector3d.ZAxis, startPoint);

                            hasRotation = true;
                        }
                        // The clone is turned back by the inverse rotation, so its axis-aligned
                        // extents fit the rotated outline. The clone is disposed when the using
                        // block ends and is never added to the drawing.
                        using (Polyline po_clone = po_boundary?.Clone() as Polyline)
                        {
                            if (po_clone != null)
                            {
                                // Đưa đường bao về điểm origin
                                po_clone.TransformBy(matrix_Quay.Inverse());
                                // The extents of the turned-back clone supply the grid origin
                                // (minPoint) and the width and height that are covered.
                                Extents3d cloneExtents = po_clone.GeometricExtents;
                                if (!extents3D.HasValue)
                                    extents3D = cloneExtents;
                                else
                                {
                                    Extents3d temp_ext3d = extents3D.Value;
                                    temp_ext3d.AddExtents(cloneExtents);
                                    extents3D = temp_ext3d;
                                }
                            }
                        }

                        if (extents3D.HasValue)
                        {
                            Point3d minPoint = extents3D.Value.MinPoint;
                            Point3d maxPoint = extents3D.Value.MaxPoint;

                            double boundaryWidth = Math.Abs(maxPoint.X - minPoint.X);
                            double boundaryHeight = Math.Abs(maxPoint.Y - minPoint.Y);
                            // The column count rounds up so the last partial strip is covered. For
                            // a width of 25 and a spacing of 10, Ceiling(2.5) = 3.
                            int countX = (int) Math.Ceiling(boundaryWidth / Khoangcach_X);
                            int countY = (int)Math.Ceiling(boundaryHeight / Khoangcach_Y);
                            // total is used only for progress. The loops can run past countX ×
                            // countY cells, so count may exceed total, and the percentage is
                            // capped at 100 below.
                            int total = countX * countY;
                            int count = 0;
                            int old_percent = 0;
                            double offsetY = 0;
                            var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            // Tạo theo chế độ UCS_origin và quay theo đường bao
                            for (int y = 0; y < countY + 1; y++)
                            {
                                double offsetX = 0;
                                // The loop bound allows countX + 1 columns, but the row stops
                                // early once offsetX exceeds the width. For a width of 25 and a
                                // spacing of 10, the offsets are 0, 10 and 20, and then 30 > 25
                                // ends the row. For a width of exactly 20, a column starting on
                                // the right edge at 20 is also tried.
                                for (int x = 0; x < countX + 1; x++)
                                {
                                    // vẽ từ điểm trái dưới hình chữ nhật giới hạn của ban đầu
                                    Point3d og1 = new Point3d(minPoint.X + offsetX, minPoint.Y + offsetY, minPoint.Z);
                                    // In the turned-back frame the corners run lower-left,
                                    // upper-left, upper-right, lower-right. Each cell is one
                                    // spacing wide and one spacing high, starting at minPoint plus
                                    // the offsets.
                                    Point3d og2 = new Point3d(minPoint.X + offsetX, minPoint.Y + offsetY + Khoangcach_Y, minPoint.Z);
                                    Point3d og3 = new Point3d(minPoint.X + Khoangcach_X + offsetX, minPoint.Y + offsetY + Khoangcach_Y, minPoint.Z);
                                    Point3d og4 = new Point3d(minPoint.X + Khoangcach_X + offsetX, minPoint.Y + offsetY, minPoint.Z);
                                    // Chuyển toạ độ theo góc xoay của đường bao
                                    Point3d target_point1 = og1.TransformBy(matrix_Quay);
                                    // Applying matrix_Quay to each corner turns the cell back into
                                    // the outline's real orientation, so cells line up with the
                                    // rotated outline.
                                    Point3d target_point2 = og2.TransformBy(matrix_Quay);
                                    Point3d target_point3 = og3.TransformBy(matrix_Quay);
                                    Point3d target_point4 = og4.TransformBy(matrix_Quay);

                                    List<Point3d> points = new List<Point3d>
                    {
                        target_point1,
                        target_point2,
                        target_point3,
                        target_point4
                    };

                                    // localPolyline is disposed after the outline loop. The pieces
                                    // that reach the drawing are clones of it or polylines
                                    // converted from regions.
                                    Polyline localPolyline = CL_Ve.PL_AO(points, true);

                                    if (localPolyline != null)
                                    {
                                        // Tạo region
                                        Region region = Functions.ConvertPolylineToRegion(localPolyline);
                                        // If the cell cannot become a region, the cell is skipped
                                        // but is still counted for progress.
                                        if(region != null)
                                        {

                                            try
                                            {
                                                if (duongBaoList.Count > 0)
                                                {
                                                    foreach (Polyline poly in duongBaoList)
                                                    {
                                                        if (poly == null) continue;
                                                        // An open outline is closed in the drawing itself,
                                                        // by briefly opening it for write, because a region
                                                        // needs a closed curve. The change is saved at
                                                        // commit.
                                                        if (!poly.Closed)
                                                        {
                                                            poly.UpgradeOpen();
                                                            poly.Closed = true;
                                                            poly.DowngradeOpen();

                                                        }
                                                        
                                                        // vùng giao nhau

                                                        Region region_giao = null;
                                                        // Chuyển polyline sang region
                                                        Region region_poly = Functions.ConvertPolylineToRegion(poly);

                                                        // A fresh outline region is built for every cell,
                                                        // and so are the hole regions inside it.
                                                        if (region_poly != null)
                                                        {
                                                            try
                                                            {
                                                                List<Region> subBoundary = new List<Region>();
                                                                if (loThungList.Count > 0)
                                                                {


                                                                    foreach (Polyline po_sub in loThungList)
                                                                    {
                                                                        // Each hole is moved to the outline's elevation so
                                                                        // both regions lie in the same plane before
                                                                        // subtraction. This edits the hole entity itself.
                                                                        if (po_sub.Elevation != poly.Elevation)
                                                                        {
                                                                            po_sub.UpgradeOpen();
                                                                            po_sub.Elevation = poly.Elevation;
                                                                            po_sub.DowngradeOpen();
                                                                        }

                                                                        if (!po_sub.Closed)
                                                                        {
                                                                            po_sub.UpgradeOpen();
                                                                            po_sub.Closed = true;
                                                                            po_sub.DowngradeOpen();

                                                                        }
                                                                        Region region_poly_sub = Functions.ConvertPolylineToRegion(po_sub);

                                                                        if (region_poly_sub != null) subBoundary.Add(region_poly_sub);
                                                                    }
                                                                }
                                                      
                                                                if (subBoundary.Count > 0)
                                                                {
                                                                    // TruNhieuVungRegion receives the outline region
                                                                    // together with the hole regions. The hole regions
                                                                    // are disposed right after, and the outline region
                                                                    // then goes into the intersection.
                                                                    Functions.TruNhieuVungRegion(region_poly, subBoundary);
                                                                    foreach(Region region_sub in subBoundary) if (region_sub != null && !region_sub.IsDisposed) region_sub.Dispose();
                                                                    subBoundary.Clear();



                                                                }
                                                                // Tìm phần giao của các hình
                                                                region_giao = Functions.LayVungGiaoRegion(region, region_poly);
                                                            }
                                                            finally
                                                            {
                                                                // The outline region is disposed in finally, so it
                                                                // is released even if the subtraction or the
                                                                // intersection throws.
                                                                if ( region_poly != null) region_poly.Dispose();
                                                            }
                                                        }

                                                        if (region_giao != null)
                                                        {
                                                            
                                                            List<Polyline> phanGiao = new List<Polyline>();
                                                            try
                                                            {
                                                                // Kiểm tra xem nếu hình giao đó đã bằng lưới thực tế thì không sử dụng chức năng này
                                                                // Check cái này nếu diện tích bằng thì chốt
                                                                if (Math.Abs(localPolyline.Area - region_giao.Area) < 0.000001)
                                                                {
                                                                    Polyline pol = localPolyline.Clone() as Polyline;
                                                                    if (pol != null)
                                                                    {
                                                                        phanGiao.Add(pol);

                                                                    }
                                                                }
                                                                else if (region_giao.Area >= 0.000001)
                                                                    phanGiao = Functions.ConvertRegionToPolylines(region_giao, tr, db, ed);
                                                               
                                                            }
                                                            finally
                                                            {
                                                                // The intersection region is disposed whether or not
                                                                // the conversion succeeded.
                                                                if (region_giao != null && !region_giao.IsDisposed) region_giao.Dispose();
                                                            }
                                                            foreach (Polyline pol2 in phanGiao)
                                                            {
                                                                pol2.Layer = "SYVENIX_Layer_LuoiOvuong";
                                                                Functions.DrawEntity(pol2, tr, db);
                                                                // The handle is collected after DrawEntity, once the
                                                                // piece is in the database. It is what the OVUONG
                                                                // node stores.
                                                                o_vuong.Add(pol2.Handle.ToString());


                                                                


                                                                Point3d? trongTam = null;
                                                                // The centroid comes from a temporary region of the
                                                                // piece. If that region cannot be built, TrongTam is
                                                                // left unassigned.
                                                                Region region_pol = Functions.ConvertPolylineToRegion(pol2);
                                                                if (region_pol != null)
                                                                {
                                                                    // Tạo Point 3d sau
                                                                    try
                                                                    {
                                                                        trongTam = Functions.Get_TrongTamRegion(region_pol);
                                                                    }
                                                                    finally
                                                                    {
                                                                        if(region_pol != null) region_pol.Dispose();
                                                                    }
                                                                }
                                                                DaGiac daGiac = new DaGiac();
                                                                // Row and Col are 1-based. Cell_Name joins
                                                                // ConvertNumberToText(x + 1) with the row number, so
                                                                // x = 0, y = 2 gives ConvertNumberToText(1) followed
                                                                // by "3".
                                                                daGiac.Row = y + 1;
                                                                daGiac.Col = x + 1;
                                                                // The original width and height store the grid
                                                                // spacing, not the size of the piece, while Area is
                                                                // the piece's own area.
                                                                daGiac.Width_nguyenBan = Khoangcach_X;
                                                                daGiac.Height_nguyenBan = Khoangcach_Y;
                                                                daGiac.NumberVertex = pol2.NumberOfVertices;
                                                                daGiac.Cell_Name = Functions_SN.ConvertNumberToText(x + 1) + (y + 1);
                                                                daGiac.Area = pol2.Area;
                                                                // The lot name comes from the boundary's
                                                                // "SYVENIX_TenLoDat" entry, which is written when the
                                                                // boundary is built from triangles.
                                                                daGiac.TenLoDat = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<string>(tr, poly.Id, "SYVENIX_TenLoDat");
                                                                // kiện trong tâm chưa gán 
                                                                if (trongTam != null) daGiac.TrongTam = trongTam.Value;
                                                                // Each piece carries its own cell data under
                                                                // "SYVENIX_CellInfo_An_DaGiac".
                                                                Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt<DaGiac>(tr, pol2.Id, daGiac, "SYVENIX_CellInfo_An_DaGiac");

                                                            }


                                                        }
                                                    }

                                                }
                                            }
                                            finally
                                            {
                                                
                                                // The cell region is released in finally, even when
                                                // processing the outline throws.
                                                if (region != null) region.Dispose();

                                            }
                                        }


                                        localPolyline.Dispose();
                                    }

                                    // Every tried cell is counted, whether or not it produced a
                                    // piece.
                                    count++;
                                    if (total > 0)
                                    {
                                        // For example, count 5 of total 12 gives 41.
                                        // UpdateProgress is called only when the whole percentage
                                        // rises, not for every cell.
                                        int percentage = (int)(((double)count / total) * 100);
                                        percentage = Math.Min(percentage, 100);

                                        if (percentage > old_percent)
                                        {
                                            old_percent = percentage;
                                            Functions.UpdateProgress(old_percent);
                                        }
                                    }
                                    offsetX += Khoangcach_X;
                                    // The row stops once the next cell would start past the right
                                    // edge of the extents.
                                    if (offsetX > boundaryWidth) break;
                                }

                                offsetY += Khoangcach_Y;

                                // The same check on offsetY ends the grid once the next row would
                                // start above the top edge.
                                if (offsetY > boundaryHeight) break;
                            }
                        }
                       // Lưu dữ liệu 
                       
                        // Đọc dữ liệu node tổng 
                        List<TreeNodeData> listTreeNodesData = Functions.Dictionary_Xrecord_DocDuLieuAnTuNOD_Tong<List<TreeNodeData>>(tr, db, "SYVENIX_TreeNode_BeMat");
                        // Thêm dữ liệu
                        TreeNodeData newData = new TreeNodeData();
                        // The node text shows how many pieces were drawn for this surface.
                        newData.Text = $"ô vuông ({o_vuong.Count})";
                        newData.ParentId = data2.NodeId;
                        newData.NodeId = Guid.NewGuid().ToString("N");
                        newData.Order = node2.Nodes.Count;
                        newData.NodeType = "OVUONG";
                        // The set of piece handles becomes the node's EntityHandles, so the node
                        // refers to every piece that was drawn.
                        newData.EntityHandles = o_vuong;
                        listTreeNodesData.Add(newData);
                        Functions.Dictionary_Xrecord_LuuDuLieuAnVaoNOD_Tong<List<TreeNodeData>>(tr, db, listTreeNodesData, "SYVENIX_TreeNode_BeMat");
                        // The UCS saved before the loop is put back after each surface's data has
                        // been written.
                        ed.CurrentUserCoordinateSystem = savedUcs;
                    }

                    // A single commit saves every surface's pieces, the edits to the outlines and
                    // holes, and the tree data together.
                    tr.Commit();
                }
            }

            // The tree view is rebuilt once, after the commit and outside the lock.
            XayLaiTreeView();
            ed.Regen();
        }

        // kiểm tra quyền sử dụng. 
        // Trả về ok nếu sư dụng được
        bool KiemTraQuyenSuDung()
        {
            // CL_TaiKhoan.KiemTraQuyenSuDung decides from the stored login config, the session's
            // login flag and its access token JSON. The result carries a success flag, a message
            // and possibly new tokens.
            LoginResult result = CL_TaiKhoan.KiemTraQuyenSuDung(
                SYVENIX_LoginConfig.Config,
                SYVENIX_Session.IsLogin,
                SYVENIX_Session.AccessTokenJson
            );
            // Nếu ko sử dụng được thì yêu cầu đăng nhập lại
            if (!result.ThanhCong)
            {
                // On failure the session is cleared before the warning, so it is left logged out.
                // The form then shows groupBox10, hides groupBox11 and switches to tabPage4, and
                // the method returns false.
                SYVENIX_Session.Clear();
                MessageBox.Show(
                    result.ThongBao,
                    "Cảnh báo",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );

                groupBox10.Visible = true;
                groupBox11.Visible = false;

                tabControl1.SelectedTab = tabPage4;

                return false;
            }
            // A non-empty AccessToken means new tokens came back, so the login flag and all four
            // token fields are stored in the session for the next check. An empty token also
            // returns true and leaves the session as it was.
            if (!string.IsNullOrEmpty(result.AccessToken))
            {
                SYVENIX_Session.IsLogin = true;
                SYVENIX_Session.AccessToken = result.AccessToken;
                SYVENIX_Session.RefreshToken = result.RefreshToken;
                SYVENIX_Session.AccessTokenJson = result.AccessTokenJson;
                SYVENIX_Session.RefreshTokenJson = result.RefreshTokenJson;
                return true;
            }
            return true;
        }
        #endregion
    }
}
