namespace Obmevel.Graphics
{
	/// <summary>
	/// 用户空间中的大小
	/// </summary>
    public class Size
    {
		#region 成员定义

        /// <summary>
        /// Width and height are not checked; negative values are kept as given.
        /// </summary>
        float _width;               //宽
        float _height;              //高

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
        public Size()
        {
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="width">宽</param>
		/// <param name="height">高</param>
        public Size(float width, float height)
        {
            _width = width;
            _height = height;
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="size">.Net底层支持的大小</param>
        public Size(System.Drawing.SizeF size)
        {
            _width = size.Width;
            _height = size.Height;
        }

		#endregion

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
		/// 是否为空大小(宽、高均为零)
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// Exact float comparison, so -0f counts as zero.
				if (_width == 0 && _height == 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// 判断大小相等
		/// </summary>
		/// <param name="size">指定大小</param>
		/// <returns>比较结果</returns>
		public bool Equals(Size size)
        {
            // This is an overload only; object.Equals and hashing stay reference-based.
            if (size == null)
                return false;

            if ((object)size == (object)this)
                return true;

            // Exact float comparison; NaN sizes equal only themselves.
            if (_width == size.Width && _height == size.Height)
                return true;

            return false;
        }

		/// <summary>
		/// 转换为.Net底层支持的大小
		/// </summary>
		/// <returns>.Net底层支持的大小</returns>
        public System.Drawing.SizeF ToNative()
        {
            return new System.Drawing.SizeF(_width, _height);
        }

		/// <summary>
		/// 复制该大小
		/// </summary>
		/// <returns>大小</returns>
        public Size Clone()
        {
            // The copy is independent; later setter calls do not affect the original.
            return new Size(_width, _height);
        }
    }
}
