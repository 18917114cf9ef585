/*
 * Wraps a Rijndael cipher whose key and IV are derived once in the constructor from a password and
 * a salt with Rfc2898DeriveBytes at 1000 iterations. Strings are UTF-8 encoded, encrypted and
 * returned as Base64, and decryption reverses those steps. Both sides must therefore use the same
 * pass and salt.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RenteNor.Encrypt
{
    public class Enc
    {
        private string pass = "DEFAULT_PASSWORD_PLACEHOLDER";
        private string salt = "DEFAULT_SALT_PLACEHOLDER";
        private RijndaelManaged rijndael;
        public Enc(string pass, string salt)
        {
            this.pass = pass;
            this.salt = salt;

            rijndael = new RijndaelManaged();
            // With RijndaelManaged's default 256-bit key and 128-bit block, this derives 32 key
            // bytes and then 16 IV bytes.
            GenerateKeyFromPassword(rijndael.KeySize, out byte[] key, rijndael.BlockSize, out byte[] iv);
            rijndael.Key = key;
            rijndael.IV = iv;
        }

        public string EncryptString(string sourceString, string salt = null)
        {
            byte[] source = Encoding.UTF8.GetBytes(sourceString);
            ICryptoTransform encryptor = rijndael.CreateEncryptor();

            // TransformFinalBlock pads and encrypts the whole input in one call.
            byte[] encryptedBytes = encryptor.TransformFinalBlock(source, 0, source.Length);
            encryptor.Dispose();
            return Convert.ToBase64String(encryptedBytes);
        }

        public string DecryptString(string sourceString)
        {
            // Input that is not valid Base64, or that was encrypted with a different key, throws
            // here; ObjectStorage catches this when loading.
            byte[] sourceBytes = Convert.FromBase64String(sourceString);

            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            byte[] decryptedBytes = decryptor.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length);

            decryptor.Dispose();
            return Encoding.UTF8.GetString(decryptedBytes);

        }

        private void GenerateKeyFromPassword(int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            byte[] bytesSalt = Encoding.UTF8.GetBytes(salt);
            Rfc2898DeriveBytes DeriveBytes = new Rfc2898DeriveBytes(pass, bytesSalt);
            DeriveBytes.IterationCount = 1000;
            key = DeriveBytes.GetBytes(keySize / 8);
            // Both reads come from one derivation stream, so the IV is the 16 bytes that follow
            // the key.
            iv = DeriveBytes.GetBytes(blockSize / 8);
        }
    }
}
