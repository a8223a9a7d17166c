/*
 * Keeps compressed blocks in a scratch file. Write deflates a memory stream, appends it to the end
 * of the file and returns a marker with the block's offset and compressed size. Read uses that
 * marker to seek, read that many bytes and inflate them into a new memory stream. GetReader and
 * GetWriter wrap these calls. Close deletes the file, so markers handed out earlier can no longer
 * be read.
 */
namespace Obmevel.Utils
{
	using System;
	using System.IO;

	public partial class FileBuffer
	{
		/// <summary>
		/// This lock is static, so reads and writes on different FileBuffer instances also wait for
		/// each other.
		/// </summary>
		private static object _syncObject = new object();

		private string _fileName;
		private FileStream _stream;
		private Obmevel.Compression.Flate.Deflater.Engine _deflater;
		private Obmevel.Compression.Flate.Inflater.Engine _inflater;

		public FileBuffer(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			_fileName = fileName;
			_stream = new FileStream(_fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
			_deflater = new Obmevel.Compression.Flate.Deflater.Engine();
			_inflater = new Obmevel.Compression.Flate.Inflater.Engine();
		}

		internal MemoryStream Read(IMarker marker)
		{
			byte[] buffer = new byte[((Marker)marker).Size];
			lock (_syncObject)
			{
				_stream.Position = ((Marker)marker).Position;
				_stream.Read(buffer, 0, buffer.Length);
			}

			MemoryStream memStream = new MemoryStream(buffer);
			memStream = _inflater.Inflate(memStream);
			memStream.Position = 0;
			return memStream;
		}

		internal IMarker Write(MemoryStream stream)
		{
			Marker result = null;

			lock (_syncObject)
			{
				stream.Position = 0;
				stream = _deflater.Deflate(stream);
				// The position moves to the end before the marker is built, so the marker records
				// where the new block starts.
				_stream.Position = _stream.Length;
				result = new Marker(this, _stream.Position, stream.Length);
				_stream.Write(stream.ToArray(), 0, (int)stream.Length);
			}

			return result;
		}

		public IReader GetReader(IMarker marker)
		{
			if (marker == null)
			{
				throw new ArgumentNullException("marker");
			}

			return new Reader(Read(marker));
		}

		public IWriter GetWriter()
		{
			return new Writer(this);
		}

		public void Close()
		{
			_stream.Close();
			File.Delete(_fileName);
			_stream = null;
			_deflater = null;
			_inflater = null;
		}
	}
}
