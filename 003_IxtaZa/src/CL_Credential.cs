using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Class1 = BrireNo.Update.Class1;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxtaZa.Tests")]

namespace IxtaZa
{
    /// <summary>
    /// The stored refresh token, kept in the settings registry key as CL_Registry keeps the others.
    /// </summary>
    public static class CL_Credential
    {
        public static void Save(string key, string value)
        {
            CL_Registry.SaveRegistry(key, value);
        }

        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        public static string Load(string key)
        {
            string value = CL_Registry.LoadRegistry(key);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static void Delete(string key)
        {
            CL_Registry.XoaNameRegistry(key);
        }
    }

    public static class CL_token
    {
        /// <summary>
        /// Checks an HS256 JWT against the secret and gives its payload; null when the token is
        /// malformed, not HS256 or its signature does not match.
        /// </summary>
        public static JObject XacThucVaGiaiMaTokenJWT(string jwt, string secret)
        {
            try
            {
                string[] parts = jwt.Split('.');
                if (parts.Length != 3) return null;

                JObject header = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[0])));
                if ((string)header["alg"] != "HS256") return null;

                byte[] chuKy;
                using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                {
                    chuKy = hmac.ComputeHash(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
                }
                byte[] chuKyToken = Base64UrlDecode(parts[2]);
                if (chuKyToken.Length != chuKy.Length) return null;
                int khac = 0;
                for (int i = 0; i < chuKy.Length; i++) khac |= chuKy[i] ^ chuKyToken[i];
                if (khac != 0) return null;

                return JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[1])));
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static byte[] Base64UrlDecode(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }
            return Convert.FromBase64String(s);
        }
    }

    /// <summary>
    /// Fingerprint of this machine, sent at sign-in to bind the account to the device.
    /// </summary>
    public static class KiemTraPhanCung
    {
        public static string GetHardwareInfo()
        {
            string thongTin = Environment.MachineName + "|" + Environment.ProcessorCount + "|" +
                Environment.Is64BitOperatingSystem + "|" + GetMacAddress();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(thongTin));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// MAC address of the first network card (by id) that is not the loopback, as
        /// "AA-BB-CC-DD-EE-FF"; "" when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && n.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderBy(n => n.Id, StringComparer.Ordinal)
                .FirstOrDefault();
            if (nic == null) return "";
            return BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes());
        }
    }

    public static class SYVENIX_Version
    {
        public const string phienBan = "1.0.0";
    }

    /// <summary>
    /// The old sign-in's calls: a token posted to a route of the licence server.
    /// </summary>
    public static class api
    {
        public static JObject POST_TOKEN(string endpoint, string token)
        {
            var data = new Dictionary<string, string> { { "token", token } };
            return Class1.POST("https://license.example/api/" + endpoint + ".php", data, 10000);
        }
    }
}
