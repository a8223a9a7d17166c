using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Obmevel.Compression.Flate.Deflater;

namespace Obmevel.XPS
{
    /// <summary>
    /// Package Writer.
    /// </summary>
    internal partial class Packager
    {
        private Stream      _stream;
        private Engine      _compressor;
        private uint        _offset;
        
        
        /// <summary>
        /// Parts are written as they are added; Seal must run once, after the last AddItem.
        /// </summary>
        public Packager(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            
            _stream      = stream;
            _items       = new List<Item>();
            _compressor  = new Engine(false);
            _checksum    = new Checksum();
        }
        
        
        public Stream Stream
        {
            get { return _stream; }
        }
        
        
        /// <summary>
        /// Добавление файла в пакет.
        /// </summary>
        /// <param name="name">Имя файла в пакете.</param>
        /// <param name="data">Данные файла.</param>
        /// <exception cref="ArgumentNullException">Параметры не должны иметь значения null.</exception>
        public void AddItem(String name, Stream data)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            
            // Data may arrive positioned at its end, as it does from Image.GetData.
            data.Position = 0;
            
            _checksum.Reset();
            _checksum.Update(data);
            
            // Update reads to the end, so the data is rewound again before deflating.
            data.Position = 0;

            MemoryStream compressedData = _compressor.Deflate(data);
            
            Item item              = new Item();
            item.Name              = name;
            item.Size              = (uint)data.Length;
            item.CompressedSize    = (uint)compressedData.Length;
            item.Checksum          = _checksum.Value;
            item.DateTime          = PackDateTime(DateTime.Now);
            // _offset is still where this part's local header is about to start.
            item.Offset            = _offset;
            
            _items.Add(item);

            // Write local file header.
            // signature
            WriteUInt(0x04034b50);
            // version file extraction
            WriteUShort(20);
            // general purpose flag
            WriteUShort(0);
            // compression method (deflating)
            WriteUShort(8);
            // file last modification time/date
            WriteUInt(item.DateTime);
            // CRC-32 crypt value
            WriteUInt(item.Checksum);
            // compressed size
            WriteUInt(item.CompressedSize);
            // uncompressed size
            WriteUInt(item.Size);

            // Encoding.ASCII replaces non-ASCII characters with '?', so part names must be ASCII.
            byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(item.Name);

            // file name length
            WriteUShort((ushort)nameBytes.Length);
            // extra field length
            WriteUShort(0);

            _stream.Write(nameBytes, 0, nameBytes.Length);

            // compressed data
            byte[] bytes = compressedData.ToArray();
            _stream.Write(bytes, 0, bytes.Length);
            
            // The next header starts here; after the last part, this is where Seal puts the
            // central directory.
            _offset = (uint)_stream.Position;
        }
        

        /// <summary>
        /// Запечатывание пакета.
        /// Записывается информация о всех файлах пакета и оглавление.
        /// </summary>
        public void Seal()
        {
            const int versionMadeBy        = 20;
            const int versionNeeded        = 20;

            // Each entry repeats its local header fields, plus the offset recorded in AddItem.
            foreach (Item item in _items)
            {
                // write cental dir struct
                // signature
                WriteUInt(0x02014b50);
                // version made by
                WriteUShort(versionMadeBy);
                // version needed
                WriteUShort(versionNeeded);
                // general purpose flag
                WriteUShort(0);
                // compression method (deflating)
                WriteUShort(8);
                // file last modification time/date
                WriteUInt(item.DateTime);
                // CRC-32 crypt value
                WriteUInt(item.Checksum);
                // compressed size
                WriteUInt(item.CompressedSize);
                // uncompressed size
                WriteUInt(item.Size);

                byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(item.Name);

                // file name length
                WriteUShort((ushort)nameBytes.Length);
                // extra field length
                WriteUShort(0);
                // file comment length
                WriteUShort(0);
                // disk number start
                WriteUShort(0);
                // internal file attributes
                WriteUShort(0);
                // external file attributes
                WriteUInt(0);
                // relative offset
                WriteUInt(item.Offset);

                _stream.Write(nameBytes, 0, nameBytes.Length);
            }
            
            {                
                // Everything written since the last part is the central directory.
                uint size               = (uint)(_stream.Position - _offset);
                const ushort diskNumber = 0;
                const ushort diskCount  = 0;
                // Both entry counts get this value, since everything is on one disk.
                ushort totalEntries     = (ushort)_items.Count;
                const ushort comment    = 0;
                
                // write end of central dir
                // signature
                WriteUInt(0x06054b50);
                // disk number
                WriteUShort(diskNumber);
                // disk with star central dir
                WriteUShort(diskCount);
                // num of entries
                WriteUShort(totalEntries);
                // total num of entries
                WriteUShort(totalEntries);
                // size of central dir
                WriteUInt(size);
                // central dir offset
                WriteUInt(_offset);
                // comment length
                WriteUShort(comment);
            }
        }
        
        
        /// <summary>
        /// Little-endian, as ZIP requires: 0x0014 is written as 14 00.
        /// </summary>
        public void WriteUShort(ushort value)
        {
            byte b0 = (byte)(value);
            byte b1 = (byte)(value >> 8);
            _stream.WriteByte(b0);
            _stream.WriteByte(b1);
        }
        
        
        /// <summary>
        /// Little-endian: 0x04034b50 is written as 50 4B 03 04.
        /// </summary>
        private void WriteUInt(uint value)
        {
            byte b0 = (byte)(value);
            byte b1 = (byte)(value >> 8);
            byte b2 = (byte)(value >> 16);
            byte b3 = (byte)(value >> 24);
            _stream.WriteByte(b0);
            _stream.WriteByte(b1);
            _stream.WriteByte(b2);
            _stream.WriteByte(b3);
        }
        


        /// <summary>
        /// MS-DOS date and time as ZIP stores them: year since 1980 in 7 bits, then month, day,
        /// hour, minute and halved seconds.
        /// </summary>
        private uint PackDateTime(DateTime value)
        {
            uint yearPart = (uint)(((value.Year - 1980) & 0x7F) << 25);
            uint monthPart = (uint)((value.Month) << 21);
            uint dayPart = (uint)((value.Day) << 16);
            uint hourPart = (uint)((value.Hour) << 11);
            uint minutePart = (uint)((value.Minute) << 5);
            // Only two-second precision is kept: second 59 is stored as 29.
            uint secondPart = (uint)((value.Second) >> 1);

            return yearPart | monthPart | dayPart | hourPart | minutePart | secondPart;
        }
    }
}
