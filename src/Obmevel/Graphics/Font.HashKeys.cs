namespace Obmevel.Graphics
{
	public partial class Font
	{
		/// <summary>Key of a font by name, size and style (fonts of equal keys are shared).</summary>
		public class HashKey
		{
			private string _name;
			private float _size;
			private FontStyle _style;

			public HashKey(string name, float size, FontStyle style)
			{
				if (name == null) throw new System.ArgumentNullException("name");
				_name = name;
				_size = size;
				_style = style;
			}

			public override int GetHashCode()
			{
				// Equal keys match in every field used here, so they always hash alike.
				return _name.GetHashCode() ^ _size.GetHashCode() ^ _style.GetHashCode();
			}

			public override bool Equals(object key)
			{
				HashKey k = key as HashKey;
				// Names compare case-sensitively and sizes exactly, so "arial" or 12.0001 make a
				// different key.
				return k != null && k._name == _name && k._size == _size && k._style == _style;
			}
		}

		/// <summary>Key of a font face by name and style, whatever its size (one embedded font each).</summary>
		public class ShortHashKey
		{
			private string _name;
			private FontStyle _style;

			public ShortHashKey(string name, FontStyle style)
			{
				if (name == null) throw new System.ArgumentNullException("name");
				_name = name;
				_style = style;
			}

			public override int GetHashCode()
			{
				// Size is ignored: 10 and 12 point bold Arial share one key.
				return _name.GetHashCode() ^ _style.GetHashCode();
			}

			public override bool Equals(object key)
			{
				ShortHashKey k = key as ShortHashKey;
				return k != null && k._name == _name && k._style == _style;
			}
		}
	}
}
