/*
 * Supplies hashing, session-token and MachineKey protection routines; Generate_N_Validate_Session
 * builds its token by feeding Generate_HASH512 a stored stamp and a configured salt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Configuration;
using Newtonsoft.Json;
using System.Data;
using System.Xml.Serialization;
using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace wcfhumanity
{
    public class Helper
    {
        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-512 and writes each of the 64 result bytes as two
        /// lowercase hex digits, giving 128 characters.
        /// </summary>
        public static string Generate_HASH512(string sText)
        {
            byte[] HashTextBytes = System.Text.Encoding.UTF8.GetBytes(sText);
            byte[] sHashedText;

            SHA512Managed MySHA512Managed = new SHA512Managed();

            string rval = "";

            sHashedText = MySHA512Managed.ComputeHash(HashTextBytes);

            foreach (byte b in sHashedText)
            {
                rval += string.Format("{0:x2}", b);

            }
            return rval;
        }

        public static string Generate_N_Validate_Session(string LoginId)
        {

            var AuthSalt = ConfigurationManager.AppSettings["AuthSalt"];
            // User_login draws a new stamp for the login, which lapses: the token holds for that one session only.
            string SessionStamp = Convert.ToString(gift2humanity.SqlHelper.ExecuteScalar(ConfigurationManager.ConnectionStrings["connString"].ConnectionString, "Login_Session_Get", LoginId));
            if (SessionStamp == "")
                return null;
            // The token hashes LoginId, stamp and AuthSalt joined by "|", as in "5|stamp|salt";
            // callers compare it with the SessionId the client sent, and a null return fails that
            // comparison.
            return Generate_HASH512(LoginId + "|" + SessionStamp + "|" + AuthSalt);
        }

        /// <summary>
        /// Uses the machine key with the purpose "ProtectString"; unProtectString must pass the
        /// same purpose, and the Base64 text only round-trips where that key is shared.
        /// </summary>
        public static string protectString(string value2Protect)
        {
            byte[] data = Encoding.UTF8.GetBytes(value2Protect);
            byte[] protectedData = MachineKey.Protect(data, new string[] { "ProtectString" });
            return Convert.ToBase64String(protectedData);
        }

        public static string unProtectString(string value2UnProtect)
        {
            byte[] data = Convert.FromBase64String(value2UnProtect);
            byte[] unprotectedData = MachineKey.Unprotect(data, new string[] { "ProtectString" });
            return Encoding.UTF8.GetString(unprotectedData);
        }

    }
}
