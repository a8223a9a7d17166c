/*
 * Static presets of 12-point Font instances for five families, each in regular, bold and italic,
 * created once during static initialization. Each property returns the same shared instance every
 * time, so setting Size, Style or Name on, say, Fonts.Arial changes it for every caller, including
 * Font.Parse, which returns Fonts.Arial for empty input. Building these presets only validates and
 * stores name, size and style; no installed font is looked up until ToNative is called on one.
 */
namespace Obmevel.Graphics
{
	public static class Fonts
	{
		/// <summary>
		/// Created without file data, so each preset resolves through installed fonts by name and
		/// starts with Embed and Subset off.
		/// </summary>
		private static Font _fontArial = new Font("Arial", 12F);
		private static Font _fontArialBold = new Font("Arial", 12F, FontStyle.Bold);
		private static Font _fontArialItalic = new Font("Arial", 12F, FontStyle.Italic);
		public static Font Arial { get { return _fontArial; } }
		public static Font ArialBold { get { return _fontArialBold; } }
		public static Font ArialItalic { get { return _fontArialItalic; } }

		private static Font _fontImpact = new Font("Impact", 12F);
		private static Font _fontImpactBold = new Font("Impact", 12F, FontStyle.Bold);
		private static Font _fontImpactItalic = new Font("Impact", 12F, FontStyle.Italic);
		public static Font Impact { get { return _fontImpact; } }
		public static Font ImpactBold { get { return _fontImpactBold; } }
		public static Font ImpactItalic { get { return _fontImpactItalic; } }

		private static Font _fontTahoma = new Font("Tahoma", 12F);
		private static Font _fontTahomaBold = new Font("Tahoma", 12F, FontStyle.Bold);
		private static Font _fontTahomaItalic = new Font("Tahoma", 12F, FontStyle.Italic);
		public static Font Tahoma { get { return _fontTahoma; } }
		public static Font TahomaBold { get { return _fontTahomaBold; } }
		public static Font TahomaItalic { get { return _fontTahomaItalic; } }

		private static Font _fontTimesNewRoman = new Font("Times New Roman", 12F);
		private static Font _fontTimesNewRomanBold = new Font("Times New Roman", 12F, FontStyle.Bold);
		private static Font _fontTimesNewRomanItalic = new Font("Times New Roman", 12F, FontStyle.Italic);
		public static Font TimesNewRoman { get { return _fontTimesNewRoman; } }
		public static Font TimesNewRomanBold { get { return _fontTimesNewRomanBold; } }
		public static Font TimesNewRomanItalic { get { return _fontTimesNewRomanItalic; } }

		private static Font _fontVerdana = new Font("Verdana", 12F);
		private static Font _fontVerdanaBold = new Font("Verdana", 12F, FontStyle.Bold);
		private static Font _fontVerdanaItalic = new Font("Verdana", 12F, FontStyle.Italic);
		public static Font Verdana { get { return _fontVerdana; } }
		public static Font VerdanaBold { get { return _fontVerdanaBold; } }
		public static Font VerdanaItalic { get { return _fontVerdanaItalic; } }
	}
}
