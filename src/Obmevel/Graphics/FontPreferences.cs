namespace Obmevel.Graphics
{
	/// <summary>Parameters related to how the font is seen and used in the PDF document.</summary>
	public class FontPreferences
	{
		/// <summary>
		/// Left unset, Location stays null and Embed and Subset stay false, so a new instance
		/// neither embeds nor subsets.
		/// </summary>
		private string _location;
		private bool _embed;
		private bool _subset;
		/// <summary>The location from where the document was loaded. Relative parts of the font path are relative to the parent of this location.</summary>
		public string Location { get { return _location; } set { _location = value; } }
		/// <summary>Embed if true.</summary>
		public bool Embed { get { return _embed; } set { _embed = value; } }
		/// <summary>Subset if true.</summary>
		public bool Subset { get { return _subset; } set { _subset = value; } }
	}

}
