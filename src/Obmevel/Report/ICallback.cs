namespace Obmevel.Report
{
	/// <summary>
	/// Hooks the report calls back while it is loaded and laid out: merge codes of texts,
	/// containers and text injectors read from report XML.
	/// </summary>
	public interface ICallback
	{
		string OnMergeCode(string name);
		void OnContainer(IContainer container);
		/// <summary>
		/// Receives the injector's name together with the text, style and hyperlink that the
		/// injected content goes into.
		/// </summary>
		void OnInjector(string name, Text.IText text, Text.Style style, Text.Hyperlink hyperlink);

	} // Interface ICallback

} // Namespace Obmevel.Report
