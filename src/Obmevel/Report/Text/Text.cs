/*
 * Holds a paragraph of styled content as a flat list of atoms and lays it out into one or more
 * text areas of a report. Content arrives through the Add methods or the shared HTML reader, and
 * each call appends atoms. Measure turns the atoms into measured units with ComposeUnits, fills
 * lines with ComposeBody, positions the lines with Align and adds the resulting TextComposition to
 * the parent composition. Measure is a resumable state machine: _state, _marker and the pending
 * _frames survive between calls, so text cut off by BreakBefore or ContentBreak continues from the
 * saved unit and line index on the next call. Reset clears that progress so the next Measure
 * starts over.
 */
using Obmevel.Report.Text.Atoms;
using Obmevel.Report.Text.Blocks;
using Obmevel.Report.Targets;
using Obmevel.Report.Projection.Text;
using Obmevel.Report.Projection;
using System;

namespace Obmevel.Report.Text
{
	#region Text class

	internal partial class Text : DecoratedBlock, IText
	{
		#region Static fields

		/// <summary>
		/// One Style object shared by every Text. New texts start with it, and ComposeUnits uses it
		/// as the text style before any atom sets one. DefaultStyle hands out this same object, so
		/// setting its properties affects every text still using it.
		/// </summary>
		private static Style _defaultStyle = new Style
		(	new Obmevel.Graphics.Font("Arial", 12), new Obmevel.Graphics.SolidColorBrush(Obmevel.Graphics.Colors.Black)
		);

		/// <summary>
		/// A single reader serves all Text instances; AddRichContent passes the target text on each
		/// call.
		/// </summary>
		private static HTMLReader _htmlReader = new HTMLReader();

		#endregion Static fields

		#region Instance fields

		/// <summary>
		/// The style used when an Add method receives none. Each atom keeps the style it was given
		/// when added, so assigning a new Style later does not restyle existing content.
		/// </summary>
		private Style _style;

		private TextHeading _heading;

		private string _caption;

		private TextAlignment _alignment;

		private float _interval;

		private Indents _indents;

		private Tabs _tabs;

		private LineNumbering _lineNumbering;

		/// <summary>
		/// Set at the end of Measure from LineNumbering and the number of lines composed so far.
		/// </summary>
		private int _firstLineNumber;

		private int _lastLineNumber;

		private FirstLetter _firstLetter;

		private bool _keepSolid;

		private Pattern _pattern;

		/// <summary>
		/// Content in insertion order. Every Add method appends here, and ComposeUnits reads it
		/// front to back.
		/// </summary>
		private AtomCollection _atoms;

		/// <summary>
		/// Measured units built from _atoms. Null until composed, and set back to null when Measure
		/// finishes or Reset runs, so the next composition reads page numbers, dates and merge
		/// codes again.
		/// </summary>
		private UnitCollection _units;

		/// <summary>
		/// Floating frames that are pending but not yet placed. ComposeBody removes each frame as
		/// it places it and leaves the rest here for the next area.
		/// </summary>
		private FrameCollection _frames;

		/// <summary>
		/// The first area composed for this text. GetDestination reads its position, and Reset
		/// clears it.
		/// </summary>
		private TextComposition _firstBody;

		#endregion Instance fields

		#region Static properties

		public static Style DefaultStyle
		{
			get { return _defaultStyle; }
		}

		#endregion Static properties

		#region Constructor

		/// <summary>
		/// Caption, line numbering, first letter and pattern start null. Units are not built until
		/// measurement.
		/// </summary>
		public Text(Report report) : base(report)
		{
			_style = _defaultStyle;
			_heading = TextHeading.Normal;
			_alignment = new TextAlignment();
			_indents = new Indents();
			_tabs = new Tabs();
			_atoms = new AtomCollection();
			_frames = new FrameCollection();
			_marker = new Marker();
		}

		#endregion Constructor

		#region IText members

		public override ElementType Type
		{
			get { return ElementType.Text; }
		}

		public Style Style
		{
			get { return _style; }

			// Null is rejected because the Add methods fall back to this style whenever a caller
			// passes none.
			set
			{
				if (value == null)
					throw new ArgumentNullException();
  					
				_style = value;
			}
		}

		public TextHeading Heading
		{
			get { return _heading; }
			set { _heading = value; }
		}

		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}

		public TextAlignment Alignment
		{
			get { return _alignment; }

			// Null is rejected because Align reads both the horizontal and the vertical part of
			// this object.
			set
			{
				if (value == null)
					throw new ArgumentNullException();

				_alignment = value;
			}
		}

		/// <summary>
		/// Extra vertical space that ComposeBody adds after lines and that Align counts when it
		/// positions targets.
		/// </summary>
		public float Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}

		public Indents Indents
		{
			get { return _indents; }

			// Null is rejected because ComposeBody and Align read the left, right and first
			// indents on every layout pass.
			set
			{
				if (value == null)
					throw new ArgumentNullException();
  					
				_indents = value;
			}
		}

		public Tabs Tabs
		{
			get { return _tabs; }

			// ComposeBody asks this object for the next stop whenever it places a tab separator,
			// so the value must not be null.
			set
			{
				if (value == null)
					throw new ArgumentNullException();
  					
				_tabs = value;
			}
		}

		/// <summary>
		/// When set, Measure derives FirstLineNumber and LastLineNumber from it at the end of each
		/// measurement.
		/// </summary>
		public LineNumbering LineNumbering
		{
			get { return _lineNumbering; }
			set { _lineNumbering = value; }
		}

		public int FirstLineNumber
		{
			get { return _firstLineNumber; }
			set { _firstLineNumber = value; }
		}

		public int LastLineNumber
		{
			get { return _lastLineNumber; }
			set { _lastLineNumber = value; }
		}

		/// <summary>
		/// When set, ComposeUnits turns the first character atom into a frame drawn in the
		/// first-letter style.
		/// </summary>
		public FirstLetter FirstLetter
		{
			get { return _firstLetter; }
			set { _firstLetter = value; }
		}

		/// <summary>
		/// Read by Measure. A solid text is not split across areas unless it already follows a
		/// break.
		/// </summary>
		public bool KeepSolid
		{
			get { return _keepSolid; }
			set { _keepSolid = value; }
		}

		/// <summary>
		/// Read-only here; the value changes only through ApplyPattern.
		/// </summary>
		public Pattern Pattern
		{
			get { return _pattern; }
		}

		/// <summary>
		/// The live collection is returned, so callers can edit atoms directly. Clear also resets
		/// the measurement state, but direct edits do not.
		/// </summary>
		public AtomCollection Atoms
		{
			get { return _atoms; }
		}

		/// <summary>
		/// Parsing is delegated to TextAlignment.Parse, and its result is stored directly.
		/// </summary>
		public void SetAlignment(string value)
		{
			_alignment = TextAlignment.Parse(value);
		}

		/// <summary>
		/// The break is stored as a carriage return, which ComposeUnits turns into an end-of-line
		/// separator that forces a new line.
		/// </summary>
		public void AddLineBreak()
		{
			_atoms.Add(new Atoms.Char('\r', _style, null));
		}

		public void AddContent(char ch)
		{
			AddContent(ch, _style, null);
		}

		public void AddContent(char ch, Style style)
		{
			AddContent(ch, style, null);
		}

		public void AddContent(char ch, Hyperlink hyperlink)
		{
			AddContent(ch, _style, hyperlink);
		}

		/// <summary>
		/// A null style falls back to the text's current style, while a null hyperlink stays null.
		/// Each atom holds exactly one character.
		/// </summary>
		public void AddContent(char ch, Style style, Hyperlink hyperlink)
		{
			if (style == null)
				style = _style;

			_atoms.Add(new Atoms.Char(ch, style, hyperlink));
		}

		/// <summary>
		/// Each char[] overload builds a string and goes through the string path, so it gets the
		/// same line-break handling.
		/// </summary>
		public void AddContent(char[] text)
		{
			AddContent(new string(text), _style, null);
		}

		public void AddContent(char[] text, Style style)
		{
			AddContent(new string(text), style, null);
		}

		public void AddContent(char[] text, Hyperlink hyperlink)
		{
			AddContent(new string(text), _style, hyperlink);
		}

		public void AddContent(char[] text, Style style, Hyperlink hyperlink)
		{
			AddContent(new string(text), style, hyperlink);
		}

		public void AddContent(string text)
		{
			AddContent(text, _style, null);
		}

		public void AddContent(string text, Style style)
		{
			AddContent(text, style, null);
		}

		public void AddContent(string text, Hyperlink hyperlink)
		{
			AddContent(text, _style, hyperlink);
		}

		public void AddContent(string text, Style style, Hyperlink hyperlink)
		{
			// A null text is rejected, and an empty string adds nothing. CR LF pairs are collapsed
			// so that one break yields one end-of-line separator, and "a\r\nb" becomes three
			// atoms. A lone LF is kept and still ends the line when units are composed.
			if (text == null)
				throw new ArgumentNullException("text");

			if (style == null)
				style = _style;

			// Replace "CR LF" with "CR".

			text = text.Replace("\r\n", "\r");

			// Parse text.

			foreach (char ch in text)
				_atoms.Add(new Atoms.Char(ch, style, hyperlink));
		}

		/// <summary>
		/// The image overloads default to bottom alignment, no indents, no hyperlink and the
		/// image's own size.
		/// </summary>
		public void AddContent(Obmevel.Graphics.Image image)
		{
			AddContent(image, null, null, ImageAlignment.Bottom, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Graphics.Size size)
		{
			AddContent(image, size, null, ImageAlignment.Bottom, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Report.Indents indents)
		{
			AddContent(image, null, indents, ImageAlignment.Bottom, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, ImageAlignment alignment)
		{
			AddContent(image, null, null, alignment, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Report.Indents indents, ImageAlignment alignment)
		{
			AddContent(image, null, indents, alignment, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Graphics.Size size, ImageAlignment alignment)
		{
			AddContent(image, size, null, alignment, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Graphics.Size size, Obmevel.Report.Indents indents, ImageAlignment alignment)
		{
			AddContent(image, size, indents, alignment, null);
		}

		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Graphics.Size size, ImageAlignment alignment, Hyperlink hyperlink)
		{
			AddContent(image, size, null, alignment, hyperlink);
		}

		/// <summary>
		/// Every shorter image overload passes through this one.
		/// </summary>
		public void AddContent(Obmevel.Graphics.Image image, Obmevel.Graphics.Size size, Obmevel.Report.Indents indents, ImageAlignment alignment, Hyperlink hyperlink)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			// Without an explicit size, the image's pixel width and height are converted to
			// points.
			if (size == null)
				size = new Obmevel.Graphics.Size(Obmevel.Utils.Converter.PixelsToPoints(image.Width), Obmevel.Utils.Converter.PixelsToPoints(image.Height));

			if (indents == null)
				indents = new Obmevel.Report.Indents();

			// Left- and right-aligned images later become floating frames that text flows around.
			// Other alignments stay inline within a line.
			_atoms.Add(new Obmevel.Report.Text.Atoms.Image(image, size, indents, alignment, hyperlink));
		}

		public void AddRichContent(char[] text)
		{
			AddRichContent(new string(text), false);
		}

		public void AddRichContent(string text)
		{
			AddRichContent(text, false);
		}

		public void AddRichContent(char[] text, bool normalize)
		{
			AddRichContent(new string(text), normalize);
		}

		/// <summary>
		/// Parsing is left to the shared HTML reader, which receives this text as its target. The
		/// normalize flag is passed through unchanged.
		/// </summary>
		public void AddRichContent(string text, bool normalize)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			_htmlReader.Read(this, text, normalize);
		}

		public void AddMergeCode(string name)
		{
			AddMergeCode(name, _style, null);
		}

		public void AddMergeCode(string name, Style style)
		{
			AddMergeCode(name, style, null);
		}

		public void AddMergeCode(string name, Hyperlink hyperlink)
		{
			AddMergeCode(name, _style, hyperlink);
		}

		/// <summary>
		/// Only the name is stored. The text it stands for is asked of the report callback each
		/// time units are composed. With no callback, or when the callback returns null, the merge
		/// code contributes no characters.
		/// </summary>
		public void AddMergeCode(string name, Style style, Hyperlink hyperlink)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (style == null)
				style = _style;

			_atoms.Add(new MergeCode(name, style, hyperlink));
		}

		public void AddDateTime(string format)
		{
			AddDateTime(format, _style, null);
		}

		public void AddDateTime(string format, Style style)
		{
			AddDateTime(format, style, null);
		}

		public void AddDateTime(string format, Hyperlink hyperlink)
		{
			AddDateTime(format, _style, hyperlink);
		}

		/// <summary>
		/// The current time is formatted with this string each time units are composed, so each
		/// layout pass shows the time of that pass.
		/// </summary>
		public void AddDateTime(string format, Style style, Hyperlink hyperlink)
		{
			if (style == null)
				style = _style;

			_atoms.Add(new Atoms.DateTime(format, style, hyperlink));
		}

		public void AddPageNumber(PageNumberFormat format)
		{
			AddPageNumber(format, _style, null);
		}

		public void AddPageNumber(PageNumberFormat format, Style style)
		{
			AddPageNumber(format, style, null);
		}

		public void AddPageNumber(PageNumberFormat format, Hyperlink hyperlink)
		{
			AddPageNumber(format, _style, hyperlink);
		}

		/// <summary>
		/// The number is formatted from the page of the composition that ComposeUnits receives.
		/// ComposeUnits runs when measurement starts, or earlier when GetBounds builds the units.
		/// </summary>
		public void AddPageNumber(PageNumberFormat format, Style style, Hyperlink hyperlink)
		{
			if (style == null)
				style = _style;

			_atoms.Add(new PageNumber(format, style, hyperlink));
		}

		public void AddLeader(LeaderFormat format)
		{
			AddLeader(format, _style, null);
		}

		public void AddLeader(LeaderFormat format, Style style)
		{
			AddLeader(format, style, null);
		}

		public void AddLeader(LeaderFormat format, Hyperlink hyperlink)
		{
			AddLeader(format, _style, hyperlink);
		}

		/// <summary>
		/// The leader becomes one repeated character, which ComposeBody stretches to fill the
		/// remaining width of its line.
		/// </summary>
		public void AddLeader(LeaderFormat format, Style style, Hyperlink hyperlink)
		{
			if (style == null)
				style = _style;

			_atoms.Add(new Atoms.Leader(format, style, hyperlink));
		}

		public void AddTarget(string name)
		{
			AddTarget(name, null);
		}

		/// <summary>
		/// The target is stored as an atom and is also registered with the report under its name.
		/// Align fills in its page and vertical position once the line holding it is placed.
		/// </summary>
		public void AddTarget(string name, string caption)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			Obmevel.Report.Targets.Target target = new Obmevel.Report.Targets.Target(name, caption);

			_atoms.Add(new Atoms.Target(target));
			_report.AddTarget(name, target);
		}

		/// <summary>
		/// If measurement has already finished, Reset drops the units, pending frames, first area
		/// and marker, so the next Measure composes from the start. In any other state only the
		/// atoms are removed.
		/// </summary>
		public void Clear()
		{
			_atoms.Clear();

			if (_state == MeasureState.End)
				Reset();
		}

		/// <summary>
		/// Passing null clears the stored pattern and leaves the current settings as they are. A
		/// non-null pattern is stored first and then applied to this text.
		/// </summary>
		public void ApplyPattern(Pattern pattern)
		{
			_pattern = pattern;

			if (_pattern != null)
				_pattern.Apply(this);
		}

		/// <summary>
		/// Points at the top of the first composed area, at horizontal position zero, on that
		/// area's page. _firstBody is set only when Measure adds an area and is cleared by Reset,
		/// so call this after measuring.
		/// </summary>
		public Destination GetDestination()
		{
			Obmevel.Graphics.Point point = _firstBody.ClientToView(0, 0);

			return new Destination(_firstBody.Page, 0, point.Y + _firstBody.Scene.Top);
		}

		#endregion IText members

		#region Composition methods

		/// <summary>
		/// Returns two widths for this text, both including spacings. For auto width, the first is
		/// the widest single unit on any line, which is the narrowest possible layout. The second
		/// is the widest line laid out without wrapping, capped at the scene width. Units built
		/// here are cached in _units and reused by Measure.
		/// </summary>
		public override Bounds GetBounds(Composition composition, Obmevel.Graphics.IGraphics graphics)
		{
			float width = 0;
			float height = 0;
			float offset = _spacings.Left + _spacings.Right;

			WidthType type = _width.Type;

			if (type == WidthType.Fixed)
			{
				FixedWidth fixedWidth = (FixedWidth)_width;

				// A fixed width gives the same value for both bounds.
				width = fixedWidth.Value;
				height = width;
			}
			else if (type == WidthType.Relative)
			{
				RelativeWidth relativeWidth = (RelativeWidth)_width;

				// A relative width is a percentage of the scene width after spacings: 50 in a
				// 500-wide scene with 20 of spacings gives 240.
				height = composition.Scene.Width - offset;
				height *= relativeWidth.Value / 100;

				if (relativeWidth.Constraint != null)
				{
					width = relativeWidth.Constraint.Apply(width);
					height = relativeWidth.Constraint.Apply(height);
				}
			}
			else if (type == WidthType.Max)
			{
				height = composition.Scene.Width - offset;
			}
			else if (type == WidthType.Auto)
			{
				// Build units if they do not exist.

				if (_units == null)
					_units = ComposeUnits(this, composition, graphics);

				// Compute minimal width from the width of single words and separators.
				// Compute maximal width from the width of units and fixed objects.

				float minWidth = 0;
				float maxWidth = 0;

				// Each end-of-line separator closes a line: that line's widest unit and summed
				// width are compared with the running results, and the counters restart. Units 30,
				// 5 and 40 wide followed by an end of line give 40 and 75.
				foreach (Unit unit in _units)
				{
					if (unit.Type == UnitType.Separator && ((ISeparator)unit).Type == SeparatorType.EOL)
					{
						if (width < minWidth)
							width = minWidth;

						if (height < maxWidth)
							height = maxWidth;

						minWidth = 0;
						maxWidth = 0;
					}
					else
					{
						float unitWidth = unit.Width;

						if (minWidth < unitWidth)
							minWidth = unitWidth;

						maxWidth += unitWidth;
					}
				}

				// The last line has no closing separator, so it is folded in after the loop.
				if (width < minWidth)
					width = minWidth;

				if (height < maxWidth)
					height = maxWidth;

				// Paddings and half of each border pen width join the offset, so the cap below
				// leaves room for them inside the scene.
				offset += _paddings.Left + _paddings.Right;

				if (_borders.Left.Pen != null)
					offset += _borders.Left.Pen.Width / 2;

				if (_borders.Right.Pen != null)
					offset += _borders.Right.Pen.Width / 2;

				// The unwrapped width never exceeds the space the scene offers after that offset.
				if (height > composition.Scene.Width - offset)
					height = composition.Scene.Width - offset;
			}

			// Both results are rounded up to whole units.
			return new Bounds((float)System.Math.Ceiling(width + offset), (float)System.Math.Ceiling(height + offset));
		}

		/// <summary>
		/// Places as much of the text as fits into the composition and reports whether the caller
		/// must move to a new area. The width and height of the area are computed first. The state
		/// machine in _state then moves from Start or FreshBreak through CheckOffset and Create to
		/// Layout (normal mode with auto height) or Flush (every other case). It returns
		/// BreakBefore or ContentBreak whenever the text must continue elsewhere. At End it
		/// computes line numbers, drops the units and returns Ok.
		/// </summary>
		public override MeasureResult Measure(Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
		{
			// Get View params.

			TextComposition body = null;

			// Calculate actual text's width.

			float width = 0;
			WidthType widthType = _width.Type;

			if (widthType == WidthType.Fixed)
			{
				FixedWidth fixedWidth = (FixedWidth)_width;
				width = fixedWidth.Value;
			}
			else if (widthType == WidthType.Relative)
			{
				RelativeWidth relativeWidth = (RelativeWidth)_width;
				
				width = composition.Scene.Width - _spacings.Left - _spacings.Right;
				width *= relativeWidth.Value / 100;
				
				if (relativeWidth.Constraint != null)
					width = relativeWidth.Constraint.Apply(width);
			}
			else if (widthType == WidthType.Max)
			{
				width = composition.Scene.Width - _spacings.Left - _spacings.Right;
			}
			else if (widthType == WidthType.Auto)
			{
				// For auto width, the bounds from GetBounds are fitted to the scene width. The
				// spacings are then removed again, because GetBounds included them.
				width = GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
			}
			
			// A scene narrower than the spacings would give a negative width, which is clamped to
			// zero.
			if (width < 0)
				width = 0;

			// Calculate actual text's height.

			float height = 65535; // Initial maximal height.
			HeightType heightType = _height.Type;

			if (heightType == HeightType.Fixed)
			{
				FixedHeight fixedHeight = (FixedHeight)_height;
				height = fixedHeight.Value;
			}
			else if (heightType == HeightType.Relative)
			{
				RelativeHeight relativeHeight = (RelativeHeight)_height;
				// A relative height is a percentage of the height still free in the composition,
				// after the vertical spacings.
				height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
				height *= relativeHeight.Value / 100;

				if (relativeHeight.Constraint != null)
					height = relativeHeight.Constraint.Apply(height);
			}
			else if (heightType == HeightType.Max)
			{
				height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
			}
			else if (heightType == HeightType.Auto)
			{
				// In master flush mode an auto height keeps the large initial value, so the area
				// is not limited by the composition's residual height.
				if (mode != MeasureMode.MasterFlush)
					height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
			}

			if (height < 0)
				height = 0;

			// Measure text.

			while (true)
			{
				// Each case sets the next state and then either continues the loop or returns.
				// Only End leaves the loop, through Finish.
				switch (_state)
				{
					case MeasureState.End:
						goto Finish;

					case MeasureState.Start:

						// Start begins a new measurement, so this area is not a continuation after
						// a break.
						_freshBreak = false;

						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;

							case MeasureMode.Flush:
								// In flush mode a composition with no residual height ends the
								// text without producing an area.
								_state = composition.ResidualHeight > 0 ? MeasureState.Create : MeasureState.End;
								break;

							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}

						if (_state == MeasureState.End) // If there is no space then finish the procedure.
							continue;

						if (_units != null) // Units just may exist after composition in other direction.
							continue;

						// Compose units.

						_units = ComposeUnits(this, composition, graphics);
						continue;

					case MeasureState.FreshBreak:

						// FreshBreak follows a break returned by this text. The flag tells Layout
						// to accept partial content here rather than ask for yet another area.
						// Units are not composed again, so the continuation keeps the units and
						// marker from before the break.
						_freshBreak = true;

						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;

							case MeasureMode.Flush:
								_state = composition.ResidualHeight > 0 ? MeasureState.Create : MeasureState.End;
								break;

							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}

						continue;

					case MeasureState.CheckOffset:

						// The area must hold the vertical spacings, plus the whole height when
						// that height is not auto. Spacings 5 and 5 with a fixed height of 100
						// need 110, so a residual of 90 returns BreakBefore with the marker
						// unchanged.
						float offset = _spacings.Top + _spacings.Bottom;

						if (_height.Type != HeightType.Auto)
							offset += height;

						if (composition.ResidualHeight < offset)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}

						_state = MeasureState.Create;
						continue;

					case MeasureState.Create:

						// Each pass creates a new area. Earlier areas of the same text stay in
						// their compositions.
						body = new TextComposition(this);
  						
						// Set up context.

						body.Parent = composition;
						body.Left = composition.Scene.Left;
						body.Top = composition.Scene.Top;
						body.Width = width;
						body.Height = height;

						body.Spacings = _spacings;
						body.Borders = _borders;
						body.Paddings = _paddings;
						body.Background = _background;

						body.FirstLineIndex = _marker.LineIndex;

						// Outside a panel, the area starts below the content already placed in the
						// composition. Inside a panel, its position and rotation come from the
						// panel's attached properties, with 0 as the default.
						if (_panel == null)
						{
							body.Left += _spacings.Left;
							body.Top += composition.ActiveHeight + _spacings.Top;
						}
						else
						{
							// Handle panel attached properties like offsets.

							PropertyCollection properties = _panel.AttachedProperties[this];

							body.Left += properties.GetValue("Left", 0f);
							body.Top += properties.GetValue("Top", 0f);
							body.RotationAngle = properties.GetValue("Angle", 0f);
						}

						body.ResetScene();

						// Only normal mode with auto height can break the text. Fixed or relative
						// heights and both flush modes compose in flush mode into the computed
						// height.
						if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
						{
							_state = MeasureState.Layout;
							continue;
						}

						_state = MeasureState.Flush;
						continue;

					case MeasureState.Layout:

						bool localFreshBreak = false;
						// Layout works on a copy of the marker, so a BreakBefore return leaves
						// _marker at the unit where this area began.
						Marker localMarker = new Marker(_marker.UnitIndex, _marker.LineIndex);

						// A solid text must fit in one area. A content break before any fresh
						// break turns into BreakBefore, so the whole text moves on. After a fresh
						// break, the partial result is kept and reported as ContentBreak.
						if (_keepSolid)
						{
							MeasureResult result = ComposeBody(body, graphics, _units, _frames, _indents, _tabs, _interval, localMarker, false);

							if (result == MeasureResult.BreakBefore)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}
							else if (result == MeasureResult.ContentBreak)
							{
								if (!_freshBreak)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}

								localFreshBreak = true;
							}
						}
						else
						{
							MeasureResult result = ComposeBody(body, graphics, _units, _frames, _indents, _tabs, _interval, localMarker, false);

							// A break right after a fresh break means not even the first line or
							// frame fits a new area. Composing again in flush mode forces content
							// into the area so the text still advances.
							if (result != MeasureResult.Ok)
							{
								// Current area can not contain more than one "fresh" line of composition.

								if (_freshBreak && result == MeasureResult.BreakBefore)
								{
									body.Lines.Clear(); // -> to avoid dublicating floating areas.

									ComposeBody(body, graphics, _units, _frames, _indents, _tabs, _interval, localMarker, true);
								}
								else if (result == MeasureResult.BreakBefore)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
								else
								{
									// ContentBreak keeps what was placed and continues in the next
									// area.
									localFreshBreak = true;
								}
							}
						}

						// Add area to composition.

						composition.Content.Add(body);

						if (_firstBody == null)
							_firstBody = body;

						// Save composition state.

						body.FirstLineIndex = localMarker.LineIndex;
						// The marker's line index counts lines across all areas of this text and
						// feeds the line numbering at Finish.
						localMarker.LineIndex += body.Lines.Count;

						// The auto-height area is shrunk to the height its lines used.
						if (body.ResidualHeight > 0)
							body.Height -= body.ResidualHeight;

						body.ResetScene();
						
						// isFirst means this area begins at the first unit, so the first-line
						// indent applies. isLast means every unit is consumed, so the final line
						// is not justified.
						bool isFirst = _marker.UnitIndex == 0;
						bool isLast = localMarker.UnitIndex == _units.Count;

						Align(body, _indents, _interval, _alignment, isFirst, isLast);

						// Outside a panel, the composition advances by the area height plus the
						// vertical spacings. Panel children do not move the composition's flow.
						if (_panel == null)
							composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;

						if (_report.FileBuffer != null)
							body.Attach(_report.FileBuffer);

						// The marker is committed only after the area has been added.
						_marker = localMarker;

						if (localFreshBreak)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.ContentBreak;
						}

						_state = MeasureState.End;
						continue;

					case MeasureState.Flush:

						// The text is finished in this single pass, whatever ComposeBody reports,
						// and the state then moves to End.
						Marker flushMarker = new Marker(_marker.UnitIndex, _marker.LineIndex);

						ComposeBody(body, graphics, _units, _frames, _indents, _tabs, _interval, flushMarker, true);

						// Add area to composition.

						composition.Content.Add(body);

						if (_firstBody == null)
							_firstBody = body;

						// Save composition state.

						body.FirstLineIndex = flushMarker.LineIndex;
						flushMarker.LineIndex += body.Lines.Count;

						// Only an auto-height area is shrunk here, so fixed and relative heights
						// keep their size.
						if (_height.Type == HeightType.Auto && body.ResidualHeight > 0)
							body.Height -= body.ResidualHeight;

						body.ResetScene();

						bool flushFirst = _marker.UnitIndex == 0;
						bool flushLast = flushMarker.UnitIndex == _units.Count;

						Align(body, _indents, _interval, _alignment, flushFirst, flushLast);

						if (_panel == null)
							composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;

						_marker = flushMarker;

						if (_report.FileBuffer != null)
							body.Attach(_report.FileBuffer);

						_state = MeasureState.End;
						continue;
				}
			}

Finish:

			// Compute line numbering.

			if (_lineNumbering != null)
			{
				_firstLineNumber = _lineNumbering.First;
				// Line numbers run from the numbering's first value over every line composed: a
				// first value of 1 with 12 lines gives 1 to 12.
				_lastLineNumber = _firstLineNumber + _marker.LineIndex - 1;
			}

			// Free Units for further using.

			_units = null;

			return MeasureResult.Ok;
		}

		/// <summary>
		/// Converts the atom list into measured units for layout. Merge codes, dates, page numbers,
		/// leaders and plain characters first become a character array plus a style and hyperlink.
		/// The shared block after the switch turns those into words, separators and leader blocks.
		/// Targets, images and a first-letter frame become units directly. The open word is always
		/// the last unit in the list, because adding any other unit clears it.
		/// </summary>
		private static UnitCollection ComposeUnits(Text text, Composition composition, Obmevel.Graphics.IGraphics graphics)
		{
			UnitCollection units = new UnitCollection();

			char[] chars = null;
			Style textStyle = _defaultStyle;
			Hyperlink textHyperlink = null;

			Style wordStyle = null;
			Style capsStyle = null;
			Style smallCapsStyle = null;

			Hyperlink wordHyperlink = null;

			float ascent = 0;
			float descent = 0;
			float height = 0;

			Word word = null;
			MixedWord mixedWord = null;
			MixedWord.Brick brick = null;

			// Only the very first atom can become a first-letter frame, because the flag is
			// cleared at the end of the first iteration.
			bool atomFirst = true;

			foreach (Atom atom in text.Atoms)
			{
				switch (atom.Type)
				{
					case AtomType.MergeCode:

						MergeCode mergeCode = ((MergeCode)atom);

						if (text.Report.Callback != null)
						{
							string mergedText = text.Report.Callback.OnMergeCode(mergeCode.Name);

							// Merged text gets the same CR LF collapsing as AddContent. A null
							// answer leaves chars empty, so only the style and hyperlink are
							// recorded.
							if (mergedText != null)
							{
								// Replace "CR LF" with "CR".

								mergedText = mergedText.Replace("\r\n", "\r");

								chars = mergedText.ToCharArray();
							}
						}

						textStyle = mergeCode.Style;
						textHyperlink = mergeCode.Hyperlink;
						break;
					
					case AtomType.DateTime:

						Atoms.DateTime dateTime = (Atoms.DateTime)atom;

						// Formatted from the current local time each time units are composed.
						chars = System.DateTime.Now.ToString(dateTime.Format).ToCharArray();

						textStyle = dateTime.Style;
						textHyperlink = dateTime.Hyperlink;
						break;

					case AtomType.PageNumber:

						PageNumber pageNumber = (PageNumber)atom;
						
						// The page is the one of the composition being filled when the units are
						// built.
						chars = composition.Page.FormattedNumber(pageNumber.Format, null).ToCharArray();

						textStyle = pageNumber.Style;
						textHyperlink = pageNumber.Hyperlink;
						break;

					case AtomType.Leader:

						Atoms.Leader leader = (Atoms.Leader)atom;

						chars = new char[1];
						
						// Any other format leaves the single character at the default char value.
						switch (leader.Format)
						{
							case LeaderFormat.Dots:   chars[0] = '.'; break;
							case LeaderFormat.Dashes: chars[0] = '-'; break;
							case LeaderFormat.Lines:  chars[0] = '_'; break;
							case LeaderFormat.Spaces: chars[0] = ' '; break;
						}

						textStyle = leader.Style;
						textHyperlink = leader.Hyperlink;
						break;
				
					case AtomType.Target:

						Atoms.Target target = (Atoms.Target)atom;

						// A target occupies no text. It also ends the current word, so characters
						// after it start a new unit.
						units.Add(new Blocks.Target(target.Value.Destination));

						wordStyle = null;
						wordHyperlink = null;
						
						word = null;
						break;

					case AtomType.Char:

						Atoms.Char ch = (Atoms.Char)atom;

						// A first letter turns the first character into a frame measured in the
						// first-letter style, with its indents added on each side. That character
						// is then not added to any word.
						if (atomFirst)
						{
							FirstLetter firstLetter = text.FirstLetter;

							if (firstLetter != null)
							{
								graphics.Font = firstLetter.Style.Font;

								Blocks.CharFrame charFrame = new Blocks.CharFrame(firstLetter.Style, ch.Hyperlink, ch.Value, firstLetter.Indents);
								
								charFrame.Width = graphics.CharWidth(charFrame.Value) + firstLetter.Indents.Left + firstLetter.Indents.Right;
								charFrame.Height = graphics.FontMetrics.Height + firstLetter.Indents.Top + firstLetter.Indents.Bottom;

								units.Add(charFrame);

								wordStyle = null;
								wordHyperlink = null;
								word = null;

								break;
							}
						}

						chars = new char[] {ch.Value};
						textStyle = ch.Style;
						textHyperlink = ch.Hyperlink;
						break;
				
					case AtomType.Image:

						Atoms.Image image = (Atoms.Image)atom;

						// Left and right images become frames that ComposeBody floats at the side.
						// Other alignments become inline images whose vertical place AdjustLine
						// sets. Both kinds reserve the image size plus the indents on each side.
						if (image.Alignment == ImageAlignment.Left || image.Alignment == ImageAlignment.Right)
						{
							// Create frame.

							ImageFrame imageFrame;

							if (image.Alignment == ImageAlignment.Left)
								imageFrame = new ImageFrame(image.Hyperlink, image.Value, image.Indents, FrameAlignment.Left);
							else
								imageFrame = new ImageFrame(image.Hyperlink, image.Value, image.Indents, FrameAlignment.Right);

							imageFrame.Width = image.Size.Width   + image.Indents.Left + image.Indents.Right;
							imageFrame.Height = image.Size.Height + image.Indents.Top  + image.Indents.Bottom;

							units.Add(imageFrame);
						}
						else
						{
							// Create image.

							Blocks.Image ti = new Blocks.Image(image.Hyperlink, image.Value, image.Indents, image.Alignment);

							ti.Width = image.Size.Width   + image.Indents.Left + image.Indents.Right;
							ti.Height = image.Size.Height + image.Indents.Top  + image.Indents.Bottom;

							units.Add(ti);
						}

						wordStyle = null;
						wordHyperlink = null;
						
						word = null;
						break;
				}

				// The shared path for every atom that produced characters.
				if (chars != null)
				{
					bool newWordStyle = false;

					// A style change loads the font, char spacing and metrics into graphics.
					// Ascent, descent and height then stay valid for later atoms of the same
					// style.
					if (wordStyle != textStyle)
					{
						wordStyle = textStyle;
						newWordStyle = true; 

						graphics.Font = wordStyle.Font;
						graphics.CharSpacing = wordStyle.CharSpacing;
						
						Obmevel.Graphics.FontMetrics fm = graphics.FontMetrics;

						ascent = fm.Ascent;
						descent = fm.Descent;
						height = fm.Height;

						// For subscript and superscript, widths are measured with the font from
						// GetFont while the height stays that of the base font. A subscript's
						// ascent becomes the variant font's height minus the base font's descent.
						if (wordStyle.FontVariant == FontVariant.Subscript || wordStyle.FontVariant == FontVariant.Superscript)
						{
							graphics.Font = wordStyle.GetFont();

							if (wordStyle.FontVariant == FontVariant.Subscript)
								ascent = graphics.FontMetrics.Height - descent;
						}
					}

					bool newWordHyperlink = false;

					if (wordHyperlink != textHyperlink)
					{
						wordHyperlink = textHyperlink;
						newWordHyperlink = true;
					}

					// A leader becomes one block holding its character and that character's width.
					// Its minimum width is three characters, and ComposeBody stretches it further.
					// It also ends the current word.
					if (atom.Type == AtomType.Leader)
					{
						char @char = chars[0];

						float charWidth = graphics.CharWidth(@char);

						Blocks.Leader leaderBlock = new Blocks.Leader(wordStyle, wordHyperlink, @char, charWidth);
						
						leaderBlock.FixedWidth = charWidth * 3;
						leaderBlock.Height = height;
						leaderBlock.Ascent = ascent;

						units.Add(leaderBlock);

						word = null;
					}
					else
					{
						bool newFontStyle = true;

						// Small caps use two derived styles. capsStyle has the base font and
						// covers characters that are already upper case or are not letters.
						// smallCapsStyle has the font from GetFont and covers lower-case letters,
						// which are upper-cased. Both keep the original spacing.
						if (wordStyle.FontVariant == FontVariant.SmallCaps)
						{
							capsStyle = new Style(wordStyle.Font, wordStyle.Brush);

							capsStyle.CharSpacing = wordStyle.CharSpacing;
							capsStyle.WordSpacing = wordStyle.WordSpacing;

							smallCapsStyle = new Style(wordStyle.GetFont(), wordStyle.Brush);

							smallCapsStyle.CharSpacing = wordStyle.CharSpacing;
							smallCapsStyle.WordSpacing = wordStyle.WordSpacing;
							
							wordStyle = capsStyle;
						}

						int length = chars.Length;

						for (int i = 0; i < length; i++)
						{
							char @char = chars[i];

							// The variant is read from textStyle because wordStyle may already be
							// one of the derived small-caps styles.
							if (textStyle.FontVariant == FontVariant.AllCaps)
							{
								@char = char.ToUpper(@char);
							}
							else if (textStyle.FontVariant == FontVariant.SmallCaps)
							{
								// newFontStyle is true while capsStyle is active. Each switch sets
								// newWordStyle, so "Ab" becomes a mixed word with 'A' in capsStyle
								// and 'B' in smallCapsStyle.
								if (char.IsLower(@char))
								{
									@char = char.ToUpper(@char);

									if (newFontStyle)
									{
										wordStyle = smallCapsStyle;
										newWordStyle = true;

										newFontStyle = false;
									}
								}
								else if (!newFontStyle)
								{
									wordStyle = capsStyle;
									newWordStyle = true;

									newFontStyle = true;
								}

								// Metrics are reloaded only when the style actually switched.
								if (newWordStyle)
								{
									graphics.Font = wordStyle.Font;
									graphics.CharSpacing = wordStyle.CharSpacing;
						
									Obmevel.Graphics.FontMetrics fm = graphics.FontMetrics;

									ascent = fm.Ascent;
									descent = fm.Descent;
									height = fm.Height;
								}
							}

							// The width is measured after case conversion, using the font
							// currently set in graphics.
							float charWidth = graphics.CharWidth(@char);
							Blocks.Separator separator = null;

							// Handle separator.

							switch (@char)
							{
								// A space takes the style's word spacing when set, and otherwise
								// the measured width of the space.
								case ' ':

									separator = new Blocks.SpaceSeparator(wordStyle, wordHyperlink);

									if (wordStyle.WordSpacing != 0)
										separator.Width = wordStyle.WordSpacing;
									else
										separator.Width = charWidth;

									break;

								// A tab starts without a width; ComposeBody sets it from the next
								// tab stop.
								case '\t':

									separator = new Blocks.TabSeparator(wordStyle, wordHyperlink);
									break;

								case '\r':
								case '\n':

									// CR and LF both produce an end-of-line separator.
									separator = new Blocks.EOLSeparator(wordStyle, wordHyperlink);
									separator.Width = 10;
									
									break;
							}

							// Every separator ends the current word and clears the change flags,
							// so the next character opens a fresh word in the current style.
							if (separator != null)
							{
								separator.Height = height;
								separator.Ascent = ascent;
								
								units.Add(separator);

								word = null;

								newWordStyle = false;
								newWordHyperlink = false;
								continue;
							}

							// Handle mixed word.

							if (word == null || newWordStyle || newWordHyperlink)
							{
								if (word == null)
								{
									word = new Blocks.Word(wordStyle, wordHyperlink);

									units.Add(word);
								}
								else
								{
									// A plain word is converted once. Its text so far becomes the
									// first brick, and because the open word is always the last
									// unit, the mixed word replaces that last unit.
									if (word.Type == UnitType.Word)
									{
										mixedWord = new Blocks.MixedWord(word.Style, word.Hyperlink, word.Text);

										mixedWord.Width = word.Width;

										mixedWord.Height = word.Height;
										mixedWord.Ascent = word.Ascent;

										brick = new Blocks.MixedWord.Brick(word.Style, word.Hyperlink, word.Text.Clone());

										brick.Width = word.Width;

										brick.Height = word.Height;
										brick.Ascent = word.Ascent;

										mixedWord.Bricks.Add(brick);

										units.RemoveAt(units.Count - 1);
										units.Add(mixedWord);
									}
									else
									{
										mixedWord = (Blocks.MixedWord)word;
									}

									// Later characters go into a new brick with the new style and
									// hyperlink.
									brick = new Blocks.MixedWord.Brick(wordStyle, wordHyperlink);

									brick.Height = height;
									brick.Ascent = ascent;

									mixedWord.Bricks.Add(brick);

									word = mixedWord;
								}

								// A word's height and ascent are the largest of its parts.
								if (word.Ascent < ascent)
									word.Ascent = ascent;

								if (word.Height < height)
									word.Height = height;
							}

							// The character goes into the word and, for a mixed word, also into
							// its current brick, so the word's width stays the sum of its brick
							// widths.
							word.Width += charWidth;
							word.Text.Add(@char);

							if (word.Type == UnitType.MixedWord)
							{
								brick.Width += charWidth;
								brick.Text.Add(@char);
							}

							newWordStyle = false;
							newWordHyperlink = false;
						}
					}

					// Cleared so that an atom producing no characters does not emit the previous
					// ones again.
					chars = null;
				}

				atomFirst = false;
			}

			return units;
		}
    
		/// <summary>
		/// Fills the body with lines starting at marker.UnitIndex, breaking on width, tabs and
		/// end-of-line separators, and places floating frames at the left and right. Words too wide
		/// for a line are split inside units, so the list can grow. Returns Ok once all units and
		/// pending frames are placed, BreakBefore when nothing could be placed in the body, or
		/// ContentBreak when only part was placed. marker.UnitIndex advances as lines close, so
		/// after a break it marks where the next area resumes. With flush true, the residual-height
		/// checks for lines and trailing frames are skipped.
		/// </summary>
		private static MeasureResult ComposeBody(
		TextComposition body, Obmevel.Graphics.IGraphics graphics, UnitCollection units, FrameCollection frames, 
		Indents indents, Tabs tabs, float interval, Marker marker, bool flush)
		{
			// Apply left and right indents.

			float actualWidth = body.Scene.Width - indents.Left - indents.Right;

			// Create initial line.

			Blocks.Line line = new Blocks.Line();
			// Inline images of the current line, collected for AdjustLine, which empties the
			// collection when the line closes.
			ImageCollection images = new ImageCollection();
			// Frames met in the middle of a line wait here until that line closes, then join the
			// pending list in frames.
			FrameCollection freeFrames = new FrameCollection();

			// currentCount counts the units on the current line. activeCount is the position of
			// the last unit that counts toward ActiveWidth, so trailing spaces are left out of
			// alignment. Units a, space, b, space give activeCount 2 and ActiveCount 3.
			int currentCount = 0;
			int activeCount = 0;

			// localFirst stays true only when starting from unit 0 and only until the first unit
			// is handled. localFirstFrame stays true until a line or frame is placed, and it
			// decides between BreakBefore and ContentBreak.
			bool localFirst = true;
			bool localFirstFrame = true;

			// Handle indent.

			if (marker.UnitIndex == 0)
			{
				// The first-line indent applies only when this body starts the text.
				line.Width += indents.First;
			}
			else
			{
				localFirst = false;
			}

			line.ActiveWidth = line.Width;

			// Handle the first frame.

			float leftBase = 0;
			// leftBase and rightBase are the bottoms of the frames stacked on each side, measured
			// from the body top.
			float rightBase = 0;

			// A frame left over from the previous area is placed at the top of this one if it fits
			// or when flushing.
			if (frames.Count != 0)
			{
				Blocks.Frame frame = frames[0];

				if (flush || frame.Height <= body.ResidualHeight)
				{
					// Check alignment.

					if (frame.Alignment == FrameAlignment.Left)
					{
						frame.Y = leftBase;
						leftBase += frame.Height;
					}
					else
					{
						frame.Y = rightBase;
						rightBase += frame.Height;
					}

					body.Frames.Add(frame);
					localFirstFrame = false;

					frames.RemoveAt(0);

					line.Width += frame.Width;
					line.ActiveWidth = line.Width;
				}
			}

			int unitIndex = marker.UnitIndex;
			int unitCount = units.Count;

			while (unitIndex < unitCount)
			{
				// Get unit.

				Blocks.Unit unit = units[unitIndex];
				unit.Reset();

				// Handle units.

				if (unit.Type == UnitType.Target)
				{
					// Targets take no width. They attach to whichever line is open when they
					// appear.
					line.Targets.Add((Blocks.Target)unit);
					unitIndex++;

					// Continue with current line.
				}
				else if (unit.Type == UnitType.Frame)
				{
					Blocks.Frame frame = (Blocks.Frame)unit;

					if (localFirst) // Frame may takes place anywhere in the text (but in the first position only).
					{
						// A leading frame must fit the remaining height of the body, or the whole
						// area is refused.
						if (body.ResidualHeight < frame.Height)
							return MeasureResult.BreakBefore;

						// Handle indent.

						if (marker.UnitIndex == 0)
							line.Width -= indents.First;

						// Increase line width on the frame width.
						
						line.Width += frame.Width;
						// The frame takes the place of the first-line indent, and the line starts
						// after the frame's width.
						line.ActiveWidth = line.Width;

						// Set up new frame.

						if (frame.Alignment == FrameAlignment.Left)
							leftBase += frame.Height;
						else
							rightBase += frame.Height;

						body.Frames.Add(frame);
						localFirstFrame = false;

						// localFirst implies the body started at unit 0, so this marks the frame
						// unit as consumed.
						marker.UnitIndex = 1;
					}
					else
					{
						// A frame after the first unit waits until the current line closes.
						freeFrames.Add(frame);
					}

					localFirst = false;
					unitIndex++;
				}
				else
				{
					// Ordinary unit.

					localFirst = false;

					// Update width.

					line.Width += unit.Width;

					// Separators never cause a width break and may run past the edge; only other
					// units are checked.
					if (unit.Type != UnitType.Separator)
					{
						if (line.Width > actualWidth)
						{
							line.Width -= unit.Width;

							bool split = false;

							// A word is split when it is the first unit on the line or is wider
							// than the whole line. Otherwise the line simply breaks before it.
							if (currentCount == 0 || unit.Width > actualWidth)
							{
								if (unit.Type == UnitType.Word || unit.Type == UnitType.MixedWord)
								{
									// Split the word that does not fit into the line.

									Blocks.Word word = (Blocks.Word)unit;
									Blocks.Word wordStart;
									Blocks.Word wordEnd;

									if (unit.Type == UnitType.Word)
									{
										wordStart = new Blocks.Word(word.Style, word.Hyperlink);
										wordEnd = new Blocks.Word(word.Style, word.Hyperlink);

										// On an empty line, the last argument forces at least one
										// character into the first part, so the loop always
										// advances.
										SplitWord(graphics, word, wordStart, wordEnd, actualWidth - line.Width, currentCount == 0);
									}
									else
									{
										wordStart = new Blocks.MixedWord(word.Style, word.Hyperlink);
										wordEnd = new Blocks.MixedWord(word.Style, word.Hyperlink);

										SplitWord(graphics, (Blocks.MixedWord)word, (Blocks.MixedWord)wordStart, (Blocks.MixedWord)wordEnd, actualWidth - line.Width, currentCount == 0);
									}

									if (wordStart.Width > 0)
									{
										wordStart.Height = word.Height;
										wordStart.Ascent = word.Ascent;

										line.Units.Add(wordStart);
										line.Width += wordStart.Width;
										line.ActiveWidth = line.Width;

										if (line.Height < wordStart.Height)
											line.Height = wordStart.Height;

										if (line.Ascent < wordStart.Ascent)
											line.Ascent = wordStart.Ascent;

										activeCount = currentCount;
									}

									// The original unit is replaced by its first part, and any
									// remainder is inserted after it, so the list grows by one.
									units.RemoveAt(unitIndex);
									units.Insert(unitIndex, wordStart);

									if (wordEnd.Width > 0)
									{
										wordEnd.Height = word.Height;
										wordEnd.Ascent = word.Ascent;

										units.Insert(unitIndex + 1, wordEnd);
										unitCount++;
									}

									split = true;
								}
							}

							// The line closes before the overflowing unit; without a split, that
							// unit itself is not on the line.
							line.ActiveCount = activeCount + 1;
							AdjustLine(line, images);

							// Check on page breaking.

							if (flush == false && body.ResidualHeight < line.Height)
							{
								// Restoring the unsplit word returns the unit list to its earlier
								// form, so the next area splits the word again for its own width.
								if (split)
								{
									// Restore the original word.

									units.RemoveAt(unitIndex);
									units.RemoveAt(unitIndex);
									units.Insert(unitIndex, unit);
								}

								// Nothing has been placed in this body yet, so the whole area is
								// refused.
								if (localFirstFrame)
									return MeasureResult.BreakBefore;

								// Before a content break, the used height is raised to cover
								// frames that extend below the last line.
								float support = body.ActiveHeight;

								if (support < leftBase)
									support = leftBase;

								if (support < rightBase)
									support = rightBase;

								body.ActiveHeight = support;
								return MeasureResult.ContentBreak;
							}
						
							// Fix line and start new row.

							body.ActiveHeight += line.Height + interval;
							body.Lines.Add(line);
							localFirstFrame = false;

							// Frames deferred during the line become pending now.
							foreach (Frame free in freeFrames)
								frames.Add(free);

							freeFrames.Clear();

							// A frame cannot start above the line just closed, so both bases are
							// raised to at least the current height.
							float support1 = body.ActiveHeight;

							if (leftBase < support1)
								leftBase = support1;

							if (rightBase < support1)
								rightBase = support1;

							// New frame.

							if (frames.Count > 0)
							{
								// Only the first pending frame is tried per line. It goes on its
								// own side at that side's base, with ActiveHeight moved there for
								// the fit check and restored afterwards.
								Blocks.Frame frame = frames[0];
									
								if (frame.Alignment == FrameAlignment.Left)
								{
									body.ActiveHeight = leftBase;

									if (flush || frame.Height <= body.ResidualHeight)
									{
										frame.Y = leftBase;
										body.Frames.Add(frame);
										localFirstFrame = false;

										leftBase += frame.Height;
										frames.RemoveAt(0);
									}
								}
								else
								{
									body.ActiveHeight = rightBase;

									if (flush || frame.Height <= body.ResidualHeight)
									{
										frame.Y = rightBase;
										body.Frames.Add(frame);
										localFirstFrame = false;

										rightBase += frame.Height;
										frames.RemoveAt(0);
									}
								}
							}

							body.ActiveHeight = support1;

							// Create new line.

							line = new Blocks.Line();

							currentCount = 0;
							activeCount = 0;

							// The new line starts at the combined width of the frames beside the
							// current height.
							line.Width = GetTotalIndent(body.Frames, body.ActiveHeight);

							// After a split, the remainder of the word is the next unit and is
							// handled on the new line.
							if (split)
							{
								line.ActiveWidth = line.Width;

								unitIndex++;
								marker.UnitIndex = unitIndex;

								continue;
							}

							// Handle break.
						
							if (unit.Type == UnitType.Leader)
							{
								// Fit unit into rest of space.

								unit.Width = actualWidth - line.Width;
								// A leader that overflowed opens the new line and fills it
								// completely.
								line.Width = actualWidth;
							}
							else
							{
								// Break just before unit if required.

								if (line.Width + unit.Width > actualWidth    &&
								   (unit.Type == UnitType.Word || unit.Type == UnitType.MixedWord))
								{
									// The unit does not fit even on the fresh line. unitIndex is
									// not advanced, so the loop handles the unit again with an
									// empty line, where it is split.
									line.ActiveWidth = line.Width;
									marker.UnitIndex = unitIndex - 1;

									continue;
								}

								line.Width += unit.Width; // Continue placing the word within line.
							}

							line.ActiveWidth = line.Width;

							// The new line begins with this unit, so a later break resumes here.
							marker.UnitIndex = unitIndex;
						}
						else
						{
							// A leader that fits gives up its measured width and takes the rest of
							// the line, so the next non-separator unit wraps.
							if (unit.Type == UnitType.Leader)
							{
								line.Width -= unit.Width;

								unit.Width = actualWidth - line.Width;
								line.Width = actualWidth;
							}

							line.ActiveWidth = line.Width;
							// This unit is visible, so it becomes the last unit counted for
							// ActiveWidth and justification.
							activeCount = currentCount;
						}
					}

					// Adjust line parameters.

					if (unit.Type == UnitType.Image)
						images.Add((Blocks.Image)unit);
					else
					{
						// Inline images wait for AdjustLine; every other unit raises the line's
						// height and ascent to its own.
						if (line.Height < unit.Height)
							line.Height = unit.Height;

						if (line.Ascent < unit.Ascent)
							line.Ascent = unit.Ascent;
					}

					line.Units.Add(unit);

					currentCount++;

					if (unit.Type == UnitType.Separator)
					{
						bool wrap = false;

						switch (((ISeparator)unit).Type)
						{
							case SeparatorType.Tab:

								float rightIndent = GetRightIndent(body.Frames, body.ActiveHeight);
								Tab tab = tabs.GetTab(line.Width - rightIndent);

								rightIndent += tab.Offset;

								((Blocks.TabSeparator)unit).Leader = tab.Leader;

								// When the stop lies past the usable width, a tab preceded by
								// other units wraps to a new line, while a tab alone on its line
								// fills the rest of it.
								if (rightIndent > actualWidth)
								{
									if (currentCount > 1)
									{
										line.Units.RemoveAt(line.Units.Count - 1);

										wrap = true;
										unitIndex--; // Repeat current unit on next row.
									}
									else
									{
										unit.Width = actualWidth - line.Width;
										line.Width = actualWidth;
										line.ActiveWidth = line.Width;

										activeCount = currentCount - 1;
									}
								}
								else
								{
									unit.Width = rightIndent - line.Width;
									line.Width += unit.Width;

									line.ActiveWidth = line.Width;
									activeCount = currentCount - 1;
								}

								// Justification stretches only the units after the last tab that
								// stayed on the line.
								if (wrap == false)
									line.LastTabIndex = currentCount - 1;

								break;

							case SeparatorType.EOL:
								// Wrapped marks a hard break, which Align leaves unjustified.
								line.Wrapped = true;
								wrap = true;
								break;
						}

						if (wrap)
						{
							line.ActiveCount = activeCount + 1;
							AdjustLine(line, images);

							// Check on page breaking.

							if (flush == false && body.ResidualHeight < line.Height)
							{
								if (localFirstFrame)
									return MeasureResult.BreakBefore;

								float support = body.ActiveHeight;

								if (support < leftBase)
									support = leftBase;

								if (support < rightBase)
									support = rightBase;

								body.ActiveHeight = support;
								return MeasureResult.ContentBreak;
							}

							// Fix line and start new row.

							body.ActiveHeight += line.Height;

							// No interval follows a hard break that is the last unit.
							if (unitIndex < unitCount - 1)
								body.ActiveHeight += interval;

							body.Lines.Add(line);
							localFirstFrame = false;

							foreach (Frame free in freeFrames)
								frames.Add(free);

							freeFrames.Clear();

							float support1 = body.ActiveHeight;

							if (leftBase < support1)
								leftBase = support1;

							if (rightBase < support1)
								rightBase = support1;

							if (frames.Count > 0)
							{
								Blocks.Frame frame = frames[0];

								if (frame.Alignment == FrameAlignment.Left)
								{
									body.ActiveHeight = leftBase;

									if (frame.Height <= body.ResidualHeight)
									{
										frame.Y = leftBase;
										body.Frames.Add(frame);
										localFirstFrame = false;

										leftBase += frame.Height;
										frames.RemoveAt(0);
									}
								}
								else
								{
									body.ActiveHeight = rightBase;

									if (frame.Height <= body.ResidualHeight)
									{
										frame.Y = rightBase;
										body.Frames.Add(frame);
										localFirstFrame = false;

										rightBase += frame.Height;
										frames.RemoveAt(0);
									}
								}
							}

							body.ActiveHeight = support1;

							// Create new line.

							line = new Blocks.Line();
							// As after overflow, the new line begins beside any frames at the
							// current height.
							line.Width = GetTotalIndent(body.Frames, body.ActiveHeight);
							line.ActiveWidth = line.Width;

							unitIndex++;
							marker.UnitIndex = unitIndex;

							currentCount = 0;
							activeCount = 0;

							continue;
						}
					}

					unitIndex++;
				}
			}

			// Cast last line as is.

			if (line.Units.Count > 0 || line.Targets.Count > 0)
			{
				// A line holding only targets is still added, so those targets get a position.
				line.ActiveCount = activeCount + 1;
				AdjustLine(line, images);

				// Check on page breaking.

				if (flush == false && body.ResidualHeight < line.Height)
				{
					if (localFirstFrame)
						return MeasureResult.BreakBefore;

					float support = body.ActiveHeight;

					if (support < leftBase)
						support = leftBase;

					if (support < rightBase)
						support = rightBase;

					body.ActiveHeight = support;
					return MeasureResult.ContentBreak;
				}

				// The final line gets no interval after it.
				body.ActiveHeight += line.Height;
				body.Lines.Add(line);
				localFirstFrame = false;
			}

			// Every unit has been consumed at this point.
			marker.UnitIndex = unitIndex;

			// Check frames.

			if (freeFrames.Count > 0)
			{
				foreach (Frame free in freeFrames)
					frames.Add(free);

				freeFrames.Clear();
			}

			float support2 = body.ActiveHeight;

			// Remaining frames are stacked below both the text and every placed frame, with each
			// side starting from the same height. Any frame that does not fit stays in frames for
			// the next area.
			if (frames.Count > 0)
			{
				if (support2 < leftBase)
					support2 = leftBase;

				if (support2 < rightBase)
					support2 = rightBase;

				leftBase = support2;
				rightBase = support2;

				while (frames.Count > 0)
				{
					Blocks.Frame frame = frames[0];
									
					if (frame.Alignment == FrameAlignment.Left)
					{
						body.ActiveHeight = leftBase;

						if (flush == false && body.ResidualHeight < frame.Height)
						{
							if (localFirstFrame)
								return MeasureResult.BreakBefore;

							return MeasureResult.ContentBreak;
						}

						frame.Y = leftBase;
						body.Frames.Add(frame);
						localFirstFrame = false;

						leftBase += frame.Height;
						frames.RemoveAt(0);
					}
					else
					{
						body.ActiveHeight = rightBase;

						if (flush == false && body.ResidualHeight < frame.Height)
						{
							if (localFirstFrame)
								return MeasureResult.BreakBefore;

							return MeasureResult.ContentBreak;
						}
									
						frame.Y = rightBase;
						body.Frames.Add(frame);
						localFirstFrame = false;

						rightBase += frame.Height;
						frames.RemoveAt(0);
					}
				}
			}

			if (support2 < leftBase)
				support2 = leftBase;

			if (support2 < rightBase)
				support2 = rightBase;

			// The reported height covers the lowest text line or frame.
			body.ActiveHeight = support2;

			return MeasureResult.Ok;
		}

		/// <summary>
		/// Splits a word into the longest prefix that fits the width and the remainder, measuring
		/// character by character in the word's font. first forces the first character into the
		/// prefix even if it is too wide. Once one character fails, all later ones go to the
		/// remainder. With width 20 and characters 8, 8 and 8 wide, the prefix is two characters
		/// (16) and the remainder one character (8).
		/// </summary>
		private static void SplitWord(Obmevel.Graphics.IGraphics graphics, Blocks.Word word,
		Blocks.Word wordStart, Blocks.Word wordEnd, float width, bool first)
		{
			graphics.Font = word.Style.GetFont();
			graphics.CharSpacing = word.Style.CharSpacing;
			
			bool start = true;
			float current = 0;

			foreach (char ch in word.Text)
			{
				float charWidth = graphics.CharWidth(ch);

				if (start)
				{
					current += charWidth;

					if (current <= width || first)
					{
						wordStart.Text.Add(ch);
						wordStart.Width = current;

						first = false;
					}
					else
					{
						start = false;
					}
				}

				if (start == false)
				{
					wordEnd.Text.Add(ch);
					wordEnd.Width += charWidth;
				}
			}
		}

		/// <summary>
		/// The mixed-word version moves whole bricks to the first part while they fit. The first
		/// brick that does not fit is split character by character into two new bricks, and every
		/// later brick goes whole to the remainder. Width 30 with bricks 12 and 25 wide keeps the
		/// first brick and splits the second against the 18 left. first forces a character only
		/// until something has been accepted.
		/// </summary>
		private static void SplitWord(Obmevel.Graphics.IGraphics graphics, Blocks.MixedWord word, Blocks.MixedWord wordStart, Blocks.MixedWord wordEnd, float width, bool first)
		{
			bool start = true;
			float current = 0;

			foreach (Blocks.MixedWord.Brick brick in word.Bricks)
			{
				if (start)
				{
					if (current + brick.Width <= width)
					{
						current += brick.Width;
						
						wordStart.Bricks.Add(brick);
						wordStart.Text.Add(brick.Text);
						wordStart.Width = current;

						if (wordStart.Height < brick.Height)
							wordStart.Height = brick.Height;

						if (wordStart.Ascent < brick.Ascent)
							wordStart.Ascent = brick.Ascent;

						first = false;
					}
					else
					{
						// Characters of the split brick are measured in that brick's font.
						graphics.Font = brick.Style.GetFont();
						graphics.CharSpacing = brick.Style.CharSpacing;
			
						Blocks.MixedWord.Brick brick1 = new Blocks.MixedWord.Brick(brick.Style, brick.Hyperlink);

						brick1.Height = brick.Height;
						brick1.Ascent = brick.Ascent;
						
						wordStart.Bricks.Add(brick1);

						Blocks.MixedWord.Brick brick2 = new Blocks.MixedWord.Brick(brick.Style, brick.Hyperlink);

						brick2.Height = brick.Height;
						brick2.Ascent = brick.Ascent;

						wordEnd.Bricks.Add(brick2);

						foreach (char ch in brick.Text)
						{
							float charWidth = graphics.CharWidth(ch);

							if (start)
							{
								current += charWidth;

								if (current <= width || first)
								{
									wordStart.Text.Add(ch);
									
									brick1.Text.Add(ch);
									
									wordStart.Width = current;
									brick1.Width += charWidth;

									first = false;
								}
								else
								{
									start = false;
								}
							}

							if (start == false)
							{
								wordEnd.Text.Add(ch);
								brick2.Text.Add(ch);
								
								wordEnd.Width += charWidth;
								brick2.Width += charWidth;
							}
						}

						// Each part's height and ascent grow to match those of its bricks.
						if (wordStart.Height < brick1.Height)
							wordStart.Height = brick1.Height;

						if (wordStart.Ascent < brick1.Ascent)
							wordStart.Ascent = brick1.Ascent;

						if (wordEnd.Height < brick2.Height)
							wordEnd.Height = brick2.Height;

						if (wordEnd.Ascent < brick2.Ascent)
							wordEnd.Ascent = brick2.Ascent;

						start = false;
					}
				}
				else
				{
					wordEnd.Bricks.Add(brick);
					wordEnd.Text.Add(brick.Text);

					wordEnd.Width += brick.Width;

					if (wordEnd.Ascent < brick.Ascent)
						wordEnd.Ascent = brick.Ascent;

					if (wordEnd.Height < brick.Height)
						wordEnd.Height = brick.Height;
				}
			}
		}

		/// <summary>
		/// Returns the width of the widest left frame whose vertical span covers y. The span
		/// includes its top and excludes its bottom, so a frame at 0 with height 40 no longer
		/// counts at y 40.
		/// </summary>
		private static float GetLeftIndent(FrameCollection frames, float y)
		{
			float indent = 0;

			foreach (Blocks.Frame frame in frames)
			{
				if (frame.Alignment == FrameAlignment.Left)
				{
					if (y >= frame.Y && y < (frame.Y + frame.Height))
					{
						if (indent < frame.Width)
							indent = frame.Width;
					}
				}
			}

			return indent;
		}

		/// <summary>
		/// Applies the same rule to right-aligned frames.
		/// </summary>
		private static float GetRightIndent(FrameCollection frames, float y)
		{
			float indent = 0;

			foreach (Blocks.Frame frame in frames)
			{
				if (frame.Alignment == FrameAlignment.Right)
				{
					if (y >= frame.Y && y < (frame.Y + frame.Height))
					{
						if (indent < frame.Width)
							indent = frame.Width;
					}
				}
			}

			return indent;
		}

		/// <summary>
		/// Returns the widest left frame plus the widest right frame at y, which is the width a
		/// line at that height loses to frames.
		/// </summary>
		private static float GetTotalIndent(FrameCollection frames, float y)
		{
			float leftIndent = 0;
			float rightIndent = 0;

			foreach (Blocks.Frame frame in frames)
			{
				if (y >= frame.Y && y < (frame.Y + frame.Height))
				{
					if (frame.Alignment == FrameAlignment.Left)
					{
						if (leftIndent < frame.Width)
							leftIndent = frame.Width;
					}
					else
					{
						if (rightIndent < frame.Width)
							rightIndent = frame.Width;
					}
				}
			}

			return leftIndent + rightIndent;
		}

		/// <summary>
		/// Merges a line's inline images into the line's metrics and sets each image's vertical
		/// offset, reusing Image.Ascent as the image's top offset within the image band. Line
		/// ascent 10, line height 14 and one bottom-aligned image 30 high give line ascent 30, line
		/// height 34 and image offset 0. The shared images collection is then emptied for the next
		/// line.
		/// </summary>
		private static void AdjustLine(Blocks.Line line, ImageCollection images)
		{
			if (images.Count == 0)
				return;

			float imageHeight = 0;
			float imageAscent = 0;

			// Get maximal height of line's images.

			foreach (Blocks.Image image in images)
			{
				if (imageHeight < image.Height)
					imageHeight = image.Height;
			}

			// Adjust.
						
			if (imageHeight < line.Ascent)
			{
				// Images shorter than the text ascent fit above the baseline, so the image band
				// equals the text ascent.
				imageHeight = line.Ascent;
				imageAscent = line.Ascent;
			}
			else
			{
				// Compute actual image ascent for images with alignment not only TOP:

				foreach (Blocks.Image image in images)
				{
					float ascent = 0;

					// Top-aligned images need no ascent. Middle ones are centred against the text
					// ascent, and bottom ones sit on the baseline.
					switch (image.Alignment)
					{
						case ImageAlignment.Middle:
							ascent = (imageHeight + line.Ascent) / 2;
							break;

						case ImageAlignment.Bottom:
							ascent = imageHeight;
							break;
					}

					if (imageAscent < ascent)
						imageAscent = ascent;
				}
			}

			// Adjust line.

			float descent = line.Height - line.Ascent;

			// The text descent is kept below the raised ascent, so the line grows rather than
			// clipping it.
			if (line.Ascent < imageAscent)
				line.Ascent = imageAscent;

			if (line.Height < imageHeight)
				line.Height = imageHeight;

			if (line.Ascent + descent > line.Height)
				line.Height = line.Ascent + descent;

			// Adjust images.

			foreach (Blocks.Image image in images)
			{
				switch (image.Alignment)
				{
					case ImageAlignment.Top:
						image.Ascent = 0;
						break;

					case ImageAlignment.Middle:
						image.Ascent = (imageHeight - image.Height) / 2;
						break;

					case ImageAlignment.Bottom:
						image.Ascent = imageHeight - image.Height;
						break;
				}

				if (image.Ascent < 0)
					image.Ascent = 0;
			}

			// Clear imageCollection.

			images.Clear();
		}

		/// <summary>
		/// Sets each line's horizontal indent, the justification widths, the target positions and
		/// the body's vertical offset. first applies indents.First to the first line only, and last
		/// keeps the final line of the text unjustified. Measure calls this after every composition
		/// of an area.
		/// </summary>
		private static void Align(TextComposition body, Indents indents, float interval, TextAlignment alignment, bool first, bool last)
		{
			// Leave constant frame indent if the unit is opened.

			if (body.Frames.Count > 0 && ((Blocks.IFrame)body.Frames[0]).Type == FrameType.Image)
				first = false;

			// Justification widths from an earlier call are cleared before new ones are set.
			foreach (Blocks.Line currentLine in body.Lines)
				foreach (Blocks.Unit unit in currentLine.Units)
					unit.ExtraWidth = 0;

			// Handle all lines.

			float actualWidth = body.Scene.Width - indents.Left - indents.Right;

			switch (alignment.Horizontal)
			{
				case Obmevel.Report.Alignment.Left:

					// Apply left indent.

					foreach (Blocks.Line currentLine in body.Lines)
					{
						currentLine.Indent = indents.Left;

						if (first)
						{
							currentLine.Indent += indents.First;
							first = false;
						}
					}
						
					break;

				case Obmevel.Report.Alignment.Center:

					foreach (Blocks.Line currentLine in body.Lines)
					{
						// Centre alignment uses half the free width plus the left indent: width
						// 400, active width 300 and left indent 10 give 60.
						currentLine.Indent = (actualWidth - currentLine.ActiveWidth) / 2 + indents.Left;
						
						if (first)
						{
							currentLine.Indent += indents.First;
							first = false;
						}
					}
					
					break;

				case Obmevel.Report.Alignment.Right:
					
					foreach (Blocks.Line currentLine in body.Lines)
					{
						// Right alignment puts all the free width before the line.
						currentLine.Indent = actualWidth - currentLine.ActiveWidth + indents.Left;
					
						if (first)
						{
							currentLine.Indent += indents.First;
							first = false;
						}
					}
					
					break;
						
				case Obmevel.Report.Alignment.Justify:

					int count = body.Lines.Count;

					foreach (Blocks.Line currentLine in body.Lines)
					{
						count--;

						// Lines ending in a hard break, and the very last line of the text, stay
						// ragged. Other lines spread the free width over the gaps before their
						// last visible unit.
						if (!currentLine.Wrapped && (last == false || count != 0))
						{
							int i = 0;
							int count1 = currentLine.ActiveCount - 1;

							Obmevel.Report.Text.Blocks.UnitCollection units = currentLine.Units;

							if (currentLine.LastTabIndex != -1)
							{
								int n = currentLine.LastTabIndex + 1;

								// With a tab on the line, only the units after the last tab
								// receive extra width.
								if (count1 - n > 0)
								{
									float extraWidth = (actualWidth - currentLine.ActiveWidth) / (count1 - n);

									for (; n < count1; n++)
									{
										Unit unit = units[n];
										unit.ExtraWidth = extraWidth;
									}
								}
							}
							else if (count1 > 0)
							{
								// Each of the first ActiveCount - 1 units gets an equal share:
								// width 400, active width 370 and ActiveCount 4 give 10 extra to
								// each of three units.
								float extraWidth = (actualWidth - currentLine.ActiveWidth) / count1;

								for (i = 0; i < count1; i++)
								{
									Unit unit = units[i];
									unit.ExtraWidth = extraWidth;
								}
							}
						}

						// Apply left indent.

						currentLine.Indent = indents.Left;
						
						if (first)
						{
							currentLine.Indent += indents.First;
							first = false;
						}
					}

					break;
			}

			// Lines are walked from the body top to add frame indents at each line's height, and
			// to give targets their page and their vertical position in view coordinates.
			float offsetY = body.ClientToView(0, 0).Y + body.Scene.Top;

			Obmevel.Report.Projection.Page page = body.Page;
			
			float currentHeight = 0;

			foreach (Blocks.Line currentLine in body.Lines)
			{
				// The frame test uses the top of the line.
				currentLine.Indent += GetLeftIndent(body.Frames, currentHeight);

				foreach (Blocks.Target target in currentLine.Targets)
				{
					target.Destination.Page = page;
					target.Destination.Y = offsetY + currentHeight;
				}

				currentHeight += currentLine.Height + interval;
			}

			switch (alignment.Vertical)
			{
				case Obmevel.Report.Alignment.Middle:
					// Vertical alignment shifts the content down by half or all of the body's
					// residual height.
					body.OffsetY = body.ResidualHeight / 2;
					break;

				case Obmevel.Report.Alignment.Top:
					break;

				case Obmevel.Report.Alignment.Bottom:
					body.OffsetY = body.ResidualHeight;
					break;
			}
		}

		#endregion Composition methods

		#region IBlock members

		/// <summary>
		/// Discards all layout progress (units, pending frames, the first area and the marker)
		/// before the base class resets its own state.
		/// </summary>
		public override void Reset()
		{
			_units = null;
			_frames.Clear();

			_firstBody = null;

			_marker.Reset();
			base.Reset();
		}

		/// <summary>
		/// Exit follows Process directly, with nothing visited in between.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}

		#endregion IBlock members
	}

	#endregion Text class
}
