/*
 * Reads a fixed-layout image header from a Reader: three ints, two shorts, then six ints, in that
 * order. It then forces both dimensions up to at least 1. The properties only expose what Load
 * stored.
 */
using System;
using System.Drawing;
using Obmevel.Graphics;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.WMF
{
	internal partial class Image : Object
	{
		private partial class Header
		{
			public int	Size			{ get { return _size; } }
			public int	Width			{ get { return _width; } }
			public int	Height			{ get { return _height; } }
			public int	Planes			{ get { return _planes; } }
			public int	BitCount		{ get { return _bitCount; } }
			public int	Compression		{ get { return _compression; } }
			public int	SizeImage		{ get { return _sizeImage; } }
			public int	XPelsPerMeter	{ get { return _xPelsPerMeter; } }
			public int	YPelsPerMeter	{ get { return _yPelsPerMeter; } }
			public int	ClrUsed			{ get { return _clrUsed; } }
			public int	ClrImportant	{ get { return _clrImportant; } }

			/// <summary>
			/// Each read advances the reader. Reordering these lines would shift every later field,
			/// and Planes and BitCount must stay short reads or all following values misalign.
			/// </summary>
			public void Load(Reader reader)
			{
				_size			= reader.ReadInt();
				_width			= reader.ReadInt();
				_height			= reader.ReadInt();
				_planes			= reader.ReadShort();
				_bitCount		= reader.ReadShort();
				_compression	= reader.ReadInt();
				_sizeImage		= reader.ReadInt();
				_xPelsPerMeter	= reader.ReadInt();
				_yPelsPerMeter	= reader.ReadInt();
				_clrUsed		= reader.ReadInt();
				_clrImportant	= reader.ReadInt();
				// Dimensions below 1 are raised to 1, so a stored 0 or -5 both read back as 1.
				if(_width < 1)
					_width = 1;
				if(_height < 1)
					_height = 1;
			}
		}
	}
}
