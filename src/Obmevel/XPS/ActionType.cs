namespace Obmevel.XPS
{
	/// <summary>
	/// What a hyperlink does: go to a target in the document or open a URI.
	/// </summary>
	internal enum ActionType
	{
		/// <summary>
		/// Goto leads to a link target inside this package's document; URI leads outside it.
		/// </summary>
		Goto,
		URI
	}
}
