namespace Obmevel.Graphics
{
	/// <summary>
	/// One-point solid pens of the colours named in Colors.
	/// </summary>
	public static class Pens
	{
		/// <summary>
		/// Each access builds a new Pen, so changing one never affects another caller's pen.
		/// </summary>
		public static Pen Black
		{
			get { return new Pen(Colors.Black); }
		}

		public static Pen White
		{
			get { return new Pen(Colors.White); }
		}
	}
}
