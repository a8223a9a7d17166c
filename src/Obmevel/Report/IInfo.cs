/*
 * Declares the report's document information: descriptive string fields, creation and modification
 * times, and AddProperty for name-value pairs beyond those fields.
 */
using System;

namespace Obmevel.Report
{
	/// <summary>
	/// The report's document information (Info).
	/// </summary>
	public interface IInfo
	{
		string Title { get; set; }
		string Subject { get; set; }
		string Author { get; set; }
		string Manager { get; set; }
		string Company { get; set; }
		string Copyright { get; set; }
		string Category { get; set; }
		string Keywords { get; set; }
		string Comments { get; set; }
		string Creator { get; set; }
		DateTime Created { get; set; }
		DateTime Modified { get; set; }

		void AddProperty(string name, string value);

	} // Interface IInfo

} // Namespace Obmevel.Report
