/*
 * Holds the per-document encryption state: a shared MD5 and cipher, the owner, user and master
 * keys that Encrypt.CreateKeys computes and stores, and a per-object key. UpdateKey derives that
 * object key from MasterKey and an object number, so MasterKey must be set first. The key has to
 * be refreshed for each object before that object's data is encrypted with Key.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Obmevel.PDF
{
    internal class Encryptor
    {
        // Владелец криптографического ключа.
        private Document                    _document;
        // Объект MD5.
        private MD5CryptoServiceProvider    _md5;
        // Объект криптографии.
        private Cipher                      _cipher;
        // Владелец.
        private byte[]                      _ownerKey;
        // Пользователь.
        private byte[]                      _userKey;
        // Ведущий ключь.
        private byte[]                      _masterKey;
        // Ключ генерировавшийся для каждого объекта.
        private byte[]                      _key;

        // -------------------------
        public Encryptor(Document document)
        {
            // The document is required because UpdateKey reads its Cipher setting to choose the
            // AES variant.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            _document   = document;

            // A single MD5 instance is shared: CreateKeys reaches it through the MD5 property, and
            // UpdateKey reuses it.
            _md5        = new MD5CryptoServiceProvider();
            _cipher     = new Cipher();
        }

        // ----------------
        public Document Document
        {
            get
            {
                return _document;
            }
        }

        // ------------
        public MD5CryptoServiceProvider MD5
        {
            get
            {
                return _md5;
            }
        }

        // ---------------
        public Cipher Cipher
        {
            get
            {
                return _cipher;
            }
        }

        // --------------------
        public byte[] OwnerKey
        {
            get
            {
                return _ownerKey;
            }
            set
            {
                _ownerKey = value;
            }
        }

        // --------------------
        public byte[] UserKey
        {
            get
            {
                return _userKey;
            }
            set
            {
                _userKey = value;
            }
        }

        // ----------------------
        public byte[] MasterKey
        {
            get
            {
                return _masterKey;
            }
            set
            {
                _masterKey = value;
            }
        }

        // --------------
        public byte[] Key
        {
            get
            {
                return _key;
            }
        }

        // --------------------------
        // Обновляем ключ для объекта.
        public void UpdateKey(int id)
        {
            // The hash input is the master key, then the object number as three little-endian
            // bytes, then two zero bytes for the generation number.
            MemoryStream stream = new MemoryStream();
            Writer writer = new Writer(stream);

            writer.Write(_masterKey);
            // Only the low 24 bits of the object number are used. For example, id 0x012345
            // contributes the bytes 45 23 01.
            writer.Write((byte)id);
            writer.Write((byte)(id >> 8));
            writer.Write((byte)(id >> 16));
            // The generation is always written as 0, matching the " 0 obj" headers the objects
            // write.
            writer.Write((byte)0);
            writer.Write((byte)0);

            // AES.
            if (_document.Cipher == CipherType.AES)
            {
                writer.Write((byte)'s');
                writer.Write((byte)'A');
                writer.Write((byte)'l');
                writer.Write((byte)'T');
            }

            // The stream must be rewound after writing, or ComputeHash would start at the end and
            // hash no bytes.
            stream.Position = 0;
            // The full 16-byte MD5 digest becomes the key for the current object. It is replaced
            // on the next call.
            _key = _md5.ComputeHash(stream);
        }
    }
}
