using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using OfficeOpenXml;
using Xunit;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

namespace IxtaZa.Tests
{
    /// <summary>
    /// Issue 5, Functions_SN: the surface, grid and volume computations, run in a drawing opened in the
    /// AutoCAD stand-in.
    /// </summary>
    public class FunctionsSNTests
    {
        // ------------------------------------------------------------ natural mesh (Main_SN.TaoLuoiTamGiac)

        [Fact]
        public void NaturalMesh_FacesCoverTheHull_CountIsDelaunays_ZKept()
        {
            var rnd = new Random(7);
            var pts = new List<Point3d> { P(0, 0, 5), P(100, 0, 6), P(100, 100, 7), P(0, 100, 8) };
            for (int i = 0; i < 60; i++) pts.Add(P(1 + rnd.NextDouble() * 98, 1 + rnd.NextDouble() * 98, rnd.NextDouble() * 10));
            TrongBanVe((doc, tr) =>
            {
                List<ObjectId> ids = Main_SN.TaoLuoiTamGiac(tr, doc.Editor, "syvenix_bmtn", 3, pts, null);
                List<TamGiac> tg = Doc(tr, ids);

                Assert.Equal(2 * pts.Count - 2 - 4, ids.Count); // any triangulation of n points with h on the hull
                Assert.All(ids, id => Assert.Equal("syvenix_bmtn", ((Face)tr.GetObject(id, OpenMode.ForRead)).Layer));
                Assert.Equal(100 * 100, tg.Sum(t => Math.Abs(DienTich(t))), 6);
                Assert.All(tg.SelectMany(t => new[] { t.P1, t.P2, t.P3 }),
                    v => Assert.Contains(pts, p => p.X == v.X && p.Y == v.Y && p.Z == v.Z));
            });
        }

        [Fact]
        public void NaturalMesh_FewerThanThreePoints_WarnsAndDrawsNothing()
        {
            TrongBanVe((doc, tr) =>
            {
                List<ObjectId> ids = null;
                List<string> hop = DongHopThoai(() => ids = Main_SN.TaoLuoiTamGiac(tr, doc.Editor, "syvenix_bmtn", 3, new List<Point3d> { P(0, 0, 0), P(1, 0, 0) }, null));
                Assert.Empty(ids);
                Assert.Contains(hop, s => s.Contains("Không tìm thấy danh sách điểm"));
            });
        }

        [Fact]
        public void Triangulation_BoundaryRingDropsTrianglesOutsideIt_OnlyWhenGiven()
        {
            var ring = new List<Point3d> { P(0, 0, 1), P(20, 0, 1), P(20, 10, 1), P(10, 10, 1), P(10, 20, 1), P(0, 20, 1) };
            var inside = new List<Point3d> { P(5, 5, 2), P(15, 5, 2), P(5, 15, 2), P(5, 5, 3) }; // (5,5) twice: kept once

            List<TamGiac> cut = Functions_SN.TaoListTamGiac(inside, ring, true);
            List<TamGiac> all = Functions_SN.TaoListTamGiac(inside.Concat(ring).ToList(), null, true);

            Assert.Equal(300, cut.Sum(t => Math.Abs(DienTich(t))), 6); // the L-shape, the bay at (10..20, 10..20) dropped
            Assert.Equal(350, all.Sum(t => Math.Abs(DienTich(t))), 6); // the convex hull
            Assert.Equal(2, cut.SelectMany(t => new[] { t.P1, t.P2, t.P3 }).First(v => v.X == 5 && v.Y == 5).Z);
        }

        // ------------------------------------------------------------ grid volumes

        [Fact]
        public void Volumes_2x2Grid_FlatNaturalAndDesignRaised_ExactFillPerCell()
        {
            TrongBanVe((doc, tr) =>
            {
                var (tn, tk, o) = LuoiVaO(doc, tr, x => 100, x => 101.5, Vuong(0, 0, 1, 1), Vuong(10, 0, 2, 1), Vuong(0, 10, 1, 2), Vuong(10, 10, 2, 2));
                var dTN = new Dictionary<string, double>(); var dTK = new Dictionary<string, double>();
                HashSet<string> nut = Functions_SN.NoiSuyCaoDoNode_ToanBoLuoiOvuong(tr, doc.Database, doc.Editor, o, tn, tk, dTN, dTK, "TK1");
                HashSet<string> o_ = Functions_SN.TinhKhoiLuongCellToanBoLuoi(tr, doc.Database, doc.Editor, o, dTN, dTK, 2, "TK1");

                Assert.Equal(9, nut.Count);
                List<NodeData> nd = nut.Select(h => Xr<NodeData>(doc, tr, h, Hk_key.SYVENIX_NodeInfo_An_Block)).ToList();
                Assert.All(nd, n => { Assert.Equal(100, n.zTN, 9); Assert.Equal(101.5, n.zTK, 9); Assert.Equal("TK1", n.TenLoDat); });
                Assert.Equal(new[] { "A1", "A2", "B1", "B2" }, nd.Single(n => n.listCellName.Count == 4).listCellName.OrderBy(s => s));

                Assert.Equal(4, o_.Count);
                foreach (string h in o_)
                {
                    CellData cd = Xr<CellData>(doc, tr, h, Hk_key.SYVENIX_CellInfo_An_Block);
                    Assert.Equal(1.5, cd.DH, 9);
                    Assert.Equal(100, cd.Area, 9);
                    Assert.Equal(150, cd.Volume, 9);
                    Assert.Equal("TK1", cd.TenLoDat);
                    Assert.Equal("SYVENIX_Cell_info_dap", Ent(doc, tr, h).Layer);
                }
            });
        }

        [Fact]
        public void Volumes_DHIsMeanOfNodeDifferences_NegativeIsCutOnCutLayer()
        {
            TrongBanVe((doc, tr) =>
            {
                // Natural rises 0.1 per m in X, design flat at 101: the A cell is fill, the B cell cut.
                var (tn, tk, o) = LuoiVaO(doc, tr, x => 100 + x / 10, x => 101, Vuong(0, 0, 1, 1), Vuong(10, 0, 2, 1));
                var dTN = new Dictionary<string, double>(); var dTK = new Dictionary<string, double>();
                Functions_SN.NoiSuyCaoDoNode_ToanBoLuoiOvuong(tr, doc.Database, doc.Editor, o, tn, tk, dTN, dTK, "");
                HashSet<string> o_ = Functions_SN.TinhKhoiLuongCellToanBoLuoi(tr, doc.Database, doc.Editor, o, dTN, dTK, 3, "");

                var cells = o_.ToDictionary(h => Xr<CellData>(doc, tr, h, Hk_key.SYVENIX_CellInfo_An_Block), h => Ent(doc, tr, h).Layer);
                CellData a = cells.Keys.Single(c => c.Name == "A1"), b = cells.Keys.Single(c => c.Name == "B1");
                Assert.Equal(0.5, a.DH, 9); Assert.Equal(50, a.Volume, 9); Assert.Equal("SYVENIX_Cell_info_dap", cells[a]);
                Assert.Equal(-0.5, b.DH, 9); Assert.Equal(-50, b.Volume, 9); Assert.Equal("SYVENIX_Cell_info_dao", cells[b]);
                Assert.Equal("Lô 1", a.TenLoDat); // no surface name given: the cell's own lot
            });
        }

        [Fact]
        public void Nodes_BoundaryNodesGetLeaderAnchoredWhereOnCommandEndedLooksForIt_InnerNodeNone()
        {
            TrongBanVe((doc, tr) =>
            {
                var (tn, tk, o) = LuoiVaO(doc, tr, x => 100, x => 101, Vuong(0, 0, 1, 1), Vuong(10, 0, 2, 1), Vuong(0, 10, 1, 2), Vuong(10, 10, 2, 2));
                HashSet<string> nut = Functions_SN.NoiSuyCaoDoNode_ToanBoLuoiOvuong(tr, doc.Database, doc.Editor, o, tn, tk, new Dictionary<string, double>(), new Dictionary<string, double>(), "");

                var leaders = nut.Select(h => (br: (BlockReference)Ent(doc, tr, h), info: Xr<Dictionary<string, object>>(doc, tr, h, "SYVENIX_DiemCanCuBlockNode")))
                    .Where(x => x.info != null).ToList();
                Assert.Equal(8, leaders.Count);
                Assert.DoesNotContain(leaders, x => Xr<NodeData>(doc, tr, x.br.Handle.ToString(), Hk_key.SYVENIX_NodeInfo_An_Block).listCellName.Count == 4);
                foreach (var (br, info) in leaders)
                {
                    var pl = (Polyline)Ent(doc, tr, info["handle_leader"].ToString());
                    Assert.Equal("SYVENIX_pl_ghi_chu_node_bien", pl.Layer);
                    Point3d nutXY = pl.GetPoint3dAt(pl.NumberOfVertices - 1);
                    Assert.Contains(o.SelectMany(c => c.Vertices), v => Math.Abs(v.X - nutXY.X) < 1e-9 && Math.Abs(v.Y - nutXY.Y) < 1e-9);
                    // Vertex 0 is the block's extreme line end on the named side, as OnCommandEnded recomputes it.
                    var ends = ((BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>()
                        .Select(id => tr.GetObject(id, OpenMode.ForRead) as Line).Where(l => l != null)
                        .SelectMany(l => new[] { l.StartPoint.TransformBy(br.BlockTransform), l.EndPoint.TransformBy(br.BlockTransform) }).ToList();
                    string side = info["DiemCanCuBlockNode"].ToString();
                    Point3d want = side == "Trái" ? ends.OrderBy(p => p.X).First() : side == "Phải" ? ends.OrderBy(p => -p.X).First()
                                 : side == "Trên" ? ends.OrderBy(p => -p.Y).First() : ends.OrderBy(p => p.Y).First();
                    Point3d v0 = pl.GetPoint3dAt(0);
                    Assert.Equal(want.X, v0.X, 9);
                    Assert.Equal(want.Y, v0.Y, 9);
                }
            });
        }

        // ------------------------------------------------------------ slope toe, contours

        [Fact]
        public void SlopeToe_MeetsNaturalGroundAtTheSlopeDistance()
        {
            TrongBanVe((doc, tr) =>
            {
                List<Point3d> DinhCua(Polyline3d r)
                {
                    Functions.DrawEntity(r, tr, doc.Database);
                    return r.Cast<ObjectId>().Select(id => ((PolylineVertex3d)tr.GetObject(id, OpenMode.ForRead)).Position).ToList();
                }
                List<TamGiac> tn = Functions_SN.TaoListTamGiac(new List<Point3d> { P(-50, -50, 100), P(60, -50, 100), P(60, 60, 100), P(-50, 60, 100) }, null, true);
                // fill, 1:1.5: 4 m high -> 6 m out; cut, 1:1.0: 3 m deep -> 3 m out
                foreach (var (zThietKe, khoangCach) in new[] { (104.0, 6.0), (97.0, 3.0) })
                {
                    var bien = new List<Point3d> { P(0, 0, zThietKe), P(10, 0, zThietKe), P(10, 10, zThietKe), P(0, 10, zThietKe) };
                    List<Point3d> q = DinhCua(Functions_SN.TaoDuong_TayLuy_Giao_MatTN(bien, true, 1.0, 1.5, tn, 2.5, true));

                    Assert.Equal(16, q.Count);
                    Assert.All(q, p =>
                    {
                        Assert.Equal(100, p.Z, 9);
                        double dx = Math.Max(0, Math.Max(-p.X, p.X - 10)), dy = Math.Max(0, Math.Max(-p.Y, p.Y - 10));
                        Assert.Equal(khoangCach, Math.Sqrt(dx * dx + dy * dy), 9); // outside the square, at the slope's reach
                    });
                }

                // Four corners, spaced 30 as button2 passes them, on a sloping mesh over 0..60: the first probe falls
                // off the mesh, and the toe between the platform and the mesh's edge is still found.
                var diemTN = new List<Point3d>();
                for (int i = 0; i <= 6; i++) for (int j = 0; j <= 6; j++) diemTN.Add(P(i * 10, j * 10, 10 + 0.05 * i * 10 + 0.02 * j * 10));
                var san = new List<Point3d> { P(15, 15, 11.5), P(45, 15, 11.5), P(45, 45, 11.8), P(15, 45, 11.8) };
                List<Point3d> chan = DinhCua(Functions_SN.TaoDuong_TayLuy_Giao_MatTN(san, true, 1.0, 1.5, Functions_SN.TaoListTamGiac(diemTN, null, true), 30, true));
                var mongDoi = new[] { P(14.484, 14.484, 11.014), P(45.759, 14.241, 12.573), P(46.004, 46.004, 13.220), P(14.836, 45.164, 11.645) };
                Assert.Equal(4, chan.Count);
                for (int k = 0; k < 4; k++) Assert.True(chan[k].DistanceTo(mongDoi[k]) < 0.01, chan[k].ToString());
            });
        }

        [Fact]
        public void Contours_PlaneRisingInX_StraightLinesAtEachLevel()
        {
            var pts = new List<Point3d>();
            for (int i = 0; i <= 4; i++) for (int j = 0; j <= 4; j++) pts.Add(P(i * 2.5, j * 2.5, i * 2.5 + 0.5));
            TrongBanVe((doc, tr) =>
            {
                Functions_SN.DrawPolylineContours(Functions_SN.TaoListTamGiac(pts, null, true), 2.0);

                var bt = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                List<Polyline> pls = ((BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead) as Polyline).Where(p => p != null).ToList();
                Assert.Equal(new[] { 2.0, 4, 6, 8, 10 }, pls.Select(p => p.Elevation).OrderBy(e => e));
                foreach (Polyline pl in pls)
                {
                    var v = Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint3dAt).ToList();
                    Assert.False(pl.Closed);
                    Assert.All(v, p => Assert.Equal(pl.Elevation - 0.5, p.X, 9));
                    Assert.Equal(0, v.Min(p => p.Y), 9);
                    Assert.Equal(10, v.Max(p => p.Y), 9);
                }
            });
        }

        // ------------------------------------------------------------ points, spacing, column letters

        [Fact]
        public void Points_CsvAndXlsxGiveTheSamePoints_HeaderSkipped()
        {
            string csv = Path.Combine(Path.GetTempPath(), "fsn_pts.csv"), xlsx = Path.ChangeExtension(csv, ".xlsx");
            object[][] rows = { new object[] { "STT", "X", "Y", "Z" }, new object[] { 1, 512345.125, 1234567.5, 3.25 }, new object[] { 2, 512350.0, 1234570.75, -1.5 } };
            File.WriteAllLines(csv, rows.Select(r => string.Join(",", r.Select(c => Convert.ToString(c, System.Globalization.CultureInfo.InvariantCulture)))));
            using (var pkg = new ExcelPackage())
            {
                var ws = pkg.Workbook.Worksheets.Add("Diem");
                for (int r = 0; r < rows.Length; r++) for (int c = 0; c < 4; c++) ws.Cells[r + 1, c + 1].Value = rows[r][c];
                pkg.SaveAs(new FileInfo(xlsx));
            }
            try
            {
                var want = new[] { (512345.125, 1234567.5, 3.25), (512350.0, 1234570.75, -1.5) };
                Assert.Equal(want, Functions_SN.ReadPointsFromFile(csv).Select(p => (p.X, p.Y, p.Z)));
                Assert.Equal(want, Functions_SN.ReadPointsFromFile(xlsx).Select(p => (p.X, p.Y, p.Z)));
            }
            finally { File.Delete(csv); File.Delete(xlsx); }
        }

        [Fact]
        public void Spacing_SkipsDuplicatePoints_DensifyKeepsVerticesWithinStep()
        {
            var sq = new List<Point3d> { P(0, 0, 0), P(0, 0, 0), P(10, 0, 0), P(10, 10, 4), P(0, 10, 4) };
            Assert.Equal(10, Functions_SN.TinhKhoangCachBamTrungBinh(sq, true, 0.1), 9);

            List<Point3d> d = Functions_SN.BamMinDanhSachDinh(sq, true, 4);
            Assert.Equal(12, d.Count);
            Assert.All(sq, p => Assert.Contains(d, x => x.X == p.X && x.Y == p.Y && x.Z == p.Z));
            Assert.All(Enumerable.Range(0, d.Count), i => Assert.InRange(Math.Sqrt(Math.Pow(d[(i + 1) % d.Count].X - d[i].X, 2) + Math.Pow(d[(i + 1) % d.Count].Y - d[i].Y, 2)), 3.3, 3.34));
            Assert.Equal(4 / 3.0, d.Single(p => p.X == 10 && Math.Abs(p.Y - 10 / 3.0) < 1e-9).Z, 9); // Z interpolated along the edge
        }

        [Fact]
        public void ColumnLetters_ExcelStyle()
        {
            Assert.Equal("A", Functions_SN.ConvertNumberToText(1));
            Assert.Equal("Z", Functions_SN.ConvertNumberToText(26));
            Assert.Equal("AA", Functions_SN.ConvertNumberToText(27));
        }

        // ------------------------------------------------------------ helpers

        static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        static double DienTich(TamGiac t) => ((t.P2.X - t.P1.X) * (t.P3.Y - t.P1.Y) - (t.P3.X - t.P1.X) * (t.P2.Y - t.P1.Y)) / 2;

        static List<TamGiac> Doc(Transaction tr, List<ObjectId> ids) =>
            Functions_SN.Get_info_LuoiTamGiacByFace(ids.Select(id => tr.GetObject(id, OpenMode.ForRead) as Face).ToList());

        // Opens an empty drawing, runs the body inside one transaction, then closes the drawing.
        static void TrongBanVe(Action<Document, Transaction> body)
        {
            AcAp.DocumentManager.Open(Path.Combine(Path.GetTempPath(), "fsn_" + Guid.NewGuid().ToString("N") + ".dwg"));
            Document doc = AcAp.DocumentManager.MdiActiveDocument;
            try
            {
                using (doc.LockDocument())
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    body(doc, tr);
                    tr.Commit();
                }
            }
            finally { AcAp.DocumentManager.CloseActive(); }
        }

        static int[] Vuong(int x, int y, int col, int row) => new[] { x, y, x + 10, y, x + 10, y + 10, x, y + 10, col, row };

        // Natural and design meshes over (-5..25)² through Main_SN, and the grid cells as Form5.TreeGrid writes them
        // (closed polyline on SYVENIX_Layer_LuoiOvuong with its DaGiac), read back as Form5.MenusAndAccount does.
        static (List<TamGiac>, List<TamGiac>, List<DaGiac>) LuoiVaO(Document doc, Transaction tr, Func<double, double> zTN, Func<double, double> zTK, params int[][] cells)
        {
            Database db = doc.Database;
            double[] c = { -5, 25 };
            var tn = Doc(tr, Main_SN.TaoLuoiTamGiac(tr, doc.Editor, "syvenix_bmtn", 3, c.SelectMany(x => c.Select(y => P(x, y, zTN(x)))).ToList(), null));
            var tk = Doc(tr, Main_SN.TaoLuoiTamGiac(tr, doc.Editor, "syvenix_bmtk", 4, c.SelectMany(x => c.Select(y => P(x, y, zTK(x)))).ToList(), null));
            Functions.TaoLayerNeuChuaCo(tr, db, "SYVENIX_Layer_LuoiOvuong", 7);
            var ids = new List<ObjectId>();
            foreach (int[] o in cells)
            {
                var pl = new Polyline();
                for (int i = 0; i < o.Length / 2 - 1; i++) pl.AddVertexAt(i, new Point2d(o[2 * i], o[2 * i + 1]), 0, 0, 0);
                pl.Closed = true;
                pl.Layer = "SYVENIX_Layer_LuoiOvuong";
                Functions.DrawEntity(pl, tr, db);
                int col = o[o.Length - 2], row = o[o.Length - 1];
                Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt(tr, pl.Id, new DaGiac { Row = row, Col = col, Width_nguyenBan = 10, Height_nguyenBan = 10, NumberVertex = pl.NumberOfVertices,
                    Cell_Name = Functions_SN.ConvertNumberToText(col) + row, Area = pl.Area, TenLoDat = "Lô 1" }, Hk_key.SYVENIX_CellInfo_An_DaGiac);
                ids.Add(pl.Id);
            }
            return (tn, tk, Functions_SN.Get_info_LuoiOVuongById(tr, ids));
        }

        static Entity Ent(Document doc, Transaction tr, string handle) =>
            (Entity)tr.GetObject(Functions.ConvertHandleToObjectId(doc.Database, handle), OpenMode.ForRead);

        static T Xr<T>(Document doc, Transaction tr, string handle, string key) =>
            Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<T>(tr, Functions.ConvertHandleToObjectId(doc.Database, handle), key);

        // Runs action while a background thread closes every form that opens (the MessageBox) and records its texts.
        static List<string> DongHopThoai(Action action)
        {
            var seen = new List<string>();
            bool done = false;
            var closer = new Thread(() =>
            {
                var handled = new HashSet<System.Windows.Forms.Form>();
                while (!Volatile.Read(ref done))
                {
                    System.Windows.Forms.Form[] open;
                    try { open = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                    foreach (var f in open.Where(f => f.IsHandleCreated && handled.Add(f)))
                        f.BeginInvoke(new Action(() =>
                        {
                            lock (seen) seen.Add(f.Text + "|" + string.Join("|", f.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text)));
                            f.Close();
                        }));
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            closer.Start();
            try { action(); }
            finally { Volatile.Write(ref done, true); closer.Join(); }
            lock (seen) return seen.ToList();
        }
    }
}
