using System;
using Obmevel;
using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.IO;

namespace Obmevel.Report.Text
{
  /// <summary>
  /// Represent a full set of font formatting options
  /// </summary>
  public partial class Style
  {
    /// <summary>
    /// Represent fast short hash key used for pushing styles in a stack
    /// </summary>
    public partial class ShortHashKey
    {
      /// <summary>
      /// Equality is by reference of Font and Brush, so two distinct font objects with equal
      /// settings make different keys.
      /// </summary>
      public ShortHashKey(Font font, Brush brush)
      {
        if (font == null) throw new ArgumentNullException("font");
        if (brush == null) throw new ArgumentNullException("brush");
        _font = font;
        _brush = brush;
      }

      public Font Font
      {
        get { return _font; }
      }
      public Brush Brush
      {
        get { return _brush; }
      }
      /// <summary>
      /// Serves as a hash function for a particular type.
      /// </summary>
      public override int GetHashCode()
      {
        // Equal keys hold the same two references and therefore the same hash codes, so equal keys
        // always hash alike, as Equals requires.
        return _font.GetHashCode() ^ _brush.GetHashCode();
      }
      /// <summary>
      /// Determines whether the specified <b>System.Object</b> is equal to the current <b>System.Object</b>.
      /// </summary>
      public override bool Equals(Object key)
      {
        if (key == null) return false;
        if (key == this) return true;
        if (key is ShortHashKey)
        {
          ShortHashKey n = (ShortHashKey) key;
          if ((object) _font == (object) n.Font &&
              (object) _brush == (object) n.Brush) return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Represent a hash key able to unambiguously identify font style
    /// </summary>
    public partial class HashKey
    {
      /// <summary>
      /// Highlight may be null; font and brush may not. Variant and spacings are stored as given.
      /// </summary>
      public HashKey(Font font, FontVariant fontVariant, Brush brush, Brush highlight, float charSpacing, float wordSpacing)
      {
        if (font == null) throw new ArgumentNullException("font");
        if (brush == null) throw new ArgumentNullException("brush");
        _font = font;
        _fontVariant = fontVariant;
        _brush = brush;
        _highlight = highlight;
        _charSpacing = charSpacing;
        _wordSpacing = wordSpacing;
      }

      public Font Font
      {
        get { return _font; }
      }
      public FontVariant FontVariant
      {
        get { return _fontVariant; }
      }
      public Brush Brush
      {
        get { return _brush; }
      }
      public Brush Highlight
      {
        get { return _highlight; }
      }
      public float CharSpacing
      {
        get { return _charSpacing; }
      }
      public float WordSpacing
      {
        get { return _wordSpacing; }
      }
      /// <summary>
      /// Serves as a hash function for a particular type.
      /// </summary>
      public override int GetHashCode()
      {
        // A null highlight is left out of the hash rather than dereferenced. In Equals, a null
        // highlight only matches another null highlight.
        if (_highlight != null)
          return _font.GetHashCode() ^ _fontVariant.GetHashCode() ^ _brush.GetHashCode() ^ _highlight.GetHashCode() ^ _charSpacing.GetHashCode() ^ _wordSpacing.GetHashCode();
        else
          return _font.GetHashCode() ^ _fontVariant.GetHashCode() ^ _brush.GetHashCode() ^ _charSpacing.GetHashCode() ^ _wordSpacing.GetHashCode();
      }
      /// <summary>
      /// Determines whether the specified <b>System.Object</b> is equal to the current <b>System.Object</b>.
      /// </summary>
      public override bool Equals(Object key)
      {
        if (key == null) return false;
        if (key == this) return true;
        if (key is HashKey)
        {
          HashKey n = (HashKey) key;
          // Spacings compare with ==, so a NaN spacing never equals another key's NaN. Such a key
          // matches only itself, through the reference check above.
          if ((object) _font == (object) n.Font &&
              _fontVariant == n.FontVariant &&
              (object) _brush == (object) n.Brush &&
              (object) _highlight == (object) n.Highlight &&
              _charSpacing == n.CharSpacing &&
              _wordSpacing == n.WordSpacing) return true;
        }
        return false;
      }
    }
  }
}
