using System;

using Obmevel;
using Obmevel.Utils;
using Obmevel.Graphics;

namespace Obmevel.TTF
{
  /// <summary>
  /// Represent character format identified by name
  /// </summary>
  public partial class Font
  {
    public partial class HashKey
    {
      /// <summary>
      /// A null name throws here, so Equals and GetHashCode can rely on _name.
      /// </summary>
      public HashKey(string name, FontStyle style)
      {
        if (name == null) throw new ArgumentNullException("name");
        _name = name;
        _style = style;
      }

      public string Name
      {
        get { return _name; }
      }
      public FontStyle Style
      {
        get { return _style; }
      }
      /// <summary>
      /// Serves as a hash function for a particular type.
      /// </summary>
      public override int GetHashCode()
      {
        // Equal keys share name and style, so equal keys hash equally.
        return _name.GetHashCode() ^ _style.GetHashCode();
      }
      /// <summary>
      /// Determines whether the specified <b>System.Object</b> is equal to the current <b>System.Object</b>.
      /// </summary>
      public override bool Equals(Object key)
      {
        if (key == null) return false;
        if (key == this) return true;
        if (key is Font.HashKey)
        {
          Font.HashKey n = (Font.HashKey) key;
          // Names compare with ordinal, case-sensitive equality: "Arial" and "arial" are different
          // keys.
          if (_name == n.Name &&
               _style == n.Style) return true;
        }
        return false;
      }
    }
  }
}
