using System;

namespace Obmevel.XPS
{
	/// <summary>
	/// The core and custom properties of an XPS package.
	/// </summary>
	public interface IInfo
	{
		string Category { get; set; }
		string Creator { get; set; }
		string Title { get; set; }
		string Subject { get; set; }
		string Keywords { get; set; }
		DateTime Created { get; set; }
		DateTime Modified { get; set; }

		/// <summary>
		/// Adds a custom property alongside the core properties above.
		/// </summary>
		void AddProperty(string name, string value);
	}
}
