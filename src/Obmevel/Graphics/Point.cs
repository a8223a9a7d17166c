namespace Obmevel.Graphics
{
	/// <summary>
	/// 用户空间中的点
	/// </summary>
    public class Point
    {
		#region 成员定义

        float _x;                   //点的横坐标
        float _y;                   //点的纵坐标

        #endregion

        #region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
        public Point()
        {
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="x">横坐标</param>
		/// <param name="y">纵坐标</param>
        public Point(float x, float y)
        {
            _x = x;
            _y = y;
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="point">.Net底层支持的二维点</param>
        public Point(System.Drawing.PointF point)
        {
            _x = point.X;
            _y = point.Y;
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
		/// 是否为空点(坐标均为零)
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Exact float comparison, so -0f counts as zero and a NaN coordinate never makes
				// the point empty.
				if (_x == 0 && _y == 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// 判断点集相等
		/// </summary>
		/// <param name="point">指定点</param>
		/// <returns>比较结果</returns>
		public bool Equals(Point point)
        {
            // This is an overload, not an override of object.Equals, so hashing and object.Equals
            // still compare by reference.
            if (point == null)
                return false;

            if ((object)point == (object)this)
                return true;

            // Exact float comparison; a point with a NaN coordinate equals only itself, through
            // the reference check above.
            if (_x == point.X && _y == point.Y)
                return true;

            return false;
        }

		/// <summary>
		/// 转换为.Net底层支持的二维点
		/// </summary>
		/// <returns>.Net底层支持的二维点</returns>
        public System.Drawing.PointF ToNative()
        {
            return new System.Drawing.PointF(_x, _y);
        }

		/// <summary>
		/// 复制该点
		/// </summary>
		/// <returns>点</returns>
        public Point Clone()
        {
            // The copy is independent: setting X or Y on one does not change the other.
            return new Point(_x, _y);
        }
    }
}
