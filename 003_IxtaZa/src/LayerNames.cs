/*
 * Collects string constants in three groups: Key_ members whose values mostly start with
 * layer_name_, SYVENIX_ layer values, and Hk_/Hkkx_ keys, which include the hk_diem_ data keys and
 * the block, table and layer-order keys. The values often differ from the member names in prefix,
 * case or wording, so any text lookup matches on the value and never on the member name. As const
 * fields, their values are compiled into every caller, so a changed value needs all dependent code
 * rebuilt.
 */
namespace IxtaZa
{
    public static class LayerNames
    {
        /// <summary>
        /// Member names use Key_, but the values use the prefix layer_name_.
        /// </summary>
        public const string Key_TenCoc = "layer_name_ten_coc";
        public const string Key_LyTrinh = "layer_name_ly_trinh";
        public const string Key_DongTK = "layer_name_dong_tk";
        public const string Key_TextTK = "layer_name_text_tk";
        public const string Key_dtn = "layer_name_dtn";
        public const string Key_VetHC = "layer_name_vet_huu_co";
        public const string Key_VetBun = "layer_name_vet_bun";
        public const string Key_DaoCap = "layer_name_dao_cap";

        /// <summary>
        /// These four values are PascalCase and have no layer_name_ prefix, unlike the entries
        /// above. Keep their exact case.
        /// </summary>
        public const string Key_ListHoanThien = "ListLayersTaoDuongHoanThien";
        public const string Key_DuongHoanThien = "LayerDuongHoanThien";
        public const string Key_ListHienTrang = "ListLayersTaoDuongHienTrang";
        public const string Key_DuongHienTrang = "LayerDuongHienTrang";

        /// <summary>
        /// The member names say K98, but neither value contains it
        /// ("layer_name_matduong_day_khuon_phai", "layer_name_dinh_khuon"), so searching stored
        /// text for k98 will not find these.
        /// </summary>
        public const string Key_DayKhuon_K98 = "layer_name_matduong_day_khuon_phai";
        public const string Key_DinhKhuon_K98 = "layer_name_dinh_khuon";

        public const string Key_MatDuongPhai = "layer_name_matduong_phai";
        public const string Key_MatDuongTrai = "layer_name_matduong_trai";

        public const string Key_DuongBaoTraiThuCong = "layer_name_duong_bao_dap_dat_trai";
        public const string Key_DuongBaoPhaiThuCong = "layer_name_duong_bao_dap_dat_phai";
        public const string Key_DuongBaoThuCong = "layer_name_duong_bao_dap_dat_thu_cong";
        /// <summary>
        /// Unlike its neighbours, this value begins with key_ rather than layer_name_.
        /// </summary>
        public const string Key_DuongBaoDapTongThuCong = "key_duong_bao_dap_dat_tong_thu_cong";

        public const string Key_TaoDiemTheoPLCoSan = "layer_name_dPLcoSan";

        // layer làm lựa chọn nhanh
        public const string Key_ListLayersQuickSelect = "ListLayersQuickSelect";

        // layer khung tên
        public const string Key_KhungTen = "KeyKhungTen";

        /// <summary>
        /// các đường phụ trợ tạo nút
        /// </summary>
        public const string Key_DuongTaoDocTrai = "layer_name_duong_tao_doc_trai";
        /// <summary>
        /// This pairs with Key_DuongTaoDocTrai above; the two values differ only in the trai/phai
        /// ending.
        /// </summary>
        public const string Key_DuongTaoDocPhai = "layer_name_duong_tao_doc_phai";


        // BRIRENO


        public const string SYVENIX_Key_pttn = "syvenix_pttn";
        /// <summary>
        /// The value "syvenix_input_tk" is lower case. Note that SYVENIX_Key_pttn ("syvenix_pttn")
        /// and SYVENIX_Layer_pt_tn ("syvenix_pt_tn") differ by one underscore.
        /// </summary>
        public const string SYVENIX_Key_input_tk = "syvenix_input_tk";
        /// <summary>
        /// These syvenix_ values are lower case while the SYVENIX_ values below are upper case; layer and
        /// key strings must keep their exact spelling.
        /// </summary>
        public const string SYVENIX_Layer_BMTN = "syvenix_bmtn";
        public const string SYVENIX_Layer_BMTK = "syvenix_bmtk";
        public const string SYVENIX_Layer_pt_tn = "syvenix_pt_tn";
        public const string SYVENIX_Layer_LuoiOvuong = "SYVENIX_Layer_LuoiOvuong";
        /// <summary>
        /// The value ends in lower-case "_split" while the member name reads LuoiOvuongSplit. It
        /// differs from SYVENIX_Layer_LuoiOvuong only by that suffix.
        /// </summary>
        public const string SYVENIX_Layer_LuoiOvuongSplit = "SYVENIX_Layer_LuoiOvuong_split";
        public const string SYVENIX_Layer_Node_Block = "SYVENIX_Layer_Node_Block";
        /// <summary>
        /// Here the member name and the value differ, for example Node_ChenhCao maps to SYVENIX_zdeta;
        /// search by value when tracing a layer in a drawing.
        /// </summary>
        public const string SYVENIX_Layer_Node_CDTK = "SYVENIX_CDTK";
        public const string SYVENIX_Layer_Node_CDTN = "SYVENIX_CDTN";
        public const string SYVENIX_Layer_Node_ChenhCao = "SYVENIX_zdeta";
        /// <summary>
        /// The value "SYVENIX_pl_ghi_chu_node_bien" contains no form of the word Leader.
        /// </summary>
        public const string SYVENIX_Layer_Node_Leader = "SYVENIX_pl_ghi_chu_node_bien";
        public const string SYVENIX_Layer_BaoLuoiOVuong = "SYVENIX_Layer_BaoLuoiOVuong";
        /// <summary>
        /// Both values drop the Layer_ part of the member name. Since dao and dap differ by one
        /// letter, a typo here silently swaps the two sets.
        /// </summary>
        public const string SYVENIX_Layer_Cell_info_dao = "SYVENIX_Cell_info_dao";
        public const string SYVENIX_Layer_Cell_info_dap = "SYVENIX_Cell_info_dap";
        public const string SYVENIX_Layer_ChanTaLuy = "SYVENIX_Layer_ChanTaLuy";

        // key Norralia

        public const string Hk_pL_tn = "hk_pltn";
        /// <summary>
        /// The member name ends in 2d, but the value ends in "_2pt".
        /// </summary>
        public const string Hk_PL_tn2d = "hk_pltn_2pt";
        public const string Hk_HoanThien = "hk_hoanthien";
        public const string Hk_HienTrang = "hk_hientrang";

        /// <summary>
        /// The Hkkx_ values differ from the Hk_HoanThien/Hk_HienTrang pair above only by the prefix
        /// hkkx_ versus hk_.
        /// </summary>
        public const string Hkkx_HoanThien = "hkkx_hoanthien";
        public const string Hkkx_HienTrang = "hkkx_hientrang";

        public const string Hk_DaoKhongThichHop = "hk_daokhongthichhop";
        public const string Hk_DaoKhongThichHopKin = "hk_daokhongthichhopkin";
        public const string Hk_DaoDat = "hk_daodat";
        public const string Hk_DaoDatKin = "hk_daodatkin";
        /// <summary>
        /// The value adds k98 ("hk_daokhuonk98"), matching the k98 in the Hk_Bao_Dap_Khuon values
        /// below.
        /// </summary>
        public const string Hk_DaoKhuon = "hk_daokhuonk98";
        /// <summary>
        /// The two-sided value has no 2ben suffix, while the one-sided one appends "_1ben".
        /// </summary>
        public const string Hk_Bao_Dap_2ben = "hk_plbaodapdat";
        public const string Hk_Bao_Dap_1ben = "hk_plbaodapdat_1ben";
        /// <summary>
        /// The Trai/Phai values spell out bentrai and benphai, unlike the LeDuong and NenDuong
        /// groups below, which end in trai/phai without ben.
        /// </summary>
        public const string Hk_Bao_Dap_Trai = "hk_plbaodapdatbentrai";
        public const string Hk_Bao_Dap_Phai = "hk_plbaodapdatbenphai";
        public const string Hk_Bao_Dap_LeDuong_Phai = "hk_baodapleduongphai";
        public const string Hk_Bao_Dap_LeDuong_Trai = "hk_baodapleduongtrai";
        public const string Hk_Bao_Dap_LeDuong_1ben = "hk_baodapleduong1ben";
        public const string Hk_Bao_Dap_NenDuong_Phai = "hk_baodapnenduongphai";
        public const string Hk_Bao_Dap_NenDuong_Trai = "hk_baodapnenduongtrai";
        public const string Hk_Bao_Dap_NenDuong_1ben = "hk_baodapnenduong1ben";
        public const string Hk_Bao_Dap_KhuonTrai = "hk_dapkhuonk98trai";
        public const string Hk_Bao_Dap_KhuonPhai = "hk_dapkhuonk98phai";
        public const string Hk_Bao_Dap_Khuon1ben = "hk_dapkhuonk98_1ben";
        /// <summary>
        /// The value "hk_baophanloptunglopmot" contains neither PLD nor PL.
        /// </summary>
        public const string Hk_PLD_PLtungLop = "hk_baophanloptunglopmot";
        public const string Hk_VeHinhTronTimMC = "hk_hinhtrontimmc";
        /// <summary>
        /// This is the only value in the group with upper-case letters. It equals its member name,
        /// unlike the lower-case hkkx_ values above.
        /// </summary>
        public const string Hkkx_ConvertLineToPL = "Hkkx_ConvertLineToPL";

        // key dữ liệu

        public const string Hk_Diem_pltn = "hk_diem_dtn";
        /// <summary>
        /// The member names say pltn but the values say dtn. The two-point variant ends "_plus_2pt"
        /// and the full one ends "_full".
        /// </summary>
        public const string Hk_Diem_pltn_2diem = "hk_diem_dtn_plus_2pt";
        public const string Hk_Diem_pltn_full = "hk_diem_dtn_full";

        public const string Hk_Diem_pl_hienTrang = "hk_diem_duong_hien_trang";

        public const string Hk_Diem_DaoKhongThichHop = "hk_diem_dao_khong_thich_hop";
        /// <summary>
        /// The value is "hk_diem_duong_dao_dat", and the Kin variant appends "_kin". DaoKhuon
        /// instead uses k98 ("hk_diem_dao_k98").
        /// </summary>
        public const string Hk_Diem_DaoNen = "hk_diem_duong_dao_dat";
        public const string Hk_Diem_DaoNen_Kin = "hk_diem_duong_dao_dat_kin";
        public const string Hk_Diem_DaoKhuon = "hk_diem_dao_k98";
        public const string Hk_Diem_DaoRanh = "hk_diem_dao_ranh";

        public const string Hk_Diem_DapKhuon = "hk_diem_dap_k98";
        /// <summary>
        /// The fill values use pld followed by nen_duong, le_duong, or nen_vs_le_duong for the
        /// combined key. DapKhuon instead uses "hk_diem_dap_k98".
        /// </summary>
        public const string Hk_Diem_DapNen = "hk_diem_pld_nen_duong";
        public const string Hk_Diem_DapLe = "hk_diem_pld_le_duong";
        public const string Hk_Diem_DapNen_vs_Le = "hk_diem_pld_nen_vs_le_duong";

        // Block
        public const string Hk_Text_TenKetCau = "hk_tenketcau";
        public const string Hk_Text_DienTichTungBen = "hk_text_dientichtungben";

        // table

        public const string Hk_Table = "hk_table_CD_KC";

        /// <summary>
        /// The value keeps the upper-case STT and L, unlike the other hk_ values.
        /// </summary>
        public const string Hk_STT_Lop = "hk_STT_Lop";
    }
}
