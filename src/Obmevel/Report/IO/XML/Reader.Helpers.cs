/*
 * The Load helpers store values in a PropertyCollection under dotted keys such as "Spacings.Left",
 * and later loads overwrite earlier ones. After the whole element has been read, the Get helpers
 * build the typed object from those keys. A Get helper returns null when no key of its category
 * was set, so callers overwrite a property only when the XML mentioned it. Typed attribute reads
 * go through GetAttribute<T>, which reports bad values as XmlException with line and position.
 * Next drives every child loop.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML
{
	// The reader's small helpers: moving through the elements, reading attributes, and the
	// box-like properties (spacings, paddings, corners, background) in their three forms:
	// a compact attribute ("Spacings"), dotted attributes ("Spacings.Left") and a child element.
	internal partial class Reader
	{
		private Dictionary<Graphics.Font.HashKey, Graphics.Font> _fonts;
		private Dictionary<Graphics.Image.HashKey, Graphics.Image> _images;
		private Dictionary<Graphics.Pen.HashKey, Graphics.Pen> _pens;
		private Dictionary<Text.Style.ShortHashKey, Text.Style> _inlineStyles;

		/// <summary>
		/// This order fixes the index order that GetSides returns: v[0] to v[3] reach the Spacings
		/// and Paddings constructors as Left, Right, Top, Bottom. In LoadSides' two-value form,
		/// Left and Right share the first value and Top and Bottom the second.
		/// </summary>
		private static readonly string[] BoxSides = { "Left", "Right", "Top", "Bottom" };
		private static readonly string[] VerticalSides = { "Top", "Bottom" };
		private static readonly string[] HorizontalSides = { "Left", "Right" };
		/// <summary>
		/// LoadCorners maps a child's symbol to index symbol - 2 in this array, so symbols 2 to 5
		/// select TopLeft to BottomRight.
		/// </summary>
		private static readonly string[] CornerNames = { "TopLeft", "TopRight", "BottomLeft", "BottomRight" };

		// Set when a read of element content has left the reader on the node after it.
		private bool _current;

		// Moves to the next element or end element; an element outside the vocabulary is an error.
		private bool Next()
		{
			// When _current is set, the reader already stands on an unprocessed node. The loop
			// then tests only !EOF and examines that node before any Read; after the first pass,
			// current is false and every later pass calls Read.
			bool current = _current;
			_current = false;
			while (current ? !_reader.EOF : _reader.Read())
			{
				current = false;
				if (_reader.NodeType == XmlNodeType.Element)
				{
					// _vocabulary check: any unknown element name aborts the load instead of being
					// skipped.
					if (!_vocabulary.Contains(_reader.Name)) throw Error("Unknown element <" + _reader.Name + ">", null);
					return true;
				}
				// End elements are returned too, so each caller's loop can stop at its own closing
				// tag. Text, comments and whitespace are passed over.
				if (_reader.NodeType == XmlNodeType.EndElement) return true;
			}
			// False only when the input is exhausted.
			return false;
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so callers write "throw Error(...)". The
		/// message and the exception both carry the reader's current line and position.
		/// </summary>
		private XmlException Error(string message, Exception inner)
		{
			return new XmlException("Report XML: " + message + " (line " + _reader.LineNumber + ", position " + _reader.LinePosition + ")",
				inner, _reader.LineNumber, _reader.LinePosition);
		}

		private string GetAttribute(string name)
		{
			return _reader.GetAttribute(name);
		}

		private string GetAttribute(string name, string defaultValue)
		{
			// Only a missing attribute takes the default; an attribute present with an empty value
			// returns "".
			return _reader.GetAttribute(name) ?? defaultValue;
		}

		/// <summary>
		/// Conversion is chosen by T. Floats go through Converter.ToPoints, so they take its units
		/// rather than plain number parsing. Width and Height use their own Parse. Enums use
		/// Enum.Parse, which is case-sensitive here. Any other type falls to Convert.ChangeType
		/// with the converter's number format.
		/// </summary>
		private T GetAttribute<T>(string name, T defaultValue)
		{
			string value = _reader.GetAttribute(name);
			// An absent attribute returns the default without any parsing, so defaultValue is
			// never validated.
			if (value == null) return defaultValue;
			object result;
			try
			{
				Type type = typeof(T);
				if (type == typeof(float)) result = Converter.ToPoints(value);
				else if (type == typeof(bool)) result = bool.Parse(value);
				else if (type == typeof(int)) result = int.Parse(value, Converter.NumberFormatInfo);
				else if (type == typeof(DateTime)) result = DateTime.Parse(value, Converter.DateTimeFormatInfo);
				else if (type == typeof(Graphics.Color)) result = Graphics.Color.Parse(value);
				else if (type == typeof(Width)) result = Width.Parse(value);
				else if (type == typeof(Height)) result = Height.Parse(value);
				else if (type.IsEnum) result = Enum.Parse(type, value);
				else result = Convert.ChangeType(value, type, Converter.NumberFormatInfo);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				result = null;
			}
			// A branch that yields null is reported the same way as a parse failure. The message
			// quotes the attribute name, its raw value and the element name.
			if (result == null) throw Error("Malformed attribute " + name + "=\"" + value + "\" of <" + _reader.Name + ">", null);
			return (T)result;
		}

		private bool ContainsAttribute(string name)
		{
			return _reader.GetAttribute(name) != null;
		}

		private bool ContainsAttribute(string name, string value)
		{
			// Plain string equality: the test is case-sensitive, and with a null value it is true
			// exactly when the attribute is absent.
			return _reader.GetAttribute(name) == value;
		}

		private Width LoadWidth(Width width)
		{
			return GetAttribute("Width", width);
		}

		private Height LoadHeight(Height height)
		{
			return GetAttribute("Height", height);
		}

		// The named style ("Style" attribute) of an element, or the given one.
		private Text.Style LoadStyle(Text.Style style)
		{
			string id = GetAttribute("Style", null);
			// A present Style attribute always replaces the given style with the one GetStyle
			// finds for that id.
			return id == null ? style : GetStyle(id);
		}

		// Sides from a compact value: one value for all sides, two for horizontal and vertical, or one per side.
		private void LoadSides(string category, PropertyCollection properties, string[] values, string[] sides)
		{
			if (values == null) return;
			int count = values.Length;
			// Any other count is ignored silently, leaving the properties unchanged. On BoxSides,
			// "1,2" gives indexes i / 2 = 0,0,1,1, so Left = Right = 1 and Top = Bottom = 2. On
			// the two-side lists, a count of 2 equals sides.Length, so the two values are taken
			// one per side.
			if (count != 1 && count != 2 && count != sides.Length) return;
			category += ".";
			for (int i = 0; i < sides.Length; i++)
				properties.SetValue(category + sides[i], Converter.ToPoints(values[count == sides.Length ? i : count == 2 ? i / 2 : 0]));
		}

		/// <summary>
		/// Dotted form: for each side it checks path.All, then the side's group, then path.side,
		/// and each later match overwrites the earlier one. For example, Spacings.All="2" with
		/// Spacings.Left="5" gives Left 5 and 2 for the others. With an empty path the same names
		/// are read unprefixed, which is the child-element form. On two-side lists the group is
		/// "All", so All is checked twice.
		/// </summary>
		private void LoadSides(string category, string path, PropertyCollection properties, string[] sides)
		{
			category += ".";
			if (path != "") path += ".";
			foreach (string side in sides)
			{
				string group = sides.Length == 4 ? (side == "Left" || side == "Right" ? "Horizontal" : "Vertical") : "All";
				foreach (string name in new string[] { "All", group, side })
					if (ContainsAttribute(path + name)) properties.SetValue(category + side, GetAttribute(path + name, 0f));
			}
		}

		private float[] GetSides(string category, PropertyCollection properties, string[] sides)
		{
			category += ".";
			float[] values = new float[sides.Length];
			bool found = false;
			for (int i = 0; i < sides.Length; i++)
			{
				// A side missing from the collection reads as 0, so setting only Spacings.Top
				// yields (0, 0, Top, 0). The result is null only when no side of the category was
				// set.
				found |= properties.ContainsKey(category + sides[i]);
				values[i] = properties.GetValue(category + sides[i], 0f);
			}
			return found ? values : null;
		}

		private void LoadSpacings(string category, PropertyCollection properties, string[] values)
		{
			LoadSides(category, properties, values, BoxSides);
		}

		private void LoadSpacings(string category, string path, PropertyCollection properties)
		{
			LoadSides(category, path, properties, BoxSides);
		}

		/// <summary>
		/// Each Get wrapper turns a null from GetSides into null, meaning "not specified";
		/// otherwise it passes the values in the order of the side array.
		/// </summary>
		private Spacings GetSpacings(string category, PropertyCollection properties)
		{
			float[] v = GetSides(category, properties, BoxSides);
			return v == null ? null : new Spacings(v[0], v[1], v[2], v[3]);
		}

		private void LoadPaddings(string category, PropertyCollection properties, string[] values)
		{
			LoadSides(category, properties, values, BoxSides);
		}

		private void LoadPaddings(string category, string path, PropertyCollection properties)
		{
			LoadSides(category, path, properties, BoxSides);
		}

		private Paddings GetPaddings(string category, PropertyCollection properties)
		{
			float[] v = GetSides(category, properties, BoxSides);
			return v == null ? null : new Paddings(v[0], v[1], v[2], v[3]);
		}

		private void LoadVerticalSpacings(string category, PropertyCollection properties, string[] values)
		{
			LoadSides(category, properties, values, VerticalSides);
		}

		private void LoadVerticalSpacings(string category, string path, PropertyCollection properties)
		{
			LoadSides(category, path, properties, VerticalSides);
		}

		private VerticalSpacings GetVerticalSpacings(string category, PropertyCollection properties)
		{
			float[] v = GetSides(category, properties, VerticalSides);
			return v == null ? null : new VerticalSpacings(v[0], v[1]);
		}

		private void LoadHorizontalSpacings(string category, PropertyCollection properties, string[] values)
		{
			LoadSides(category, properties, values, HorizontalSides);
		}

		private void LoadHorizontalSpacings(string category, string path, PropertyCollection properties)
		{
			LoadSides(category, path, properties, HorizontalSides);
		}

		private HorizontalSpacings GetHorizontalSpacings(string category, PropertyCollection properties)
		{
			float[] v = GetSides(category, properties, HorizontalSides);
			return v == null ? null : new HorizontalSpacings(v[0], v[1]);
		}

		// A background is its brush.
		private void LoadBackground(string category, PropertyCollection properties, string[] values)
		{
			LoadBrush(category, properties, values);
		}

		private void LoadBackground(string category, string path, PropertyCollection properties)
		{
			LoadBrush(category, path, properties);
		}

		private Background GetBackground(string category, PropertyCollection properties)
		{
			// Null when the brush keys yield no brush, so no Background is created and the element
			// keeps its own.
			Graphics.Brush brush = GetBrush(category, properties);
			return brush == null ? null : new Background(brush);
		}

		// A corner is a pen and a radius: "pen values…, radius" (as Corner.Parse) or "#pen, radius".
		private void LoadCorner(string category, PropertyCollection properties, string[] values)
		{
			if (values == null || values.Length == 0) return;
			// The pen is read from all the values, including any trailing radius.
			LoadPen(category + ".Pen", properties, values);
			int count = values.Length;
			// The last value is taken as the radius only with four values, or with two values when
			// LoadPen stored a Pen.Id key; any other count sets no radius.
			if (count == 4 || (count == 2 && properties.ContainsKey(category + ".Pen.Id")))
				properties.SetValue(category + ".Radius", Converter.ToPoints(values[count - 1]));
		}

		private void LoadCorners(string category, string path, PropertyCollection properties)
		{
			string prefix = path == "" ? "" : path + ".";
			foreach (string corner in CornerNames)
				LoadCorner(category + "." + corner, properties, Converter.Split(GetAttribute(prefix + corner)));
			// Child elements are read only for the element form (empty path) and only when the
			// element is not empty; an empty element has no end tag for the loop to find.
			if (path != "" || _reader.IsEmptyElement) return;
			while (Next())
			{
				if (!_cornersSymbols.ContainsKey(_reader.Name)) continue;
				short symbol = _cornersSymbols[_reader.Name];
				// Symbol 1 is the corners element itself, and its end tag finishes the read. The
				// other end tags, and a start tag of symbol 1, are skipped.
				if (_reader.NodeType == XmlNodeType.EndElement && symbol == 1) return;
				if (_reader.NodeType != XmlNodeType.Element || symbol == 1) continue;
				string name = category + "." + CornerNames[symbol - 2];
				// The child's pen comes from its own unprefixed attributes, and its Radius
				// attribute, when present, overwrites any radius set by the attribute forms.
				LoadPen(name + ".Pen", "", properties);
				if (ContainsAttribute("Radius")) properties.SetValue(name + ".Radius", GetAttribute("Radius", 0f));
			}
		}

		private Corners GetCorners(string category, PropertyCollection properties)
		{
			// Created only when the first corner with a pen or a radius is found, so the result
			// stays null when no corner was specified.
			Corners corners = null;
			foreach (string name in CornerNames)
			{
				string key = category + "." + name;
				Graphics.Pen pen = GetPen(key + ".Pen", properties);
				if (pen == null && !properties.ContainsKey(key + ".Radius")) continue;
				if (corners == null) corners = new Corners();
				// A corner given only a radius gets a null pen; a corner given only a pen gets
				// radius 0.
				Corner corner = new Corner(pen, properties.GetValue(key + ".Radius", 0f));
				switch (name)
				{
					case "TopLeft": corners.TopLeft = corner; break;
					case "TopRight": corners.TopRight = corner; break;
					case "BottomLeft": corners.BottomLeft = corner; break;
					default: corners.BottomRight = corner; break;
				}
			}
			return corners;
		}
	}
}
