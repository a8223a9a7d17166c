namespace Obmevel.Graphics
{
	public abstract partial class Brush
	{
		/// <summary>
		/// Key of a brush in resource tables: the brush itself, unless a brush type compares by value.
		/// </summary>
		public class HashKey
		{
			private Brush _brush;

			public HashKey(Brush brush)
			{
				// Null is rejected, so GetHashCode and Equals never meet a null brush.
				if (brush == null) throw new System.ArgumentNullException("brush");
				_brush = brush;
			}

			public Brush Brush
			{
				get { return _brush; }
			}

			/// <summary>
			/// Must agree with the == comparison in Equals.
			/// </summary>
			public override int GetHashCode()
			{
				return _brush.GetHashCode();
			}

			public override bool Equals(object key)
			{
				HashKey k = key as HashKey;
				return k != null && k.Brush == _brush;
			}
		}
	}
}
