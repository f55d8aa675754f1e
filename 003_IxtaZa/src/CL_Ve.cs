/*
 * Places marker points and text labels into model space of the active drawing, and builds
 * polylines from point lists. Each drawing method here except PL_HCN starts its own transaction on
 * the active document's database. It opens model space for write, sets PDMODE and PDSIZE, appends
 * one DBPoint and usually one or more DBText per input point, and commits once after the loop.
 * PDMODE and PDSIZE are drawing-wide settings, so the last method called decides how every point
 * in the drawing is displayed. PL_AO only builds a polyline and returns it. PL_HCN uses it to make
 * a closed rectangle and draws it inside a transaction that the caller owns.
 */
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using static Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace IxtaZa {
    class CL_Ve
    {
        /// <summary>
        /// For each item it marks pt_min with a point labelled "1" and pt_max with a point labelled
        /// "2". An empty list still sets the point style and commits an empty transaction.
        /// </summary>
        public static void List2PointHCN(List<HCN> List_input_HCN)
        {

            // Assumes a drawing is open; with no active document, doc is null and the next line
            // throws before anything is drawn.
            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // If anything throws before Commit, disposing the transaction aborts it, so no entity
            // from this call is left in the drawing.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space must be opened ForWrite, or AppendEntity on it would fail.
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                // These two variables are set before the loop, so an empty list still changes the
                // point display style.
                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", 1);
                foreach (var item in List_input_HCN)
                {
                    DBPoint pointObject = new DBPoint(item.pt_min);
                    // The entity is appended to its owner first and only then registered with the
                    // transaction. Passing true lets the transaction commit the new object or
                    // discard it along with the others.
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    // The "1" label sits 0.5 to the right of its point: pt_min (10, 5, 0) puts the
                    // text at (10.5, 5, 0), at the same height as the point.
                    Point3d ptTextInsert1 = new Point3d(item.pt_min.X + 0.5, item.pt_min.Y, item.pt_min.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = 0.5,// Giâm loại chữ
                        TextString = "1",
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);


                    DBPoint pointObject2 = new DBPoint(item.pt_max);
                    blockTableRecord.AppendEntity(pointObject2);
                    trans.AddNewlyCreatedDBObject(pointObject2, true);


                    // The "2" label is offset by only 0.1 in X, so it sits closer to its point
                    // than the "1" label does.
                    Point3d ptTextInsert2 = new Point3d(item.pt_max.X + 0.1, item.pt_max.Y, item.pt_max.Z);
                    DBText Text_Note2 = new DBText
                    {
                        Position = ptTextInsert2,
                        Height = 0.5,// Giâm loại chữ
                        TextString = "2",
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note2);
                    trans.AddNewlyCreatedDBObject(Text_Note2, true);
                }

                trans.Commit();
            }





        }


        /// <summary>
        /// Does the same as List2PointHCN for Bao1MatCat items, reading ptMin and ptMax instead. It
        /// uses the same offsets, text height and point style.
        /// </summary>
        public static void List2PointBaoMC(List<Bao1MatCat> List_input_BaoMC)
        {

            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", 1);
                foreach (var item in List_input_BaoMC)
                {
                    DBPoint pointObject = new DBPoint(item.ptMin);
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    // Label offset of 0.5 in X, matching the "1" label in List2PointHCN.
                    Point3d ptTextInsert1 = new Point3d(item.ptMin.X + 0.5, item.ptMin.Y, item.ptMin.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = 0.5,// Giâm loại chữ
                        TextString = "1",
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);


                    DBPoint pointObject2 = new DBPoint(item.ptMax);
                    blockTableRecord.AppendEntity(pointObject2);
                    trans.AddNewlyCreatedDBObject(pointObject2, true);


                    // Offset of 0.1 in X for the "2" label, as in List2PointHCN.
                    Point3d ptTextInsert2 = new Point3d(item.ptMax.X + 0.1, item.ptMax.Y, item.ptMax.Z);
                    DBText Text_Note2 = new DBText
                    {
                        Position = ptTextInsert2,
                        Height = 0.5,// Giâm loại chữ
                        TextString = "2",
                        Rotation = 0.0,
                    };
                    blockTableRecord.AppendEntity(Text_Note2);
                    trans.AddNewlyCreatedDBObject(Text_Note2, true);
                }

                trans.Commit();
            }
        }


        /// <summary>
        /// For each span it draws a point with label "1" at DiemDau and a point with label "2" at
        /// DiemCuoi. It also writes "L{index} - {Layer}" at the midpoint. index counts from 1 on
        /// every call, so numbering restarts with each list.
        /// </summary>
        public static void List2PointKhoangDauCuoiPL(List<KhoangDauCuoiPL> List_input)
        {
            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                // 2. Set system variable
                SetSystemVariable("PDMODE", 34);
                // A smaller PDSIZE than the two methods above; the text height stays at 0.5.
                SetSystemVariable("PDSIZE", 0.5);

                // 3. Biến đánh số thứ tự
                int index = 1;
                // index is the 1-based position of the span in List_input, so the labels follow
                // list order and not any geometric order.
                foreach (KhoangDauCuoiPL item in List_input)
                {
                    // Vẽ điểm đầu
                    DBPoint pointObject = new DBPoint(item.DiemDau);
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    Point3d ptTextInsert1 = new Point3d(item.DiemDau.X + 0.5, item.DiemDau.Y, item.DiemDau.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = 0.5, // Giâm loại chữ
                        TextString = "1",
                        Rotation = 0.0,
                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);

                    // Vẽ điểm cuối
                    DBPoint pointObject2 = new DBPoint(item.DiemCuoi);
                    blockTableRecord.AppendEntity(pointObject2);
                    trans.AddNewlyCreatedDBObject(pointObject2, true);


                    // The "2" label is shifted right by 1 and down by 1: DiemCuoi (10, 4, 0) puts
                    // it at (11, 3, 0), which keeps it apart from a "1" label at a shared point.
                    Point3d ptTextInsert2 = new Point3d(item.DiemCuoi.X + 1, item.DiemCuoi.Y - 1, item.DiemCuoi.Z);
                    DBText Text_Note2 = new DBText
                    {
                        Position = ptTextInsert2,
                        Height = 0.5, // Giâm loại chữ
                        TextString = "2",
                        Rotation = 0.0,
                    };
                    blockTableRecord.AppendEntity(Text_Note2);
                    trans.AddNewlyCreatedDBObject(Text_Note2, true);

                    // The X and Y of the midpoint are averaged, but Z is taken from DiemDau alone.
                    // DiemDau (0, 0, 3) and DiemCuoi (10, 4, 7) give (5, 2, 3).
                    Point3d ptTextInsert3 = new Point3d((item.DiemDau.X + item.DiemCuoi.X) / 2, (item.DiemDau.Y + item.DiemCuoi.Y) / 2, (item.DiemDau.Z));
                    DBText Text_Note3 = new DBText
                    {
                        Position = ptTextInsert3,
                        Height = 0.5,// Giâm loại chữ
                        TextString = $"L{index} - {item.Layer}",
                        Rotation = 0.0,
                    };
                    blockTableRecord.AppendEntity(Text_Note3);
                    trans.AddNewlyCreatedDBObject(Text_Note3, true);
                    // Increments only after all three labels of this span are written, so the
                    // first span is L1.
                    index++;
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// For each span it writes "L{index}" at the midpoint of DiemDau and DiemCuoi. It then
        /// marks every vertex in ListVertex with a point and a small 1-based number. The end points
        /// themselves get no marker unless they are in ListVertex.
        /// </summary>
        public static void ListPointKhoangDauCuoiPL(List<KhoangDauCuoiPL> List_input)
        {
            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                // 2. Set system variable
                SetSystemVariable("PDMODE", 34);
                // A PDSIZE of 0.2 matches the 0.2 text height and offset used for the vertex
                // numbers below.
                SetSystemVariable("PDSIZE", 0.2);

                // 3. Biến đánh số thứ tự
                int index = 1;
                foreach (KhoangDauCuoiPL item in List_input)
                {

                    // Z comes from DiemDau only, as in List2PointKhoangDauCuoiPL.
                    Point3d ptTextInsert3 = new Point3d((item.DiemDau.X + item.DiemCuoi.X) / 2, (item.DiemDau.Y + item.DiemCuoi.Y) / 2, item.DiemDau.Z);
                    DBText Text_Note3 = new DBText
                    {
                        Position = ptTextInsert3,
                        Height = 0.5,// Giâm loại chữ
                        TextString = $"L{index}",
                        Rotation = 0.0,
                    };
                    blockTableRecord.AppendEntity(Text_Note3);
                    trans.AddNewlyCreatedDBObject(Text_Note3, true);
                    index++;

                    // num restarts at 1 for each span while index keeps counting. Two spans of
                    // three vertices each read L1, 1, 2, 3, then L2, 1, 2, 3.
                    int num = 1;
                    foreach (Point3d point in item.ListVertex)
                    {
                        DBPoint pointObject = new DBPoint(point);
                        blockTableRecord.AppendEntity(pointObject);
                        trans.AddNewlyCreatedDBObject(pointObject, true);

                        // Vertex labels use a 0.2 offset and height, smaller than the 0.5 span
                        // label, so the two sets of labels stay readable against each other.
                        Point3d ptTextInsert1 = new Point3d(point.X + 0.2, point.Y, point.Z);
                        DBText Text_Note1 = new DBText
                        {
                            Position = ptTextInsert1,
                            Height = 0.2, // Giâm loại chữ
                            TextString = num.ToString(), // Đánh số thứ tự cho đỉnh
                            Rotation = 0.0,
                        };
                        blockTableRecord.AppendEntity(Text_Note1);
                        trans.AddNewlyCreatedDBObject(Text_Note1, true);

                        num++;
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Draws each point with a 1-based sequence number. It has no null or empty check: a null
        /// list throws inside the using block, so the transaction is aborted and nothing is
        /// committed.
        /// </summary>
        public static void ListPoint3D_bỏ(List<Point3d> ListPoint3d)
        {

            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            // size drives PDSIZE, the label's X offset and the text height together. With 0.1,
            // point (2, 3, 0) gets label "1" at (2.1, 3, 0), 0.1 high.
            double size = 0.1;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", size);
                // Numbering follows list order from 1, so duplicate points get stacked markers
                // with different numbers.
                int num = 1;
                foreach (var item in ListPoint3d)
                {
                    DBPoint pointObject = new DBPoint(item);
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    Point3d ptTextInsert1 = new Point3d(item.X + size, item.Y, item.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = size,
                        TextString = num.ToString(),
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);
                    num++;
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Does the same as ListPoint3D_bỏ, and also switches the grid display off before drawing.
        /// </summary>
        public static void ListPoint3D(List<Point3d> ListPoint3d)
        {
            // Returns before the document or any system variable is touched, so a null or empty
            // list leaves the drawing unchanged.
            if (ListPoint3d == null || ListPoint3d.Count == 0) return;
            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            double size = 0.1;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                // Turning GRIDMODE to 0 hides the grid, so the 0.1-sized markers are not lost
                // among grid dots.
                SetSystemVariable("GRIDMODE", 0);
                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", size);
                int num = 1;
                foreach (var item in ListPoint3d)
                {
                    DBPoint pointObject = new DBPoint(item);
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    // The offset equals size, so the label starts one text height to the right of
                    // the point.
                    Point3d ptTextInsert1 = new Point3d(item.X + size, item.Y, item.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = size,
                        TextString = num.ToString(),
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);
                    num++;
                }

                trans.Commit();
            }
        }
        /// <summary>
        /// Draws bare points, with no labels, on the named layer; the caller chooses the PDSIZE.
        /// </summary>
        public static void ListPoint3D_OnlyPoints(List<Point3d> ListPoint3d, double size, string Layer)
        {
            if (ListPoint3d == null || ListPoint3d.Count == 0) return;
            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                // PDSIZE comes from the caller here, so whatever is passed sets the display size
                // of all points in the drawing.
                SetSystemVariable("PDSIZE", size);
                // The layer has to exist before pointObject.Layer assigns it by name; it is created inside
                // the same transaction so it is committed, or dropped, together with the points.
                Functions.TaoLayerNeuChuaCo(trans, db, Layer, 8);
                // Each point's layer is set before AppendEntity, so the point is stored on that
                // layer from the start.
                foreach (var item in ListPoint3d)
                {
                    DBPoint pointObject = new DBPoint(item);
                    pointObject.Layer = Layer;
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Marks each Position and labels it with its DiemGiao value instead of a sequence number.
        /// </summary>
        public static void ListPoint3D_STT(List<Point3d_DiemGiao> ListPoint3d)
        {

            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            double size = 0.2;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {

                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", size);
                int num = 1;
                foreach (var item in ListPoint3d)
                {
                    DBPoint pointObject = new DBPoint(item.Position);
                    blockTableRecord.AppendEntity(pointObject);
                    trans.AddNewlyCreatedDBObject(pointObject, true);

                    // The label is offset 0.5 in X although the text is only 0.2 high, so it sits
                    // a little way off from the marker.
                    Point3d ptTextInsert1 = new Point3d(item.Position.X + 0.5, item.Position.Y, item.Position.Z);
                    DBText Text_Note1 = new DBText
                    {
                        Position = ptTextInsert1,
                        Height = size,
                        TextString = item.DiemGiao.ToString(CultureInfo.InvariantCulture),
                        Rotation = 0.0,

                    };
                    blockTableRecord.AppendEntity(Text_Note1);
                    trans.AddNewlyCreatedDBObject(Text_Note1, true);
                    num++;
                }

                trans.Commit();
            }
        }


        /// <summary>
        /// Marks a single point with the fixed label "1", opening and committing its own
        /// transaction. A caller that loops over this pays for one transaction per point.
        /// </summary>
        public static void Point3D(Point3d Point3d_input)
        {

            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {



                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                // A PDSIZE of 0.9 makes the marker much larger than the 0.2 text beside it.
                SetSystemVariable("PDSIZE", 0.9);
                DBPoint pointObject = new DBPoint(Point3d_input);
                blockTableRecord.AppendEntity(pointObject);
                trans.AddNewlyCreatedDBObject(pointObject, true);

                Point3d ptTextInsert1 = new Point3d(Point3d_input.X + 0.5, Point3d_input.Y, Point3d_input.Z);
                DBText Text_Note1 = new DBText
                {
                    Position = ptTextInsert1,
                    Height = 0.2,
                    TextString = "1",
                    Rotation = 0.0,

                };
                blockTableRecord.AppendEntity(Text_Note1);
                trans.AddNewlyCreatedDBObject(Text_Note1, true);

                trans.Commit();
            }
        }
        /// <summary>
        /// Marks a single point with a label supplied by the caller. size sets PDSIZE, the label
        /// offset and the text height: point (0, 0, 0) with "A" gets "A" at (1, 0, 0), 1 unit high.
        /// </summary>
        public static void Point3D_STT(Point3d Point3d_input, string STT)
        {

            Document doc = DocumentManager.MdiActiveDocument;
            Database db = doc.Database;


            double size = 1;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {



                BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                SetSystemVariable("PDMODE", 34);
                SetSystemVariable("PDSIZE", size);
                DBPoint pointObject = new DBPoint(Point3d_input);
                blockTableRecord.AppendEntity(pointObject);
                trans.AddNewlyCreatedDBObject(pointObject, true);

                Point3d ptTextInsert1 = new Point3d(Point3d_input.X + size, Point3d_input.Y, Point3d_input.Z);
                DBText Text_Note1 = new DBText
                {
                    Position = ptTextInsert1,
                    Height = size,
                    TextString = STT,
                    Rotation = 0.0,

                };
                blockTableRecord.AppendEntity(Text_Note1);
                trans.AddNewlyCreatedDBObject(Text_Note1, true);

                trans.Commit();
            }
        }

        /// <summary>
        /// A polyline through the points (plan, at the first point's Z), not added to the drawing.
        /// </summary>
        public static Polyline PL_AO(List<Point3d> pts, bool closed)
        {
            // Fewer than two points yields null, so callers must check for null before using the
            // result.
            if (pts == null || pts.Count < 2) return null;
            Polyline pl = new Polyline();
            for (int i = 0; i < pts.Count; i++)
            {
                // Each vertex is inserted at index i, which appends them in list order. Bulge 0
                // gives straight segments and widths 0 give thin lines; the Z of each point is
                // dropped.
                pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), 0, 0, 0);
            }
            // With closed true, a segment joins the last vertex back to the first, so the first
            // point does not need to be repeated at the end.
            pl.Closed = closed;
            // Elevation comes from the first point only: (0, 0, 5) and (3, 4, 9) give a polyline
            // lying flat at Z 5.
            pl.Elevation = pts[0].Z;
            return pl;
        }

        /// <summary>
        /// Draws the rectangle with opposite corners p1 and p2 into the current space, on the
        /// layer (created when missing) and in the colour given.
        /// </summary>
        public static void PL_HCN(Transaction tr, Database db, Point3d p1, Point3d p2, short mau, string layer)
        {
            // The layer is ensured in the caller's transaction before pl.Layer is assigned by
            // name. This method does not commit; tr must be committed by the caller.
            Functions.TaoLayerNeuChuaCo(tr, db, layer, mau);
            // The corners go around the rectangle in order. p1 (0, 0, 0) and p2 (4, 2, 0) give (0,
            // 0), (4, 0), (4, 2), (0, 2), closed, at p1's Z. With four points, PL_AO never returns
            // null here.
            Polyline pl = PL_AO(new List<Point3d> { p1, new Point3d(p2.X, p1.Y, p1.Z), p2, new Point3d(p1.X, p2.Y, p1.Z) }, true);
            pl.Layer = layer;
            // The colour is also set on the entity itself, so the rectangle keeps colour mau even
            // if the layer's colour is changed later.
            pl.ColorIndex = mau;
            Functions.DrawEntity(pl, tr, db);
        }
    }
}
