/*
 * Holds the login username and a password kept only in encrypted form. The setter encrypts the
 * password with Windows DPAPI for the current user and stores it as Base64 in ProtectedPassword,
 * which is the value that gets serialized; the getter reverses these steps.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PandA.Config
{
    [Serializable]
    [XmlRoot("credential")]
    public class Credential
    {
        /// <summary>
        /// Fixed bytes passed as extra entropy to both Protect and Unprotect. Both calls must use
        /// the same bytes, or decryption fails.
        /// </summary>
        private static readonly byte[] key = Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");

        [XmlIgnore]
        internal string UnprotectedPassword
        {
            get
            {
                if (string.IsNullOrEmpty(ProtectedPassword))
                {
                    return null;
                }

                byte[] encrypted = Convert.FromBase64String(ProtectedPassword);
                try
                {
                    // CurrentUser scope means only the same Windows user account can decrypt the
                    // stored value.
                    byte[] bytes = ProtectedData.Unprotect(encrypted, key, DataProtectionScope.CurrentUser);
                    return Encoding.UTF8.GetString(bytes);
                }
                catch (CryptographicException)
                {
                    // On failure the stored credential is wiped, an error dialog is shown, and the
                    // process exits with Kernel.EXIT_ERROR_AUTHENTICATION.
                    ConfigManager.ClearCredential();
                    MessageBox.Show("認証に失敗しました。\nログイン情報を削除して終了します。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(Kernel.EXIT_ERROR_AUTHENTICATION);
                }

                // Only satisfies the compiler, because Environment.Exit does not return.
                return null;
            }
            set
            {
                // Null or empty input stores an empty string, which makes IsEmpty true.
                if (string.IsNullOrEmpty(value))
                {
                    ProtectedPassword = string.Empty;
                    return;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(value);
                byte[] encrypted = ProtectedData.Protect(bytes, key, DataProtectionScope.CurrentUser);
                ProtectedPassword = Convert.ToBase64String(encrypted);
            }
        }

        [XmlElement("username")]
        public string Username { get; set; } = string.Empty;

        [XmlElement("password")]
        public string ProtectedPassword { get; set; } = string.Empty;

        internal bool IsEmpty => string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(ProtectedPassword);

        public Credential()
        {

        }

        public Credential(string username, string password)
        {
            Username = username;
            UnprotectedPassword = password;
        }
    }
}
