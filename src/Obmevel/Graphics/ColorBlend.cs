using System.Collections;
using System.Collections.Generic;

namespace Obmevel.Graphics
{
	/// <summary>
	/// Colour stops of a gradient: colours at offsets from 0 (start) to 1 (end).
	/// </summary>
	public class ColorBlend : IEnumerable<ColorBlend.Entry>
	{
		public class Entry
		{
			private Color _color;
			private float _offset;

			public Entry(Color color, float offset)
			{
				_color = color;
				_offset = offset;
			}

			public Color Color
			{
				get { return _color; }
			}

			public float Offset
			{
				get { return _offset; }
			}
		}

		private List<Entry> _entries = new List<Entry>();

		public ColorBlend()
		{
		}

		public ColorBlend(System.Drawing.Drawing2D.ColorBlend blend)
		{
			if (blend == null) throw new System.ArgumentNullException("blend");
			// Positions must be at least as long as Colors.
			for (int i = 0; i < blend.Colors.Length; i++)
			{
				Add(new Color(blend.Colors[i]), blend.Positions[i]);
			}
		}

		public int Count
		{
			get { return _entries.Count; }
		}

		public Entry this[int index]
		{
			get { return _entries[index]; }
		}

		public void Add(Color color, float offset)
		{
			if (color == null) throw new System.ArgumentNullException("color");
			_entries.Add(new Entry(color, offset));
		}

		/// <summary>
		/// The stops in order of offset, with a stop at 0 and at 1 (the first and the last colour
		/// carried to the ends) where they are missing.
		/// </summary>
		public ColorBlend Complete()
		{
			// E.g. stops 0.5 red and 0.2 blue give 0 blue, 0.2 blue, 0.5 red, 1 red. Offsets
			// outside 0..1 stay as they are, and the entries are shared with this blend.
			ColorBlend result = new ColorBlend();
			List<Entry> sorted = new List<Entry>(_entries);
			for (int i = 1; i < sorted.Count; i++) // stable: equal offsets keep their order
			{
				Entry e = sorted[i];
				int j = i - 1;
				while (j >= 0 && sorted[j].Offset > e.Offset)
				{
					sorted[j + 1] = sorted[j];
					j--;
				}
				sorted[j + 1] = e;
			}
			int count = sorted.Count;
			// An empty blend gives an empty result, with no end stops.
			if (count == 0) return result;
			if (sorted[0].Offset > 0.0F) result.Add(sorted[0].Color, 0.0F);
			result._entries.AddRange(sorted);
			if (sorted[count - 1].Offset < 1.0F) result.Add(sorted[count - 1].Color, 1.0F);
			return result;
		}

		public System.Drawing.Drawing2D.ColorBlend ToNative()
		{
			int count = _entries.Count;
			// Entries go out in stored order, not sorted.
			System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(count);
			for (int i = 0; i < count; i++)
			{
				blend.Colors[i] = _entries[i].Color.ToNative();
				blend.Positions[i] = _entries[i].Offset;
			}
			return blend;
		}

		public IEnumerator<Entry> GetEnumerator()
		{
			return _entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _entries.GetEnumerator();
		}
	}
}
