namespace Obmevel.Report
{
	/// <summary>
	/// The kind of bullet of list items: signs, numbers, letters, or a custom character.
	/// </summary>
	public enum BulletType : int
	{
		/// <summary>
		/// Values run from 0 in declaration order, so Decimal is 6 and Custom is 12.
		/// </summary>
		Disc,
		BlackCircle,
		WhiteCircle,
		BlackSquare,
		WhiteSquare,
		Asterisk,
		Decimal,
		SmallLetters,
		BigLetters,
		SmallRoman,
		BigRoman,
		Character,
		Custom

	} // Enum BulletType

} // Namespace Obmevel.Report
