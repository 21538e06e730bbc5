/*
 * Derives the backup encryption key from the per-file salt joined with a fixed pepper. PBKDF2 runs
 * over that under a fixed password, and its output stream yields the key first and then the IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using PandA.Utils;

namespace PandA.Backup
{
    internal class BackupEncrypter : RijndaelEncrypter
    {
        #region field
        private readonly static byte[] pepper = Encoding.ASCII.GetBytes("PEPPER_PLACEHOLDER");
        #endregion

        #region method
        override protected void GenerateKey(int keySize, int blockSize, byte[] salt, out byte[] key, out byte[] iv)
        {
            byte[] saltPepper = new byte[salt.Length + pepper.Length];
            Buffer.BlockCopy(salt, 0, saltPepper, 0, salt.Length);
            Buffer.BlockCopy(pepper, 0, saltPepper, salt.Length, pepper.Length);
            var rb = new Rfc2898DeriveBytes(password: "backup", saltPepper) { IterationCount = 4096 };
            // Sizes are in bits; with a 256-bit key and a 128-bit block, the key takes 32 bytes
            // and the IV the next 16 bytes of the same stream.
            key = rb.GetBytes(keySize / 8);
            iv = rb.GetBytes(blockSize / 8);
        }
        #endregion
    }
}
