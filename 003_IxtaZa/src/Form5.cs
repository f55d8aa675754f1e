/*
 * Part of an AutoCAD WinForms dialog that builds triangle meshes, contours and a "Taluy" 3D
 * polyline from selected entities, and keeps a linked polyline attached to tracked blocks. After a
 * MOVE, STRETCH, GRIP_STRETCH or ROTATE command, OnCommandEnded reads each tracked block's Xrecord
 * data and finds the block's extreme line endpoint on the stored side, in world coordinates. It
 * then moves vertex 0 of the polyline whose hex handle is stored with the block, resolving that
 * handle through GetObjectIdFromHandle. button2_Click sorts selected points by layer, builds the
 * mode chosen by the radio buttons and combo box, adds the result to the tree view and
 * regenerates. The form closes itself when its drawing is deactivated or destroyed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Globalization;
using OfficeOpenXml;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Windows;
namespace IxtaZa
{
    public partial class Form5 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared across every open drawing and read by OnCommandEnded; only ids of the drawing whose
        /// command ended, still valid, not erased and referring to a BlockReference are processed,
        /// so stale entries are skipped rather than removed.
        /// </summary>
        private static HashSet<ObjectId> _selectedIds = new HashSet<ObjectId>();
        // XỬ LÝ KHI CÓ SỰ KIỆN DI CHUYỂN MẶT ĐẤT
        public static void OnCommandEnded(object sender, CommandEventArgs e)
        {
            // The cast assumes this handler is subscribed to a Document's CommandEnded event, so
            // the sender is the drawing whose command just finished.
            Document doc = (Document)sender;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string commandName = e.GlobalCommandName.ToUpper();
            // ToUpper makes the comparison case-insensitive; all other commands return before any
            // transaction is opened.
            if (commandName != "MOVE" && commandName != "STRETCH" && commandName != "GRIP_STRETCH" && commandName != "ROTATE")
                return;

            // One transaction covers every tracked block and is committed once at the end, so an
            // exception on any block discards the updates made to the earlier ones.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in _selectedIds)
                {
                    // Reset for each block, so a block with no stored dictionary keeps both values
                    // empty; the point search and the leader update are then skipped for it.
                    string _Leader_Handle = "";
                    string _DiemCanCu = "";
                    // The set is shared by all open drawings, so ids from another database are
                    // skipped here, not removed.
                    if (!id.IsValid || id.IsErased || id.Database != db) continue;
                    BlockReference ent = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                    if (ent == null) continue;
                    // Returns null when no data is stored under this key; the two keys are then
                    // read only if present and non-null.
                    Dictionary<string, object> block_info = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<Dictionary<string, object>>(tr, id, "SYVENIX_DiemCanCuBlockNode");
                    if (block_info != null)
                    {
                        if (block_info.ContainsKey("handle_leader") && block_info["handle_leader"] != null)
                            _Leader_Handle = block_info["handle_leader"].ToString();
                        if (block_info.ContainsKey("DiemCanCuBlockNode") && block_info["DiemCanCuBlockNode"] != null)
                            _DiemCanCu = block_info["DiemCanCuBlockNode"].ToString();
                        ed.WriteMessage($"\nHandle Leader: {_Leader_Handle}, Điểm căn cứ: {_DiemCanCu}");

                    }
                    BlockTableRecord btr = tr.GetObject(ent.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord;
                    Point3d? _point = null;
                    // BlockTransform maps definition coordinates to world coordinates, so extremes
                    // are measured on the block as placed, with its insertion, rotation and scale.
                    // Example: a definition line (0,0)-(2,1) in a block inserted at (10,5),
                    // unrotated and unscaled, gives world endpoints (10,5) and (12,6).
                    Matrix3d matWorld = ent.BlockTransform;
                    // "Trái" keeps the endpoint with the smallest X, "Phải" the largest X, "Trên"
                    // the largest Y and "Dưới" the smallest Y. Comparisons are strict, so on a tie
                    // the first endpoint met in definition order wins. Any other value leaves
                    // _point null. In the example above, "Trái" picks (10,5).
                    if (_DiemCanCu == "Trái")
                    {
                        double minVal = double.MaxValue;
                        // Only Line entities in the definition count. Arcs, polylines and nested
                        // blocks are ignored, and a definition with no Line leaves _point null.
                        foreach (ObjectId objId in btr)
                        {
                            Line ln = tr.GetObject(objId, OpenMode.ForRead) as Line;
                            if (ln != null)
                            {
                                Point3d p1 = ln.StartPoint.TransformBy(matWorld);
                                Point3d p2 = ln.EndPoint.TransformBy(matWorld);
                                if (p1.X < minVal)
                                {
                                    minVal = p1.X;
                                    _point = p1;
                                }

                                if (p2.X < minVal)
                                {
                                    minVal = p2.X;
                                    _point = p2;
                                }

                            }
                        }
                    }
                    else if (_DiemCanCu == "Phải")
                    {
                        // Same scan as above, keeping the largest world X.
                        double maxVal = double.MinValue;
                        foreach (ObjectId objId in btr)
                        {
                            Line ln = tr.GetObject(objId, OpenMode.ForRead) as Line;
                            if (ln != null)
                            {
                                Point3d p1 = ln.StartPoint.TransformBy(matWorld);
                                Point3d p2 = ln.EndPoint.TransformBy(matWorld);
                                if (p1.X > maxVal)
                                {
                                    maxVal = p1.X;
                                    _point = p1;
                                }

                                if (p2.X > maxVal)
                                {
                                    maxVal = p2.X;
                                    _point = p2;
                                }

                            }
                        }
                    }
                    else if (_DiemCanCu == "Trên")
                    {
                        // Same scan, keeping the largest world Y.
                        double maxVal = double.MinValue;
                        foreach (ObjectId objId in btr)
                        {
                            Line ln = tr.GetObject(objId, OpenMode.ForRead) as Line;
                            if (ln != null)
                            {
                                Point3d p1 = ln.StartPoint.TransformBy(matWorld);
                                Point3d p2 = ln.EndPoint.TransformBy(matWorld);
                                if (p1.Y > maxVal)
                                {
                                    maxVal = p1.Y;
                                    _point = p1;
                                }

                                if (p2.Y > maxVal)
                                {
                                    maxVal = p2.Y;
                                    _point = p2;
                                }

                            }
                        }
                    }
                    else if (_DiemCanCu == "Dưới")
                    {
                        // Same scan, keeping the smallest world Y.
                        double minVal = double.MaxValue;
                        foreach (ObjectId objId in btr)
                        {
                            Line ln = tr.GetObject(objId, OpenMode.ForRead) as Line;
                            if (ln != null)
                            {
                                Point3d p1 = ln.StartPoint.TransformBy(matWorld);
                                Point3d p2 = ln.EndPoint.TransformBy(matWorld);
                                if (p1.Y < minVal)
                                {
                                    minVal = p1.Y;
                                    _point = p1;
                                }

                                if (p2.Y < minVal)
                                {
                                    minVal = p2.Y;
                                    _point = p2;
                                }

                            }
                        }
                    }

                    // A block with anchor data but no stored handle still gets its point computed,
                    // but nothing is moved.
                    if (!string.IsNullOrEmpty(_Leader_Handle))
                    {
                        ObjectId leaderId = GetObjectIdFromHandle(db, _Leader_Handle);

                        // GetObjectIdFromHandle already returns Null for unparsable or erased
                        // handles, so all such cases lead to the message below.
                        if (!leaderId.IsNull && leaderId.IsValid && !leaderId.IsErased)
                        {
                            // A handle that resolves to something other than a Polyline is skipped
                            // silently.
                            Polyline poly = tr.GetObject(leaderId, OpenMode.ForWrite) as Polyline;
                            if (poly != null)
                            {
                                // Only vertex 0 moves, and only when a point was found. Z is
                                // dropped: a world point (10,5,3) becomes (10,5).
                                if (poly.NumberOfVertices > 0 && _point.HasValue)
                                {
                                    Point2d pt2d = new Point2d(_point.Value.X, _point.Value.Y);
                                    poly.SetPointAt(0, pt2d);
                                    // Marks the polyline's graphics as changed so the moved vertex
                                    // is redrawn.
                                    poly.RecordGraphicsModified(true);
                                    ed.WriteMessage("\n -> Đã cập nhật thành công đỉnh Leader theo tọa độ DBPoint mới!");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the handle resolves to nothing; a Polyline that is
                            // found but has no vertices or no computed point gets no message.
                            ed.WriteMessage($"\n Không tìm thấy Leader có Handle = {_Leader_Handle} (Có thể đã bị xóa).");
                        }
                    }
                }

                tr.Commit();
            }
        }
        public static ObjectId GetObjectIdFromHandle(Database db, string handleString)
        {
            // Empty or null handle text returns Null without trying to parse it.
            if (string.IsNullOrEmpty(handleString)) return ObjectId.Null;

            // Convert.ToInt64 with base 16 throws on non-hex text or on overflow. Any exception
            // from parsing or from the database lookup ends in the catch, and the method returns
            // Null. Example: "2A" parses to 42.
            try
            {
                // 1. Chuyển Chuỗi thành Số (HandleValue)
                // Handle của AutoCAD là hệ Hex (Cơ số 16), nên ta dùng Convert.ToInt64(..., 16)
                long handleValue = Convert.ToInt64(handleString, 16);

                // 2. Tạo đối tượng Handle
                Handle h = new Handle(handleValue);

                // 3. Tìm ObjectId từ DB
                ObjectId id = db.GetObjectId(false, h, 0);

                // A lookup that succeeds but yields an erased or invalid id also falls through to
                // Null.
                if (id != ObjectId.Null && id.IsValid && !id.IsErased)
                {
                    return id;
                }
            }
            catch (System.Exception ex)
            {
                // Failures go only to debug output; callers see just the Null result.
                Debug.WriteLine("Lỗi chuyển đổi Handle: " + ex.Message);
            }

            // Shared result for every failed path.
            return ObjectId.Null;
        }
        private void DocumentManager_DocumentToBeDeactivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // The form is bound to one drawing, so switching away from that drawing closes it.
            this.Close();
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Closing here stops the form from acting on a drawing that is being destroyed.
            this.Close();
        }
        private void button1_Click(object sender, EventArgs e)
        {
            // A modeless form runs outside any command, so the document must be locked before its
            // database is changed.
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Reads points from a fixed file path, scaled by the second argument, inside
                    // the locked transaction.
                    Functions_SN.GetPointsFromGpx(@"C:\Users\Demo User\Documents\BrireNo\Tạo địa hình\Địa hình 1.txt", 1000000.0);
                    tr.Commit();
                }
            }
            // Redraws after commit so the imported points show up.
            doc.Editor.Regen();
        }
        private void button2_Click(object sender, EventArgs e)
        {
            // StartUserInteraction hides this form while the user works in the drawing and
            // restores it when disposed; focus then moves to the drawing view.
            using (EditorExtension.StartUserInteraction(ed, this))
            {
                Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
                using (doc.LockDocument())
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // Target layer, color and source layers are set only by the radio buttons
                        // below.
                        string _layerLuoi = "";
                        //Điểm, Text điểm, Line, Polyline, Polyline3d
                        string _entTypes = "DBPoint, DBText, Line, Polyline, Polyline3d";
                        List<string> _baseLayers = new List<string>();
                        // AutoCAD color index 3 is green; the design branch switches to index 1,
                        // red.
                        short _colorIndex = 3;//xanh lá
                        if (radioButton3.Checked)
                        {
                            _layerLuoi = "syvenix_bmtn";
                            _colorIndex = 3;
                            // The source layers come from a key-based Xrecord store, not from the
                            // current selection.
                            _baseLayers = CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTN");
                        }
                        else if (radioButton4.Checked)
                        {
                            _layerLuoi = "syvenix_bmtk";
                            _colorIndex = 1;
                            _baseLayers = CL_Xrecord.LoadStringArrayWithKey("SYVENIX_Layers_BMTK");
                        }
                        else
                        {
                            // Each early return disposes the transaction without a commit, and
                            // also skips the tree view rebuild and the regen at the end.
                            System.Windows.Forms.MessageBox.Show("Vui lòng chọn loại bề mặt cần tạo (Tự nhiên hoặc thiết kế)", "Chưa chọn bề mặt cần tạo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        if (comboBox2.SelectedItem == "---Vui lòng chọn---")
                        {
                            System.Windows.Forms.MessageBox.Show("Vui lòng chọn kiểu bề mặt cần tạo (lưới tam giác/ đường đồng mức)", "Chưa chọn kiểu bề mặt cần tạo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        // Source layers are checked before any selection is made.
                        if (_baseLayers.Count == 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Vui lòng chọn layer chứa điểm/ đường tạo nên bề mặt tự nhiên/ thiết kế", "Chưa chọn layer", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                        List<Point3d> _points = new List<Point3d>();
                        List<Point3d> _points_thietke = new List<Point3d>();
                        List<Point3d> _listPointForCheck = new List<Point3d>();
                        // Entities on the layer named in label9 go into _points_thietke. A layer
                        // in both lists counts only as a source layer, because that test runs
                        // first.
                        string _chanTaLuyLayer = this.label9.Text;
                        List<EntInfo> _selectedEnts = Functions.Get_Ent_Selected(tr, ed);
                        foreach (EntInfo ei in _selectedEnts)
                        {
                            // String.Contains is a substring test, so any type name that appears
                            // in the list text passes. Only the five exact names are handled
                            // below, and other matches add nothing.
                            if (_entTypes.Contains(ei.type))
                            {
                                if (ei.type == "DBPoint")
                                {
                                    Point3d _point = ei.position;
                                    if (_baseLayers.Contains(ei.layer))
                                    {
                                        _points.Add(_point);
                                    }
                                    else if (_chanTaLuyLayer == ei.layer)
                                    {
                                        _points_thietke.Add(_point);
                                    }
                                }
                                if (ei.type == "DBText")
                                {
                                    Point3d _point = ei.position;
                                    double HValue = 0.0;
                                    // The text's value becomes the point's Z and is parsed with
                                    // the invariant culture. "12.5" gives Z 12.5, while "12,5" or
                                    // non-numeric text fails and leaves Z 0.
                                    if (double.TryParse(ei.textString, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                                    {
                                        HValue = result;
                                    }
                                    Point3d _pt = new Point3d(_point.X, _point.Y, HValue);
                                    if (_baseLayers.Contains(ei.layer))
                                    {
                                        _points.Add(_pt);
                                    }
                                    else if (_chanTaLuyLayer == ei.layer)
                                    {
                                        _points_thietke.Add(_pt);
                                    }
                                }
                                if (ei.type == "Line")
                                {
                                    // Both endpoints are added. Lines that share an endpoint add
                                    // that point twice; no duplicates are removed here.
                                    if (_baseLayers.Contains(ei.layer))
                                    {
                                        _points.Add(ei.startPoint);
                                        _points.Add(ei.endPoint);
                                    }
                                    else if (_chanTaLuyLayer == ei.layer)
                                    {
                                        _points_thietke.Add(ei.startPoint);
                                        _points_thietke.Add(ei.endPoint);
                                    }
                                }
                                if (ei.type == "Polyline")
                                {
                                    if (_baseLayers.Contains(ei.layer))
                                    {
                                        _points.AddRange(ei.listVertex);
                                    }
                                    else if (_chanTaLuyLayer == ei.layer)
                                    {
                                        _points_thietke.AddRange(ei.listVertex);
                                    }
                                }
                                if (ei.type == "Polyline3d")
                                {
                                    // Unlike 2D polylines, 3D polylines are checked for a null or
                                    // empty vertex list first.
                                    if (ei.listVertex != null && ei.listVertex.Count > 0)
                                    {
                                        if (_baseLayers.Contains(ei.layer))
                                        {
                                            _points.AddRange(ei.listVertex);
                                        }
                                        else if (_chanTaLuyLayer == ei.layer)
                                        {
                                            _points_thietke.AddRange(ei.listVertex);
                                        }
                                    }
                                }
                            }
                            else ed.WriteMessage("\nChưa hỗ trợ xử lý loại dữ liệu này");
                        }
                        // This assigns the same list object, not a copy, so both names refer to
                        // the source-layer points.
                        _listPointForCheck = _points;
                        // Computed from the source-layer points only; the same value is passed to
                        // the triangle and "Taluy" steps.
                        double _avgDistPoint = Functions_SN.TinhKhoangCachBamTrungBinh(_listPointForCheck, true, 0.1);
                        if (comboBox2.SelectedItem == "Lưới tam giác")
                        {
                            // The processed list is used only by the design-surface branch; the
                            // natural branch meshes the raw points.
                            List<Point3d> _points_processed = Functions_SN.BamMinDanhSachDinh(_listPointForCheck, true, _avgDistPoint);
                            if (radioButton3.Checked)
                            {
                                // Only the natural branch rejects an empty point list.
                                if (_points.Count == 0)
                                {
                                    ed.WriteMessage("\nKhông có dữ liệu để tạo lưới tam giác bề mặt tự nhiên");
                                    return;
                                }
                                // Selected entities already on the target mesh layer are erased
                                // before the new mesh is built, so reselecting an old mesh
                                // replaces it. Unselected mesh entities stay.
                                foreach (EntInfo ei in _selectedEnts)
                                {
                                    if (ei == null) continue;
                                    if (ei.layer == "syvenix_bmtn")
                                    {
                                        if (ei.id.IsValid && !ei.id.IsErased)
                                        {
                                            var entity = tr.GetObject(ei.id, OpenMode.ForWrite);
                                            entity.Erase(true);
                                        }
                                    }
                                }
                                // Natural mesh: raw source points, with null in place of the extra
                                // point list.
                                List<ObjectId> _faceIds = Main_SN.TaoLuoiTamGiac(tr, ed, _layerLuoi, _colorIndex, _points, null);
                                // The boolean is false for the natural surface and true for the
                                // design surface; the label shows the face count, for example "Tam
                                // giác (120)".
                                ThemBeMatVaoTreeView(tr, false, "TAMGIAC", $"Tam giác ({_faceIds.Count})", _faceIds);
                            }
                            else if (radioButton4.Checked)
                            {
                                foreach (EntInfo ei in _selectedEnts)
                                {
                                    if (ei == null) continue;
                                    if (ei.layer == "syvenix_bmtk")
                                    {
                                        if (ei.id.IsValid && !ei.id.IsErased)
                                        {
                                            var entity = tr.GetObject(ei.id, OpenMode.ForWrite);
                                            entity.Erase(true);
                                        }
                                    }
                                }
                                // Design mesh: the processed source points plus the points from
                                // the label9 layer.
                                List<ObjectId> _faceIds = Main_SN.TaoLuoiTamGiac(tr, ed, _layerLuoi, _colorIndex, _points_processed, _points_thietke);
                                ThemBeMatVaoTreeView(tr, true, "TAMGIAC", $"Tam giác ({_faceIds.Count})", _faceIds);
                            }
                        }
                        else if (comboBox2.SelectedItem == "Đường đồng mức")
                        {
                            // Triangles come only from selected entities on the target mesh layer
                            // chosen by the radio buttons.
                            List<TamGiac> _TamGiacList = Functions_SN.Get_info_LuoiTamGiac(_layerLuoi, _selectedEnts);
                            // Contour spacing is fixed at 100.0 drawing units.
                            double _intervalContour = 100.0;
                            Functions_SN.DrawPolylineContours(_TamGiacList, _intervalContour);
                        }
                        else if (comboBox2.SelectedItem == "Taluy")
                        {
                            // This mode always reads triangles from the natural mesh layer,
                            // whatever radio button is checked.
                            List<TamGiac> _TamGiacList = Functions_SN.Get_info_LuoiTamGiac("syvenix_bmtn", _selectedEnts);

                            Polyline3d _chanTaLuy = Functions_SN.TaoDuong_TayLuy_Giao_MatTN(_listPointForCheck, true, 1.0, 1.5, _TamGiacList, _avgDistPoint, true);
                            string layer = "SYVENIX_chanTaLuy";
                            // Creates the layer with color index 1 if it does not exist yet.
                            Functions.TaoLayerNeuChuaCo(tr, db, layer, colorIndex: 1);
                            if (_chanTaLuy != null) _chanTaLuy.Layer = layer;
                            // The polyline is added to the drawing only when one was produced; a
                            // null result leaves just the message.
                            if (_chanTaLuy != null) Functions.DrawEntity(_chanTaLuy, tr, db);
                            else ed.WriteMessage("\n chân tay luy = null");
                            if (_chanTaLuy != null) ThemBeMatVaoTreeView(tr, true, "TALUY", "Chân taluy PL3D", new List<ObjectId> { _chanTaLuy.ObjectId });
                            // Saves this layer name under the key and reloads it into label9. On
                            // the next run, entities on this layer are collected into
                            // _points_thietke.
                            CL_Xrecord.Save_Text_WithKey_NoSelect(db, ed, layer, "SYVENIX_Layers_ChanTaLuy");
                            label9.Text = IxtaZa.CL_Xrecord.LoadStringWithKey("SYVENIX_Layers_ChanTaLuy");
                        }
                        else
                        {
                            ed.WriteMessage("\n Chưa có hàm xử lý");
                        }

                        // Every mode commits here, including the fallback that only prints a
                        // message.
                        tr.Commit();
                    }
                }
            }
            // Runs after the transaction is disposed, so the rebuilt tree view reads committed
            // data; the regen then redraws the changes.
            XayLaiTreeView();
            ed.Regen();
        }
    }
}
