namespace Obmevel.Graphics
{
	/// <summary>
	/// Solid brushes of the colours named in Colors.
	/// </summary>
	public static class Brushes
	{
		/// <summary>
		/// Each read builds a new brush, so two reads are different objects.
		/// </summary>
		public static Brush Black
		{
			get { return new SolidColorBrush(Colors.Black); }
		}

		public static Brush White
		{
			get { return new SolidColorBrush(Colors.White); }
		}
	}
}
