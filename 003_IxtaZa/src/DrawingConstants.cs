/*
 * Shared constants for an AutoCAD drawing: a block name, a font name, color index numbers and a
 * plain data struct. The classes hold only compile-time constants, so callers read them directly.
 */
namespace IxtaZa
{
    public static class BlockNames
    {
        public const string Hk_TenKetCau = "hk_block_tenketcau";
    }

    public static class FontSize
    {
        /// <summary>
        /// The value is a font family name string, not a numeric size.
        /// </summary>
        public const string Hk_FontSize_Arial = "Arial";
    }

    /// <summary>
    /// These are AutoCAD color index numbers. Several names share one number, such as 6 for
    /// KC_DaoDatHo, KC_DaoKhuon, KC_DaoKhongThichHopKin and KC_KhongKL, so color alone cannot tell
    /// those entities apart.
    /// </summary>
    public static class ColorIndexs
    {
        public const short KC_DuongDen = 4;
        public const short KC_DuongDen2Diem = 5;
        public const short KC_DuongDenFull = 3;
        public const short KC_DaoDatHo = 6;
        public const short KC_DaoDatKin = 34;
        public const short KC_DaoKhuon = 6;
        public const short KC_DaoKhongThichHop = 2;
        public const short KC_DaoKhongThichHopKin = 6;
        public const short KC_DaoRanh = 8;
        public const short KC_DapLe = 2;
        public const short KC_DapNen = 3;
        public const short KC_DapNenVSLe = 4;
        public const short KC_DapKhuon = 3;
        public const short KC_Loi = 1;
        public const short KC_KhongKL = 6;
        public const short DuongHoanThien = 8;
        public const short DuongHienTrang = 5;
        public const short DuongHoanThienKhongXoa = 30;
        public const short DuongHienTrangKhongXoa = 4;
        public const short Table = 4;
        public const short Text_DienTichTungBen = 3;
        public const short STT_Lop = 4;
    }

    /// <summary>
    /// As a struct, BlockTim is copied on assignment, and its string fields stay null until set.
    /// </summary>
    public struct BlockTim
    {
        public Autodesk.AutoCAD.Geometry.Point3d Position;
        public string TenCoc;
        /// <summary>
        /// LyTrinh is stored both as text and as a double, and nothing here keeps the two in step.
        /// </summary>
        public string LyTrinhText;
        public string CaoDoTK;
        public double LyTrinh;
        public BaoMC_KCmin GocMin;
        public BaoMC_KCmax GocMax;
    }
}
