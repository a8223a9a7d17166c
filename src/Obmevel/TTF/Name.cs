/*
 * Reads a font name table from the reader's current position and keeps one string for each name ID
 * from 0 to 6 in Names. Load first scans every record and picks at most one per ID, keeping the
 * first acceptable one. It then seeks to each picked string and decodes it; an ID with no picked
 * record becomes an empty string. Load moves the stream position, and the header values stay zero
 * until it runs.
 */
namespace Obmevel.TTF
{
    class Name
    {
        private ushort _format;
        private ushort _numNameRecords;
        private ushort _offsetStrings;
        private string[] _names;
        public Name()
        {
            _names = new string[7];
        }
        public ushort Format
        {
            get
            {
                return _format;
            }
        }
        public ushort NumNameRecords
        {
            get
            {
                return _numNameRecords;
            }
        }
        public ushort OffsetStrings
        {
            get
            {
                return _offsetStrings;
            }
        }
        public string[] Names
        {
            get
            {
                return _names;
            }
        }
        public void Load(Reader reader)
        {
            // This is the table start. String offsets are relative to it plus OffsetStrings, so it
            // must be taken before any header field is read.
            long string_offset = reader.Stream.Position;
            NameReference[] name_array = new NameReference[7];
            for (int i = 0; i < 7; i++)
            {
                name_array[i] = new NameReference();
            }
            _format = reader.ReadUShort();
            _numNameRecords = reader.ReadUShort();
            _offsetStrings = reader.ReadUShort();
            // Each record is six big-endian ushorts, 12 bytes. All six are read even when the
            // record is skipped, so the stream stays lined up on the next record.
            for (int i = 0; i < _numNameRecords; i++)
            {
                ushort platform = reader.ReadUShort();
                ushort encoding = reader.ReadUShort();
                ushort langID = reader.ReadUShort();
                ushort name = reader.ReadUShort();
                ushort length = reader.ReadUShort();
                ushort offset = reader.ReadUShort();
                // IDs of 7 and up are skipped because Names has exactly seven slots.
                if (name >= 7)
                {
                    continue;
                }
                // A picked record has a nonzero Length, so the first accepted record for an ID
                // wins; a zero-length record does not claim the slot.
                if (name_array[name].Length > 0)
                {
                    continue;
                }
                // Platform 1 is taken in any language, platform 3 only with language ID 1033, and
                // every other platform is skipped. Each continue here moves on to the next record
                // rather than leaving the switch.
                switch (platform)
                {
                    case  1:
                        break;
                    case  3:
                        if (langID != 1033)
                        {
                            continue;
                        }
                        break;
                    default:
                        continue;
                }
                name_array[name].Platform = platform;
                name_array[name].Length = length;
                name_array[name].Offset = offset;
            }
            // Example: a table at position 1000 with OffsetStrings 90 and a record offset of 20
            // puts that string at 1110.
            long name_offset = string_offset + _offsetStrings;
            for (int i = 0; i < 7; i++)
            {
                if (name_array[i].Length == 0)
                {
                    _names[i] = "";
                    continue;
                }
                reader.Stream.Position = name_offset + name_array[i].Offset;
                byte[] buffer = reader.ReadBlock(name_array[i].Length);
                if (name_array[i].Platform == 3) // Unicode
                {
                    // Keeps the second byte of each two-byte unit, which halves the length; an odd
                    // Length drops its last byte.
                    int size = name_array[i].Length / 2;
                    byte[] buf = new byte[size];
                    for (int j = 0; j < size; j++)
                    {
                        buf[j] = buffer[2 * j + 1];
                    }
                    buffer = buf;
                }
                // CharBuffer turns each byte into the char with the same code, from 0 to 255.
                _names[i] = new Utils.CharBuffer(buffer).ToString();
            }
        }
    }
}
