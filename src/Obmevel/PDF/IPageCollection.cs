using System.Collections.Generic;

namespace Obmevel.PDF
{
	/// <summary>
	/// The pages of a PDF document.
	/// </summary>
	public interface IPageCollection : IEnumerable<IPage>
	{
		/// <summary>
		/// Read-only view: pages cannot be added or removed through this interface.
		/// </summary>
		int Count { get; }
		IPage this[int index] { get; }
	}
}
