using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
 /// <summary>
 /// Viewer preference dictionary. Every flag starts false, and all five flags are always written.
 /// </summary>
 internal class ViewerPreferences : Object, IViewerPreferences
 {
  // Hides the viewer application’s tool bars when the document is active.
  private bool _hideToolbar;
  // Hides the viewer application’s menu bar when the document is active.
  private bool _hideMenubar;
  // Hides user interface elements in the document’s window (such as scroll bars and navigation controls),
  // leaving only the document’s contents displayed.
  private bool _hideWindowUI;
  // Resizes the document’s window to fit the size of the first displayed page.
  private bool _fitWindow;
  // Positions the document’s window in the center of the screen.
  private bool _centerWindow;

  public bool HideToolbar
  {
   get{return _hideToolbar;}
   set{_hideToolbar=value;}
  }

  public bool HideMenubar
  {
   get{return _hideMenubar;}
   set{_hideMenubar=value;}
  }

  public bool HideWindowUI
  {
   get{return _hideWindowUI;}
   set{_hideWindowUI=value;}
  }

  public bool FitWindow
  {
   get{return _fitWindow;}
   set{_fitWindow=value;}
  }

  public bool CenterWindow
  {
   get{return _centerWindow;}
   set{_centerWindow=value;}
  }

  /// <summary>
  /// Writes an indirect object that holds only the dictionary. There is no stream, so endobj
  /// follows directly.
  /// </summary>
  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary dictionary=new Dictionary();
   dictionary.WrapBound=1;
   // False values are written explicitly too, so the output does not fall back on viewer defaults.
   dictionary.Add(new Name("HideToolbar"),new Obmevel.PDF.Atoms.Boolean(_hideToolbar));
   dictionary.Add(new Name("HideMenubar"),new Obmevel.PDF.Atoms.Boolean(_hideMenubar));
   dictionary.Add(new Name("HideWindowUI"),new Obmevel.PDF.Atoms.Boolean(_hideWindowUI));
   dictionary.Add(new Name("FitWindow"),new Obmevel.PDF.Atoms.Boolean(_fitWindow));
   dictionary.Add(new Name("CenterWindow"),new Obmevel.PDF.Atoms.Boolean(_centerWindow));
   dictionary.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
