using System.IO;

namespace Obmevel.Utils
{
	public partial class FileBuffer
	{
		/// <summary>Place of a block written to the buffer file.</summary>
		public interface IMarker
		{
			/// <summary>
			/// The buffer file the block was written to.
			/// </summary>
			FileBuffer FileBuffer { get; }
		}

		/// <summary>Reads back a block written by an IWriter.</summary>
		public interface IReader
		{
			/// <summary>
			/// A block is read back with the same sequence of calls that wrote it.
			/// </summary>
			byte[] ReadBlock(int size);
			bool ReadBoolean();
			char ReadChar();
			float ReadFloat();
			int ReadInt();
			void Close();
		}

		/// <summary>Collects a block; Close writes it (deflated) to the buffer file.</summary>
		public interface IWriter
		{
			void WriteBlock(byte[] buffer);
			void WriteBoolean(bool value);
			void WriteChar(char value);
			void WriteFloat(float value);
			void WriteInt(int value);
			/// <summary>
			/// Returns the only handle for finding the written block again.
			/// </summary>
			IMarker Close();
		}

		internal partial class Marker : IMarker
		{
			private FileBuffer _fb;
			/// <summary>
			/// Offset and length of one closed block in the buffer file.
			/// </summary>
			private long _position;
			private long _size;
		}

		internal partial class Reader : IReader
		{
			/// <summary>
			/// Holds one block after it has been read back.
			/// </summary>
			private MemoryStream _stream;
		}

		internal partial class Writer : IWriter
		{
			private FileBuffer _fb;
			/// <summary>
			/// Values collect here in memory until Close writes them out.
			/// </summary>
			private MemoryStream _stream;
		}
	}
}
