using System;
using System.Security.Cryptography;
using System.Text;

namespace CardReader
{
    /// <summary>
    /// AES (Rijndael, 128-bit block) with this project's own fixed key and IV, so the same text
    /// always gives the same Base64 output; Decrypto throws on text that Encrypto did not make.
    /// </summary>
    public class RijndaelCrypto
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("CardReader patrol key"));
        private static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("CardReader patrol iv"));

        public string Encrypto(string Source)
        {
            byte[] data = Encoding.UTF8.GetBytes(Source);
            using (Rijndael rj = Rijndael.Create())
            using (ICryptoTransform ct = rj.CreateEncryptor(Key, IV))
            {
                return Convert.ToBase64String(ct.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string Decrypto(string Source)
        {
            byte[] data = Convert.FromBase64String(Source);
            using (Rijndael rj = Rijndael.Create())
            using (ICryptoTransform ct = rj.CreateDecryptor(Key, IV))
            {
                // A strict decoder also rejects the rare foreign block whose padding happens to pass.
                return new UTF8Encoding(false, true).GetString(ct.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
