namespace Obmevel.PDF.Atoms
{
	/// <summary>
	/// A direct PDF value (number, name, string, array, dictionary, reference...).
	/// </summary>
	internal interface IAtom
	{
		void Write(Writer writer);
	}
}
