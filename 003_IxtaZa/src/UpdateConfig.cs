namespace IxtaZa
{
    public class UpdateConfig
    {
        public string App { get; set; }
        public string PhienBanHienTai { get; set; }
        public string CredentialKey { get; set; }
    }

    /// <summary>
    /// Update settings for the syvenix app: its current version and the credential key whose stored
    /// token the check sends.
    /// </summary>
    public static class SYVENIX_UpdateConfig
    {
        public static readonly UpdateConfig Config = new UpdateConfig
        {
            App = "syvenix",
            PhienBanHienTai = SYVENIX_Version.phienBan,
            CredentialKey = "syvenix_refresh_token"
        };
    }

    public class UpdateResult
    {
        public bool ThanhCong { get; set; }
        public bool CoBanMoi { get; set; }
        public string PhienBanMoi { get; set; }
        public string ThongBao { get; set; }
    }
}
