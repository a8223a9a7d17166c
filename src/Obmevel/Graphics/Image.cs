/*
 * Loads a raster image from a URL, a file, a stream, a GDI+ image or a raw buffer, and keeps it as
 * a packed 24-bit RGB byte array. When the image came from a file, URL or stream, the encoded
 * source bytes are also kept. Pixel access, the photo factor and conversion back to a GDI+ image
 * all read that buffer. Conversion goes through the converter in ImagePreferences and is cached in
 * _nativeImage until SetPixel clears it. Attach moves the buffer into a FileBuffer record and
 * drops every in-memory copy; from then on pixel access throws and reads go through the record,
 * until Detach loads the buffer back.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Net;
using Obmevel.Utils;

namespace Obmevel.Graphics
{
	public partial class ImagePreferences
	{
		private string _location;
		private bool _embed;
		
		/// <summary>
		/// Defaults make Converter and Compressor non-null from the start, and the null-rejecting
		/// setters keep them so; Image.ToNative dereferences Converter without a check.
		/// </summary>
		public ImagePreferences()
		{
			_converter = Image.Converters.RGB;
			_compressor = Image.Compressors.JPEG;
		}
		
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
		
		public Image.Converters.Converter Converter
		{
			get
			{
				return _converter;
			}
			set
			{
				if(value == null) {
					throw new ArgumentNullException();
				}
				_converter = value;
			}
		}
		
		public Image.Compressors.Compressor Compressor
		{
			get
			{
				return _compressor;
			}
			set
			{
				if(value == null) {
					throw new ArgumentNullException();
				}
				_compressor = value;
			}
		}
	}
	
	public partial class Image
	{
		private int _width;
		private int _height;
		private byte[] _data;
		private byte[] _original;
		private ImagePreferences _preferences;
		private System.Drawing.Image _nativeImage;
		
		public Image(string source)
		{
			if(source == null) {
				throw new ArgumentNullException("source");
			}

			if(source.StartsWith("http://")) {
				WebClient wc;
				wc = new WebClient();
				_original = wc.DownloadData(source);
			}
			else {
				FileStream fs;
				int length;
				
				fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
				length = (int) fs.Length;
				_original = new byte[length];
				fs.Read(_original, 0, length);
				fs.Close();
			}
			
			_nativeImage = System.Drawing.Image.FromStream(new MemoryStream(_original));
			
			_width = _nativeImage.Width;
			_height = _nativeImage.Height;
			_data = GetData(_nativeImage);
			
			_preferences = new ImagePreferences();
			_preferences.Location = source;
		}
		
		/// <summary>
		/// Decodes first, then rewinds to position 0 and copies the whole stream into _original, so
		/// the stream must be seekable. Embed is set because there is no location.
		/// </summary>
		public Image(Stream stream)
		{
			if(stream == null) {
				throw new ArgumentNullException("stream");
			}
			
			_nativeImage = System.Drawing.Image.FromStream(stream);
			
			_width = _nativeImage.Width;
			_height = _nativeImage.Height;
			_data = GetData(_nativeImage);
			
			int length;
			
			length = (int) stream.Length;
			_original = new byte[length];
			stream.Position = 0;
			stream.Read(_original, 0, length);
			
			_preferences = new ImagePreferences();
			_preferences.Embed = true;
		}
		
		/// <summary>
		/// Starts from a zeroed buffer, so every pixel is black; a 2 by 3 image gets 18 bytes.
		/// </summary>
		public Image(int width, int height) : this(width, height, new byte[width * height * 3])
		{}
		
		/// <summary>
		/// The buffer is stored as given, not copied, so later writes by the caller change the
		/// image. It may be longer than width*height*3, and only the front part is addressed. No
		/// native image is built here; ToNative creates one on demand.
		/// </summary>
		public Image(int width, int height, byte[] data)
		{
			if(width <= 0) {
				throw new ArgumentOutOfRangeException("width", "(0.0, ...]");
			}
			
			if(height <= 0) {
				throw new ArgumentOutOfRangeException("height", "(0.0, ...]");
			}
			
			if(data == null) {
				throw new ArgumentNullException("data");
			}
			
			if(data.Length < (width * height * 3)) {
				throw new ArgumentException();
			}
			
			_width = width;
			_height = height;
			_data = data;
			
			_preferences = new ImagePreferences();
			_preferences.Embed = true;
		}

		public Image(System.Drawing.Image image)
		{
			if(image == null) {
				throw new ArgumentNullException("image");
			}

			_nativeImage = image;
			
			_width = _nativeImage.Width;
			_height = _nativeImage.Height;
			_data = GetData(_nativeImage);
			
			_preferences = new ImagePreferences();
			_preferences.Embed = true;
		}

		/// <summary>
		/// Redraws the image into a temporary Bitmap locked as 24 bits per pixel, where GDI+ stores
		/// blue, green, red and pads each row to Stride bytes. Each row is read from its own start
		/// and written as red, green, blue without padding. For example, a 3-pixel row uses 9 bytes
		/// of a 12-byte stride and yields 9 output bytes.
		/// </summary>
		private static byte[] GetData(System.Drawing.Image image)
		{
			Bitmap bitmap;
			int width;
			int height;
			byte[] data;
			BitmapData bitmapData;
			unsafe
			{
				byte *p;
				byte *o;
				int offset;
				int stride;
				int x;
				int y;
				
				bitmap = new Bitmap(image);
				
				width = bitmap.Width;
				height = bitmap.Height;
				
				data = new byte[width * height * 3];
				
				bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				
				p = (byte *) (void *) bitmapData.Scan0;
				
				stride = bitmapData.Stride;
				
				offset = 0;
				
				for(y = 0; y < height; ++y)
				{
					int i;
					
					i = 0;
					
					o = p + y * stride;
	
					for(x = 0; x < width; ++x)
					{
						byte b;
						byte g;
						byte r;
						
						b = o[i++];
						g = o[i++];
						r = o[i++];

						data[offset++] = r;
						data[offset++] = g;
						data[offset++] = b;
					}
				}

				bitmap.UnlockBits(bitmapData);
				bitmap.Dispose();
			}
			
			return data;
		}
		public int Width
		{
			get
			{
				return _width;
			}
		}
		
		public int Height
		{
			get
			{
				return _height;
			}
		}
		
		/// <summary>
		/// While attached, every call reads a fresh copy from the file buffer. Otherwise it returns
		/// the live array, so writing to it changes pixels without clearing the cached native
		/// image.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return GetData();
			}
		}
		
		public ImagePreferences Preferences
		{
			get
			{
				return _preferences;
			}
		}
		
		public Color GetPixel(int x, int y)
		{
			int offset;
			byte r;
			byte g;
			byte b;
			Color color;
			
			if(_marker != null) {
				throw new Exception("Image is attached to a temporary file storage.");
			}
			
			// Pixels take 3 bytes each in row-major order: with width 4, pixel (1,2) starts at (1
			// + 2*4)*3 = 27.
			offset = (x + y * _width) * 3;
			
			r = _data[offset++];
			g = _data[offset++];
			b = _data[offset++];
			
			color = new Color(r, g, b);
			
			return color;
		}
		
		public void SetPixel(int x, int y, Color color)
		{
			int offset;
			
			if(color == null) {
				throw new ArgumentNullException("color");
			}
			
			if(_marker != null) {
				throw new Exception("Image is attached to a temporary file storage.");
			}
			
			offset = (x + y * _width) * 3;
			
			_data[offset++] = color.R;
			_data[offset++] = color.G;
			_data[offset++] = color.B;
			
			// Dropping the cached native image makes the next ToNative rebuild it from the changed
			// buffer.
			_nativeImage = null;
		}
		
		/// <summary>
		/// Compares each pixel with the next one in the buffer, across row ends too. It counts the
		/// pairs where red, green and blue all differ and returns that count as a percentage of
		/// width*height. For a 2x1 image of (0,0,0) and (1,1,1), one pair differs, giving 1/2*100 =
		/// 50.
		/// </summary>
		public float GetPhotoFactor()
		{
			byte[] data;
			int count;
			int i;
			int j;
			
			data = GetData();
			
			count = 0;
			
			i = 0;
			
			j = data.Length - 3;
			
			while(i < j)
			{
				if(data[i] != data[i + 3] 
					&& data[i + 1] != data[i + 4] 
					&& data[i + 2] != data[i + 5]) {
					++ count;
				}
				
				i += 3;
			}
			
			return ((float) (count) / (float) (_width * _height)) * 100.0f;
		
		}
		
		public System.Drawing.Image ToNative()
		{
			return ToNative(false);
		}
		public System.Drawing.Image ToNative(bool original)
		{
			// While attached nothing is cached: Attach cleared _nativeImage, and each call
			// converts afresh.
			if(_marker != null) {
				if(original == false) {
					return _preferences.Converter.ToNative(this);
				}
				else {
					return Converters.RGB.ToNative(this);
				}
			}
			
			// Only RGB-type converters share the _nativeImage cache with the original path; other
			// converters build a new image on each call.
			if(original == false) {
				if(_preferences.Converter.Type == Converters.ConverterType.RGB) {
					if(_nativeImage == null) {
						_nativeImage = _preferences.Converter.ToNative(this);
					}
					return _nativeImage;
				}
				else {
					return _preferences.Converter.ToNative(this);
				}
			}
			else {
				if(_nativeImage == null) {
					_nativeImage = Converters.RGB.ToNative(this);
				}
				return _nativeImage;
			}
			
		}
		
		public MemoryStream ToStream()
		{
			return ToStream(true);
		}
		
		public MemoryStream ToStream(bool original)
		{
			MemoryStream stream;
			
			// Without encoded source bytes, the image is saved as PNG. With original true this
			// uses the RGB conversion rather than the preferences converter.
			if(original == true && _original != null) {
				return new MemoryStream(_original);
			}
			
			stream = new MemoryStream();
				
			System.Drawing.Image nativeImage;
			
			nativeImage = ToNative(original);
			nativeImage.Save(stream, ImageFormat.Png);
			stream.Position = 0;
			
			return stream;
		}
		
		/// <summary>
		/// Encodes as JPEG with the given quality, always through the preferences converter.
		/// </summary>
		public MemoryStream ToStream(int quality)
		{
			ImageCodecInfo encoderInfo;
			Encoder encoder;
			EncoderParameters encoderParameters;
			EncoderParameter encoderParameter;
			MemoryStream stream;
			
			encoderInfo = GetEncoderInfo("image/jpeg");
			encoder = Encoder.Quality;
			
			encoderParameters = new EncoderParameters(1);
			encoderParameter = new EncoderParameter(encoder, quality);
			
			encoderParameters.Param[0] = encoderParameter;
			
			stream = new MemoryStream();
			
			System.Drawing.Image nativeImage;
			
			nativeImage = ToNative(false);
			nativeImage.Save(stream, encoderInfo, encoderParameters);
			stream.Position = 0;
			
			return stream;
		}
		
		public HashKey GetHashKey()
		{
			// Only images loaded from a path or URL get a Location, so images built from streams,
			// buffers or GDI+ images yield null.
			if(_preferences.Location != null) {
				return new HashKey(_preferences.Location, _preferences.Converter, _preferences.Compressor);
			}
			
			return null;
		}
		
		public void Attach(FileBuffer fb)
		{
			if(fb == null) {
				throw new ArgumentNullException("fb");
			}
			
			// Writes a length prefix and then the pixel bytes, which GetData reads back in that
			// order, and drops every in-memory copy. The marker returned by Close identifies the
			// record. Calling Attach again while attached does nothing.
			if(_marker == null) {
				FileBuffer.IWriter w;
				
				w = fb.GetWriter();
	
				w.WriteInt(_data.Length);
				w.WriteBlock(_data);
				
				_data = null;
				_original = null;
				_nativeImage = null;
				
				_marker = w.Close();
			}
		}
		
		/// <summary>
		/// When not attached, GetData returns the current buffer, so this changes nothing. The
		/// encoded original is not restored, so ToStream() afterwards produces PNG.
		/// </summary>
		public void Detach()
		{
			_data = GetData();
			_marker = null;
		}

		private byte[] GetData()
		{
			if(_marker != null) {
				FileBuffer.IReader r;
				int dataLength;
				byte[] data;
				
				r = _marker.FileBuffer.GetReader(_marker);

				dataLength = r.ReadInt();
				data = r.ReadBlock(dataLength);
				
				r.Close();
				
				return data;
			}
			else {
				return _data;
			}
		}
		
		/// <summary>
		/// Searches the installed GDI+ encoders for an exact MIME string match and returns null
		/// when none matches.
		/// </summary>
		public static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] encoders;
			int count;
			int i;
			
			encoders = ImageCodecInfo.GetImageEncoders();

			count = encoders.Length;
			
			for(i = 0; i < count; ++i) {
				ImageCodecInfo ici;
				
				ici = encoders[i];
				if(ici.MimeType == mimeType) {
					return ici;
				}
			}
			return null;
		}
	}
}
