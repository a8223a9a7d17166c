/*
 * The PDF document information entries as properties, with AddProperty for any other name-value
 * pair.
 */
using System;

namespace Obmevel.PDF
{
	/// <summary>
	/// The document information dictionary.
	/// </summary>
	public interface IInfo
	{
		string Author { get; set; }
		string Creator { get; set; }
		string Title { get; set; }
		string Subject { get; set; }
		string Keywords { get; set; }
		DateTime Created { get; set; }
		DateTime Modified { get; set; }

		void AddProperty(string name, string value);
	}
}
