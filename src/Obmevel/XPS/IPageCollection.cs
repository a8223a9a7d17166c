using System.Collections.Generic;

namespace Obmevel.XPS
{
	/// <summary>
	/// The pages of an XPS document.
	/// </summary>
	public interface IPageCollection : IEnumerable<IPage>
	{
		int Count { get; }
		/// <summary>
		/// Reads one page by position; Count bounds the valid positions.
		/// </summary>
		IPage this[int index] { get; }
	}
}
