namespace Obmevel.PDF
{
	/// <summary>
	/// The viewer preferences of a document.
	/// </summary>
	public interface IViewerPreferences
	{
		/// <summary>
		/// Hints to the viewer; each true value asks for that behaviour when opening.
		/// </summary>
		bool HideToolbar { get; set; }
		bool HideMenubar { get; set; }
		bool HideWindowUI { get; set; }
		bool FitWindow { get; set; }
		bool CenterWindow { get; set; }
	}
}
