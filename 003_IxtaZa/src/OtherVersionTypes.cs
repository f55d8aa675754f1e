using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace IxtaZa
{
    // Small types of the road tool's helpers (cross-section frames, chainage labels, debug markers).

    /// <summary>
    /// A rectangle given by its two opposite corners.
    /// </summary>
    public class HCN
    {
        public Point3d pt_min;
        public Point3d pt_max;

        public HCN(Point3d pt_min, Point3d pt_max)
        {
            this.pt_min = pt_min;
            this.pt_max = pt_max;
        }
    }

    /// <summary>
    /// Frame of one cross-section.
    /// </summary>
    public class Bao1MatCat
    {
        public Point3d ptMin;
        public Point3d ptMax;
    }

    /// <summary>
    /// One span of a polyline: its end points, layer and vertices.
    /// </summary>
    public class KhoangDauCuoiPL
    {
        public Point3d DiemDau;
        public Point3d DiemCuoi;
        public string Layer;
        public List<Point3d> ListVertex = new List<Point3d>();
    }

    /// <summary>
    /// An intersection point and the value labelled at it.
    /// </summary>
    public class Point3d_DiemGiao
    {
        public Point3d Position;
        public double DiemGiao;
    }

    /// <summary>
    /// One point of a cross-section: distance and level.
    /// </summary>
    public class data1diem
    {
        public double KC;
        public double CD;
    }

    /// <summary>
    /// The station-name text found for a chainage.
    /// </summary>
    public class TenCocInfo
    {
        public ObjectId id;
        public string text;
        public Point3d position;
        public Extents3d hop;
    }

    public class BaoMC_KCmin
    {
    }

    public class BaoMC_KCmax
    {
    }

    // Session state of the old sign-in ("hkpl_refresh_token").
    public static class TaiKhoan
    {
        public static bool is_login = false;
    }

    public static class AccessToken
    {
        public static string token = "";
    }

    public static class AccessTokenInfo
    {
        public static string LoaiThueBao = "Chưa đăng nhập";
    }
}
