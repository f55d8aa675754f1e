/*
 * Stores the app's string settings under a per-user registry key and manages the HKPL entry that
 * has AutoCAD load a managed assembly at start. One set of autoload helpers is fixed to the R17.0
 * ACAD-5001:409 product, in HKLM and HKCU variants. Another set walks every version and ACAD-
 * product under HKCU Software\Autodesk\AutoCAD, and each set has its own remover and status check.
 * Further methods register, remove and check an Excel VSTO add-in entry, and one rewrites the
 * user's regional formats. The class has no fields, so every call opens the keys it needs.
 */
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System;
using System.Windows.Forms;
namespace IxtaZa
{
    internal class CL_Registry
    {
        /// <summary>
        /// CreateSubKey makes the key on the first save and opens it afterwards; a string argument
        /// is stored as a REG_SZ value.
        /// </summary>
        public static void SaveRegistry(string name, string data)
        {
            RegistryKey key;
            key = Registry.CurrentUser.CreateSubKey(@"Software\NorraliaHome\IxtaZa");
            if (key != null)
            {
                key.SetValue(name, data);
                key.Close();
            }
        }
        /// <summary>
        /// Opens read-only and returns an empty string when either the key or the named value is
        /// absent.
        /// </summary>
        public static string LoadRegistry(string name)
        {
            RegistryKey key;
            key = Registry.CurrentUser.OpenSubKey(@"Software\NorraliaHome\IxtaZa");
            string result = "";
            if (key != null)
            {
                // The "" default means GetValue never yields null here, and a non-string value is
                // turned into its text form.
                result = key.GetValue(name, "").ToString();
                key.Close();
            }
            return result;
        }
        /// <summary>
        /// Removes the key with every value SaveRegistry wrote; LoadRegistry then returns empty
        /// strings until a save recreates it.
        /// </summary>
        public static void ClearAll_IxtaZa_Registry()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\NorraliaHome\IxtaZa");
            }
            catch (ArgumentException)
            {
                // Nếu key không tồn tại thì bỏ qua
            }
        }

        /// <summary>
        /// Opened writable so the delete is allowed; the presence test is needed because
        /// DeleteValue(string) throws on a missing value.
        /// </summary>
        public static void XoaNameRegistry(string Name)
        {
            RegistryKey key;
            key = Registry.CurrentUser.OpenSubKey(@"Software\NorraliaHome\IxtaZa", true);
            if (key != null)
            {
                if (key.GetValue(Name) != null)
                    key.DeleteValue(Name);
                key.Close();
            }
        }


        /// <summary>
        /// Writes the same HKPL values as KhoiDongCungAutocad2007, but under HKLM in the
        /// WOW6432Node path, so it needs write access to the machine hive. A denied write throws
        /// and ends in the error box of the catch.
        /// </summary>
        public static void KhoiDongCungAutocad_bỏ()
        {
            try
            {
                string subkeyPath = @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.0\ACAD-5001:409\Applications\HKPL";

                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey appKey = baseKey.CreateSubKey(subkeyPath);

                if (appKey != null)
                {
                    // A null name sets the key's default value.
                    appKey.SetValue(null, "IxtaZa");
                    appKey.SetValue("DESCRIPTION", "Autocad");
                    appKey.SetValue("LOADCTRLS", 14, RegistryValueKind.DWord);
                    appKey.SetValue("MANAGED", 1, RegistryValueKind.DWord);
                    // LOADER is this assembly's current path, so moving the DLL means the entry
                    // must be written again.
                    string loaderPath = Assembly.GetExecutingAssembly().Location;
                    appKey.SetValue("LOADER", loaderPath, RegistryValueKind.String);
                    appKey.Close();

                    MessageBox.Show("Đăng ký thành công!", "Registry", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Không thể tạo khóa Registry!", "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Lỗi khi ghi registry:\n" + ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        /// <summary>
        /// The subkey names are scanned case-insensitively before deleting, because
        /// DeleteSubKeyTree(string) throws on a missing key. A missing HKPL therefore gives an
        /// information box, not an exception.
        /// </summary>
        public static void HuyKhoiDongCungAutocad_bỏ()
        {
            try
            {
                string subkeyPath = @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.0\ACAD-5001:409\Applications";

                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey appsKey = baseKey.OpenSubKey(subkeyPath, true);

                if (appsKey != null)
                {
                    string[] keys = appsKey.GetSubKeyNames();
                    bool exists = false;

                    foreach (string key in keys)
                    {
                        if (key.Equals("HKPL", StringComparison.OrdinalIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (exists)
                    {
                        appsKey.DeleteSubKeyTree("HKPL");
                        MessageBox.Show("Đã hủy khởi động phần mềm cùng Autocad.", "Đã xóa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Không tìm thấy khóa HKPL để xóa.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    appsKey.Close();
                }
                else
                {
                    MessageBox.Show("Không thể mở key Applications.", "Lỗi", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Lỗi khi xóa registry:\n" + ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }




        //Hàm dưới này nhiều phiên bản autocad thì ko autoload dược!
        public static void KhoiDongCungAutocad2007()
        {
            // Registers under HKCU, where no elevation is needed, and shows the DLL path on
            // success. Every failure is swallowed, so the caller cannot tell whether registration
            // happened; isKhoiDongCungAutocad2007 is the way to check.
            try
            {
                // Key path (ko phải x64 vì AutoCAD 2007 KHÔNG hỗ trợ 64-bit)
                string subkeyPath = @"Software\Autodesk\AutoCAD\R17.0\ACAD-5001:409\Applications\HKPL";

                // Mở HKCU giống AutoCAD dùng
                RegistryKey baseKey = Registry.CurrentUser;
                // CreateSubKey also opens an existing key, so repeat calls overwrite the values in
                // place.
                RegistryKey appKey = baseKey.CreateSubKey(subkeyPath);
                if (appKey == null)
                    return;

                // Giá trị bắt buộc cho AutoCAD autoload
                appKey.SetValue(null, "IxtaZa");
                appKey.SetValue("DESCRIPTION", "Norralia AutoCAD Plugin");
                appKey.SetValue("LOADCTRLS", 14, RegistryValueKind.DWord);
                appKey.SetValue("MANAGED", 1, RegistryValueKind.DWord);

                // Đường dẫn DLL
                string loaderPath = Assembly.GetExecutingAssembly().Location;


                appKey.SetValue("LOADER", loaderPath, RegistryValueKind.String);
                MessageBox.Show("Đăng ký thành công " + loaderPath);
                appKey.Close();


                return;
            }
            catch
            {
                // Tốt nhất để im lặng để không phá AutoCAD
            }
        }

        /// <summary>
        /// Silent mirror of the HKCU registrar. The name test uses Array.IndexOf, which matches
        /// case exactly, so only a subkey spelled HKPL is deleted. A missing Applications key or
        /// any error just returns.
        /// </summary>
        public static void HuyKhoiDongCungAutocad2007()
        {
            try
            {
                // Path registry AutoCAD 2007
                string subkeyPath = @"Software\Autodesk\AutoCAD\R17.0\ACAD-5001:409\Applications";

                // Mở HKCU
                RegistryKey baseKey = Registry.CurrentUser;
                RegistryKey appsKey = baseKey.OpenSubKey(subkeyPath, true);

                if (appsKey == null)
                    return;


                // Kiểm tra xem key HKPL có tồn tại không
                if (Array.IndexOf(appsKey.GetSubKeyNames(), "HKPL") >= 0)
                {
                    // Xóa đúng key HKPL
                    appsKey.DeleteSubKeyTree("HKPL");

                }

                appsKey.Close();
            }
            catch
            {
                // Không hủy được thì thôi, im lặng cho an toàn
            }
        }



        /// <summary>
        /// Counts as registered only when HKPL exists, has a LOADER value and that file exists on
        /// disk. MANAGED and LOADCTRLS are not read, and any exception counts as not registered.
        /// </summary>
        public static bool isKhoiDongCungAutocad2007()
        {
            try
            {
                string subkeyPath = @"Software\Autodesk\AutoCAD\R17.0\ACAD-5001:409\Applications\HKPL";

                RegistryKey baseKey = Registry.CurrentUser;
                RegistryKey appKey = baseKey.OpenSubKey(subkeyPath, false); // readonly

                if (appKey == null)
                    return false;

                object loaderValue = appKey.GetValue("LOADER");
                if (loaderValue == null)
                {
                    appKey.Close();
                    return false;
                }

                string loaderPath = loaderValue.ToString();
                appKey.Close();

                // File .dll phải tồn tại
                if (!File.Exists(loaderPath))
                    return false;


                return true;
            }
            catch
            {
                return false;
            }
        }




        /// <summary>
        /// Writes HKPL under every product key starting with ACAD- below every version key in HKCU.
        /// LOADER points at a loader DLL in this assembly's folder, not at this assembly. Nothing
        /// is written when the AutoCAD base key is absent, and exceptions are not caught here, so
        /// they reach the caller.
        /// </summary>
        public static void DangKyKhoiDongChoMoiPhienBanCad()
        {
            // Lấy thư mục chứa Loader động
            string assemblyPath = Assembly.GetExecutingAssembly().Location;

            // Assembly.Location is empty for an assembly loaded from bytes rather than a file, and
            // then no loader folder can be derived.
            if (string.IsNullOrEmpty(assemblyPath))
                return;

            string assemblyFolder = Path.GetDirectoryName(assemblyPath);

            string appKeyName = "HKPL";
            string baseKeyPath = @"Software\Autodesk\AutoCAD";

            RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(baseKeyPath, true);
            if (baseKey == null)
                return;

            foreach (string version in baseKey.GetSubKeyNames())
            {
                RegistryKey versionKey = baseKey.OpenSubKey(version, true);
                if (versionKey == null)
                    continue;

                // Lấy version số để quyết định Loader phù hợp
                string versionNumber = version.Replace("R", "").Split('.')[0];
                string loaderPath = null;



                // Version key R18.0 becomes "18" after removing R and cutting at the dot, so vNum
                // 18 picks the NET35 loader; R19.1 gives 19 and the NET48 loader. A name that does
                // not parse leaves vNum at 0 and also picks NET35.
                int.TryParse(versionNumber, out int vNum);
                if (vNum <= 18) // Đến 2011
                {
                    loaderPath = Path.Combine(assemblyFolder , "Loader.NET35.dll");
                }
                else // Từ 2012 trở đi
                {
                    loaderPath = Path.Combine(assemblyFolder, "Loader.NET48.dll");
                }


                // The same loader path is used for every product under one version key; subkeys
                // not named ACAD-… are skipped.
                foreach (string prod in versionKey.GetSubKeyNames())
                {
                    if (!prod.StartsWith("ACAD-"))
                        continue;

                    string appKeyPath = $@"Software\Autodesk\AutoCAD\{version}\{prod}\Applications\{appKeyName}";
                    // The full path from HKCU names the same key as a path below versionKey;
                    // CreateSubKey makes Applications and HKPL when missing and reuses them
                    // otherwise.
                    RegistryKey appKey = Registry.CurrentUser.CreateSubKey(appKeyPath);

                    if (appKey == null)
                        continue;

                    // The default value here is HKPL while the R17.0 helpers write IxtaZa. No
                    // status check below reads the default value.
                    appKey.SetValue(null, appKeyName);
                    appKey.SetValue("DESCRIPTION", "Norralia AutoCAD Plugin");
                    appKey.SetValue("LOADCTRLS", 14, Microsoft.Win32.RegistryValueKind.DWord);
                    appKey.SetValue("MANAGED", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    appKey.SetValue("LOADER", loaderPath, Microsoft.Win32.RegistryValueKind.String);

                    appKey.Close();
                }

                versionKey.Close();
            }

            baseKey.Close();
        }





        /// <summary>
        /// Mirror of the registration loop: deletes HKPL under each ACAD- product's Applications
        /// key where it exists, and skips products with no Applications key. There is no try here,
        /// so registry errors reach the caller.
        /// </summary>
        public static void HuyDangKyChoMoiPhienBanCad()
        {
            string appKeyName = "HKPL";
            string baseKeyPath = @"Software\Autodesk\AutoCAD";

            RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(baseKeyPath, true);
            if (baseKey == null)
                return;

            foreach (string version in baseKey.GetSubKeyNames())
            {
                RegistryKey versionKey = baseKey.OpenSubKey(version, true);
                if (versionKey == null)
                    continue;

                foreach (string prod in versionKey.GetSubKeyNames())
                {
                    if (!prod.StartsWith("ACAD-"))
                        continue;

                    string appsPath = $@"Software\Autodesk\AutoCAD\{version}\{prod}\Applications";
                    RegistryKey appsKey = Registry.CurrentUser.OpenSubKey(appsPath, true);

                    if (appsKey == null)
                        continue;

                    if (Array.IndexOf(appsKey.GetSubKeyNames(), appKeyName) >= 0)
                        appsKey.DeleteSubKeyTree(appKeyName);

                    appsKey.Close();
                }

                versionKey.Close();
            }

            baseKey.Close();



        }



        /// <summary>
        /// Returns true at the first product whose HKPL has MANAGED 1, a nonzero LOADCTRLS and a
        /// nonempty LOADER. Unlike isKhoiDongCungAutocad2007, it does not check that the LOADER
        /// file exists. Every key is opened read-only in a using block, so an early return still
        /// closes it.
        /// </summary>
        public static bool isTrangThaiKhoiDongCadMoiPhienBan()
        {
            try
            {
                string appKeyName = "HKPL";
                string baseKeyPath = @"Software\Autodesk\AutoCAD";

                using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(baseKeyPath))
                {
                    if (baseKey == null)
                        return false;

                    foreach (string version in baseKey.GetSubKeyNames())
                    {
                        using (RegistryKey versionKey = baseKey.OpenSubKey(version))
                        {
                            if (versionKey == null)
                                continue;

                            foreach (string prod in versionKey.GetSubKeyNames())
                            {
                                if (!prod.StartsWith("ACAD-"))
                                    continue;

                                string subPath = $@"{prod}\Applications\{appKeyName}";

                                using (RegistryKey appKey = versionKey.OpenSubKey(subPath))
                                {
                                    if (appKey == null)
                                        continue;

                                    // MANAGED phải = 1
                                    object manageObj = appKey.GetValue("MANAGED");
                                    // Convert.ToInt32 takes the DWORD as an int and also accepts a
                                    // numeric string. A non-numeric string throws, and the catch
                                    // then makes the whole check false, even when another product
                                    // would pass.
                                    if (manageObj == null || Convert.ToInt32(manageObj) != 1)
                                        continue;

                                    // LOADCTRLS phải khác 0
                                    object loadCtrlObj = appKey.GetValue("LOADCTRLS");
                                    if (loadCtrlObj == null || Convert.ToInt32(loadCtrlObj) == 0)
                                        continue;

                                    // LOADER phải không null / rỗng
                                    object loaderObj = appKey.GetValue("LOADER");
                                    if (loaderObj == null || string.IsNullOrEmpty(loaderObj.ToString()))
                                        continue;

                                    return true; // tìm thấy key hợp lệ cho 1 version
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }




        /// <summary>
        /// Writes the per-user Excel add-in entry and points Manifest at IxtaZaExcelAddIn.vsto in
        /// this assembly's folder without checking that the file exists. Returns false only when
        /// the key cannot be created or something throws.
        /// </summary>
        public static bool KhoiDongAddinExcel()
        {
            try
            {
                string subkeyPath = @"Software\Microsoft\Office\Excel\Addins\IxtaZaExcelAddin";
                RegistryKey baseKey = Registry.CurrentUser;

                using (RegistryKey addinKey = baseKey.CreateSubKey(subkeyPath))
                {
                    if (addinKey == null) return false;

                    addinKey.SetValue("FriendlyName", "IxtaZa Excel Add-in");
                    addinKey.SetValue("Description", "IxtaZa Excel plugin");
                    addinKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);

                    string location = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string manifestPath = location + "/IxtaZaExcelAddIn.vsto";
                    string manifestUri = "file:///" + manifestPath.Replace("\\", "/");

                    addinKey.SetValue("Manifest", manifestUri, RegistryValueKind.String);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Also returns true when the add-in key was never there. Returns false only when the
        /// Addins key is missing or an error occurs. Registry names ignore case, so this name finds
        /// the key created as IxtaZaExcelAddin.
        /// </summary>
        public static bool XoaAddinExcel()
        {
            try
            {
                string subkeyPath = @"Software\Microsoft\Office\Excel\Addins";
                string addinName = "IxtaZaExcelAddIn";

                using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(subkeyPath, true))
                {
                    if (baseKey == null) return false;

                    RegistryKey addinKey = baseKey.OpenSubKey(addinName);
                    if (addinKey != null)
                    {
                        // The probe handle is closed before the tree is deleted through the
                        // writable parent.
                        addinKey.Close();
                        baseKey.DeleteSubKeyTree(addinName);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }





        /// <summary>
        /// Reports the add-in as active only when LoadBehavior is 3 and the Manifest URI leads to
        /// an existing file. A missing key, other values or any exception give false.
        /// </summary>
        public static bool KiemTraTrangThaiAddinExcel()
        {
            try
            {
                string subkeyPath = @"Software\Microsoft\Office\Excel\Addins\IxtaZaExcelAddin";

                using (RegistryKey addinKey = Registry.CurrentUser.OpenSubKey(subkeyPath))
                {
                    if (addinKey == null)
                        return false;

                    // Kiểm tra LoadBehavior = 3 (Registry + LoadOnStartup)
                    object loadBehaviorObj = addinKey.GetValue("LoadBehavior");
                    if (loadBehaviorObj == null || Convert.ToInt32(loadBehaviorObj) != 3)
                        return false;

                    // Kiểm tra Manifest
                    object manifestObj = addinKey.GetValue("Manifest");
                    if (manifestObj == null)
                        return false;

                    string manifestUri = manifestObj.ToString();
                    string prefix = "file:///";
                    if (!manifestUri.StartsWith(prefix)) return false;

                    string manifestPath = manifestUri.Substring(prefix.Length);
                    // Bỏ anything sau dấu | nếu có
                    if (manifestPath.Contains("|"))
                        manifestPath = manifestPath.Split('|')[0];

                    manifestPath = manifestPath.Replace("/", "\\");
                    return File.Exists(manifestPath);

                }
            }
            catch
            {
                return false;
            }
        }




        /// <summary>
        /// Overwrites the current user's regional format values with fixed US English settings for
        /// the whole user profile, not only AutoCAD. The old values are not saved anywhere, and the
        /// closing message asks for a sign-out or restart so the change takes effect.
        /// </summary>
        public static void SetRegionToEnglishUS()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\International", true);
                if (key != null)
                {
                    // Every value is written as a string, the numeric-looking ones included.
                    key.SetValue("iCountry", "1");
                    key.SetValue("iCurrency", "0");
                    key.SetValue("iDate", "0");
                    key.SetValue("iFirstDayOfWeek", "6");
                    key.SetValue("iMeasure", "1");
                    key.SetValue("iNegCurr", "0");
                    key.SetValue("iPaperSize", "1");
                    key.SetValue("Locale", "00000409"); // English (United States)
                    key.SetValue("LocaleName", "en-US");
                    key.SetValue("s1159", "AM");
                    key.SetValue("s2359", "PM");
                    key.SetValue("sCurrency", "$");
                    key.SetValue("sDecimal", ".");
                    key.SetValue("sLanguage", "ENU");
                    key.SetValue("sList", ",");
                    key.SetValue("sLongDate", "dddd, MMMM d, yyyy");
                    key.SetValue("sLongTime", "h:mm:ss tt");
                    key.SetValue("sMonDecimalSep", ".");
                    key.SetValue("sMonGrouping", "3;0");
                    key.SetValue("sMonThousandSep", ",");
                    key.SetValue("sNativeDigits", "0123456789");
                    key.SetValue("sNegativeSign", "-");
                    key.SetValue("sPositiveSign", "");
                    key.SetValue("sShortDate", "M/d/yyyy");
                    key.SetValue("sShortTime", "h:mm tt");
                    key.SetValue("sTime", ":");
                    key.SetValue("sTimeFormat", "h:mm:ss tt");
                    key.SetValue("sThousand", ",");
                    key.SetValue("sYearMonth", "MMMM yyyy");
                    key.Close();

                    MessageBox.Show("\nĐã chuyển format hệ điều hành sang English (United States).\nBạn nên đăng xuất hoặc khởi động lại để áp dụng thay đổi.");
                }
                else
                {
                    MessageBox.Show("\nKhông mở được khóa registry Region.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("\nLỗi khi thay đổi region: " + ex.Message);
            }
        }
    }
}
