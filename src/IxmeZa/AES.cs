/*
 * Encrypts a string into Base64 text and decrypts it back with Rijndael, using the given key's
 * bytes and a fresh 16-byte IV in both directions. Decrypt128 recovers only what Encrypt128
 * produced with the same key. Text is turned into UTF-16 bytes before encryption and read back as
 * UTF-16 after decryption.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IxmeZa
{
    public class AES
    {
        public static string KEY = "REPLACE_WITH_32_CHAR_AES_KEY_XXX"; // NOTE: 32byte는 여기서 고정입니다.
        
        public static string Encrypt128(string input, string key)
        {
            byte[] result;
            string b64;
            using (MemoryStream stream = new MemoryStream())
            {
                // The key's UTF-8 byte count sets the key size, and Rijndael accepts only 16, 24
                // or 32 bytes, so any other key length fails here.
                var rij = new RijndaelManaged {Key = Encoding.UTF8.GetBytes(key), IV = new byte[16]};
                var encryptor = rij.CreateEncryptor();
                using (var cs = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                {
                    // Decrypt128 must decode with the same UTF-16 encoding, or the text comes back
                    // garbled.
                    byte[] inputBytes = Encoding.Unicode.GetBytes(input);
                    cs.Write(inputBytes, 0, inputBytes.Length);
                    // Writes the padded last block, so the stream must be read only after this
                    // call.
                    cs.FlushFinalBlock();
                    result = stream.ToArray();
                    b64 = System.Convert.ToBase64String(result);
                }
            }

            return b64;
        }

        public static string Decrypt128(string input, string key)
        {
            var fromB64string = System.Convert.FromBase64String(input);

            string finalString;
            using (MemoryStream innerStream = new MemoryStream(fromB64string))
            {
                var rij = new RijndaelManaged {Key = Encoding.UTF8.GetBytes(key), IV = new byte[16]};
                var rijDecryptor = rij.CreateDecryptor();
                using (var outerStream = new CryptoStream(innerStream, rijDecryptor, CryptoStreamMode.Read))
                {
                    // The ciphertext length is enough room because removing the padding only
                    // shortens the plaintext. The loop keeps reading because a single Read may
                    // return fewer bytes than asked for.
                    byte[] buffer = new byte[fromB64string.Length];
                    int totalRead = 0, read;
                    while ((read = outerStream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0) totalRead += read;
                    finalString = Encoding.Unicode.GetString(buffer, 0, totalRead);
                }
            }
            
            return finalString;
        }
    }
}
