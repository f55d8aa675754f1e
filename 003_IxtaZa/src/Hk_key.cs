/*
 * Holds SYVENIX_ string constants whose values are text keys, and all but the first two values
 * equal their member names exactly. Because they are const, the C# compiler copies each value into
 * every assembly that uses it, so changing a value means rebuilding all callers.
 */
namespace IxtaZa
{
    public static class Hk_key
    {
        /// <summary>
        /// These two values start with lower-case syvenix_ while their member names are upper case.
        /// Keep the spelling exactly, since ordinary string comparison treats the two cases as
        /// different keys.
        /// </summary>
        public const string SYVENIX_Type_BMTN = "syvenix_type_BMTN";
        public const string SYVENIX_Type_BMTK = "syvenix_type_BMTK";

        /// <summary>
        /// These are not the same strings as LayerNames.SYVENIX_Layer_BMTN and SYVENIX_Layer_BMTK,
        /// whose values are "syvenix_bmtn" and "syvenix_bmtk", so one cannot stand in for the
        /// other.
        /// </summary>
        public const string SYVENIX_BMTN = "SYVENIX_BMTN";
        public const string SYVENIX_BMTK = "SYVENIX_BMTK";

        public const string SYVENIX_DuongBaoTaoLuoiOvuong = "SYVENIX_DuongBaoTaoLuoiOvuong";
        public const string SYVENIX_TenLoDat = "SYVENIX_TenLoDat";
        public const string SYVENIX_ListTenLoDat = "SYVENIX_ListTenLoDat";
        public const string SYVENIX_DuongBaoLoThung = "SYVENIX_DuongBaoLoThung";
        public const string SYVENIX_LuoiOvuong_GocXoay = "SYVENIX_LuoiOvuong_GocXoay";
        public const string SYVENIX_LuoiOvuong_SizeCell_X = "SYVENIX_LuoiOvuong_SizeCell_X";
        public const string SYVENIX_LuoiOvuong_SizeCell_Y = "SYVENIX_LuoiOvuong_SizeCell_Y";
        public const string SYVENIX_Layers_BMTN = "SYVENIX_Layers_BMTN";
        public const string SYVENIX_Layers_BMTK = "SYVENIX_Layers_BMTK";
        public const string SYVENIX_Layers_ChanTaLuy = "SYVENIX_Layers_ChanTaLuy";
        public const string SYVENIX_Layer_TaoDuongBaoOVuong = "SYVENIX_Layer_TaoDuongBaoOVuong";
        public const string SYVENIX_CellInfo_An_DaGiac = "SYVENIX_CellInfo_An_DaGiac";
        public const string SYVENIX_CellInfo_An_Mtext = "SYVENIX_CellInfo_An_Mtext";
        public const string SYVENIX_CellInfo_An_Block = "SYVENIX_CellInfo_An_Block";
        public const string SYVENIX_NodeInfo_An_Block = "SYVENIX_NodeInfo_An_Block";
        public const string SYVENIX_handle_leader = "SYVENIX_handle_leader";
        public const string SYVENIX_DiemCanCuBlockNode = "SYVENIX_DiemCanCuBlockNode";
        public const string SYVENIX_TreeNode_BeMat = "SYVENIX_TreeNode_BeMat";
        /// <summary>
        /// This value, "SYVENIX_ChanTaLuy", differs from SYVENIX_Layers_ChanTaLuy above and from
        /// LayerNames.SYVENIX_Layer_ChanTaLuy. They are three distinct strings.
        /// </summary>
        public const string SYVENIX_ChanTaLuy = "SYVENIX_ChanTaLuy";

    }
}
