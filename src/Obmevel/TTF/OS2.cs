/*
 * Parses a font OS/2 table from a Reader into read-only properties. Load is the only method that
 * sets them, reading every field in table order as big-endian values from the reader's current
 * position. The Version read first decides how far the parse goes: 78 bytes for version 0, 86 for
 * version 1, and 96 for version 2 or later. The code page ranges are zeroed for version 0. Below
 * version 2, the five fields after them keep their earlier values, which are zero on a fresh
 * instance.
 */
using System;

namespace Obmevel.TTF
{
    /// <summary>
    /// Each property is a getter over a private field. Nothing validates the values, so they are
    /// exactly the raw numbers from the table.
    /// </summary>
    class OS2
    {
        /// <summary>
        /// Read first in Load and compared against 0 and 1 to decide which optional tails follow.
        /// </summary>
        private ushort _version;
        private short _xAvgCharWidth;
        private ushort _uSWeightClass, _uSWidthClass, _fSType;
        private short _ySubscriptXSize, _ySubscriptYSize, _ySubscriptXOffset, _ySubscriptYOffset;
        private short _ySuperscriptXSize, _ySuperscriptYSize, _ySuperscriptXOffset, _ySuperscriptYOffset;
        private short _yStrikeoutSize, _yStrikeoutPosition;
        private ushort _sFamilyClass;
        /// <summary>
        /// Ten raw bytes, kept exactly as read.
        /// </summary>
        private byte[] _panose;
        private uint _uLUnicodeRange1, _uLUnicodeRange2, _uLUnicodeRange3, _uLUnicodeRange4;
        /// <summary>
        /// Four raw bytes, not decoded to text here.
        /// </summary>
        private byte[] _achVendId;
        private ushort _fSSelection, _uSFirstCharIndex, _uSLastCharIndex;
        private short _sTypoAscender, _sTypoDescender, _sTypoLineGap;
        private ushort _uSWinAscent, _uSWinDescent;
        /// <summary>
        /// Always two entries: the constructor allocates this array once, and Load overwrites both
        /// slots rather than replacing the array.
        /// </summary>
        private uint[] _uLCodePageRange;
        /// <summary>
        /// These and the three fields below are filled only when Version is above 1.
        /// </summary>
        private short _sXHeight, _sCapHeight;
        private ushort _uSDefaultChar, _uSBreakChar, _uSMaxContext;
        /// <summary>
        /// Only the code page array is allocated up front; Panose and AchVendId stay null until
        /// Load runs.
        /// </summary>
        public OS2()
        {
            _uLCodePageRange = new uint[2];
        }
        public ushort Version
        {
            get
            {
                return _version;
            }
        }
        public short XAvgCharWidth
        {
            get
            {
                return _xAvgCharWidth;
            }
        }
        public ushort USWeightClass
        {
            get
            {
                return _uSWeightClass;
            }
        }
        public ushort USWidthClass
        {
            get
            {
                return _uSWidthClass;
            }
        }
        public ushort FSType
        {
            get
            {
                return _fSType;
            }
        }
        public short YSubscriptXSize
        {
            get
            {
                return _ySubscriptXSize;
            }
        }
        public short YSubscriptYSize
        {
            get
            {
                return _ySubscriptYSize;
            }
        }
        public short YSubscriptXOffset
        {
            get
            {
                return _ySubscriptXOffset;
            }
        }
        public short YSubscriptYOffset
        {
            get
            {
                return _ySubscriptYOffset;
            }
        }
        public short YSuperscriptXSize
        {
            get
            {
                return _ySuperscriptXSize;
            }
        }
        public short YSuperscriptYSize
        {
            get
            {
                return _ySuperscriptYSize;
            }
        }
        public short YSuperscriptXOffset
        {
            get
            {
                return _ySuperscriptXOffset;
            }
        }
        public short YSuperscriptYOffset
        {
            get
            {
                return _ySuperscriptYOffset;
            }
        }
        public short YStrikeoutSize
        {
            get
            {
                return _yStrikeoutSize;
            }
        }
        public short YStrikeoutPosition
        {
            get
            {
                return _yStrikeoutPosition;
            }
        }
        public ushort SFamilyClass
        {
            get
            {
                return _sFamilyClass;
            }
        }
        /// <summary>
        /// Returns the stored array itself, so a caller's changes to it show through this object.
        /// </summary>
        public byte[] Panose
        {
            get
            {
                return _panose;
            }
        }
        public uint ULUnicodeRange1
        {
            get
            {
                return _uLUnicodeRange1;
            }
        }
        public uint ULUnicodeRange2
        {
            get
            {
                return _uLUnicodeRange2;
            }
        }
        public uint ULUnicodeRange3
        {
            get
            {
                return _uLUnicodeRange3;
            }
        }
        public uint ULUnicodeRange4
        {
            get
            {
                return _uLUnicodeRange4;
            }
        }
        /// <summary>
        /// Returns the stored array itself, just as Panose does.
        /// </summary>
        public byte[] AchVendId
        {
            get
            {
                return _achVendId;
            }
        }
        public ushort FSSelection
        {
            get
            {
                return _fSSelection;
            }
        }
        public ushort USFirstCharIndex
        {
            get
            {
                return _uSFirstCharIndex;
            }
        }
        public ushort USLastCharIndex
        {
            get
            {
                return _uSLastCharIndex;
            }
        }
        public short STypoAscender
        {
            get
            {
                return _sTypoAscender;
            }
        }
        public short STypoDescender
        {
            get
            {
                return _sTypoDescender;
            }
        }
        public short STypoLineGap
        {
            get
            {
                return _sTypoLineGap;
            }
        }
        public ushort USWinAscent
        {
            get
            {
                return _uSWinAscent;
            }
        }
        public ushort USWinDescent
        {
            get
            {
                return _uSWinDescent;
            }
        }
        /// <summary>
        /// Holds zeros when Version is 0, and returns the shared array rather than a copy.
        /// </summary>
        public uint[] ULCodePageRange
        {
            get
            {
                return _uLCodePageRange;
            }
        }
        /// <summary>
        /// Zero until a Load with Version above 1 sets it; a later Load with a lower version leaves
        /// it unchanged.
        /// </summary>
        public short SXHeight
        {
            get
            {
                return _sXHeight;
            }
        }
        public short SCapHeight
        {
            get
            {
                return _sCapHeight;
            }
        }
        public ushort USDefaultChar
        {
            get
            {
                return _uSDefaultChar;
            }
        }
        public ushort USBreakChar
        {
            get
            {
                return _uSBreakChar;
            }
        }
        public ushort USMaxContext
        {
            get
            {
                return _uSMaxContext;
            }
        }
        /// <summary>
        /// Reads fields strictly in layout order with no seeks, so the reader must start at the
        /// table's first byte. Reordering any line would shift every field read after it.
        /// </summary>
        public void Load(Reader reader)
        {
            _version = reader.ReadUShort();
            _xAvgCharWidth = reader.ReadShort();
            _uSWeightClass = reader.ReadUShort();
            _uSWidthClass = reader.ReadUShort();
            _fSType = reader.ReadUShort();
            _ySubscriptXSize = reader.ReadShort();
            _ySubscriptYSize = reader.ReadShort();
            _ySubscriptXOffset = reader.ReadShort();
            _ySubscriptYOffset = reader.ReadShort();
            _ySuperscriptXSize = reader.ReadShort();
            _ySuperscriptYSize = reader.ReadShort();
            _ySuperscriptXOffset = reader.ReadShort();
            _ySuperscriptYOffset = reader.ReadShort();
            _yStrikeoutSize = reader.ReadShort();
            _yStrikeoutPosition = reader.ReadShort();
            _sFamilyClass = reader.ReadUShort();
            // Starts at byte 32 of the table, after sixteen 16-bit fields; the four Unicode range
            // words follow at byte 42.
            _panose = reader.ReadBlock(10);
            _uLUnicodeRange1 = reader.ReadUInt();
            _uLUnicodeRange2 = reader.ReadUInt();
            _uLUnicodeRange3 = reader.ReadUInt();
            _uLUnicodeRange4 = reader.ReadUInt();
            // Starts at byte 58, after the four 4-byte Unicode ranges.
            _achVendId = reader.ReadBlock(4);
            _fSSelection = reader.ReadUShort();
            _uSFirstCharIndex = reader.ReadUShort();
            _uSLastCharIndex = reader.ReadUShort();
            _sTypoAscender = reader.ReadShort();
            _sTypoDescender = reader.ReadShort();
            _sTypoLineGap = reader.ReadShort();
            _uSWinAscent = reader.ReadUShort();
            _uSWinDescent = reader.ReadUShort();
            // Version 1 and later add two uints, which brings the read to 86 bytes.
            if (_version > 0)
            {
                _uLCodePageRange[0] = reader.ReadUInt();
                _uLCodePageRange[1] = reader.ReadUInt();
            }
            else
            {
                // Zeroed so that a version 0 table reports no code pages, even on an instance that
                // was loaded before.
                _uLCodePageRange[0] = 0;
                _uLCodePageRange[1] = 0;
            }
            // Version 2 and later add two shorts and three ushorts, ten more bytes for 96 in all.
            // Below that, these fields are left as they were.
            if (_version > 1)
            {
                _sXHeight = reader.ReadShort();
                _sCapHeight = reader.ReadShort();
                _uSDefaultChar = reader.ReadUShort();
                _uSBreakChar = reader.ReadUShort();
                _uSMaxContext = reader.ReadUShort();
            }
        }
    }
}
