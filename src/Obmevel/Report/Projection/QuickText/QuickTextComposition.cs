using System;
using Obmevel.Utils;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.Projection.QuickText {
  /// <summary>
  /// QuickText object area composition class.
  /// </summary>
  internal class QuickTextComposition : Composition {
    private Obmevel.Graphics.Font _font;
    private Obmevel.Graphics.Brush _brush;
    private LineCollection _lines;
    /// <summary>
    /// When set, the lines are held in the file buffer and _lines is null. Attach and Detach switch
    /// between these two states.
    /// </summary>
    private FileBuffer.IMarker _marker;
    private float _offsetX;
    private float _offsetY;
    private int _number;
    private bool _showBullet;
    /// <summary>
    /// Cached count so Empty can answer while the lines are in the file, without reading them back.
    /// </summary>
    private int _linesCount;
    private bool _first;
    private bool _last;
    private float _interval;
    private float _lineHeight;
    
    /// <summary>
    /// A constructor.
    /// </summary>
    /// <param name="font">An object of Font type, font parameters.</param>
    /// <param name="brush">An object of Brush type, text brush.</param>
    public QuickTextComposition(Obmevel.Graphics.Font font, Obmevel.Graphics.Brush brush): base() {
      // A negative number means the bullet is drawn as a symbol instead of "N.".
      _number = -1;
      _font = font;
      _brush = brush;
      _lines = new LineCollection();
    }    
    /// <summary>
    /// The horizontal bias of the text relative to the left border.
    /// </summary>
    public float OffsetX {
      get { return _offsetX;}
      set { _offsetX = value; }
    }
    /// <summary>
    /// The vertical bias of the text relative to the top border.
    /// </summary>
    public float OffsetY {
      get { return _offsetY;}
      set { _offsetY = value; }
    }
    /// <summary>
    /// The ordinal number of the paragraph.
    /// </summary>
    public int Number {
      get { return _number;}
      set { _number = value; }
    }
    /// <summary>
    /// A condition, whether or not to display the bullet list bullet.
    /// </summary>
    public bool ShowBullet {
      get { return _showBullet;}
      set { _showBullet = value; }
    }
    /// <summary>
    /// A condition for the first part of the fragment.
    /// </summary>
    public bool First {
      get { return _first;}
      set { _first = value; }
    }
    /// <summary>
    /// A condition for the last part of the fragment.
    /// </summary>
    public bool Last {
      get { return _last;}
      set { _last = value; }
    }
    /// <summary>
    /// The interval between the paragraphs.
    /// </summary>
    public float Interval {
      get { return _interval;}
      set { _interval = value; }
    }
    /// <summary>
    /// The height of the line of text.
    /// </summary>
    public float LineHeight {
      get { return _lineHeight;}
      set { _lineHeight = value; }
    }
    /// <summary>
    /// A collection of lines.
    /// </summary>
    public LineCollection Lines {
      // While attached, every read builds a new collection from the file, so edits to it are not
      // stored.
      get { return GetLines(); }
    }
    /// <summary>
    /// Indicates whether the fragment is empty.
    /// It is used to determine the scene cropping.
    /// </summary>
    public override bool Empty {
      get {
        // The count is refreshed only while the lines are in memory. Once attached, the value
        // written by Attach is used.
        if (_marker == null) {
          _linesCount = _lines.Count;
        }
        if (_empty || _linesCount == 0) return true;
        return false;
      }
      set { _empty = value; }
    }
    /// <summary>
    /// Crop the scene.
    /// </summary>
    public override void ResetScene() {
      base.ResetScene();
      // Left and width change by the same offset, so the right edge stays fixed.
      _scene.Left += _offsetX;
      _scene.Width -= _offsetX;
    }
    /// <summary>
    /// The method for rendering the scene to your graphic surface.
    /// Through the IGraphics interface to the area method for rendering.
    /// </summary>
    /// <param name="graphics">An object that implements IGraphics, used for rendering.</param>
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      if (_width <= 0 || _height <= 0) return;
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;
      // draw background and borders if this is not a surrogate
      if (!_fake) {
        graphics.SaveState();
        Area.ClipBounds(graphics, x, y, _width, _height, _borders);
        Area.DrawBackground(graphics, x, y, _width, _height, _background);
      }
      // scene offset + client offset
      float sx = x + _scene.Left;
      // The vertical offset applies only where text starts, not to the scene itself.
      float sy = y + _scene.Top + _offsetY; // + top offset
      // interim offset
      float ax = sx;
      float ay = sy;
      // set text parameters
      graphics.Font = _font;
      graphics.Brush = _brush;
      graphics.CharSpacing = 0;
      if (_showBullet) {
        // The bullet is placed from the composition's left edge plus half a line height, so it
        // sits inside the left offset.
        var left = x + (_lineHeight / 2);
        float barY = y + _scene.Top + _offsetY;
        if (_number < 0) graphics.DrawString(left, barY, ((char) 0x25CF)+"");
        else graphics.DrawString(left, barY, String.Format("{0}.", _number + ""));
      }
      LineCollection lines = this.GetLines();
      int i = 0;
      // Index of the last line. The interval goes only between lines. Example: 3 lines of height
      // 10 with interval 2 start at 0, 12 and 24.
      int count = lines.Count-1;
      foreach (Line line in lines) {
        ax += line.Indent;
        int j = 0;
        foreach (Unit unit in line.Units) {
          switch (unit.Type) {
          case UnitType.Word: // it's a word suitable for rendering and the cross-check width
            {
              Word word = (Word) unit;
              graphics.DrawString(ax, ay, word.Text + "");
              // if the word has extra width, draw the extra spacing after it
              if (word.ExtraWidth > 0) {
                // Extra width from alignment is drawn as spacing right after the word.
                graphics.TextPosition = new Obmevel.Graphics.Point(ax + word.Width, ay);
                graphics.DrawSpacing(word.ExtraWidth);
              }
            }
          break;
          case UnitType.Space: // there is a space between
            // Spaces at or past ActiveCount are not drawn, but they still advance the position
            // below.
            if (j < line.ActiveCount) {
              // draw the space taking into account the extra width of the alignment to width
              graphics.TextPosition = new Obmevel.Graphics.Point(ax, ay);
              graphics.DrawSpacing(unit.Width + unit.ExtraWidth);
            }
          break;
          case UnitType.EOL:
            // line break, nothing to draw
          break;
          }
          j++;
          // Every unit advances by its width plus extra width, including line breaks and skipped
          // spaces.
          ax += (unit.Width + unit.ExtraWidth);
        }
        // The next line starts again from the scene's left edge, and its indent is then added.
        ax = sx;
        ay += _lineHeight;
        if (i < count) ay += _interval;
        i++;
      }
      // draw borders if this is not a surrogate
      if (!_fake) {
        Area.DrawBorders(graphics, x, y, _width, _height, _borders);
        graphics.RestoreState();
      }
    }
    /// <summary>
    /// Save the collection of strings in the file.
    /// </summary>
    /// <param name="fb">An object of the file to save.</param>
    public void Attach(FileBuffer fb) {
      // Attaching twice does nothing. The count is written first, then each line, and the
      // in-memory copy is dropped.
      if (_marker == null) {
        FileBuffer.IWriter fw = fb.GetWriter();
        _linesCount = _lines.Count;
        fw.WriteInt(_linesCount);
        foreach (Line line in _lines) {
          SaveLine(line, fw);
        }
        _lines = null;
        _marker = fw.Close();
      }
    }
    /// <summary>
    /// Reading the collection of strings from the file.
    /// </summary>
    public void Detach() {
      // The lines must be read back before the marker is cleared, because GetLines reads through
      // it. When not attached, _lines is kept as it is.
      _lines = GetLines();
      _marker = null;
    }
    
    private LineCollection GetLines() {
      if (_marker != null) {
        FileBuffer.IReader fr = _marker.FileBuffer.GetReader(_marker);
        LineCollection lines = new LineCollection();
        int count = fr.ReadInt();
        for (int i=0; i<count; i++) {
          Line line = new Line();
          LoadLine(line, fr);
          lines.Add(line);
        }
        return lines;
      } else return _lines;
    }
    
    /// <summary>
    /// Save the line data in the file.
    /// </summary>
    /// <param name="line">A line to save.</param>
    /// <param name="writer">An object to write.</param>
    private static void SaveLine(Line line, FileBuffer.IWriter writer) {
      // Field order must match LoadLine exactly.
      writer.WriteFloat(line.Indent);
      writer.WriteBoolean(line.Wrapped);
      writer.WriteFloat(line.ActiveWidth);
      writer.WriteInt(line.ActiveCount);
      writer.WriteInt(line.Units.Count);
      foreach (Unit unit in line.Units) {
        // The type is written first so the reader knows whether word text follows. Only words
        // store characters.
        writer.WriteInt((int) unit.Type);
        switch (unit.Type) {
        case UnitType.Word:
          {
            Word word = (Word) unit;
            writer.WriteInt(word.Text.Count);
            foreach (char c in word.Text) {
              writer.WriteChar(c);
            }
          }
        break;
        }
        // Every unit stores its width and extra width after any text.
        writer.WriteFloat(unit.Width);
        writer.WriteFloat(unit.ExtraWidth);
      }
    }
    /// <summary>
    /// Loads line data from the file.
    /// </summary>
    /// <param name="line">A line to write.</param>
    /// <param name="reader">An object to read.</param>
    private static void LoadLine(Line line, FileBuffer.IReader reader) {
      line.Indent = reader.ReadFloat();
      line.Wrapped = reader.ReadBoolean();
      line.ActiveWidth = reader.ReadFloat();
      line.ActiveCount = reader.ReadInt();
      // Reads the same fields in the same order as SaveLine.
      int uc = reader.ReadInt();
      UnitType ut;
      for (int i=0; i<uc; i++) {
        ut = (UnitType) reader.ReadInt();
        Unit u = null;
        switch (ut) {
        case UnitType.Word:
          Word word = new Word();
          int wc = reader.ReadInt();
          for (int j=0; j<wc; j++) {
            word.Text.Add(reader.ReadChar());
          }
          u = word;
        break;
        case UnitType.Space:
          u = new Space();
        break;
        case UnitType.EOL:
          u = new EOL();
        break;
        }
        u.Width = reader.ReadFloat();
        u.ExtraWidth = reader.ReadFloat();
        line.Units.Add(u);
      }
    }
  }
}
