/*
 * Decrypts an AES-encrypted stream and hands the plaintext reader, with a name, to
 * DataSetTextSerializer. The constructor calls CreateDecryptingReader, which gets its key from
 * DeriveKey. DeriveKey decodes the hex password with HexToBytes, encrypts those bytes under a
 * fixed master key, and uses the resulting bytes as the data key.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.IO;

namespace App {
    public class EncryptedStreamReader : DataSetTextSerializer {

        public EncryptedStreamReader(Stream stream, string password, string name)
            : base(CreateDecryptingReader(stream, password), name) { }

        /// <summary>
        /// The source stream is wrapped in a read-mode CryptoStream, so bytes are decrypted only as
        /// the base class reads text.
        /// </summary>
        private static StreamReader CreateDecryptingReader(Stream stream,string password) {

            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.Key = DeriveKey(password);
            aes.Mode = CipherMode.ECB;

            ICryptoTransform decryptor = aes.CreateDecryptor();

            CryptoStream cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read);
            return new StreamReader(cryptoStream, ANSI);
        }

        private static byte[] DeriveKey(string password)
        {
            byte[] masterKey = HexToBytes("2C4F233821A1B0286B4576AD8E8E9C1F5C3077B87909BC92EA3536BA90E5FAEF");
            byte[] passwordBytes = HexToBytes(password);
            byte[] key = new byte[32];

            AesCryptoServiceProvider aes = new AesCryptoServiceProvider();

            aes.Key = masterKey;
            aes.Mode = CipherMode.ECB;

            // The encryptor writes its output into this 32-byte buffer, and that buffer is what
            // DeriveKey returns as the key.
            Stream keyStream = new MemoryStream(key, true);
            ICryptoTransform encryptor = aes.CreateEncryptor();
            CryptoStream cryptoStream = new CryptoStream(keyStream, encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(passwordBytes, 0, passwordBytes.Length);

            keyStream.Dispose();

            return key;
        }

        private static byte[] HexToBytes(string hex)
        {
            // Each byte takes two hex characters, so an odd trailing character is ignored: "ABC"
            // gives one byte, 0xAB. Non-hex text makes byte.Parse throw.
            byte[] bytes = new byte[hex.Length / 2];

            for (int index = 0; index < bytes.Length; index += 1) {
                bytes[index] = byte.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber);
            }

            return bytes;
        }

    }
}
