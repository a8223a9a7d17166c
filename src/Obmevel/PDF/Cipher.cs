/*
 * Encrypts byte data for PDF output with one of two ciphers chosen by CipherType: the RC4 stream
 * cipher for Default, or AES (Rijndael) in CBC mode for AES. The two instance overloads wrap a
 * buffer or a stream and collect the result in a new MemoryStream. The static overload does the
 * work and reads the input from its current position.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Obmevel.PDF {
    internal class Cipher {
        public MemoryStream Encrypt(byte[] buffer, byte[] key, CipherType type) {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (key == null) throw new ArgumentNullException("key");

            MemoryStream inputStream = new MemoryStream(buffer);
            MemoryStream outputStream = new MemoryStream();
            Encrypt(inputStream, outputStream, key, type);
            return outputStream;
        }
        public MemoryStream Encrypt(System.IO.Stream stream, byte[] key, CipherType type) {
            if (stream == null) throw new ArgumentNullException("stream");
            if (key == null) throw new ArgumentNullException("key");

            MemoryStream outputStream = new MemoryStream();
            Encrypt(stream, outputStream, key, type);
            return outputStream;
        }
        public static void Encrypt(System.IO.Stream input, System.IO.Stream output, byte[] key, CipherType type) {
            if (input == null) throw new ArgumentNullException("input");
            if (output == null) throw new ArgumentNullException("output");
            if (key == null) throw new ArgumentNullException("key");

            switch (type) {
                case CipherType.Default: {
                    byte[] tempBuffer = new byte[256];
                    int keyLength = key.Length;

                    // RC4 key scheduling starts from the identity permutation and then swaps
                    // entries driven by the key bytes, repeating the key when it is shorter than
                    // 256 bytes.
                    for (int i = 0; i < 256; i++) {
                        tempBuffer[i] = (byte)i;
                    }
                    for (int i = 0, j = 0; i < 256; i++) {
                        j = (j + tempBuffer[i] + key[i % keyLength]) & 0xff;
                        byte b = tempBuffer[i];
                        tempBuffer[i] = tempBuffer[j];
                        tempBuffer[j] = b;
                    }

                    // Each input byte is XORed with the next keystream byte, so the output is as
                    // long as the input and encrypting again with the same key restores the data.
                    for (int i = 0, j = 0; ; ) {
                        int b = input.ReadByte();
                        if (b == -1) break;

                        i = (i + 1) & 0xff;
                        j = (j + tempBuffer[i]) & 0xff;
                        byte t = tempBuffer[i];
                        tempBuffer[i] = tempBuffer[j];
                        tempBuffer[j] = t;
                        int k = tempBuffer[(tempBuffer[i] + tempBuffer[j]) & 0xff];
                            
                        output.WriteByte((byte)(b ^ k));
                    }
                    break;
                }
                case CipherType.AES: {
                    Rijndael aes = Rijndael.Create();
                        aes.Mode = CipherMode.CBC;
                        aes.Padding = PaddingMode.None;
                        aes.KeySize = 128;
                        aes.Key = key;
                        aes.GenerateIV();
                        // The random IV is written first, so the output is the IV bytes followed
                        // by the ciphertext.
                        output.Write(aes.IV, 0, aes.IV.Length);

                        int length = (int)input.Length;
                        // Padding is added by hand because the transform uses PaddingMode.None.
                        // Every pad byte holds the pad length, and a full 16-byte block is added
                        // when the length is already a multiple of 16. Length 20 gives padding 12
                        // and a 32-byte buffer; length 32 gives padding 16 and 48 bytes.
                        int padding = 16 - (length % 16);
                        byte[] encBuffer = new byte[length + padding];
                        input.Read(encBuffer, 0, encBuffer.Length);
                        for (int i = length; i < (length + padding); i++) encBuffer[i] = (byte)padding;

                        MemoryStream cryptoStream = new MemoryStream();
                        using (CryptoStream cs = new CryptoStream(cryptoStream, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                            cs.Write(encBuffer, 0, encBuffer.Length);
                        }
                        encBuffer = cryptoStream.ToArray();
                            
                        output.Write(encBuffer, 0, encBuffer.Length);
                        break;
                    }
            }
        }
    }
}
