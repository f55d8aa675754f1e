/*
 * Runs an update check before the hkn AutoCAD command opens a single modeless Form5.
 * KiemTraCapNhat posts the stored token, compares the returned version with the configured one and
 * reports the outcome through UpdateResult. ShowFormSN stops at an update prompt when a newer
 * version exists. Otherwise it reuses or creates the form, and the close handler clears the shared
 * reference.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using BrireNo.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxtaZa
{
    public class BrireNoApp : MarshalByRefObject, IBrireNoApp
    {

        /// <summary>
        /// Sends the token stored under config.CredentialKey. ThanhCong is false with a message
        /// when there is no reply, success is missing or false, or the check throws (a missing or
        /// unparsable version, a network error).
        /// </summary>
        public static UpdateResult KiemTraCapNhat(UpdateConfig config)
        {
            UpdateResult result = new UpdateResult();

            try
            {
                // The token read from the configured credential key is the only entry in the
                // request parameters.
                var param = new Dictionary<string, string>
{
    { "token", CL_Credential.Load(config.CredentialKey) }
};

                JObject check = global::BrireNo.Update.Class1.POST("https://updates.example/api/check-version.php", param, 10000);

                if (check == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Không kết nối được máy chủ cập nhật.";
                    return result;
                }

                // The bool cast runs only after the null test, so a reply without success takes
                // this branch instead of throwing.
                if (check["success"] == null || !(bool)check["success"])
                {
                    result.ThanhCong = false;
                    result.ThongBao = check["msg"] != null
                        ? check["msg"].ToString()
                        : "Không kiểm tra được phiên bản.";
                    return result;
                }

                string serverVersion = check["version"].ToString();

                // System.Version compares part by part as numbers: current 1.2.0 against server
                // 1.10 gives minor 10 > 2, so CoBanMoi is true, where an ordinal string comparison
                // would not.
                var current = new System.Version(config.PhienBanHienTai);
                var server = new System.Version(serverVersion);

                result.ThanhCong = true;
                result.CoBanMoi = server > current;
                result.PhienBanMoi = serverVersion;
                result.ThongBao = "";

                return result;
            }
            catch (System.Exception ex)
            {
                result.ThanhCong = false;
                result.ThongBao = ex.Message;
                return result;
            }
        }




        /// <summary>
        /// Static, so every instance of this class sees the same form; it is null before the first
        /// open and again after a close.
        /// </summary>
        private static Form5 _frmSN;

        [CommandMethod("hkn")]
        public void ShowFormSN()
        {
            try
            {
                // A failed check leaves ThanhCong false and falls through to the form, so it does
                // not block the command.
                var updateResult = KiemTraCapNhat(SYVENIX_UpdateConfig.Config);

                if (updateResult.ThanhCong && updateResult.CoBanMoi)
                {
                    MessageBox.Show("Có phiên bản mới V" + updateResult.PhienBanMoi + ".\n\nVui lòng cập nhật.",
                        "Cập nhật BrireNo", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    // Returns after starting the update, so no form opens when a newer version
                    // exists.
                    Update.AutoUpdateSYVENIX();
                    return;
                }

                if (_frmSN != null && !_frmSN.IsDisposed)
                {
                    if (_frmSN.WindowState == FormWindowState.Minimized)
                        _frmSN.WindowState = FormWindowState.Normal;

                    _frmSN.Activate();
                    _frmSN.BringToFront();
                    return;
                }

                _frmSN = new Form5();
                // Subscribed before showing, so closing clears _frmSN and the next hkn builds a
                // new form.
                _frmSN.FormClosed += frmSN_FormClosed;

                // Modeless, so the command returns while the form stays open.
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(_frmSN);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("LỖI:\n" + ex.ToString());
            }
        }

        static void frmSN_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_frmSN != null)
            {
                _frmSN.FormClosed -= frmSN_FormClosed;
                _frmSN = null;
            }
        }
    }
}
