namespace Obmevel.RTF
{
	/// <summary>What a keyword acts on.</summary>
	public enum Target
	{
	}
}
