namespace Obmevel.PDF
{
	/// <summary>
	/// What an encrypted document lets its user do.
	/// </summary>
	public interface IPermissions
	{
		/// <summary>
		/// Each flag grants one action to a user who opens the encrypted file.
		/// </summary>
		bool Add { get; set; }
		bool Copy { get; set; }
		bool Modify { get; set; }
		bool Print { get; set; }
	}
}
