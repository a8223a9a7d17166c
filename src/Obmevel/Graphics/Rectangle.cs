using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 用户空间中的矩形
	/// </summary>
	public class Rectangle
	{
		#region 成员定义

		/// <summary>
		/// X and Y are the top-left corner; width and height are not checked and may be negative.
		/// </summary>
		float _x;           //矩形左上角点横坐标
		float _y;           //矩形左上角点纵坐标
		float _width;       //矩形宽
		float _height;      //矩形高

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		public Rectangle()
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="point">矩形左上角点</param>
		/// <param name="size">矩形大小</param>
		public Rectangle(Point point, Size size)
			: this(point.X, point.Y, size.Width, size.Height)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="x">矩形左上角点横坐标</param>
		/// <param name="y">矩形左上角点纵坐标</param>
		/// <param name="width">矩形宽</param>
		/// <param name="height">矩形高</param>
		public Rectangle(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="rectangle">.Net底层支持的矩形</param>
		public Rectangle(System.Drawing.RectangleF rectangle)
		{
			_x = rectangle.X;
			_y = rectangle.Y;
			_width = rectangle.Width;
			_height = rectangle.Height;
		}

		#endregion

		/// <summary>
		/// 横坐标
		/// </summary>
		public float X
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
			}
		}

		/// <summary>
		/// 纵坐标
		/// </summary>
		public float Y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
			}
		}

		/// <summary>
		/// 宽
		/// </summary>
		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		/// <summary>
		/// 高
		/// </summary>
		public float Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		/// <summary>
		/// 矩形的起点
		/// </summary>
		public Point Point
		{
			get
			{
				// Returns a new Point each time, so rect.Point.X = 5 leaves the rectangle
				// unchanged; assign a whole Point instead.
				return new Point(_x, _y);
			}
			set
			{
				if(value == null)
					throw new ArgumentNullException();

				_x = value.X;
				_y = value.Y;
			}
		}

		/// <summary>
		/// 矩形的大小
		/// </summary>
		public Size Size
		{
			get
			{
				// Returns a new Size each time; changing its Width or Height does not resize the
				// rectangle.
				return new Size(_width, _height);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();

				_width = value.Width;
				_height = value.Height;
			}
		}

		/// <summary>
		/// 是否为空矩形(X、Y、Width、Height均为零)
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// All four values must be zero; a zero-size rectangle at (5, 5) is not empty.
				if (_x == 0f && _y == 0f && _width == 0 && _height == 0)
					return true;
				return false;
			}
		}

		#region Intersects

		/// <summary>
		/// 测试是否与指定矩形相交
		/// </summary>
		/// <param name="x">指定矩形的左上角点的横坐标</param>
		/// <param name="y">指定矩形的左上角点的纵坐标</param>
		/// <param name="width">指定矩形的宽</param>
		/// <param name="height">指定矩形的高</param>
		/// <returns>是否相交</returns>
		public bool Intersects(float x, float y, float width, float height)
		{
			// Rectangles that only share an edge do not intersect: (0,0,10,10) and (10,0,5,5) give
			// 10 >= 10, so the result is false.
			if (x + width <= _x || y + height <= _y || x >= _x + _width || y >= _y + _height)
				return false;
			return true;
		}

		/// <summary>
		/// 测试是否与指定矩形相交
		/// </summary>
		/// <param name="rectangle">指定矩形</param>
		/// <returns>是否相交</returns>
		public bool Intersects(Rectangle rectangle)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");

			return Intersects(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		#endregion

		#region Intersection

		/// <summary>
		/// 相交区域
		/// </summary>
		/// <param name="x">指定矩形的左上角点的横坐标</param>
		/// <param name="y">指定矩形的左上角点的纵坐标</param>
		/// <param name="width">指定矩形的宽</param>
		/// <param name="height">指定矩形的高</param>
		/// <returns>相交区域矩形</returns>
		public Rectangle Intersection(float x, float y, float width, float height)
		{
			// Returns null when there is no overlap, including when the rectangles only touch, so
			// callers must check for null.
			if (Intersects(x, y, width, height))
			{
				float x1 = _x;
				float y1 = _y;
				float x2 = x1 + _width;
				float y2 = y1 + _height;

				float x3 = x;
				float y3 = y;
				float x4 = x3 + width;
				float y4 = y3 + height;

				// Clamp to the inner edges. (0,0,10,10) with (5,5,10,10) gives x1=5, y1=5, x2=10,
				// y2=10, so the result is (5,5,5,5).
				if (x1 < x3) x1 = x3;
				if (y1 < y3) y1 = y3;
				if (x2 > x4) x2 = x4;
				if (y2 > y4) y2 = y4;

				return new Rectangle(x1, y1, x2 - x1, y2 - y1);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 相交区域
		/// </summary>
		/// <param name="rectangle">指定矩形</param>
		/// <returns>相交区域矩形</returns>
		public Rectangle Intersection(Rectangle rectangle)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");

			return Intersection(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		#endregion

		#region Union

		/// <summary>
		/// 联合区域
		/// </summary>
		/// <param name="x">指定矩形的左上角点的横坐标</param>
		/// <param name="y">指定矩形的左上角点的纵坐标</param>
		/// <param name="width">指定矩形的宽</param>
		/// <param name="height">指定矩形的高</param>
		/// <returns>联合区域矩形</returns>
		public Rectangle Union(float x, float y, float width, float height)
		{
			// Bounding box of both rectangles; this never returns null. (0,0,2,2) with (5,5,1,1)
			// gives (0,0,6,6). A (0,0,0,0) rectangle still pulls in the origin.
			float x1 = Math.Min(_x, x);
			float y1 = Math.Min(_y, y);
			float x2 = Math.Max(_x + _width, x + width);
			float y2 = Math.Max(_y + _height, y + height);

			return new Rectangle(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// 联合区域
		/// </summary>
		/// <param name="rectangle">指定矩形</param>
		/// <returns>联合区域矩形</returns>
		public Rectangle Union(Rectangle rectangle)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");

			return Union(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// 联合区域
		/// </summary>
		/// <param name="x">指定点的横坐标</param>
		/// <param name="y">指定点的纵坐标</param>
		/// <returns>联合区域矩形</returns>
		public Rectangle Union(float x, float y)
		{
			// A point beyond the far edges becomes the new right or bottom edge. (0,0,2,2) with
			// (5,1) gives (0,0,5,2), yet PointInside(5,1) on that result is false.
			float x1 = Math.Min(_x, x);
			float y1 = Math.Min(_y, y);
			float x2 = Math.Max(_x + _width, x);
			float y2 = Math.Max(_y + _height, y);

			return new Rectangle(x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// 联合区域
		/// </summary>
		/// <param name="point">指定点</param>
		/// <returns>联合区域矩形</returns>
		public Rectangle Union(Point point)
		{
			if (point == null)
				throw new ArgumentNullException("point");

			return Union(point.X, point.Y);
		}

		#endregion

		#region PointInside

		/// <summary>
		/// 测试指定点是否在矩形内
		/// </summary>
		/// <param name="x">指定点的横坐标</param>
		/// <param name="y">指定点的纵坐标</param>
		/// <returns>是否在内</returns>
		public bool PointInside(float x, float y)
		{
			// Half-open test: the left and top edges are inside, the right and bottom edges are
			// outside. A negative width or height matches no point.
			if (x >= _x && (x - _x) < _width && y >= _y && (y - _y) < _height)
				return true;
			return false;
		}

		/// <summary>
		/// 测试指定点是否在矩形内
		/// </summary>
		/// <param name="point">指定点</param>
		/// <returns>是否在内</returns>
		public bool PointInside(Point point)
		{
			if (point == null)
				throw new ArgumentNullException("point");

			return PointInside(point.X, point.Y);
		}

		#endregion

		/// <summary>
		/// 判断矩形相等
		/// </summary>
		/// <param name="rectangle">指定矩形</param>
		/// <returns>比较结果</returns>
		public bool Equals(Rectangle rectangle)
		{
			if (rectangle == null)
				return false;

			if ((object)rectangle == (object)this)
				return true;

			// Exact float comparison on all four values; this is an overload, not an override of
			// object.Equals.
			if (_x == rectangle.X && _y == rectangle.Y &&
				_width == rectangle.Width && _height == rectangle.Height)
				return true;
			return false;
		}

		/// <summary>
		/// 转换为.Net底层支持的矩形
		/// </summary>
		/// <returns>.Net底层支持的矩形</returns>
		public System.Drawing.RectangleF ToNative()
		{
			return new System.Drawing.RectangleF(_x, _y, _width, _height);
		}

		/// <summary>
		/// 复制该矩形
		/// </summary>
		/// <returns>矩形</returns>
		public Rectangle Clone()
		{
			// The copy is independent of this rectangle.
			return new Rectangle(_x, _y, _width, _height);
		}
	}
}
