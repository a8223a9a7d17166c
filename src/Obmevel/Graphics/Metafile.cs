/*
 * Holds the raw bytes of a Windows metafile in memory, loaded from a URL, a file or a stream, with
 * either its location or an embed flag. GetSize and Playback each build a new WMF.Metafile over
 * the same MemoryStream, so the bytes are parsed again on every call.
 */
using System;
using System.Drawing;
using System.Net;
using System.IO;
using System.Web;
using Obmevel.WMF;

namespace Obmevel.Graphics
{
	public class MetafilePreferences
	{
		private string _location;
		private bool _embed;
		
		public string Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
			}
		}
		
		public bool Embed
		{
			get
			{
				return _embed;
			}
			set
			{
				_embed = value;
			}
		}
	}
	
	public class Metafile
	{
		private MemoryStream _stream;
		private MetafilePreferences _preferences;

		public Metafile(string source)
		{
			if(source == null) {
				throw new ArgumentNullException("source");
			}
			
			if(source.StartsWith("http://")) {
				WebClient wc;
				byte[] data;
				
				wc = new WebClient();
				data = wc.DownloadData(source);

				_stream = new MemoryStream(data);
			}
			else {
				FileStream fs;
				int length;
				byte[] data;
				
				fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
				length = (int) fs.Length;
				
				data = new byte[length];
				fs.Read(data, 0, length);
				fs.Close();
				
				_stream = new MemoryStream(data);
			}
			
			_preferences = new MetafilePreferences();
			_preferences.Location = source;
		}
		
		/// <summary>
		/// Rewinds to position 0 and copies the whole stream, so the caller keeps ownership of it;
		/// no location is known, so Embed is set.
		/// </summary>
		public Metafile(Stream stream)
		{
			if(stream == null) {
				throw new ArgumentNullException("stream");
			}
			
			int length;
			byte[] data;
			
			length = (int) stream.Length;
			data = new byte[length];
			stream.Position = 0;
			stream.Read(data, 0, length);
			
			_stream = new MemoryStream(data);
			
			_preferences = new MetafilePreferences();
			_preferences.Embed = true;
		}
		
		public MetafilePreferences Preferences
		{
			get
			{
				return _preferences;
			}
		}
		
		public Size GetSize()
		{
			WMF.Metafile metafile;
			
			metafile = new WMF.Metafile(_stream);
			return metafile.GetSize();
		}

		/// <summary>
		/// Plays back with a null font mapper.
		/// </summary>
		public void Playback(IGraphics graphics, float x, float y, float scale)
		{
			Playback(graphics, x, y, scale, null);
		}
		
		public void Playback(IGraphics graphics, float x, float y, float scale, IFontMapper fontMapper)
		{
			WMF.Metafile mf;
			
			mf = new WMF.Metafile(_stream);
			mf.Playback(graphics, x, y, scale, fontMapper);
		}
		
		/// <summary>
		/// Returns the internal stream itself, not a copy, so its position is shared with the
		/// parsers that GetSize and Playback create.
		/// </summary>
		public MemoryStream ToStream()
		{
			return _stream;
		}
		
	}
}
