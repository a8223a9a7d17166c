using System.Collections.Generic;
using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report.IO;

namespace Obmevel.Report.Text.Blocks
{
  /// <summary>
  /// Represent a word containing bricks formatted with different styles
  /// </summary>
  partial class MixedWord : Word
  {
    /// <summary>
    /// Represent a brick formatted with unique style
    /// </summary>
    public partial class Brick : Block
    {
      /// <summary>
      /// Starts the brick with a new, empty buffer, so text is added later through Text.
      /// </summary>
      public Brick(Style style, Hyperlink hyperlink)
        : this(style, hyperlink, new CharBuffer())
      {
      }
      /// <summary>
      /// Style and hyperlink are stored unchecked, and null is accepted for either. The given
      /// buffer is kept as the brick's text.
      /// </summary>
      public Brick(Style style, Hyperlink hyperlink, CharBuffer text)
      {
        _style = style;
        _hyperlink = hyperlink;
        _text = text;
      }

      public Style Style
      {
        get { return _style; }
      }
      public Hyperlink Hyperlink
      {
        get { return _hyperlink; }
      }
      public CharBuffer Text
      {
        get { return _text; }
      }
    }

    /// <summary>
    /// Represent <b>Brick</b> collection
    /// </summary>
    public class BrickCollection : List<Brick>
    {
      public BrickCollection()
      {
      }
    }
  }
}
