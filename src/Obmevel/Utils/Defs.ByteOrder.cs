namespace Obmevel.Utils
{
	public static partial class Defs
	{
		/// <summary>
		/// How characters are written as bytes: both bytes (high or low first) or one byte only.
		/// </summary>
		public enum ByteOrder
		{
			HighFirst,
			LowFirst,
			HighOnly,
			LowOnly
		}
	}
}
