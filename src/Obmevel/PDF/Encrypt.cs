using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    /// <summary>
    /// Builds the Standard security handler dictionary. CreateKeys also fills in the owner, user
    /// and master keys that the dictionary refers to.
    /// </summary>
    internal class Encrypt:Object
    {
        /// <summary>
        /// Fills out passwords shorter than 32 bytes. A null or empty password becomes these 32
        /// bytes unchanged.
        /// </summary>
        private static byte[] Padding = {
             0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
             0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
             0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
             0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A};

        // Пароль владельца.
        private string      _owner;
        // Пароль пользователя.
        private string      _user;
        // The file identifier (the trailer's /ID), which the keys depend on.
        private byte[]      _fileId;

        // ---------------------------
        public Encrypt(string owner, string user)
        {
            _owner      = owner;
            _user       = user;
        }

        /// <summary>
        /// Null until CreateKeys runs. The keys depend on it, so the trailer must carry this same
        /// value.
        /// </summary>
        public byte[] FileId
        {
            get
            {
                return _fileId;
            }
        }

        // -----------------
        // Создаем ключи.
        public void CreateKeys(Encryptor encryptor)
        {
            if (encryptor == null)
            {
                throw new ArgumentNullException("encryptor");
            }

            // A fresh random 16-byte identifier on every call, so every call yields different
            // keys.
            _fileId = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(_fileId);
            }

            // User Key.
            System.Text.Encoding encoding = System.Text.Encoding.ASCII;
            // The user password cut or padded to exactly 32 bytes. Encoding.ASCII gives one byte
            // per character (non-ASCII becomes '?'), so the character count equals the byte count.
            // Example: "abc" is its 3 bytes followed by the first 29 bytes of Padding.
            byte[] userKey = new byte[32];
            int length;
            if (_user != null)
            {
                length = _user.Length;
            }
            else
            {
                length = 0;
            }
            if (length > 0)
            {
                System.Array.Copy(encoding.GetBytes(_user), 0, userKey, 0, Math.Min(length, 32));
                if (length < 32)
                {
                    System.Array.Copy(Padding, 0, userKey, length, 32 - length);
                }
            }
            else
            {
                System.Array.Copy(Padding, 0, userKey, 0, 32);
            }

            // Owner Key.
            byte[] ownerHash = new byte[32];
            if (_owner != null)
            {
                length = _owner.Length;
            }
            else
            {
                length = 0;
            }
            if (length > 0)
            {
                System.Array.Copy(encoding.GetBytes(_owner), 0, ownerHash, 0, Math.Min(length, 32));
                if (length < 32)
                {
                    System.Array.Copy(Padding, 0, ownerHash, length, 32 - length);
                }
            }
            else
            {
                    // Without an owner password, the padded user password stands in for it.
                    System.Array.Copy(userKey, 0, ownerHash, 0, 32);
            }

            // Шифратор.
            MD5CryptoServiceProvider md5 = encryptor.MD5;
            Cipher cipher = encryptor.Cipher;

            // One MD5 plus 50 more rounds. The 16-byte result keys the first owner pass.
            byte[] hashKey = md5.ComputeHash(ownerHash);
            int i;
            // Из спецификации.
            for (i = 0; i < 50; i++)
            {
                hashKey = md5.ComputeHash(hashKey);
            }

            // The owner entry starts as the padded user password encrypted with that key.
            MemoryStream stream = cipher.Encrypt(userKey, hashKey, CipherType.Default);

            // Из спецификации.
            int j;
            byte[] key;
            int n;
            // Passes 1 to 19 use the hash with every byte XORed with the pass number, e.g. pass 3
            // turns 0x10 into 0x13. Each pass encrypts the previous pass's output from its start.
            for (j = 1; j < 20; j++)
            {
                key = new byte[16];
                for (n = 0; n < 16; n++)
                {
                    key[n] = (byte)(hashKey[n] ^ j);
                }

                stream.Position = 0;
                stream = cipher.Encrypt(stream, key, CipherType.Default);
            }
            // Must be set before the master key is built, because the master key hashes it.
            encryptor.OwnerKey = stream.ToArray();

            /* 
             * Enable (bit 12+ZERO), Disable (bit 3+ZERO) priveleges.
             *      bit3 - Print the document.
             *      bit4 - Modify the contents of the document by operations other than
             *             those controlled by bits 6, 9 and 11.
             *      bit5 - Copy or otherwise extract text and graphics from the document.
             *      bit6 - Add or modify text annotations, fill in form fields, and, if
             *             bit 4 is also set, create or modify interactive form fields (including
             *             signature fields).
             *      bit9 - Fill in existing interactive form fields (including
             *             signature fields), even if bit6 is clear.
             *     bit10 - Extract text and graphics.
             *     bit11 - Assemble the document (insert, rotate, or delete pages, create
             *             bookmarks).
             *     bit12 - Print the document to a representation from which a faithful
             *             digital copy of the PDF Content can be generated.
             */
            uint privileges = 0xFFFFF0C0;
            // This value must match, bit for bit, the /P that Write emits, because it is hashed
            // into the master key. The base 0xFFFFF0C0 leaves every permission bit clear. Granting
            // all four gives 0xFFFFFFFC.
            if (_document.Permissions.Print == true)
            {
                privileges |= (1 << 2);
                privileges |= (1 << 11);
            }
            if (_document.Permissions.Modify == true)
            {
                privileges |= (1 << 3);
                privileges |= (1 << 5);
                privileges |= (1 << 8);
                privileges |= (1 << 10);
            }
            if (_document.Permissions.Copy == true)
            {
                privileges |= (1 << 4);
                privileges |= (1 << 9);
            }
            if (_document.Permissions.Add == true)
            {
                privileges |= (1 << 5);
            }

            // Master key.
            stream = new MemoryStream();
            Writer   writer_ = new Writer(stream);
            writer_.Write(userKey);
            writer_.Write(encryptor.OwnerKey);
            // The permissions go in low byte first.
            writer_.Write((byte)privileges);
            writer_.Write((byte)(privileges >> 8));
            writer_.Write((byte)(privileges >> 16));
            writer_.Write((byte)(privileges >> 24));
            writer_.Write(_fileId);
            stream.Position = 0;
            // MD5 over the padded user password, the owner entry, the four permission bytes and
            // the file identifier, followed by 50 more rounds.
            byte[] masterKey = md5.ComputeHash(stream);
            for (i = 0; i < 50; i++)
            {
                masterKey = md5.ComputeHash(masterKey);
            }
            encryptor.MasterKey = masterKey;

            // The user entry starts from MD5 of Padding followed by the file identifier.
            stream = new MemoryStream();
            stream.Write(Padding, 0, Padding.Length);
            stream.Write(_fileId, 0, _fileId.Length);
            hashKey = md5.ComputeHash(stream.ToArray());

            // Same 20-pass scheme as the owner entry, but keyed by the master key.
            stream = cipher.Encrypt(hashKey, masterKey, CipherType.Default);
            for (j = 1; j < 20; j++)
            {
                key = new byte[16];
                for (n = 0; n < 16; n++)
                {
                    key[n] = (byte)(masterKey[n] ^ j);
                }

                stream.Position = 0;
                stream = cipher.Encrypt(stream, key, CipherType.Default);
            }

            // Sixteen random bytes follow the encrypted hash in the user entry.
            byte[] tail = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(tail);
            }
            stream.Write(tail, 0, tail.Length);

            encryptor.UserKey = stream.ToArray();
        }

        // --------------
        public override void Write(Writer writer)
        {
            // nnn 0 obj
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)10);

            // <<...>>
            Obmevel.PDF.Atoms.Dictionary dictionary = new Obmevel.PDF.Atoms.Dictionary();
            dictionary.WrapBound = 1;

            // /Filter /Standard
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Filter"), new Obmevel.PDF.Atoms.Name("Standard"));

            // /Length 128
            dictionary.Add(new Obmevel.PDF.Atoms.Name("Length"), new Obmevel.PDF.Atoms.Integer(128));

            // The default cipher is written as revision 3, version 2. Any other cipher is written
            // as revision 4, version 4, with an AESV2 crypt filter for both strings and streams.
            if (_document.Cipher == CipherType.Default)
            {
                // /R 3
                dictionary.Add(new Obmevel.PDF.Atoms.Name("R"), new Obmevel.PDF.Atoms.Integer(3));

                // /V 2
                dictionary.Add(new Obmevel.PDF.Atoms.Name("V"), new Obmevel.PDF.Atoms.Integer(2));
            }
            else // Cipher.AES
            {
                // /R 4
                dictionary.Add(new Obmevel.PDF.Atoms.Name("R"), new Obmevel.PDF.Atoms.Integer(4));

                // /V 4
                dictionary.Add(new Obmevel.PDF.Atoms.Name("V"), new Obmevel.PDF.Atoms.Integer(4));

                // /CF << /StdCF <</Type /CryptFilter /AuthEvent /DocOpen /CFM /AESV2 /Length 16>>>>
                Obmevel.PDF.Atoms.Dictionary sc = new Obmevel.PDF.Atoms.Dictionary();
                sc.Add(new Obmevel.PDF.Atoms.Name("Type"), new Obmevel.PDF.Atoms.Name("CryptFilter"));
                sc.Add(new Obmevel.PDF.Atoms.Name("AuthEvent"), new Obmevel.PDF.Atoms.Name("DocOpen"));
                sc.Add(new Obmevel.PDF.Atoms.Name("CFM"), new Obmevel.PDF.Atoms.Name("AESV2"));
                sc.Add(new Obmevel.PDF.Atoms.Name("Length"), new Obmevel.PDF.Atoms.Integer(16));
                Obmevel.PDF.Atoms.Dictionary cfm = new Obmevel.PDF.Atoms.Dictionary();
                cfm.Add(new Obmevel.PDF.Atoms.Name("StdCF"), sc);
                dictionary.Add(new Obmevel.PDF.Atoms.Name("CF"), cfm);

                // /StrF /StdCF
                dictionary.Add(new Obmevel.PDF.Atoms.Name("StrF"), new Obmevel.PDF.Atoms.Name("StdCF"));

                // /StmF /StdCF
                dictionary.Add(new Obmevel.PDF.Atoms.Name("StmF"), new Obmevel.PDF.Atoms.Name("StdCF"));
            }

            /* 
             * Enable (bit 12+ZERO), Disable (bit 3+ZERO) priveleges.
             *      bit3 - Print the document.
             *      bit4 - Modify the contents of the document by operations other than
             *             those controlled by bits 6, 9 and 11.
             *      bit5 - Copy or otherwise extract text and graphics from the document.
             *      bit6 - Add or modify text annotations, fill in form fields, and, if
             *             bit 4 is also set, create or modify interactive form fields (including
             *             signature fields).
             *      bit9 - Fill in existing interactive form fields (including
             *             signature fields), even if bit6 is clear.
             *     bit10 - Extract text and graphics.
             *     bit11 - Assemble the document (insert, rotate, or delete pages, create
             *             bookmarks).
             *     bit12 - Print the document to a representation from which a faithful
             *             digital copy of the PDF Content can be generated.
             */
            uint privileges = 0xFFFFF0C0;
            if (_document.Permissions.Print == true)
            {
                privileges |= (1 << 2);
                privileges |= (1 << 11);
            }
            if (_document.Permissions.Modify == true)
            {
                privileges |= (1 << 3);
                privileges |= (1 << 5);
                privileges |= (1 << 8);
                privileges |= (1 << 10);
            }
            if (_document.Permissions.Copy == true)
            {
                privileges |= (1 << 4);
                privileges |= (1 << 9);
            }
            if (_document.Permissions.Add == true)
            {
                privileges |= (1 << 5);
            }
            // Must equal the value hashed in CreateKeys. The cast keeps the bits, so the set high
            // bits make the number negative: no permissions gives -3904, all four give -4.
            dictionary.Add(new Obmevel.PDF.Atoms.Name("P"), new Obmevel.PDF.Atoms.Integer((int)privileges));

            Encryptor encryptor = writer.Encryptor;
            // /O and /U come from the writer's encryptor. Without one they are left out.
            if (encryptor != null)
            {
                // /O
                dictionary.Add(new Obmevel.PDF.Atoms.Name("O"), new Obmevel.PDF.Atoms.Literal(encryptor.OwnerKey));

                // /U
                dictionary.Add(new Obmevel.PDF.Atoms.Name("U"), new Obmevel.PDF.Atoms.Literal(encryptor.UserKey));
            }

            dictionary.Write(writer);
            writer.Write((byte)10);

            // endobj
            writer.Write("endobj");
            writer.Write((byte)10);
        }
    }
}
