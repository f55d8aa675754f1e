/*
 * Builds a triangulated surface in AutoCAD model space from a point list and returns the ids of
 * the faces it created. Functions_SN.TaoListTamGiac turns the points and the outer-boundary points
 * into TamGiac triangles. TaoLuoiTamGiac draws each triangle as a Face on a layer it creates when
 * needed. The caller supplies and owns the transaction, so the faces persist only if the caller
 * commits it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace IxtaZa
{
    class Main_SN
    {
        /// <summary>
        /// Model space is opened for write inside the given transaction. Progress is reported once
        /// per triangle.
        /// </summary>
        public static List<ObjectId> TaoLuoiTamGiac(Transaction tr, Editor ed, string LayerBeMat, short Mau, List<Point3d> dsDiem, List<Point3d> dsDiemBienNgoai)
        {
            List<ObjectId> faceIds = new List<ObjectId>();
            // At least 3 points are needed for one triangle. With fewer, an empty list is
            // returned and nothing is drawn.
            if(dsDiem == null || dsDiem.Count < 3)
            {
                System.Windows.Forms.MessageBox.Show("Không tìm thấy danh sách điểm để tạo lưới tam giác. \nVui lòng kiểm tra lại dữ liệu đầu vào.", "Không tìm thấy danh sách điểm", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return faceIds;
            }           
            // The triangles come back as TamGiac objects; this method relies on only their three
            // corners.
            List<TamGiac> dsTamGiac = Functions_SN.TaoListTamGiac(dsDiem, dsDiemBienNgoai, true);
            
            Database db = ed.Document.Database;
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            Functions.TaoLayerNeuChuaCo(tr, db, LayerBeMat, Mau);

            int dem = 0;
            foreach (var tg in dsTamGiac)
            {
                dem++;
                // E.g. the 25th of 50 triangles reports 50 percent; the last one always reports
                // 100.
                int progressPercent = (int)(((double)dem / dsTamGiac.Count) *100);
                Functions.UpdateProgress(progressPercent);
                Face newFace = new Face();
                newFace.SetVertexAt(0, tg.P1);
                newFace.SetVertexAt(1, tg.P2);
                newFace.SetVertexAt(2, tg.P3);
                // Repeating the third corner as the fourth vertex makes the four-sided Face a
                // triangle.
                newFace.SetVertexAt(3, tg.P3);
                newFace.Layer = LayerBeMat;

                btr.AppendEntity(newFace);
                tr.AddNewlyCreatedDBObject(newFace, true);
                faceIds.Add(newFace.Id);
            }
            ed.WriteMessage(string.Format("\nĐã dựng xong bề mặt với {0} tam giác.", dsTamGiac.Count));
            return faceIds;
        }
    }
    /// <summary>
    /// Plain holder for the three corners of one triangle.
    /// </summary>
    public class TamGiac
    {
        public Point3d P1 { get; set; }
        public Point3d P2 { get; set; }
        public Point3d P3 { get; set; }

        public TamGiac(Point3d p1, Point3d p2, Point3d p3)
        {
            P1 = p1;
            P2 = p2;
            P3 = p3;
        }
    }
}
