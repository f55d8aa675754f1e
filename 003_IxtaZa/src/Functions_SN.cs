using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NetTopologySuite.Algorithm.Locate;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;
using OfficeOpenXml;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxtaZa.Tests")]

namespace IxtaZa
{
    /// <summary>
    /// Tính toán san nền: lưới tam giác, lưới ô vuông, cao độ nút, khối lượng đào đắp.
    /// Cao độ là Z; mọi phép hình học đều làm trên mặt bằng XY.
    /// </summary>
    internal static class Functions_SN
    {
        // ---------------------------------------------------------------- lưới tam giác

        /// <summary>Khoảng cách trung bình giữa các đỉnh liên tiếp (bỏ đoạn ngắn hơn doDaiToiThieu), không nhỏ hơn doDaiToiThieu.</summary>
        public static double TinhKhoangCachBamTrungBinh(List<Point3d> dsDinh, bool khepKin, double doDaiToiThieu)
        {
            // With fewer than two vertices there is no segment, so the minimum is returned as the
            // spacing.
            if (dsDinh == null || dsDinh.Count < 2) return doDaiToiThieu;
            double tong = 0; int dem = 0;
            int soDoan = khepKin ? dsDinh.Count : dsDinh.Count - 1;
            for (int i = 0; i < soDoan; i++)
            {
                double l = KhoangCachXY(dsDinh[i], dsDinh[(i + 1) % dsDinh.Count]);
                // Segments shorter than the minimum are left out so tiny steps do not pull the
                // average down. Lengths 10, 0.1 and 20 with minimum 1 give 15.
                if (l < doDaiToiThieu) continue;
                tong += l; dem++;
            }
            if (dem == 0) return doDaiToiThieu;
            return Math.Max(tong / dem, doDaiToiThieu);
        }

        /// <summary>Băm mịn: giữ mọi đỉnh, chèn thêm điểm đều trên mỗi đoạn sao cho khoảng cách không quá khoangCachBam.</summary>
        public static List<Point3d> BamMinDanhSachDinh(List<Point3d> dsDinh, bool khepKin, double khoangCachBam)
        {
            List<Point3d> kq = new List<Point3d>();
            if (dsDinh == null || dsDinh.Count == 0) return kq;
            // The negated comparison also treats a NaN spacing as invalid, and the input is
            // returned as an unchanged copy.
            if (dsDinh.Count == 1 || !(khoangCachBam > 0)) return new List<Point3d>(dsDinh);
            int soDoan = khepKin ? dsDinh.Count : dsDinh.Count - 1;
            int daChen = 0;
            for (int i = 0; i < dsDinh.Count; i++)
            {
                Point3d a = dsDinh[i];
                ThemNeuKhacTruoc(kq, a);
                // An open line has no segment after its last vertex.
                if (i >= soDoan) continue;
                Point3d b = dsDinh[(i + 1) % dsDinh.Count];
                // Each segment gets ceil(length / spacing) - 1 inserted points. A 10-long segment
                // with spacing 3 gives ceil(3.33) - 1 = 3 points at 2.5 intervals. A zero-length
                // segment gives -1, so the loop does not run.
                int n = (int)Math.Ceiling(KhoangCachXY(a, b) / khoangCachBam) - 1;
                // Once a million inserted points would be exceeded, the remaining segments keep
                // only their own vertices.
                if (daChen + n > 1000000) n = 0;
                for (int k = 1; k <= n; k++)
                {
                    double t = (double)k / (n + 1);
                    ThemNeuKhacTruoc(kq, new Point3d(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t));
                }
                daChen += Math.Max(n, 0);
            }
            // When the last kept point lands on the first, it is dropped so a ring does not repeat
            // its start.
            if (kq.Count > 1 && KhoangCachXY(kq[0], kq[kq.Count - 1]) < 1e-6) kq.RemoveAt(kq.Count - 1);
            return kq;
        }

        /// <summary>
        /// Tam giác Delaunay trên mặt bằng của hai danh sách điểm (giữ Z). Khi catTheoBien và danh sách thứ hai
        /// có từ 3 điểm, danh sách thứ hai là vòng biên: bỏ các tam giác có trọng tâm nằm ngoài vòng.
        /// </summary>
        public static List<TamGiac> TaoListTamGiac(List<Point3d> dsDiem, List<Point3d> dsDiemBienNgoai, bool catTheoBien)
        {
            List<TamGiac> kq = new List<TamGiac>();
            List<Point3d> tatCa = new List<Point3d>();
            if (dsDiem != null) tatCa.AddRange(dsDiem);
            if (dsDiemBienNgoai != null) tatCa.AddRange(dsDiemBienNgoai);
            if (tatCa.Count < 3) return kq;

            // Dời về gốc cục bộ (tâm khung bao) để phép tính hình học không mất chính xác với tọa độ lớn.
            double x0 = (tatCa.Min(p => p.X) + tatCa.Max(p => p.X)) / 2;
            double y0 = (tatCa.Min(p => p.Y) + tatCa.Max(p => p.Y)) / 2;

            Dictionary<string, Point3d> theoKhoa = new Dictionary<string, Point3d>();
            List<Coordinate> dsToaDo = new List<Coordinate>();
            int lechZ = 0;
            foreach (Point3d p in tatCa)
            {
                // Coordinates are rounded before keying, and the same rounded values go to the
                // triangulator. The lookup below relies on triangle corners coming back as exactly
                // these values, so each corner maps to its source point by exact key.
                double x = Math.Round(p.X - x0, 6), y = Math.Round(p.Y - y0, 6);
                string k = KhoaXY(x, y);
                Point3d cu;
                if (theoKhoa.TryGetValue(k, out cu))
                {
                    // For points at the same rounded position the first point's Z is kept;
                    // differing Z values are only counted.
                    if (Math.Abs(cu.Z - p.Z) > 1e-6) lechZ++;
                    continue;
                }
                theoKhoa[k] = p;
                dsToaDo.Add(new Coordinate(x, y));
            }
            if (lechZ > 0) Functions.WriteMessage($"\nCó {lechZ} điểm trùng vị trí nhưng khác cao độ, giữ cao độ điểm đầu.");
            if (dsToaDo.Count < 3) return kq;

            DelaunayTriangulationBuilder builder = new DelaunayTriangulationBuilder();
            builder.SetSites(dsToaDo);
            IList<Coordinate[]> dsTG;
            // Passing false leaves out the triangles attached to the triangulator's outer frame.
            // Any exception from the builder yields an empty list.
            try { dsTG = builder.GetSubdivision().GetTriangleCoordinates(false); }
            catch (Exception) { return kq; }

            IndexedPointInAreaLocator bien = null;
            if (catTheoBien && dsDiemBienNgoai != null && dsDiemBienNgoai.Count >= 3)
            {
                // The ring uses unrounded shifted coordinates and is closed by repeating its first
                // point, as a polygon ring must be.
                List<Coordinate> vong = dsDiemBienNgoai.Select(p => new Coordinate(p.X - x0, p.Y - y0)).ToList();
                vong.Add(vong[0].Copy());
                bien = new IndexedPointInAreaLocator(new GeometryFactory().CreatePolygon(vong.ToArray()));
            }

            foreach (Coordinate[] c in dsTG)
            {
                // dt is twice the signed area in plan, so slivers with an area under 1e-9 are
                // skipped.
                double dt = (c[1].X - c[0].X) * (c[2].Y - c[0].Y) - (c[2].X - c[0].X) * (c[1].Y - c[0].Y);
                if (Math.Abs(dt) < 2e-9) continue;
                // Only a centroid strictly outside the ring removes the triangle; a centroid on
                // the boundary keeps it.
                if (bien != null && bien.Locate(new Coordinate((c[0].X + c[1].X + c[2].X) / 3, (c[0].Y + c[1].Y + c[2].Y) / 3)) == Location.Exterior) continue;
                Point3d a = theoKhoa[KhoaXY(c[0].X, c[0].Y)], b = theoKhoa[KhoaXY(c[1].X, c[1].Y)], d = theoKhoa[KhoaXY(c[2].X, c[2].Y)];
                // Corners are reordered so every stored triangle runs counterclockwise in plan.
                kq.Add(dt > 0 ? new TamGiac(a, b, d) : new TamGiac(a, d, b));
            }
            return kq;
        }

        /// <summary>Tam giác từ các 3DFACE trên layer tenLayer trong danh sách đối tượng đã chọn.</summary>
        public static List<TamGiac> Get_info_LuoiTamGiac(string tenLayer, List<EntInfo> dsEnt)
        {
            List<TamGiac> kq = new List<TamGiac>();
            if (dsEnt == null || string.IsNullOrEmpty(tenLayer)) return kq;
            foreach (EntInfo ei in dsEnt)
            {
                if (ei == null || ei.face == null || !string.Equals(ei.layer, tenLayer, StringComparison.OrdinalIgnoreCase)) continue;
                FaceToTamGiac(ei.face, kq);
            }
            return kq;
        }

        /// <summary>Tam giác từ danh sách 3DFACE.</summary>
        public static List<TamGiac> Get_info_LuoiTamGiacByFace(List<Face> dsFace)
        {
            List<TamGiac> kq = new List<TamGiac>();
            if (dsFace == null) return kq;
            foreach (Face f in dsFace) FaceToTamGiac(f, kq);
            return kq;
        }

        private static void FaceToTamGiac(Face f, List<TamGiac> kq)
        {
            if (f == null || f.IsErased) return;
            // A 3DFACE always has four corners, and a triangular face repeats its third one. The
            // second triangle is therefore skipped when corner 3 equals corner 2. A quadrilateral
            // is split along the 0-2 diagonal.
            Point3d p0 = f.GetVertexAt(0), p1 = f.GetVertexAt(1), p2 = f.GetVertexAt(2), p3 = f.GetVertexAt(3);
            if (Math.Abs(DienTichKy(p0, p1, p2)) > 1e-12) kq.Add(new TamGiac(p0, p1, p2));
            if (p3.DistanceTo(p2) > 1e-9 && Math.Abs(DienTichKy(p0, p2, p3)) > 1e-12) kq.Add(new TamGiac(p0, p2, p3));
        }

        /// <summary>Đường đồng mức của lưới tam giác, mỗi mức k·khoangCachDongMuc là một hay nhiều polyline ở cao độ đó.</summary>
        public static void DrawPolylineContours(List<TamGiac> dsTamGiac, double khoangCachDongMuc)
        {
            if (dsTamGiac == null || dsTamGiac.Count == 0 || !(khoangCachDongMuc > 0)) return;
            double zMin = dsTamGiac.Min(t => Math.Min(t.P1.Z, Math.Min(t.P2.Z, t.P3.Z)));
            double zMax = dsTamGiac.Max(t => Math.Max(t.P1.Z, Math.Max(t.P2.Z, t.P3.Z)));
            // Only whole multiples of the interval inside the Z range are drawn. Z from 12.3 to
            // 15.9 with interval 1 gives levels 13, 14 and 15.
            long kDau = (long)Math.Ceiling(zMin / khoangCachDongMuc), kCuoi = (long)Math.Floor(zMax / khoangCachDongMuc);

            // This needs an active document; the contours go into its database.
            Database db = AcApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                const string layerDongMuc = "SYVENIX_DuongDongMuc";
                Functions.TaoLayerNeuChuaCo(tr, db, layerDongMuc, 3);
                for (long k = kDau; k <= kCuoi; k++)
                {
                    double L = k * khoangCachDongMuc;
                    List<Point3d[]> doan = new List<Point3d[]>();
                    foreach (TamGiac t in dsTamGiac)
                    {
                        Point3d[] v = { t.P1, t.P2, t.P3 };
                        List<Point3d> cat = new List<Point3d>();
                        for (int i = 0; i < 3; i++)
                        {
                            Point3d a = v[i], b = v[(i + 1) % 3];
                            // An edge crosses the level only when exactly one end is at or above
                            // it. A corner exactly at the level counts as above, so it is not cut
                            // twice. Edges with both ends on the same side never cut.
                            if ((a.Z >= L) == (b.Z >= L)) continue;
                            // Đầu mút theo thứ tự cố định để hai tam giác chung cạnh cho cùng một điểm.
                            if (a.X > b.X || (a.X == b.X && a.Y > b.Y)) { Point3d tam = a; a = b; b = tam; }
                            // b.Z differs from a.Z here because the two ends lie on opposite sides
                            // of the level.
                            double s = (L - a.Z) / (b.Z - a.Z);
                            cat.Add(new Point3d(a.X + (b.X - a.X) * s, a.Y + (b.Y - a.Y) * s, L));
                        }
                        // A triangle can cross a level on at most two edges, and a cut of zero
                        // length is dropped.
                        if (cat.Count == 2 && KhoangCachXY(cat[0], cat[1]) > 1e-9) doan.Add(cat.ToArray());
                    }
                    foreach (List<Point3d> chuoi in NoiDoan(doan))
                    {
                        // A closed chain ends on its start point, so a ring needs at least four
                        // entries. The repeated end is removed before Closed is set.
                        bool kin = chuoi.Count > 3 && KhoaXY(chuoi[0].X, chuoi[0].Y) == KhoaXY(chuoi[chuoi.Count - 1].X, chuoi[chuoi.Count - 1].Y);
                        if (kin) chuoi.RemoveAt(chuoi.Count - 1);
                        Polyline pl = new Polyline();
                        for (int i = 0; i < chuoi.Count; i++) pl.AddVertexAt(i, new Point2d(chuoi[i].X, chuoi[i].Y), 0, 0, 0);
                        pl.Closed = kin;
                        pl.Elevation = L;
                        pl.Layer = layerDongMuc;
                        Functions.DrawEntity(pl, tr, db);
                    }
                }
                tr.Commit();
            }
        }

        // Nối các đoạn thẳng có đầu mút trùng nhau (khóa chính xác) thành chuỗi điểm.
        private static List<List<Point3d>> NoiDoan(List<Point3d[]> doan)
        {
            // Each endpoint key lists the segments touching it; a key with only one segment is a
            // free end.
            Dictionary<string, List<int>> theoDiem = new Dictionary<string, List<int>>();
            for (int i = 0; i < doan.Count; i++)
                foreach (Point3d p in doan[i])
                {
                    string k = KhoaXY(p.X, p.Y);
                    if (!theoDiem.ContainsKey(k)) theoDiem[k] = new List<int>();
                    theoDiem[k].Add(i);
                }
            bool[] daDung = new bool[doan.Count];
            List<List<Point3d>> kq = new List<List<Point3d>>();
            // Bắt đầu từ đầu mút tự do (chuỗi hở) trước, rồi tới các vòng kín.
            IEnumerable<int> thuTu = Enumerable.Range(0, doan.Count)
                .OrderBy(i => (theoDiem[KhoaXY(doan[i][0].X, doan[i][0].Y)].Count == 1 || theoDiem[KhoaXY(doan[i][1].X, doan[i][1].Y)].Count == 1) ? 0 : 1);
            foreach (int batDau in thuTu)
            {
                if (daDung[batDau]) continue;
                daDung[batDau] = true;
                Point3d a = doan[batDau][0], b = doan[batDau][1];
                // If the second end is the free one, the segment is flipped so the chain grows
                // away from it.
                if (theoDiem[KhoaXY(b.X, b.Y)].Count == 1) { Point3d tam = a; a = b; b = tam; }
                List<Point3d> chuoi = new List<Point3d> { a, b };
                while (true)
                {
                    Point3d cuoi = chuoi[chuoi.Count - 1];
                    // FirstOrDefault returns 0 when no segment is left, and 0 is a valid index, so
                    // the check on the next line must run before the value is used.
                    int tiep = theoDiem[KhoaXY(cuoi.X, cuoi.Y)].FirstOrDefault(j => !daDung[j]);
                    if (!theoDiem[KhoaXY(cuoi.X, cuoi.Y)].Any(j => !daDung[j])) break;
                    daDung[tiep] = true;
                    Point3d[] s = doan[tiep];
                    // The chain continues with the far end of the joined segment. Where more than
                    // two segments share a point, the first unused one is taken and the rest start
                    // later chains.
                    chuoi.Add(KhoaXY(s[0].X, s[0].Y) == KhoaXY(cuoi.X, cuoi.Y) ? s[1] : s[0]);
                }
                kq.Add(chuoi);
            }
            return kq;
        }

        /// <summary>
        /// Chân taluy: từ mỗi điểm biên thiết kế, mái đào (1:heSoMaiDao) hay đắp (1:heSoMaiDap) đi ra theo pháp tuyến
        /// tới khi gặp mặt tự nhiên. Trả về null khi tìm được ít hơn 2 điểm.
        /// </summary>
        public static Polyline3d TaoDuong_TayLuy_Giao_MatTN(List<Point3d> dsDinhBien, bool khepKin, double heSoMaiDao, double heSoMaiDap, List<TamGiac> luoiTN, double buoc, bool huongRaNgoai)
        {
            if (dsDinhBien == null || dsDinhBien.Count < 2 || luoiTN == null || luoiTN.Count == 0 || !(buoc > 0)) return null;
            // The boundary is densified at the search step, so toe points lie at most one step
            // apart.
            List<Point3d> vong = BamMinDanhSachDinh(dsDinhBien, khepKin, buoc);
            int n = vong.Count;
            if (n < 2) return null;
            TinIndex tin = new TinIndex(luoiTN);

            double dienTich = 0;
            // This is twice the shoelace area; a positive sum means the ring runs
            // counterclockwise.
            for (int i = 0; i < n; i++) dienTich += vong[i].X * vong[(i + 1) % n].Y - vong[(i + 1) % n].X * vong[i].Y;
            // Pháp tuyến phải của cạnh (dy,-dx) hướng ra ngoài khi vòng ngược chiều kim đồng hồ.
            double dau = (dienTich > 0 ? 1 : -1) * (huongRaNgoai ? 1 : -1);

            Point3dCollection ketQua = new Point3dCollection();
            for (int i = 0; i < n; i++)
            {
                double nx = 0, ny = 0;
                // The vertex direction is the sum of the unit right normals of its adjacent edges,
                // and an open line's end vertices use their single edge. Edges that reverse cancel
                // out, and that vertex is then skipped.
                if (khepKin || i > 0) CongPhapTuyen(vong[(i - 1 + n) % n], vong[i], ref nx, ref ny);
                if (khepKin || i < n - 1) CongPhapTuyen(vong[i], vong[(i + 1) % n], ref nx, ref ny);
                double dai = Math.Sqrt(nx * nx + ny * ny);
                if (dai < 1e-12) continue;
                nx = nx / dai * dau; ny = ny / dai * dau;

                Point3d P = vong[i];
                double zN;
                // Boundary points off the natural surface produce no toe point.
                if (!tin.TryZ(P.X, P.Y, out zN)) continue;
                // A design point already on the natural surface is its own toe.
                if (Math.Abs(P.Z - zN) < 1e-6) { ketQua.Add(P); continue; }
                // Đắp khi thiết kế cao hơn tự nhiên (mái đi xuống), đào khi thấp hơn (mái đi lên).
                double doDoc = P.Z > zN ? -1.0 / heSoMaiDap : 1.0 / heSoMaiDao;
                // f(t) is the slope height minus the natural height at distance t along the
                // normal, and NaN off the surface. The toe is where f changes sign from f0.
                Func<double, double> f = t =>
                {
                    double z;
                    return tin.TryZ(P.X + t * nx, P.Y + t * ny, out z) ? P.Z + t * doDoc - z : double.NaN;
                };
                // The march runs up to the diagonal of the surface extents plus one step. If there
                // is no crossing within that distance, this point gets no toe.
                double f0 = P.Z - zN, tTruoc = 0, tMax = tin.DuongCheo;
                double? tGap = null;
                for (double t = buoc; t <= tMax + buoc; t += buoc)
                {
                    double ft = f(t);
                    // Điểm dò ra ngoài lưới cũng khép khoảng chia đôi: gặp mặt tự nhiên chỉ khi đầu kia còn trên lưới.
                    if (double.IsNaN(ft) || Math.Sign(ft) != Math.Sign(f0))
                    {
                        double lo = tTruoc, hi = t;
                        // Forty halvings shrink the bracket to the step divided by 2^40.
                        for (int k = 0; k < 40; k++)
                        {
                            double mid = (lo + hi) / 2, fm = f(mid);
                            if (!double.IsNaN(fm) && Math.Sign(fm) == Math.Sign(f0)) lo = mid; else hi = mid;
                        }
                        // If the far end of the bracket is still off the surface, the crossing was
                        // the surface edge rather than the ground, and no point is added.
                        if (!double.IsNaN(f(hi))) tGap = (lo + hi) / 2;
                        break;
                    }
                    tTruoc = t;
                }
                if (tGap == null) continue;
                double tg = tGap.Value;
                ketQua.Add(new Point3d(P.X + tg * nx, P.Y + tg * ny, P.Z + tg * doDoc));
            }
            if (ketQua.Count < 2) return null;
            // The polyline is not added to a database; the caller owns it.
            return new Polyline3d(Poly3dType.SimplePoly, ketQua, khepKin);
        }

        private static void CongPhapTuyen(Point3d a, Point3d b, ref double nx, ref double ny)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, l = Math.Sqrt(dx * dx + dy * dy);
            if (l < 1e-12) return;
            // This adds the right-hand normal (dy, -dx) at unit length; zero-length edges add
            // nothing.
            nx += dy / l; ny += -dx / l;
        }

        /// <summary>Polyline phẳng (cao độ 0) theo các đỉnh của polyline 3D; null khi pl3d null.</summary>
        public static Polyline Convert_PL3d_To_PL(Transaction tr, Polyline3d pl3d)
        {
            if (pl3d == null) return null;
            List<Point3d> dinh = new List<Point3d>();
            foreach (ObjectId v in pl3d)
            {
                // Vertices are read through the caller's transaction, and consecutive duplicates
                // are dropped.
                PolylineVertex3d pv = tr.GetObject(v, OpenMode.ForRead) as PolylineVertex3d;
                if (pv != null) ThemNeuKhacTruoc(dinh, pv.Position);
            }
            bool kin = pl3d.Closed;
            // A last vertex lying on the first is removed, and the result is treated as closed
            // even when the 3D polyline was open.
            if (dinh.Count > 1 && KhoangCachXY(dinh[0], dinh[dinh.Count - 1]) < 1e-6) { dinh.RemoveAt(dinh.Count - 1); kin = true; }
            Polyline pl = new Polyline();
            for (int i = 0; i < dinh.Count; i++) pl.AddVertexAt(i, new Point2d(dinh[i].X, dinh[i].Y), 0, 0, 0);
            pl.Closed = kin;
            pl.Elevation = 0;
            pl.Color = pl3d.Color;
            // The polyline is still returned with fewer than three vertices; only the message
            // warns.
            if (dinh.Count < 3) Functions.WriteMessage("\nPolyline 3D có ít hơn 3 đỉnh, không tạo được vùng.");
            return pl;
        }

        /// <summary>Đường bao ngoài của lưới tam giác (vòng cạnh biên có diện tích lớn nhất), đặt trên layer tenLayer.</summary>
        public static Polyline LayDuongBaoTuLuoiTamGiac(List<TamGiac> dsTamGiac, string tenLayer)
        {
            if (dsTamGiac == null || dsTamGiac.Count == 0)
            {
                Functions.WriteMessage("\nKhông có lưới tam giác để lấy đường bao.");
                return null;
            }
            Dictionary<string, Point3d> diem = new Dictionary<string, Point3d>();
            Dictionary<string, int> demCanh = new Dictionary<string, int>();
            List<string[]> canhCoHuong = new List<string[]>();
            foreach (TamGiac t in dsTamGiac)
            {
                // Each triangle is taken counterclockwise, so boundary edges run counterclockwise
                // around the outer boundary and clockwise around holes.
                Point3d[] v = DienTichKy(t.P1, t.P2, t.P3) > 0 ? new[] { t.P1, t.P2, t.P3 } : new[] { t.P1, t.P3, t.P2 };
                // Keys are rounded to 6 decimals so shared corners from different triangles match.
                string[] k = v.Select(p => KhoaXY(Math.Round(p.X, 6), Math.Round(p.Y, 6))).ToArray();
                for (int i = 0; i < 3; i++)
                {
                    diem[k[i]] = v[i];
                    string a = k[i], b = k[(i + 1) % 3];
                    if (a == b) continue;
                    // The undirected key is ordered so both directions of an edge count together.
                    // An edge used by exactly one triangle lies on the boundary.
                    string kc = string.CompareOrdinal(a, b) < 0 ? a + "|" + b : b + "|" + a;
                    demCanh[kc] = demCanh.TryGetValue(kc, out int c) ? c + 1 : 1;
                    canhCoHuong.Add(new[] { a, b, kc });
                }
            }
            Dictionary<string, List<string>> ra = new Dictionary<string, List<string>>();
            foreach (string[] c in canhCoHuong.Where(c => demCanh[c[2]] == 1))
            {
                if (!ra.ContainsKey(c[0])) ra[c[0]] = new List<string>();
                ra[c[0]].Add(c[1]);
            }

            List<Point3d> vongLonNhat = null; double dtLonNhat = 0;
            foreach (string dau in ra.Keys.ToList())
            {
                while (ra[dau].Count > 0)
                {
                    List<string> vong = new List<string> { dau };
                    string truoc = dau, hienTai = ra[dau][0];
                    ra[dau].RemoveAt(0);
                    // Tracing stops on returning to the start or at a dead end, so an unclosed
                    // path is still measured.
                    while (hienTai != dau && ra.ContainsKey(hienTai) && ra[hienTai].Count > 0)
                    {
                        vong.Add(hienTai);
                        // Ở đỉnh thắt (nhiều cạnh ra) lấy cạnh rẽ phải nhiều nhất.
                        List<string> cacCanh = ra[hienTai];
                        Point3d p0 = diem[truoc], p1 = diem[hienTai];
                        double gocVao = Math.Atan2(p1.Y - p0.Y, p1.X - p0.X);
                        string chon = cacCanh.OrderBy(s =>
                        {
                            double g = Math.Atan2(diem[s].Y - p1.Y, diem[s].X - p1.X) - gocVao;
                            while (g <= -Math.PI) g += 2 * Math.PI;
                            while (g > Math.PI) g -= 2 * Math.PI;
                            return g;
                        }).First();
                        cacCanh.Remove(chon);
                        truoc = hienTai; hienTai = chon;
                    }
                    List<Point3d> pts = vong.Select(s => diem[s]).ToList();
                    // DienTichXY is signed, so only counterclockwise rings can win; hole rings
                    // come out negative.
                    double dt = DienTichXY(pts);
                    if (dt > dtLonNhat) { dtLonNhat = dt; vongLonNhat = pts; }
                }
            }
            if (vongLonNhat == null)
            {
                Functions.WriteMessage("\nKhông tìm được đường bao của lưới tam giác.");
                return null;
            }
            Polyline pl = new Polyline();
            for (int i = 0; i < vongLonNhat.Count; i++) pl.AddVertexAt(i, new Point2d(vongLonNhat[i].X, vongLonNhat[i].Y), 0, 0, 0);
            pl.Closed = true;
            pl.Elevation = 0;
            // The result has elevation 0 and is not added to a database.
            pl.Layer = tenLayer;
            return pl;
        }

        // ---------------------------------------------------------------- lưới ô vuông

        /// <summary>Các ô lưới (DaGiac lưu trong Xrecord của polyline ô) trên layer tenLayer trong danh sách đã chọn.</summary>
        public static List<DaGiac> Get_info_LuoiOVuong(Transaction tr, string tenLayer, List<EntInfo> dsEnt)
        {
            List<DaGiac> kq = new List<DaGiac>();
            if (dsEnt == null) return kq;
            foreach (EntInfo ei in dsEnt)
            {
                if (ei == null || ei.pl == null || !string.Equals(ei.layer, tenLayer, StringComparison.OrdinalIgnoreCase)) continue;
                DaGiac d = DocDaGiac(tr, ei.id, ei.pl);
                if (d != null) kq.Add(d);
            }
            return kq;
        }

        /// <summary>Các ô lưới theo ObjectId (bỏ id rỗng, đã xóa, không phải Polyline hay không có DaGiac).</summary>
        public static List<DaGiac> Get_info_LuoiOVuongById(Transaction tr, List<ObjectId> dsId)
        {
            List<DaGiac> kq = new List<DaGiac>();
            if (dsId == null) return kq;
            foreach (ObjectId id in dsId)
            {
                if (id.IsNull || id.IsErased || !id.IsValid) continue;
                Polyline pl = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                if (pl == null) continue;
                DaGiac d = DocDaGiac(tr, id, pl);
                if (d != null) kq.Add(d);
            }
            return kq;
        }

        private static DaGiac DocDaGiac(Transaction tr, ObjectId id, Polyline pl)
        {
            // Polylines without stored DaGiac data are not cells and give null.
            DaGiac d = Functions.Dictionary_Xrecord_DocDuLieuAnTuEnt<DaGiac>(tr, id, Hk_key.SYVENIX_CellInfo_An_DaGiac);
            if (d == null) return null;
            d.Id = id;
            d.Handle = pl.Handle.ToString();
            List<Point3d> dinh = new List<Point3d>();
            for (int i = 0; i < pl.NumberOfVertices; i++) ThemNeuKhacTruoc(dinh, pl.GetPoint3dAt(i));
            // A closing vertex equal to the first is dropped so the vertex list holds each corner
            // once.
            if (dinh.Count > 1 && KhoangCachXY(dinh[0], dinh[dinh.Count - 1]) < 1e-6) dinh.RemoveAt(dinh.Count - 1);
            d.Vertices = dinh;
            // A stored area of zero or less falls back to the polyline's own area.
            if (d.Area <= 0) d.Area = pl.Area;
            // Point3d không đọc lại được qua JSON, nên trọng tâm tính lại từ hình.
            d.TrongTam = TrongTamXY(dinh);
            // A missing name is built from the column letters and the row: column 3, row 5 gives
            // "C5".
            if (string.IsNullOrEmpty(d.Cell_Name)) d.Cell_Name = ConvertNumberToText(d.Col) + d.Row;
            return d;
        }

        /// <summary>
        /// Nội suy cao độ tự nhiên (dictZ_TN) và thiết kế (dictZ_TK) tại mọi nút lưới, khóa NodeKey(x,y). Mỗi nút
        /// (theo lô, khóa) là một block trên SYVENIX_Layer_Node_Block với NodeData; nút biên có block
        /// dời ra ngoài và đường dẫn. Trả về handle các block nút.
        /// </summary>
        public static HashSet<string> NoiSuyCaoDoNode_ToanBoLuoiOvuong(Transaction tr, Database db, Editor ed, List<DaGiac> dsO, List<TamGiac> luoiTN, List<TamGiac> luoiTK, Dictionary<string, double> dictZ_TN, Dictionary<string, double> dictZ_TK, string tenBeMat)
        {
            HashSet<string> kq = new HashSet<string>();
            if (dsO == null || dsO.Count == 0 || luoiTN == null || luoiTN.Count == 0 || luoiTK == null || luoiTK.Count == 0) return kq;
            TinIndex tinTN = new TinIndex(luoiTN), tinTK = new TinIndex(luoiTK);
            int ngoaiLuoi = 0;

            // Gom nút theo (lô, khóa).
            Dictionary<string, NutTam> nut = new Dictionary<string, NutTam>();
            List<NutTam> thuTu = new List<NutTam>();
            foreach (DaGiac d in dsO)
            {
                if (d.Vertices == null) continue;
                string lo = ResolveTenLoDat(d, tenBeMat);
                Point3d tt = TrongTamXY(d.Vertices);
                // The orientation sign makes the corner angle below come out as the interior angle
                // for both clockwise and counterclockwise cells.
                double chieu = DienTichXY(d.Vertices) >= 0 ? 1 : -1;
                for (int i = 0; i < d.Vertices.Count; i++)
                {
                    Point3d v = d.Vertices[i];
                    string k = NodeKey(v.X, v.Y);
                    // Existing entries in the shared dictionaries are kept, so values filled
                    // earlier win and cells sharing a corner read one Z. Points off the surface
                    // take the nearest edge's Z and are counted.
                    if (!dictZ_TN.ContainsKey(k)) { bool ok; dictZ_TN[k] = tinTN.ZGanNhat(v.X, v.Y, out ok); if (!ok) ngoaiLuoi++; }
                    if (!dictZ_TK.ContainsKey(k)) { bool ok; dictZ_TK[k] = tinTK.ZGanNhat(v.X, v.Y, out ok); if (!ok) ngoaiLuoi++; }

                    NutTam nt;
                    // Nodes are grouped per lot, so a corner shared by two lots gets one block for
                    // each lot.
                    if (!nut.TryGetValue(lo + "|" + k, out nt))
                    {
                        nt = new NutTam { Lo = lo, Khoa = k, Diem = v };
                        nut[lo + "|" + k] = nt;
                        thuTu.Add(nt);
                    }
                    if (!nt.DsO.Contains(d.Cell_Name)) nt.DsO.Add(d.Cell_Name);
                    nt.TongX += tt.X; nt.TongY += tt.Y; nt.SoO++;
                    double kichThuoc = Math.Min(d.Width_nguyenBan, d.Height_nguyenBan);
                    // The smallest cell side around the node sets the symbol scale.
                    if (kichThuoc > 0 && (nt.KichThuoc == 0 || kichThuoc < nt.KichThuoc)) nt.KichThuoc = kichThuoc;
                    // Cộng góc trong của ô tại nút: nút biên là nút mà các ô quanh nó không phủ kín 360°.
                    Point3d a = d.Vertices[(i - 1 + d.Vertices.Count) % d.Vertices.Count], b = d.Vertices[(i + 1) % d.Vertices.Count];
                    double ax = a.X - v.X, ay = a.Y - v.Y, bx = b.X - v.X, by = b.Y - v.Y;
                    // This is the interior angle at the corner, in [0, 2π). It is π/2 for a square
                    // cell, so an inner node of four cells sums to 2π and an edge node of two
                    // cells sums to π.
                    double goc = Math.Atan2(chieu * (bx * ay - by * ax), bx * ax + by * ay);
                    nt.TongGoc += goc < 0 ? goc + 2 * Math.PI : goc;
                }
            }
            if (ngoaiLuoi > 0) ed.WriteMessage($"\n{ngoaiLuoi} cao độ nút nằm ngoài lưới tam giác, lấy theo tam giác gần nhất.");

            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Node_Block, 7);
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Node_CDTK, 1);
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Node_CDTN, 3);
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Node_ChenhCao, 5);
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Node_Leader, 8);
            ObjectId blockNut = LayBlockDef(tr, db, "SYVENIX_Node", true);

            int dem = 0;
            foreach (NutTam nt in thuTu)
            {
                dem++;
                Functions.UpdateProgress((int)((double)dem / thuTu.Count * 100));
                double zTN = dictZ_TN[nt.Khoa], zTK = dictZ_TK[nt.Khoa], dh = zTK - zTN;
                // The symbol scale is a tenth of the smallest cell side. 10-unit cells give scale
                // 1 and text height 0.3; without a size the scale is 1.
                double s = nt.KichThuoc > 0 ? 0.1 * nt.KichThuoc : 1.0;

                Point3d viTri = nt.Diem;
                string canCu = null;
                // Nodes whose cells do not fill a full turn lie on the boundary.
                if (nt.TongGoc < 2 * Math.PI - 1e-6)
                {
                    // Dời block ra ngoài theo trục trội của hướng từ tâm các ô tới nút.
                    double hx = nt.Diem.X - nt.TongX / nt.SoO, hy = nt.Diem.Y - nt.TongY / nt.SoO;
                    double dx = 0, dy = 0;
                    // The label names the side of the moved block that faces the node: a block
                    // moved right has the node on its left.
                    if (Math.Abs(hx) >= Math.Abs(hy)) { dx = hx >= 0 ? 1 : -1; canCu = hx >= 0 ? "Trái" : "Phải"; }
                    else { dy = hy >= 0 ? 1 : -1; canCu = hy >= 0 ? "Dưới" : "Trên"; }
                    viTri = new Point3d(nt.Diem.X + dx * 3 * s, nt.Diem.Y + dy * 3 * s, nt.Diem.Z);
                }

                BlockReference br = new BlockReference(viTri, blockNut);
                br.ScaleFactors = new Scale3d(s);
                br.Layer = LayerNames.SYVENIX_Layer_Node_Block;
                Functions.DrawEntity(br, tr, db);
                double h = 0.3 * s;
                ThemThuocTinh(tr, br, "CDTK", zTK.ToString("F3", CultureInfo.InvariantCulture), new Point3d(viTri.X + 0.6 * s, viTri.Y + 0.1 * s, viTri.Z), h, LayerNames.SYVENIX_Layer_Node_CDTK);
                ThemThuocTinh(tr, br, "CDTN", zTN.ToString("F3", CultureInfo.InvariantCulture), new Point3d(viTri.X + 0.6 * s, viTri.Y - 0.4 * s, viTri.Z), h, LayerNames.SYVENIX_Layer_Node_CDTN);
                // The sign is always written, and zero shows as "+".
                ThemThuocTinh(tr, br, "DH", (dh >= 0 ? "+" : "-") + Math.Abs(dh).ToString("F3", CultureInfo.InvariantCulture), new Point3d(viTri.X - 1.8 * s, viTri.Y + 0.1 * s, viTri.Z), h, LayerNames.SYVENIX_Layer_Node_ChenhCao);

                NodeData nd = new NodeData { TenLoDat = nt.Lo, listCellName = nt.DsO, zTN = zTN, zTK = zTK };
                Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt<NodeData>(tr, br.Id, nd, Hk_key.SYVENIX_NodeInfo_An_Block);

                if (canCu != null)
                {
                    // Đỉnh 0 ở điểm căn cứ của block (đầu nét chữ thập phía nút), đỉnh cuối ở nút.
                    double ox = canCu == "Trái" ? -0.5 * s : canCu == "Phải" ? 0.5 * s : 0;
                    double oy = canCu == "Dưới" ? -0.5 * s : canCu == "Trên" ? 0.5 * s : 0;
                    Polyline dan = new Polyline();
                    dan.AddVertexAt(0, new Point2d(viTri.X + ox, viTri.Y + oy), 0, 0, 0);
                    dan.AddVertexAt(1, new Point2d(nt.Diem.X, nt.Diem.Y), 0, 0, 0);
                    dan.Elevation = nt.Diem.Z;
                    dan.Layer = LayerNames.SYVENIX_Layer_Node_Leader;
                    Functions.DrawEntity(dan, tr, db);
                    Dictionary<string, object> canCuInfo = new Dictionary<string, object> { { "handle_leader", dan.Handle.ToString() }, { "DiemCanCuBlockNode", canCu } };
                    // The leader handle and side are stored on the block so the leader can be
                    // found from it.
                    Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt(tr, br.Id, canCuInfo, "SYVENIX_DiemCanCuBlockNode");
                }
                kq.Add(br.Handle.ToString());
            }
            return kq;
        }

        private class NutTam
        {
            public string Lo, Khoa;
            public Point3d Diem;
            public List<string> DsO = new List<string>();
            public double TongX, TongY, KichThuoc, TongGoc;
            public int SoO;
        }

        /// <summary>
        /// Khối lượng từng ô: DH = trung bình (zTK - zTN) tại các nút, V = DH × diện tích (âm là đào, dương là đắp).
        /// Mỗi ô một block trên layer đào/đắp với CellData. Trả về handle các block ô.
        /// </summary>
        public static HashSet<string> TinhKhoiLuongCellToanBoLuoi(Transaction tr, Database db, Editor ed, List<DaGiac> dsO, Dictionary<string, double> dictZ_TN, Dictionary<string, double> dictZ_TK, int soLeLamTron, string tenBeMat)
        {
            HashSet<string> kq = new HashSet<string>();
            if (dsO == null || dsO.Count == 0) return kq;
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Cell_info_dao, 1);
            Functions.TaoLayerNeuChuaCo(tr, db, LayerNames.SYVENIX_Layer_Cell_info_dap, 3);
            ObjectId blockO = LayBlockDef(tr, db, "SYVENIX_Cell_Info", false);
            // Negative decimal counts are clamped to 0, giving "F0".
            string f = "F" + Math.Max(soLeLamTron, 0);

            int dem = 0;
            foreach (DaGiac d in dsO)
            {
                dem++;
                Functions.UpdateProgress((int)((double)dem / dsO.Count * 100));
                if (d.Vertices == null) continue;
                double tong = 0; int soNut = 0;
                foreach (Point3d v in d.Vertices)
                {
                    string k = NodeKey(v.X, v.Y);
                    // Nodes missing from either dictionary are skipped, and DH averages only the
                    // nodes found.
                    if (!dictZ_TN.ContainsKey(k) || !dictZ_TK.ContainsKey(k)) continue;
                    tong += dictZ_TK[k] - dictZ_TN[k];
                    soNut++;
                }
                double dienTich = d.Area > 0 ? d.Area : Math.Abs(DienTichXY(d.Vertices));
                // Cells with no known node or a near-zero area get no block.
                if (soNut == 0 || dienTich < 1e-6) continue;
                double dh = tong / soNut;
                // Node differences of -0.2, -0.4, -0.3 and -0.1 average -0.25. Over an area of 100
                // the volume is -25, which is a cut.
                CellData cd = new CellData { TenLoDat = ResolveTenLoDat(d, tenBeMat), Name = d.Cell_Name, Row = d.Row, Col = d.Col, DH = dh, Area = dienTich, Volume = dh * dienTich };

                Point3d tt = TrongTamXY(d.Vertices);
                // A zero volume goes on the fill layer.
                string layer = cd.Volume < 0 ? LayerNames.SYVENIX_Layer_Cell_info_dao : LayerNames.SYVENIX_Layer_Cell_info_dap;
                BlockReference br = new BlockReference(tt, blockO);
                br.Layer = layer;
                Functions.DrawEntity(br, tr, db);
                // The text height is one twelfth of the cell height, so a 12-unit cell gives
                // height 1.
                double h = d.Height_nguyenBan > 0 ? d.Height_nguyenBan / 12 : Math.Sqrt(dienTich) / 12;
                ThemThuocTinh(tr, br, "TEN", cd.Name, new Point3d(tt.X, tt.Y + 1.5 * h, tt.Z), h, layer);
                ThemThuocTinh(tr, br, "DH", "DH=" + dh.ToString(f, CultureInfo.InvariantCulture), new Point3d(tt.X, tt.Y, tt.Z), h, layer);
                ThemThuocTinh(tr, br, "S", "S=" + dienTich.ToString(f, CultureInfo.InvariantCulture), new Point3d(tt.X, tt.Y - 1.5 * h, tt.Z), h, layer);
                ThemThuocTinh(tr, br, "V", "V=" + cd.Volume.ToString(f, CultureInfo.InvariantCulture), new Point3d(tt.X, tt.Y - 3 * h, tt.Z), h, layer);
                Functions.Dictionary_Xrecord_LuuDuLieuAnVaoEnt<CellData>(tr, br.Id, cd, Hk_key.SYVENIX_CellInfo_An_Block);
                kq.Add(br.Handle.ToString());
            }
            return kq;
        }

        private static ObjectId LayBlockDef(Transaction tr, Database db, string ten, bool coChuThap)
        {
            BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // An existing block of that name is returned as is, whatever coChuThap asks for.
            if (bt.Has(ten)) return bt[ten];
            bt.UpgradeOpen();
            BlockTableRecord btr = new BlockTableRecord();
            btr.Name = ten;
            ObjectId id = bt.Add(btr);
            tr.AddNewlyCreatedDBObject(btr, true);
            if (coChuThap)
            {
                // Chữ thập đơn vị: Form5.OnCommandEnded neo đường dẫn vào đầu mút các nét này.
                foreach (Line ln in new[] { new Line(new Point3d(-0.5, 0, 0), new Point3d(0.5, 0, 0)), new Line(new Point3d(0, -0.5, 0), new Point3d(0, 0.5, 0)) })
                {
                    btr.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);
                }
            }
            return id;
        }

        private static void ThemThuocTinh(Transaction tr, BlockReference br, string tag, string giaTri, Point3d viTri, double h, string layer)
        {
            AttributeReference ar = new AttributeReference();
            ar.Tag = tag;
            ar.TextString = giaTri;
            ar.Position = viTri;
            ar.Height = h;
            ar.Layer = layer;
            // Callers draw the block reference before appending attributes.
            br.AttributeCollection.AppendAttribute(ar);
            tr.AddNewlyCreatedDBObject(ar, true);
        }

        // ---------------------------------------------------------------- tiện ích

        /// <summary>Số cột sang chữ kiểu Excel: 1 → A, 26 → Z, 27 → AA; n ≤ 0 → "".</summary>
        public static string ConvertNumberToText(int so)
        {
            string kq = "";
            while (so > 0)
            {
                // The decrement makes this base 26 without a zero digit: 52 gives "AZ".
                so--;
                kq = (char)('A' + so % 26) + kq;
                so /= 26;
            }
            return kq;
        }

        /// <summary>Góc (độ) của đường nối hai điểm người dùng chọn; 0 khi hủy hay hai điểm trùng.</summary>
        public static double TinhGocNghieng_Do(Editor ed)
        {
            PromptPointResult r1 = ed.GetPoint(new PromptPointOptions("\nChọn điểm thứ nhất: "));
            if (r1.Status != PromptStatus.OK) return 0;
            PromptPointResult r2 = ed.GetPoint(new PromptPointOptions("\nChọn điểm thứ hai: "));
            if (r2.Status != PromptStatus.OK) return 0;
            // Picked points are in the user coordinate system and are moved to world coordinates
            // before the angle is taken. The result lies between -180 and 180 degrees.
            Point3d a = r1.Value.TransformBy(ed.CurrentUserCoordinateSystem), b = r2.Value.TransformBy(ed.CurrentUserCoordinateSystem);
            if (KhoangCachXY(a, b) < 1e-9) return 0;
            return Math.Round(Math.Atan2(b.Y - a.Y, b.X - a.X) * 180.0 / Math.PI, 6);
        }

        /// <summary>Hộp chọn file; đường dẫn được ghi vào nhãn và trả về, null khi hủy.</summary>
        public static string SelectFileAndShowPath(System.Windows.Forms.Label nhan)
        {
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.Filter = "Excel (*.xlsx)|*.xlsx|CSV/TXT (*.csv;*.txt)|*.csv;*.txt|All (*.*)|*.*";
                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return null;
                nhan.Text = dlg.FileName;
                return dlg.FileName;
            }
        }

        /// <summary>
        /// Điểm từ .xlsx (sheet đầu) hay .csv/.txt: mỗi dòng lấy ba số cuối là X, Y, Z (hai số: Z = 0); dòng khác
        /// (tiêu đề) bỏ qua.
        /// </summary>
        public static List<Point3d> ReadPointsFromFile(string duongDan)
        {
            List<Point3d> kq = new List<Point3d>();
            try
            {
                if (string.Equals(Path.GetExtension(duongDan), ".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    // This forces Export_SN's static constructor to run before the package is
                    // opened.
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Export_SN).TypeHandle);
                    // ReadWrite sharing lets the file be read while another program holds it open.
                    using (FileStream fs = new FileStream(duongDan, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (ExcelPackage pkg = new ExcelPackage(fs))
                    {
                        ExcelWorksheet ws = pkg.Workbook.Worksheets.FirstOrDefault();
                        if (ws == null || ws.Dimension == null) return kq;
                        for (int r = ws.Dimension.Start.Row; r <= ws.Dimension.End.Row; r++)
                        {
                            List<object> o = new List<object>();
                            for (int c = ws.Dimension.Start.Column; c <= ws.Dimension.End.Column; c++) o.Add(ws.Cells[r, c].Value);
                            ThemDiemTuDong(kq, o);
                        }
                    }
                }
                else
                {
                    foreach (string dong in File.ReadAllLines(duongDan))
                        ThemDiemTuDong(kq, dong.Split(new[] { ',', ';', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToList());
                }
            }
            catch (Exception ex)
            {
                Functions.WriteMessage("\nKhông đọc được file điểm: " + ex.Message);
            }
            return kq;
        }

        private static void ThemDiemTuDong(List<Point3d> kq, List<object> o)
        {
            List<double> so = new List<double>();
            foreach (object v in o)
            {
                if (v == null) continue;
                // Excel cells arrive as numbers. Text is parsed with the invariant culture first,
                // then with the current culture.
                if (v is double || v is int || v is long || v is float || v is decimal) { so.Add(Convert.ToDouble(v, CultureInfo.InvariantCulture)); continue; }
                string s = v.ToString().Trim();
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) so.Add(d);
            }
            // Taking the last three numbers lets a leading index column pass: "12 100.5 200.25
            // 3.1" gives (100.5, 200.25, 3.1). Rows with fewer than two numbers are skipped.
            if (so.Count >= 3) kq.Add(new Point3d(so[so.Count - 3], so[so.Count - 2], so[so.Count - 1]));
            else if (so.Count == 2) kq.Add(new Point3d(so[0], so[1], 0));
        }

        /// <summary>Điểm trkpt/rtept/wpt của file GPX: (lon·heSo, lat·heSo, ele); danh sách rỗng khi lỗi.</summary>
        public static List<Point3d> GetPointsFromGpx(string duongDan, double heSo)
        {
            List<Point3d> kq = new List<Point3d>();
            try
            {
                foreach (XElement e in XDocument.Load(duongDan).Descendants())
                {
                    string ten = e.Name.LocalName;
                    if (ten != "trkpt" && ten != "rtept" && ten != "wpt") continue;
                    // A point that fails to parse ends the read, but points read before it are
                    // still returned.
                    double lat = double.Parse((string)e.Attribute("lat"), CultureInfo.InvariantCulture);
                    double lon = double.Parse((string)e.Attribute("lon"), CultureInfo.InvariantCulture);
                    XElement ele = e.Elements().FirstOrDefault(x => x.Name.LocalName == "ele");
                    double z = ele != null ? double.Parse(ele.Value, CultureInfo.InvariantCulture) : 0;
                    // Longitude becomes X and latitude becomes Y, both multiplied by heSo; the
                    // elevation stays unscaled.
                    kq.Add(new Point3d(lon * heSo, lat * heSo, z));
                }
            }
            catch (Exception ex)
            {
                Functions.WriteMessage("\nKhông đọc được file GPX: " + ex.Message);
            }
            return kq;
        }

        // ---------------------------------------------------------------- hình học dùng chung

        /// <summary>Khóa nút lưới "x,y" làm tròn 3 số lẻ, dùng chung cho cao độ nút và khối lượng ô.</summary>
        private static string NodeKey(double x, double y)
        {
            // Adding 0.0 turns a negative zero into zero so "-0.000" and "0.000" keys do not
            // differ. Points within the rounding share one key.
            return (Math.Round(x, 3) + 0.0).ToString("F3", CultureInfo.InvariantCulture) + "," + (Math.Round(y, 3) + 0.0).ToString("F3", CultureInfo.InvariantCulture);
        }

        private static string ResolveTenLoDat(DaGiac d, string tenBeMat)
        {
            if (!string.IsNullOrEmpty(tenBeMat)) return tenBeMat;
            return d.TenLoDat ?? "";
        }

        private static string KhoaXY(double x, double y)
        {
            // The round-trip format keeps every bit, so keys match only for identical values.
            return x.ToString("R", CultureInfo.InvariantCulture) + "," + y.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double KhoangCachXY(Point3d a, Point3d b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        private static void ThemNeuKhacTruoc(List<Point3d> ds, Point3d p)
        {
            // Consecutive points within 1e-6 of each other in plan are merged regardless of Z.
            if (ds.Count == 0 || KhoangCachXY(ds[ds.Count - 1], p) >= 1e-6) ds.Add(p);
        }

        private static double DienTichKy(Point3d a, Point3d b, Point3d c)
        {
            return ((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
        }

        private static double DienTichXY(List<Point3d> ds)
        {
            double s = 0;
            for (int i = 0; i < ds.Count; i++)
            {
                Point3d a = ds[i], b = ds[(i + 1) % ds.Count];
                // Terms are taken relative to the first vertex to limit precision loss at large
                // coordinates. The result is positive for counterclockwise order.
                s += (a.X - ds[0].X) * (b.Y - ds[0].Y) - (b.X - ds[0].X) * (a.Y - ds[0].Y);
            }
            return s / 2;
        }

        private static Point3d TrongTamXY(List<Point3d> ds)
        {
            if (ds == null || ds.Count == 0) return Point3d.Origin;
            double s = 0, cx = 0, cy = 0, x0 = ds[0].X, y0 = ds[0].Y;
            for (int i = 0; i < ds.Count; i++)
            {
                double ax = ds[i].X - x0, ay = ds[i].Y - y0, bx = ds[(i + 1) % ds.Count].X - x0, by = ds[(i + 1) % ds.Count].Y - y0;
                double c = ax * by - bx * ay;
                s += c; cx += (ax + bx) * c; cy += (ay + by) * c;
            }
            // For a near-zero area the centroid falls back to the vertex average. Z always comes
            // from the first vertex.
            if (Math.Abs(s) < 1e-12) return new Point3d(ds.Average(p => p.X), ds.Average(p => p.Y), ds[0].Z);
            return new Point3d(x0 + cx / (3 * s), y0 + cy / (3 * s), ds[0].Z);
        }

        /// <summary>Chỉ mục lưới ô theo khung bao tam giác: tìm tam giác chứa điểm và nội suy Z.</summary>
        private class TinIndex
        {
            private readonly List<TamGiac> _tg;
            private readonly Dictionary<long, List<int>> _o = new Dictionary<long, List<int>>();
            private readonly double _x0, _y0, _kt;
            public readonly double DuongCheo;

            public TinIndex(List<TamGiac> tg)
            {
                _tg = tg;
                double xMin = double.MaxValue, yMin = double.MaxValue, xMax = double.MinValue, yMax = double.MinValue;
                foreach (TamGiac t in tg)
                    foreach (Point3d p in new[] { t.P1, t.P2, t.P3 })
                    { xMin = Math.Min(xMin, p.X); yMin = Math.Min(yMin, p.Y); xMax = Math.Max(xMax, p.X); yMax = Math.Max(yMax, p.Y); }
                _x0 = xMin; _y0 = yMin;
                DuongCheo = Math.Sqrt((xMax - xMin) * (xMax - xMin) + (yMax - yMin) * (yMax - yMin));
                // The cell size is twice the square root of the extent area per triangle, so a 100
                // by 100 extent with 5000 triangles gives about 2.83. The floor of 1e-6 keeps a
                // zero-area extent from dividing by zero.
                _kt = Math.Max(Math.Sqrt((xMax - xMin) * (yMax - yMin) / Math.Max(tg.Count, 1)) * 2, 1e-6);
                for (int i = 0; i < tg.Count; i++)
                {
                    TamGiac t = tg[i];
                    // Each triangle is listed in every cell its bounding box touches.
                    int i0 = O(Math.Min(t.P1.X, Math.Min(t.P2.X, t.P3.X)) - _x0), i1 = O(Math.Max(t.P1.X, Math.Max(t.P2.X, t.P3.X)) - _x0);
                    int j0 = O(Math.Min(t.P1.Y, Math.Min(t.P2.Y, t.P3.Y)) - _y0), j1 = O(Math.Max(t.P1.Y, Math.Max(t.P2.Y, t.P3.Y)) - _y0);
                    for (int a = i0; a <= i1; a++)
                        for (int b = j0; b <= j1; b++)
                        {
                            List<int> ds;
                            if (!_o.TryGetValue(Khoa(a, b), out ds)) _o[Khoa(a, b)] = ds = new List<int>();
                            ds.Add(i);
                        }
                }
            }

            private int O(double v) { return (int)Math.Floor(v / _kt); }
            /// <summary>
            /// The cast to uint keeps a negative b from sign-extending over the high half.
            /// </summary>
            private static long Khoa(int a, int b) { return ((long)a << 32) ^ (uint)b; }

            /// <summary>Z trên tam giác chứa (x,y); false khi điểm ở ngoài lưới.</summary>
            public bool TryZ(double x, double y, out double z)
            {
                z = double.NaN;
                List<int> ds;
                // Points outside every listed cell are off the surface.
                if (!_o.TryGetValue(Khoa(O(x - _x0), O(y - _y0)), out ds)) return false;
                foreach (int i in ds)
                {
                    TamGiac t = _tg[i];
                    Point3d a = t.P1, b = t.P2, c = t.P3;
                    double d = (b.Y - c.Y) * (a.X - c.X) + (c.X - b.X) * (a.Y - c.Y);
                    if (Math.Abs(d) < 1e-18) continue;
                    // These are barycentric weights. The -1e-9 tolerance accepts points on edges,
                    // and the first triangle found wins.
                    double l1 = ((b.Y - c.Y) * (x - c.X) + (c.X - b.X) * (y - c.Y)) / d;
                    double l2 = ((c.Y - a.Y) * (x - c.X) + (a.X - c.X) * (y - c.Y)) / d;
                    double l3 = 1 - l1 - l2;
                    if (l1 < -1e-9 || l2 < -1e-9 || l3 < -1e-9) continue;
                    z = l1 * a.Z + l2 * b.Z + l3 * c.Z;
                    return true;
                }
                return false;
            }

            /// <summary>Z tại (x,y); ngoài lưới thì lấy điểm gần nhất trên cạnh tam giác gần nhất (ok = false).</summary>
            public double ZGanNhat(double x, double y, out bool ok)
            {
                double z;
                ok = TryZ(x, y, out z);
                if (ok) return z;
                // This falls back to scanning every edge of every triangle, taking Z from the
                // closest point on the closest edge. With no triangles the result stays NaN.
                double tot = double.MaxValue;
                foreach (TamGiac t in _tg)
                {
                    Point3d[] v = { t.P1, t.P2, t.P3 };
                    for (int i = 0; i < 3; i++)
                    {
                        Point3d a = v[i], b = v[(i + 1) % 3];
                        double dx = b.X - a.X, dy = b.Y - a.Y, l2 = dx * dx + dy * dy;
                        double s = l2 > 0 ? Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / l2)) : 0;
                        double px = a.X + s * dx - x, py = a.Y + s * dy - y, kc = px * px + py * py;
                        if (kc < tot) { tot = kc; z = a.Z + s * (b.Z - a.Z); }
                    }
                }
                return z;
            }
        }
    }
}
