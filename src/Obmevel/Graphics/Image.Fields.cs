/*
 * Fields of image preferences (converter, compressor) and of images: a file-buffer marker and a
 * key of location, converter and compressor.
 */
namespace Obmevel.Graphics
{
	public partial class ImagePreferences
	{
		private Image.Converters.Converter _converter;
		private Image.Compressors.Compressor _compressor;
	}

	public partial class Image
	{
		private Obmevel.Utils.FileBuffer.IMarker _marker;

		public partial class HashKey
		{
			private string _location;
			private Converters.Converter _converter;
			private Compressors.Compressor _compressor;
		}
	}
}
