/*
 * Holds a bitmap header as eleven ints that mirror the fields of a Windows BITMAPINFOHEADER, in
 * the same order.
 */
namespace Obmevel.WMF
{
	internal partial class Image
	{
		private partial class Header
		{
			private int _size;
			private int _width;
			private int _height;
			private int _planes;
			private int _bitCount;
			private int _compression;
			private int _sizeImage;
			private int _xPelsPerMeter;
			private int _yPelsPerMeter;
			private int _clrUsed;
			private int _clrImportant;
		}
	}
}
