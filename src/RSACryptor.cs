/*
 * Holds one 2048-bit RSA key pair and uses it to turn strings into Base64 OAEP-SHA256 ciphertext
 * and back. When asked, the key is loaded from an XML file under APPDATA or written there. Text
 * one instance encrypts can be decrypted by another only if both use that same persisted key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Cryptor
{
    public class RSACryptor
    {
        private RSA xRSA;

        /// <summary>
        /// If APPDATA is unset, the concatenation yields a path rooted at the current drive. The
        /// TouchGadget folder must already exist, as File.WriteAllText does not create it.
        /// </summary>
        private string sKeyFilePath = Environment.GetEnvironmentVariable("APPDATA") + "\\TouchGadget\\RSAKey.xml";

        public RSACryptor(bool bKeepKey)
        {
            xRSA = RSA.Create(2048);

            if (bKeepKey)
            {
                if (File.Exists(sKeyFilePath))
                {
                    // The stored key replaces the pair just generated, so every instance made with
                    // true shares one key.
                    xRSA.FromXmlString(File.ReadAllText(sKeyFilePath));
                }
                else
                {
                    // Passing true writes the private parameters too, which later instances need
                    // in order to decrypt.
                    File.WriteAllText(sKeyFilePath, xRSA.ToXmlString(true));
                }
            }
        }

        #region Encrypt / Decrypt
        public string EncryptString(string sPlainText)
        {
            // With a 2048-bit key and OAEP-SHA256, input is capped at 256 - 2*32 - 2 = 190 UTF-8
            // bytes; longer text makes Encrypt throw.
            byte[] vCipher = xRSA.Encrypt(Encoding.UTF8.GetBytes(sPlainText), RSAEncryptionPadding.OaepSHA256);

            return Convert.ToBase64String(vCipher);
        }

        public string DecryptString(string sCipherText)
        {
            // Input that is not valid Base64, or was made with another key, throws rather than
            // returning text.
            byte[] vPlain = xRSA.Decrypt(Convert.FromBase64String(sCipherText), RSAEncryptionPadding.OaepSHA256);

            return Encoding.UTF8.GetString(vPlain);
        }
        #endregion
    }
}
