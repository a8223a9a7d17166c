namespace Obmevel.Graphics
{
	/// <summary>
	/// Named colours: the ones the engine names itself, and lookup of known colour names.
	/// </summary>
	public static class Colors
	{
		/// <summary>
		/// Each read returns a new Color, so changing one leaves later reads unchanged.
		/// </summary>
		public static Color Black
		{
			get { return new Color(0, 0, 0); }
		}

		public static Color White
		{
			get { return new Color(255, 255, 255); }
		}

		/// <summary>Returns the colour of a known colour name ("Red", "Black", ...), or null.</summary>
		public static Color GetColor(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			System.Drawing.Color color = System.Drawing.Color.FromName(name);
			if (!color.IsKnownColor) return null;
			return new Color(color);
		}

		/// <summary>Returns the name of the member of Colors (and of Pens, Brushes) that equals the colour, or null.</summary>
		public static string GetName(Color color)
		{
			if (color == null) return null;
			// Alpha is compared too, so semi-transparent black has no name.
			if (color.Equals(Black)) return "Black";
			if (color.Equals(White)) return "White";
			return null;
		}
	}
}
