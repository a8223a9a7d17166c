using System;
using Obmevel;
using Obmevel.Utils;
using Obmevel.Report;
using Obmevel.Report.IO;
using Obmevel.Graphics;

namespace Obmevel.Report.Tree
{
  /// <summary>
  /// Represent report tree auto-formatting patterns
  /// </summary>
  public partial class Pattern
  {
    /// <summary>
    /// Represent a caption formatting pattern
    /// </summary>
    public partial class CaptionPattern
    {
      /// <summary>
      /// Create a new instance of CaptionPattern class
      /// </summary>
      public CaptionPattern()
      {
        // Defaults are a vertical layout and new, non-null parts. The setters reject null, so
        // Apply never passes null to a caption.
        _layout = Obmevel.Report.Layout.Vertical;
        _alignment = new Obmevel.Report.ContentAlignment();
        _borders = new Borders();
        _spacings = new Spacings();
        _paddings = new Paddings();
        _background = new Background();
      }

      /// <summary>
      /// Gets and sets caption layout
      /// </summary>
      public Layout Layout
      {
        get { return _layout; }
        set { _layout = value; }
      }
      /// <summary>
      /// Gets and sets content alignment
      /// </summary>
      public ContentAlignment Alignment
      {
        get { return _alignment; }
        set
        {
          if (value == null) throw new ArgumentNullException();
          _alignment = value;
        }
      }
      /// <summary>
      /// Gets borders
      /// </summary>
      public Borders Borders
      {
        get { return _borders; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _borders = value; 
        }
      }
      /// <summary>
      /// Gets and sets spacings
      /// </summary>
      public Spacings Spacings
      {
        get { return _spacings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _spacings = value;
        }
      }
      /// <summary>
      /// Gets paddings
      /// </summary>
      public Paddings Paddings
      {
        get { return _paddings; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _paddings = value; 
        }
      }
      /// <summary>
      /// Gets background
      /// </summary>
      public Background Background
      {
        get { return _background; }
        set 
        {
          if (value == null) throw new ArgumentNullException();
          _background = value; 
        }
      }
      /// <summary>
      /// Apply formatting to caption
      /// </summary>
      /// <param name="caption">Reference to report caption</param>
      public void Apply(ICaption caption)
      {
        if (caption == null) throw new ArgumentNullException("caption");
        caption.Layout = _layout;
        caption.Alignment = _alignment;
        caption.Borders = _borders;
        caption.Spacings = _spacings;
        caption.Paddings = _paddings;
        caption.Background = _background;
      }
    }

    /// <summary>
    /// Represent a node formatting pattern
    /// </summary>
    public partial class NodePattern
    {
      /// <summary>
      /// Create a new instance of NodePattern class
      /// </summary>
      public NodePattern()
      {
        _caption = new Pattern.CaptionPattern();
        // Default sizes are an indent of 10 and an interval of 5. The setters accept any float,
        // including negative values.
        _indent = 10F;
        _interval = 5F;
        _lines = new Lines();
      }

      /// <summary>
      /// Gets descendant caption formatting pattern
      /// </summary>
      public Pattern.CaptionPattern Caption
      {
        get { return _caption; }
      }
      /// <summary>
      /// Gets and sets node indent size
      /// </summary>
      public float Indent
      {
        get { return _indent; }
        set { _indent = value; }
      }
      /// <summary>
      /// Gets and sets node interval size
      /// </summary>
      public float Interval
      {
        get { return _interval; }
        set { _interval = value; }
      }
      /// <summary>
      /// Gets lines
      /// </summary>
      public Lines Lines
      {
        get { return _lines; }
        set
        {
          if (value == null) throw new ArgumentNullException();
          _lines = value;
        }
      }
      /// <summary>
      /// Apply formatting to node
      /// </summary>
      /// <param name="node">Reference to report node</param>
      public void Apply(INode node)
      {
        if (node == null) throw new ArgumentNullException("node");
        // node.Caption must not be null, or the caption pattern throws ArgumentNullException for
        // "caption" before any node property is set.
        _caption.Apply(node.Caption);
        node.Indent = _indent;
        node.Interval = _interval;
        node.Lines = _lines;
        // Recurses into every child, so one call formats the whole subtree with the same settings,
        // using one stack frame per level of depth. Every node must be a Node, or the cast throws.
        foreach (Node n in ((Node) node).Nodes) Apply(n);
      }
    }
  }
}
