using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace App
{
    /// <summary>
    /// Decoding of encrypted and compressed resource data
    /// </summary>
    internal class ResourceDecoder
    {

        #region Static Members

        // Private variables.
        private static readonly object lock_status;
        private static readonly int iListMaxSize = int.MaxValue;
        private static readonly int iStreamCnt = int.MinValue;
        private static readonly MemoryStream _msCrypto = null;
        private static readonly MemoryStream _msCompression = null;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Globally initializes <see cref="ResourceDecoder"/>
        /// </summary>
        static ResourceDecoder()
        {
            _msCrypto = new MemoryStream(0);
            _msCompression = new MemoryStream(0);

            lock_status = new object();
        }

        #endregion

        #region Helper Methods

        // Private Helper Methods.
        private static String GetAssemblyCertificateName(Assembly _assembly)
        {
            String strDN = _assembly.FullName;
            int iPos = strDN.IndexOf(',');
            if (iPos >= 0)
            {
                strDN = strDN.Substring(0, iPos);
            }
            return strDN;
        }

        private static Byte[] GetCertificatePublicKeyToken(Assembly _assembly)
        {
            Byte[] baPublicKeyToken = null;
            try
            {
                String strDN = _assembly.FullName;
                int iPos = strDN.IndexOf("PublicKeyToken=");
                if (iPos < 0) { iPos = strDN.IndexOf("publickeytoken="); }
                if (iPos < 0)
                {
                    return null;
                }

                iPos += 15;
                if (strDN[iPos] == 'n' || strDN[iPos] == 'N')
                {
                    return null;
                }

                String strPublicKeyToken = strDN.Substring(iPos, 16);
                long lPublicKeyToken =
                    long.Parse(
                        strPublicKeyToken,
                        System.Globalization.NumberStyles.HexNumber);

                baPublicKeyToken = BitConverter.GetBytes(lPublicKeyToken);
                Array.Reverse(baPublicKeyToken);

                return baPublicKeyToken;
            }
            catch
            {
            }
            return null;
        }

        // PRIVATE & INTERNAL HELPER METHODS

        /// <summary>
        /// Parses given <see cref="Stream"/> and produces an array of bytes of data just inside outer layers of converted data.
        /// </summary>
        /// <param name="_checksum">Not used</param>
        /// <param name="_sStream"><see cref="Stream"/> from which data is read</param>
        /// <returns>Subset of data from <see cref="Stream"/> input inside outer conversions</returns>
        internal static Byte[] DecodeResource(SByte _checksum, Stream _sStream)
        {
            // The _msCrypto and _msCompression buffers are static and reused by every call, so the
            // whole decode runs under one lock. Without it, two callers would write into the same
            // buffer and read each other's output.
            lock (lock_status)
            {
                Stream _sNewStream = _sStream;
                MemoryStream _msNewStream = null;
                // The first byte holds the flags in inverted form. Bit 0x2 turns on DES decryption
                // and bit 0x8 turns on Deflate decompression. A stored 0xF5 inverts to low byte
                // 0x0A, which sets both. If the stream is empty, ReadByte returns -1, which ends
                // up as flags 0.
                UInt16 _fFlags = (UInt16)_sStream.ReadByte();
                _fFlags = (UInt16)~_fFlags;
                {
                    // The two bytes after the flag byte are skipped and never used.
                    _sStream.ReadByte();
                    _sStream.ReadByte();
                }
                if ((_fFlags & 0x2) != 0)
                {
                    var des = DES.Create();

                    // Setup decryption stream.

                    Byte[] InitializationBytes = new Byte[8];
                    // An encrypted payload is laid out after the three header bytes as an 8-byte
                    // IV, an 8-byte key, and then ciphertext to the end of the stream.
                    _sStream.Read(InitializationBytes, 0, 8);
                    des.IV = InitializationBytes;

                    // Set the decryption key.
                    var Key = new Byte[8];
                    _sStream.Read(Key, 0, 8);
                    // If all eight stored key bytes are zero, the key is not taken from the
                    // stream. The entry assembly's public key token is used as the key instead.
                    int i = 0;
                    for (; i < 8; ++i)
                    {
                        if (Key[i] != 0) { break; }
                    }
                    if (i == 8)
                    {
                        Key = GetCertificatePublicKeyToken(Assembly.GetEntryAssembly());
                    }
                    des.Key = Key;

                    if (_msCrypto == null)
                    {
                        if (iListMaxSize == int.MaxValue)
                        {
                            _msCrypto.Capacity = (int)_sStream.Length;
                        }
                        else
                        {
                            _msCrypto.Capacity = iListMaxSize;
                        }
                    }

                    // SetLength(0) drops the previous call's output but keeps the buffer's
                    // allocated capacity.
                    _msCrypto.SetLength(0);

                    // Create decryption stream.
                    ICryptoTransform _ctDecryptor = des.CreateDecryptor();
                    int iBytesToRead = _ctDecryptor.InputBlockSize;
                    var abEncryptedData = new Byte[_ctDecryptor.OutputBlockSize];
                    var abDecryptedData = new Byte[_ctDecryptor.InputBlockSize];
                    int iPosition = (int)_sStream.Position;
                    // Whole blocks go through TransformBlock only while more than one block
                    // remains. The strict < leaves the last block for TransformFinalBlock, which
                    // removes the padding. For example, with length 43 and position 19, blocks
                    // start at 19 and 27, and the final 8 bytes start at 35.
                    while (iPosition + iBytesToRead < _sStream.Length)
                    {
                        _sStream.Read(
                            //                                        v--- INPUT HERE
                            abDecryptedData,
                            0,
                            iBytesToRead);
                        int iSplitBytes = _ctDecryptor.TransformBlock(
                            abDecryptedData,
                            0,
                            iBytesToRead,
                            //                                          v--- OUTPUT HERE
                            abEncryptedData,
                            0);
                        // The decryptor can hold back a block for padding, so TransformBlock may
                        // return fewer bytes than it took in. Only iSplitBytes are written.
                        _msCrypto.Write(abEncryptedData, 0, iSplitBytes);
                        iPosition += iBytesToRead;
                    }
                    _sStream.Read(
                        //                                       v--- INPUT HERE
                        abDecryptedData,
                        0,
                        (int)(_sStream.Length - iPosition));

                    Byte[] abFinalData =
                        _ctDecryptor.TransformFinalBlock(
                            abDecryptedData,
                            0,
                            (int)(_sStream.Length - iPosition));
                    _msCrypto.Write(abFinalData, 0, abFinalData.Length);

                    // The decrypted buffer is rewound so that decompression, if it follows, reads
                    // it from the start.
                    _sNewStream = _msCrypto;
                    _sNewStream.Position = 0;
                    _msNewStream = _msCrypto;
                }

                // When both flags are set, decompression reads the decrypted data. Otherwise it
                // reads the rest of the input stream directly.
                if ((_fFlags & 0x8) != 0)
                {
                    try
                    {

                        if (_msCompression == null)
                        {
                            if (iStreamCnt == int.MinValue)
                            {
                                _msCompression.Capacity = (int)_sNewStream.Length * 2;
                            }
                            else
                            {
                                _msCompression.Capacity = iStreamCnt;
                            }
                        }

                        _msCompression.SetLength(0);

                        // DeflateStream expects raw Deflate data without a zlib or gzip header.
                        DeflateStream _dsDecompressionStream =
                            new DeflateStream(_sNewStream,
                                CompressionMode.Decompress);

                        const int _iBufferSize = 1000;
                        Byte[] _baBuffer = new Byte[_iBufferSize];
                        int position;
                        do
                        {
                            position = _dsDecompressionStream.Read(
                                _baBuffer,
                                0,
                                _iBufferSize);

                            if (position > 0)
                            {
                                _msCompression.Write(
                                    _baBuffer,
                                    0,
                                    position);
                            }

                        }
                        while (position >= _iBufferSize);

                        _msNewStream = _msCompression;
                    }
                    catch (Exception) { }
                }
                // ToArray copies the data out, so the returned array is unaffected when the next
                // call reuses the shared buffer.
                if (_msNewStream != null)
                {
                    Byte[] _baHash = _msNewStream.ToArray();
                    return _baHash;
                }
                else
                {
                    // With neither flag set, everything after the three header bytes is returned
                    // unchanged.
                    Byte[] _baHash = new Byte[_sStream.Length -
                        _sStream.Position];
                    _sStream.Read(_baHash, 0, _baHash.Length);
                    return _baHash;
                }
            }
        }

        #endregion
    }
}
