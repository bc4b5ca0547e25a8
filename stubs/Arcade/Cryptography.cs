// Stand-in for the maker's Arcade.Cryptography (not served by any registry): AES helpers with a key and IV
// derived from the given passwords, written from the calls the business code makes.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Arcade.Cryptography
{
    public enum EncryptionAlgorithm
    {
        Aes
    }

    public static class PasswordHelper
    {
        public static string ConvertToUnSecure(SecureString secure)
        {
            if (secure == null) return string.Empty;
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try { return Marshal.PtrToStringUni(ptr); }
            finally { Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }
    }

    public abstract class CryptoHelperBase : IDisposable
    {
        protected readonly SymmetricAlgorithm Algorithm;

        protected CryptoHelperBase(SecureString key, int keySize, SecureString iv, int ivSize, EncryptionAlgorithm algorithm)
        {
            Algorithm = Aes.Create();
            Algorithm.KeySize = keySize;
            Algorithm.Key = Derive(key, keySize);
            Algorithm.IV = Derive(iv, ivSize);
        }

        private static byte[] Derive(SecureString secret, int bits)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(PasswordHelper.ConvertToUnSecure(secret)));
                byte[] result = new byte[bits / 8];
                Array.Copy(hash, result, result.Length);
                return result;
            }
        }

        protected static void Transform(ICryptoTransform transform, Stream input, Stream output)
        {
            using (var crypto = new CryptoStream(output, transform, CryptoStreamMode.Write))
            {
                input.CopyTo(crypto);
                crypto.FlushFinalBlock();
            }
        }

        public void Dispose()
        {
            Algorithm.Dispose();
        }
    }

    public class EncryptionHelper : CryptoHelperBase
    {
        public EncryptionHelper(SecureString key, int keySize, SecureString iv, int ivSize, EncryptionAlgorithm algorithm)
            : base(key, keySize, iv, ivSize, algorithm)
        {
        }

        public string EncryptString(string plain)
        {
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(plain)))
            using (var output = new MemoryStream())
            {
                Transform(Algorithm.CreateEncryptor(), input, output);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string EncryptTextFile(string filePath)
        {
            return EncryptString(File.ReadAllText(filePath));
        }

        public void EncryptBigFile(string plainFile, string cipherFile)
        {
            using (var input = File.OpenRead(plainFile))
            using (var output = File.Create(cipherFile))
            {
                Transform(Algorithm.CreateEncryptor(), input, output);
            }
        }
    }

    public class DecryptionHelper : CryptoHelperBase
    {
        public DecryptionHelper(SecureString key, int keySize, SecureString iv, int ivSize, EncryptionAlgorithm algorithm)
            : base(key, keySize, iv, ivSize, algorithm)
        {
        }

        public string DecryptString(string cipher)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(cipher)))
            using (var output = new MemoryStream())
            {
                Transform(Algorithm.CreateDecryptor(), input, output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        public string DecryptTextFile(string cipherFile)
        {
            return DecryptString(File.ReadAllText(cipherFile));
        }

        public void DecryptBigFile(string cipherFile, string plainFile)
        {
            using (var input = File.OpenRead(cipherFile))
            using (var output = File.Create(plainFile))
            {
                Transform(Algorithm.CreateDecryptor(), input, output);
            }
        }
    }
}
