namespace Obmevel.XPS
{
	/// <summary>
	/// What a hyperlink area does when followed.
	/// </summary>
	internal abstract class Action
	{
		/// <summary>
		/// Each concrete action reports here which kind of action it is.
		/// </summary>
		public abstract ActionType Type { get; }
	}
}
