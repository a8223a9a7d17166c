namespace Obmevel.PDF
{
	/// <summary>
	/// An indirect PDF object: numbered by the document and written as "n 0 obj ... endobj".
	/// </summary>
	internal interface IObject
	{
		Document Document { get; set; }
		/// <summary>
		/// Object number written before " 0 obj" in the header, as Image.Write does.
		/// </summary>
		int Id { get; set; }

		void AddNotify();
		void Write(Writer writer);
	}
}
