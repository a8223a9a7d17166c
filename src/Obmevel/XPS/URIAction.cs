namespace Obmevel.XPS
{
	/// <summary>
	/// A hyperlink to a URI outside the document.
	/// </summary>
	internal class URIAction : Action
	{
		private string _uri;

		public URIAction(string uri)
		{
			_uri = uri;
		}

		public string URI
		{
			get { return _uri; }
		}

		public override ActionType Type
		{
			get { return ActionType.URI; }
		}
	}
}
