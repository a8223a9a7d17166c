/*
 * Holds a page's width and height, neither of which may be negative: the constructor and both
 * setters throw on a negative value. Its text form "width, height" is the key PageSizes uses to
 * find a standard name.
 */
using System;


namespace Obmevel.Report
{
	public class PageSize
	{
		private float _width;
		private float _height;


		public PageSize(float width, float height)
		{
			if (width < 0F) { throw new ArgumentOutOfRangeException("width", "[0.0, ...]"); }
			if (height < 0F) { throw new ArgumentOutOfRangeException("height", "[0.0, ...]"); }
			_width = width;
			_height = height;
		}


		public float Width
		{
			get { return _width; }
			set
			{
				if (value < 0F) { throw new ArgumentOutOfRangeException(null, "[0.0, ...]"); }
				_width = value;
			}
		}
		public float Height
		{
			get { return _height; }
			set
			{
				if (value < 0F) { throw new ArgumentOutOfRangeException(null, "[0.0, ...]"); }
				_height = value;
			}
		}
		public string Name { get { return PageSizes.GetName(this); } }
		
		
		/// <summary>
		/// Width comes first, so an upright page and its turned twin give different text: 595 by
		/// 842 gives "595, 842", while 842 by 595 gives "842, 595".
		/// </summary>
		public override string ToString() { return _width.ToString(Utils.Converter.NumberFormatInfo) + ", " + _height.ToString(Utils.Converter.NumberFormatInfo); }
	}
}
