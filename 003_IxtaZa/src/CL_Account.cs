/*
 * Handles account sessions for an AutoCAD plugin and adds one drawing command. CL_TaiKhoan has two
 * sets of methods. One set talks to the server through api.POST_TOKEN, using a fixed stored
 * refresh token and global flags such as TaiKhoan.is_login. The other set posts form data to the
 * URLs in a LoginConfig and reports back through a LoginResult without touching global state. In
 * that second set, DangNhap stores a refresh token under the config's CredentialKey,
 * DangNhapTuDongTongQuat later exchanges it for a new access token, and KiemTraQuyenSuDung falls
 * back to that exchange once the access token's exp has passed. ClassTest registers a command that
 * turns a picked block's curves into one outline region.
 */
using System;

using System.Windows.Forms;


using System.Collections.Generic;
using System.Management;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

using Autodesk.AutoCAD.Runtime;
using System.Globalization;
using Microsoft.Win32;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace IxtaZa
{
    /// <summary>
    /// Holds only static methods and keeps no instance state. The methods share the stored
    /// credential and the global session flags.
    /// </summary>
    class CL_TaiKhoan
    {
        /// <summary>
        /// Sets TaiKhoan.is_login to true only when both server calls succeed: the token refresh
        /// and the online-status update. Every other path returns false.
        /// </summary>
        public static bool DangNhapTuDong()
        {
            // This fixed key is separate from LoginConfig.CredentialKey. With nothing stored, the
            // method returns false before any network call.
            string refreshTokenJWT = CL_Credential.Load("hkpl_refresh_token");
            if (refreshTokenJWT != null)
            {
                JObject result = api.POST_TOKEN("refresh-token", refreshTokenJWT);

                if ((bool)result["success"])
                {
                    // The new access token is stored globally before ReadAccessTokenToClass runs.
                    // This happens before the online-status call, so it stays set even if that
                    // later call fails.
                    string nouce = (string)result["access_token"];
                    AccessToken.token = nouce;
                    Functions.ReadAccessTokenToClass();
                    // The refresh token is sent again here, not the access token just received.
                    JObject result2 = api.POST_TOKEN("update-is-online", refreshTokenJWT);
                    if ((bool)result2["success"])
                    {
                        TaiKhoan.is_login = true;
                        return true;
                    }
                    else
                    {
                        // On this path is_login is left as it was, while AccessToken.token already
                        // holds the new value.
                        MessageBox.Show(
                        result2["msg"]?.ToString() ?? "",
                        "IxtaZa - Cảnh báo",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                        return false;
                    }
                }
                else
                {
                    TaiKhoan.is_login = false;
                    return false;
                }
            }
            else return false;
        }
        /// <summary>
        /// Returns false only when no session was active. Otherwise it returns true, whatever the
        /// server answers.
        /// </summary>
        public static bool DangXuat()
        {
            if (!TaiKhoan.is_login) return false;
            // The flag is cleared before the request. The local session therefore counts as ended
            // even if the server call fails or throws.
            TaiKhoan.is_login = false;
            JObject result = api.POST_TOKEN("dang-xuat", CL_Credential.Load("hkpl_refresh_token"));
            if ((bool)result["success"])
            {
                // Only a successful server reply resets the subscription label and shows the
                // server's message.
                AccessTokenInfo.LoaiThueBao = "Chưa đăng nhập";
                MessageBox.Show((string)result["msg"], "IxtaZa - Phần mềm phân lớp đắp đất nền đường", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return true; ;
        }
        /// <summary>
        /// Works like DangXuat against the "dang-xuat-all" endpoint, but without the login check,
        /// so it always sends the request and returns true.
        /// </summary>
        public static bool DangXuatAll()
        {

            TaiKhoan.is_login = false;
            JObject result = api.POST_TOKEN("dang-xuat-all", CL_Credential.Load("hkpl_refresh_token"));
            if ((bool)result["success"])
            {
                AccessTokenInfo.LoaiThueBao = "Chưa đăng nhập";
                MessageBox.Show((string)result["msg"], "IxtaZa - Phần mềm phân lớp đắp đất nền đường", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return true;
        }

        /// <summary>
        /// Logs in with email and password against config.LoginUrl. It stores the refresh token
        /// only after the server accepted the login and both tokens were decoded. Any exception
        /// becomes a failed LoginResult carrying the exception message.
        /// </summary>
        public static LoginResult DangNhap(LoginConfig config,string email,string password)
        {
            LoginResult result = new LoginResult();

            // Empty or null input is rejected locally, without any network call.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                result.ThanhCong = false;
                result.ThongBao = "Thiếu email hoặc mật khẩu";
                return result;
            }

            try
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data["email"] = email;
                data["password"] = password;
                data["app_id"] = config.AppId;
                data["app"] = config.App;
                // The hardware description travels with the credentials, so the server receives it
                // on every login.
                data["hardware_info"] = KiemTraPhanCung.GetHardwareInfo();

                // The 10000 is passed straight to POST. A null reply is treated as a connection
                // failure.
                JObject loginResult = global::BrireNo.Update.Class1.POST(config.LoginUrl, data, 10000);

                if (loginResult == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Lỗi kết nối. Vui lòng kiểm tra internet.";
                    return result;
                }

                bool success = (bool)loginResult["success"];
                // A missing msg becomes an empty string, so ThongBao is never null on the paths
                // below.
                string msg = (loginResult["msg"] == null) ? "" : ((string)loginResult["msg"]);

                if (!success)
                {
                    result.ThanhCong = false;
                    result.ThongBao = msg;
                    return result;
                }

                string accessToken = (string)loginResult["access_token"];
                string refreshToken = (string)loginResult["refresh_token"];

                // Both tokens are decoded with config.JwtSecret. If decoding throws, the catch
                // below returns the failure and nothing is saved.
                JObject accessTokenJson = CL_token.XacThucVaGiaiMaTokenJWT(
                    accessToken,
                    config.JwtSecret
                );

                JObject refreshTokenJson = CL_token.XacThucVaGiaiMaTokenJWT(
                    refreshToken,
                    config.JwtSecret
                );

                // Saving happens only on the success path, which is what lets
                // DangNhapTuDongTongQuat find a session later.
                CL_Credential.Save(config.CredentialKey, refreshToken);

                result.ThanhCong = true;
                result.ThongBao = msg;
                result.AccessToken = accessToken;
                result.RefreshToken = refreshToken;
                result.AccessTokenJson = accessTokenJson;
                result.RefreshTokenJson = refreshTokenJson;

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
        /// Exchanges the stored refresh token for a new access token at config.RefreshUrl. Each
        /// failure is reported through ThongBao instead of being thrown. A rejection by the server
        /// also deletes the stored token.
        /// </summary>
        public static LoginResult DangNhapTuDongTongQuat(LoginConfig config)
        {
            LoginResult result = new LoginResult();

            try
            {
                string refreshTokenJWT = CL_Credential.Load(config.CredentialKey);

                // Without a stored token, the method returns early, before any request.
                if (string.IsNullOrEmpty(refreshTokenJWT))
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Chưa có phiên đăng nhập";
                    return result;
                }

                Dictionary<string, string> data = new Dictionary<string, string>();
                // The refresh token is sent as the single form field "token".
                data["token"] = refreshTokenJWT;

                JObject loginResult = global::BrireNo.Update.Class1.POST(config.RefreshUrl, data, 10000);

                if (loginResult == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Không kết nối được máy chủ";
                    return result;
                }

                // A reply without "success" is reported as invalid data rather than failing on the
                // bool cast below.
                if (loginResult["success"] == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Dữ liệu máy chủ trả về không hợp lệ";
                    return result;
                }

                bool success = (bool)loginResult["success"];
                string msg = (loginResult["msg"] == null) ? "" : loginResult["msg"].ToString();

                if (!success)
                {
                    // Deleting the credential here means the next call takes the early "no
                    // session" exit instead of retrying a rejected token.
                    CL_Credential.Delete(config.CredentialKey);

                    result.ThanhCong = false;
                    result.ThongBao = string.IsNullOrEmpty(msg)
                        ? "Phiên đăng nhập đã hết hạn. Vui lòng đăng nhập lại."
                        : msg;

                    return result;
                }

                // A successful reply still needs access_token, or nothing could be decoded below.
                if (loginResult["access_token"] == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Máy chủ không trả về access token";
                    return result;
                }

                string accessToken = loginResult["access_token"].ToString();

                JObject accessTokenJson = CL_token.XacThucVaGiaiMaTokenJWT(
                    accessToken,
                    config.JwtSecret
                );

                // The stored refresh token is decoded as well. Its claims are returned alongside
                // the new access token.
                JObject refreshTokenJson = CL_token.XacThucVaGiaiMaTokenJWT(
                    refreshTokenJWT,
                    config.JwtSecret
                );

                // A null from either decode fails the whole call, even though the server accepted
                // the refresh.
                if (accessTokenJson == null || refreshTokenJson == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Không thể giải mã token";
                    return result;
                }

                result.ThanhCong = true;
                result.ThongBao = "Đăng nhập tự động thành công";
                result.AccessToken = accessToken;
                // The refresh token is passed through unchanged. This path never replaces the
                // stored credential.
                result.RefreshToken = refreshTokenJWT;
                result.AccessTokenJson = accessTokenJson;
                result.RefreshTokenJson = refreshTokenJson;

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
        /// Only removes the stored credential: no server call is made, and SYVENIX_Session is not
        /// cleared.
        /// </summary>
        public static void DangXuat(LoginConfig config)
        {
            CL_Credential.Delete(config.CredentialKey);
        }

        /// <summary>
        /// Checks whether the caller's access token is still valid and, if expired, tries a
        /// refresh. The method writes nothing into SYVENIX_Session, so the caller must copy any new
        /// tokens out of the returned result.
        /// </summary>
        public static LoginResult KiemTraQuyenSuDung(
    LoginConfig config,
    bool isLogin,
    JObject accessTokenJson)
        {
            LoginResult result = new LoginResult();

            if (!isLogin)
            {
                result.ThanhCong = false;
                result.ThongBao = "Vui lòng đăng nhập.";
                return result;
            }

            try
            {
                // A missing decoded token or missing exp claim fails the check without attempting
                // a refresh.
                if (accessTokenJson == null || accessTokenJson["exp"] == null)
                {
                    result.ThanhCong = false;
                    result.ThongBao = "Không đọc được thời hạn access token.";
                    return result;
                }

                // The exp claim must be text that DateTime.Parse accepts under the invariant
                // culture. Anything else throws and ends in the catch below with the exception
                // message.
                DateTime accessTokenExp = DateTime.Parse(
                    accessTokenJson["exp"].ToString(),
                    CultureInfo.InvariantCulture
                );

                DateTime now = DateTime.Now;
                // For example, if exp is 10:00:30 and now is 10:00:00, remain is 30 seconds, so
                // the check passes. If exp is 09:59:50, remain is -10 seconds and the refresh path
                // runs.
                TimeSpan remain = accessTokenExp - now;

                if (remain.TotalSeconds > 0)
                {
                    Functions.WriteMessage(
                        string.Format("Acces token còn hạn {0} giây", remain.TotalSeconds)
                    );

                    result.ThanhCong = true;
                    result.ThongBao = "";
                    return result;
                }
                else
                {
                    Functions.WriteMessage("Xin cấp lại accese token");
                    // The refresh result is returned as is, so on success it carries the new
                    // access token and decoded claims.
                    return DangNhapTuDongTongQuat(config);
                }
            }
            catch (System.Exception ex)
            {
                result.ThanhCong = false;
                result.ThongBao = ex.Message;
                return result;
            }
        }
    }

   
    /// <summary>
    /// Groups the endpoints and identifiers for one app. CredentialKey names the stored
    /// refresh-token entry, and JwtSecret is passed to every token decode.
    /// </summary>
    public class LoginConfig
    {
        public string LoginUrl { get; set; }
        public string RefreshUrl { get; set; }
        public string UpdateOnlineUrl { get; set; }
        public string ResetFreeUrl { get; set; }

        public string AppId { get; set; }
        public string App { get; set; }
        public string CredentialKey { get; set; }
        public string JwtSecret { get; set; }
    }

    public static class SYVENIX_LoginConfig
    {
        /// <summary>
        /// The field is readonly, but LoginConfig has public setters, so these property values can
        /// still be changed at runtime.
        /// </summary>
        public static readonly LoginConfig Config = new LoginConfig
        {
            LoginUrl = "https://license.example/api/dang-nhap.php",
            RefreshUrl = "https://license.example/api/refresh-token.php",
            UpdateOnlineUrl = "https://license.example/api/update-is-online.php",
            ResetFreeUrl = "https://license.example/api/reset-free.php",

            AppId = "3",
            App = "syvenix",

            CredentialKey = "syvenix_refresh_token",
            JwtSecret = "JWT_SECRET_PLACEHOLDER"
        };
    }
    /// <summary>
    /// Shared mutable session state for the config-driven login. Nothing in CL_TaiKhoan writes to
    /// it.
    /// </summary>
    public static class SYVENIX_Session
    {
        public static bool IsLogin = false;
        public static string AccessToken = "";
        public static string RefreshToken = "";

        public static JObject AccessTokenJson = null;
        public static JObject RefreshTokenJson = null;

        /// <summary>
        /// Resets every field to the same values the initializers give, with empty strings rather
        /// than null for the token texts.
        /// </summary>
        public static void Clear()
        {
            IsLogin = false;
            AccessToken = "";
            RefreshToken = "";
            AccessTokenJson = null;
            RefreshTokenJson = null;
        }
    }
    /// <summary>
    /// Every path sets ThanhCong and ThongBao. The token fields are filled only on successful
    /// logins or refreshes.
    /// </summary>
    public class LoginResult
    {
        public bool ThanhCong { get; set; }
        public string ThongBao { get; set; }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        public JObject AccessTokenJson { get; set; }
        public JObject RefreshTokenJson { get; set; }
    }
    public class ClassTest
    {
        /// <summary>
        /// Registers "cc" as an AutoCAD command that runs test in the active document.
        /// </summary>
        [CommandMethod("cc")]
        public static void test()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acEd = acDoc.Editor;
            // The whole region build runs in one transaction. The commit also runs when the user
            // cancels the pick, with nothing added.
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                TaoRegionTuBlock(acEd, acCurDb, tr);
                tr.Commit();
            }
            // Regen redraws the view so the new region shows after the commit.
            acEd.Regen();
        }
        /// <summary>
        /// Turns the curves inside one picked block into a single region. It puts a band around
        /// each curve, unites the bands, keeps the largest boundary polyline and offsets it back by
        /// the same distance. The result is added to the drawing inside the caller's transaction.
        /// </summary>
        public static void TaoRegionTuBlock(
            Editor ed,
            Database db,
            Transaction tr)
        {

            // The same distance goes to the band builder and to OffsetInPL, so the final offset
            // matches the band width used in step 4.
            double offsetValue = 0.02;

            // 1. Chọn đối tượng BlockReference trong bản vẽ
            PromptEntityOptions peo =
                new PromptEntityOptions("\nChọn Block: ");

            // AutoCAD requires a reject message to be set before AddAllowedClass is called.
            peo.SetRejectMessage(
                "\nPhải chọn BlockReference!");

            // With exactMatch false, subclasses of BlockReference are accepted too.
            peo.AddAllowedClass(
                typeof(BlockReference),
                false);

            PromptEntityResult per =
                ed.GetEntity(peo);

            // Cancelling or picking nothing ends the method without changes.
            if (per.Status != PromptStatus.OK)
                return;

            BlockReference br =
                tr.GetObject(
                    per.ObjectId,
                    OpenMode.ForRead)
                as BlockReference;

            // 2. Phá nổ Block thành các thành phần đường.
            DBObjectCollection entitySet =
                new DBObjectCollection();

            // Explode returns new objects that are not in the database. The caller owns them,
            // which is why each one is disposed in the loop below.
            br.Explode(entitySet);

            // 3. Lưu các đường thu được.
            // Clone để xoá Block phá rồi vẫn giữ được đường trong Block.
            var curveList =
                new List<Curve>();

            foreach (DBObject obj in entitySet)
            {
                Curve curve = obj as Curve;

                if (curve != null)
                {
                    Curve tempCurve =
                        curve.Clone() as Curve;

                    if (tempCurve != null)
                        curveList.Add(tempCurve);

                    // Each exploded original is disposed once its clone exists, and non-curve
                    // pieces are disposed too, so none are left undisposed.
                    curve.Dispose();
                }
                else
                {
                    obj.Dispose();
                }
            }

            // 4. Chuyển các đường trong block thành các Region.
            var regionList =
                new List<Region>();

            if (curveList.Count > 0)
            {
                foreach (Curve c in curveList)
                {
                    if (c == null)
                        continue;

                    // Tạo polyline bao quanh đường.
                    using (Polyline blockPoly =
                        Functions.TaoPL_BaoQuanh_Curve_OpenOrClose(
                            c,
                            offsetValue))
                    {
                        // Curves for which no band could be built are skipped.
                        if (blockPoly == null)
                            continue;

                        using (DBObjectCollection polyColl =
                            new DBObjectCollection())
                        {
                            polyColl.Add(blockPoly);

                            // Each closed band becomes one or more regions. Anything that is not a
                            // Region is disposed here.
                            using (DBObjectCollection regs =
                                Region.CreateFromCurves(polyColl))
                            {
                                foreach (DBObject regObj in regs)
                                {
                                    Region reg =
                                        regObj as Region;

                                    if (reg != null)
                                    {
                                        regionList.Add(reg);
                                    }
                                    else
                                    {
                                        regObj.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The clones were only needed to build the bands.
            foreach (Curve c in curveList)
                c.Dispose();

            // 5. Union các Region trong một Block lại thành một Region.
            if (regionList.Count > 0)
            {
                // The first region collects all the others.
                Region mainRegion =
                    regionList[0];

                if (regionList.Count > 1)
                {
                    for (int i = 1;
                        i < regionList.Count;
                        i++)
                    {
                        Region reg =
                            regionList[i];

                        // BoolUnite merges the other region into mainRegion, so the merged one is
                        // disposed right after.
                        mainRegion.BooleanOperation(
                            BooleanOperationType.BoolUnite,
                            reg);

                        reg.Dispose();
                    }
                }

                // 6. Trích xuất đường biên ngoài lớn nhất.
                var polyList =
                    Functions.ConvertRegionToPolylines(
                        mainRegion,
                        tr,
                        db,
                        ed);

                // The united region is not added to the drawing. It is disposed once its
                // boundaries have been read as polylines.
                mainRegion.Dispose();

                // Starting at 0 means a polyline of zero area is never chosen. For example, with
                // areas 4.0, 9.5 and 1.2, the 9.5 polyline becomes outerPoly as the outer
                // boundary.
                double maxArea = 0.0;
                Polyline outerPoly = null;

                if (polyList.Count > 0)
                {
                    foreach (Polyline poly in polyList)
                    {
                        if (poly.Area > maxArea)
                        {
                            maxArea = poly.Area;
                            outerPoly = poly;
                        }
                    }
                }
            

            // 7. Đưa polyline về tâm ranh
            Polyline finalPoly =
                Functions.OffsetInPL(
                    outerPoly,
                    offsetValue);

            Region finalRegion =
                Functions.ConvertPolylineToRegion(
                    finalPoly);

            // ColorIndex 5 in the AutoCAD color index is blue.
            finalRegion.ColorIndex = 5;

            // DrawEntity receives the caller's transaction, so the region is kept only when test
            // commits it.
            Functions.DrawEntity(
                finalRegion,
                tr,
                db);
        }
        }
        /// <summary>
        /// Lets the user pick any curve type and returns it opened for read in the given
        /// transaction, or null if the prompt did not end with OK.
        /// </summary>
        public static Curve PickCurve(Editor ed, Transaction tr)
        {
            // Cấu hình các tuỳ chọn nhập thực thể (Entity Picking)
            PromptEntityOptions peo = new PromptEntityOptions("\nChọn một đường (Line, PL, Arc, Circle...): ");

            // Thông báo nếu người dùng click sai đối tượng (ví dụ click vào Block, Text)
            peo.SetRejectMessage("\nĐối tượng chọn không phải là một đường (Curve) hợp lệ!");

            // Giới hạn: Chỉ cho phép chọn các đối tượng kế thừa từ class Curve. 
            peo.AddAllowedClass(typeof(Curve), false);

            // Kích hoạt chế độ chọn trên màn hình
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status != PromptStatus.OK) return null;

            // Lưu ý: Curve là class trừu tượng, không thể khởi tạo trực tiếp bằng 'new Curve()'
            Curve curve = tr.GetObject(per.ObjectId, OpenMode.ForRead) as Curve;
            // The returned object belongs to the caller's transaction and should be used only
            // while that transaction is open.
            return curve;
        }


    }
}
