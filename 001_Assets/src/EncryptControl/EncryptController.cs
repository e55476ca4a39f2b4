/*
 * Encrypts and decrypts strings with DES under a fixed key and IV and carries the ciphertext as
 * Base64 text. Encrypt pushes text through a StreamWriter into a CryptoStream over a memory
 * buffer. Decrypt reverses this by Base64-decoding the text and reading it back through a
 * decrypting CryptoStream. IsDataLoadable separately checks whether floor, avatar and tutorial
 * data can be read through their managers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using CrazyTowerDatabase;
using System.Collections.Generic;
using GameTables;
namespace EncryptControl
{

    public class EncryptController
    {
        /// <summary>
        /// DES needs an 8-byte key, and this 8-character ASCII string yields exactly 8 bytes.
        /// </summary>
        private byte[] desKey = Encoding.ASCII.GetBytes("zL4mqI4M");
        private byte[] desIV = Encoding.ASCII.GetBytes("mL4mqI4MzL4zKI9M");

        public EncryptController()
        {
        }

        public string Encrypt(string originalString)
        {
            // Null or empty input returns null rather than ciphertext, so Decrypt(Encrypt(""))
            // gives null, not "".
            if (String.IsNullOrEmpty(originalString))
            {
                return null;
            }
            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, DESProvider.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(cryptoStream);
            writer.Write(originalString);

            writer.Flush();
            // The writer is flushed first so every character reaches the crypto stream.
            // FlushFinalBlock then pads and writes the last block, which would otherwise be
            // missing from the buffer.
            cryptoStream.FlushFinalBlock();
            writer.Flush();

            // GetBuffer returns the whole internal array, which can be longer than the data
            // written, so only the first Length bytes are encoded.
            return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
        }

        public string Decrypt(string cryptedString)
        {
            if (String.IsNullOrEmpty(cryptedString))
            {
                return null;
            }

            DESCryptoServiceProvider DESProvider = new DESCryptoServiceProvider();
            // Text that is not valid Base64 makes FromBase64String throw before any decryption
            // starts.
            MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(cryptedString));
            CryptoStream cryptoStream = new CryptoStream(memoryStream, DESProvider.CreateDecryptor(desKey, desIV), CryptoStreamMode.Read);

            StreamReader reader = new StreamReader(cryptoStream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// A manager that returns null makes this return false at once and skips the later checks.
        /// A manager that throws records false and lets the remaining checks still run. The result
        /// is true only when all three return non-null without throwing.
        /// </summary>
        public bool IsDataLoadable()
        {
            bool rs = true;
            try
            {
                List<FloorEntity> entities = FloorEntityManager.GetAllEntities();
                if (entities == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                rs = false;
            }
            try
            {
                bool isGetLocalData = false;
                // The avatar lookup is called with floor id 0, and any value it writes back to
                // isGetLocalData is ignored.
                int activeFloorId = 0;
                List<AvatarEntity> entities = AvatarEntityManager.GetEntities(ref isGetLocalData, activeFloorId);
                if (entities == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                rs = false;
            }
            try
            {
                TutorialEntity entity = TutorialEntityManager.GetEntity();
                if (entity == null)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                rs = false;
            }

            return rs;
        }


    }
}
