/*
 * Lays out a list of child report elements that can be split across pages. Each part that gets
 * placed is wrapped in a bordered, padded container inset by the spacings. The Add methods append
 * children to the content list in call order, and headers or footers to their own lists. Measure
 * is a state machine that the caller runs again and again: each call places as many children as
 * fit and returns a break result when the rest must go to the next page. _marker and _bodyCounter
 * carry progress between calls, so Reset must run before the segment is measured again, and
 * Process walks the segment and every child for a visitor.
 */
using System;
using System.Collections.Generic;

using Obmevel.Graphics;

using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.Index;
using Obmevel.Report.List;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Table;
using Obmevel.Report.TOC;
using Obmevel.Report.Tree;
using Obmevel.Report.Text;

namespace Obmevel.Report.Segment
{
	internal class Segment : DecoratedBlock, ISegment
	{
		/// <summary>
		/// Never null: the constructor creates one and the Alignment setter rejects null.
		/// </summary>
		private ContentAlignment _alignment;
		/// <summary>
		/// When false, the body area is cut down to the height its children used. When true, it
		/// keeps the whole remaining height, which pushes the footer to the bottom of the space
		/// available.
		/// </summary>
		private bool _stretch;
		private HeaderCollection _headers;
		private FooterCollection _footers;
		private ElementCollection _content;

		/// <summary>
		/// Header used by each pass, indexed by _bodyCounter. Measure fills it from _headers at
		/// Start. Each time a repeating header is used it is appended again, so the next pass finds
		/// it too.
		/// </summary>
		private HeaderCollection _bodyHeaders;
		private FooterCollection _bodyFooters;
		/// <summary>
		/// Number of passes that added a container to the parent. It selects the header and footer
		/// entry for the next pass.
		/// </summary>
		private int _bodyCounter;

		/// <summary>
		/// Index in _content of the first child not yet fully placed; Layout and Flush resume from
		/// here on the next call.
		/// </summary>
		private int _marker;

		public Segment(Obmevel.Report.Report report) : base(report)
		{
			this._alignment = new ContentAlignment();
			this._headers = new HeaderCollection();
			this._footers = new FooterCollection();
			this._content = new ElementCollection();

			this._bodyHeaders = new HeaderCollection();
			this._bodyFooters = new FooterCollection();
		}

		public override ElementType Type
		{
			get { return ElementType.Segment; }
		}

		public ContentAlignment Alignment
		{
			get { return this._alignment; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this._alignment = value;
			}
		}

		public bool Stretch
		{
			get { return this._stretch; }
			set { this._stretch = value; }
		}

		public HeaderCollection Headers
		{
			get { return this._headers; }
		}

		public FooterCollection Footers
		{
			get { return this._footers; }
		}

		public ElementCollection Content
		{
			get { return this._content; }
		}

		public void SetAlignment(string value)
		{
			this._alignment = ContentAlignment.Parse(value);
		}

		/// <summary>
		/// Headers and footers get this segment as owner and go to their own lists, not to
		/// _content. Layout therefore never measures them as body content; Measure picks one per
		/// pass instead.
		/// </summary>
		public IHeader AddHeader()
		{
			Header header = new Header(this._report, this);
			this._headers.Add(header);
			return header;
		}

		public IFooter AddFooter()
		{
			Footer footer = new Footer(this._report, this);
			this._footers.Add(footer);
			return footer;
		}

		/// <summary>
		/// Each Add method builds the child with the same report, appends it to _content and
		/// returns it, so the order of calls is the order of layout.
		/// </summary>
		public ISegment AddSegment()
		{
			Segment segment = new Segment(this._report);
			this._content.Add(segment);
			return segment;
		}

		public IQuickText AddQuickText(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			QuickText.QuickText quickText = new QuickText.QuickText(this._report, text);
			this._content.Add(quickText);
			return quickText;
		}

		public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			QuickImage quickImage = new QuickImage(this._report, image);
			this._content.Add(quickImage);
			return quickImage;
		}

		public IQuickList AddQuickList()
		{
			QuickList.QuickList quickList = new QuickList.QuickList(this._report);
			this._content.Add(quickList);
			return quickList;
		}

		public IQuickTable AddQuickTable()
		{
			QuickTable.QuickTable quickTable = new QuickTable.QuickTable(this._report);
			this._content.Add(quickTable);
			return quickTable;
		}

		public IText AddText()
		{
			Text.Text text = new Obmevel.Report.Text.Text(this._report);
			this._content.Add(text);
			return text;
		}

		public IImage AddImage(Obmevel.Graphics.Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			Image element = new Obmevel.Report.Image(this._report, image);
			this._content.Add(element);
			return element;
		}

		public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
		{
			if (metafile == null)
			{
				throw new ArgumentNullException("metafile");
			}
			Metafile element = new Obmevel.Report.Metafile(this._report, metafile);
			this._content.Add(element);
			return element;
		}

		public IRule AddRule()
		{
			Rule rule = new Rule(this._report);
			this._content.Add(rule);
			return rule;
		}

		public IGap AddGap()
		{
			Gap gap = new Gap(this._report);
			this._content.Add(gap);
			return gap;
		}

		public IGroup AddGroup()
		{
			Group group = new Group(this._report);
			this._content.Add(group);
			return group;
		}

		public IChain AddChain()
		{
			Chain chain = new Chain(this._report);
			this._content.Add(chain);
			return chain;
		}

		public IBand AddBand()
		{
			Band.Band band = new Obmevel.Report.Band.Band(this._report);
			this._content.Add(band);
			return band;
		}

		public ITable AddTable()
		{
			Table.Table table = new Obmevel.Report.Table.Table(this._report);
			this._content.Add(table);
			return table;
		}

		public IGrid AddGrid()
		{
			Grid.Grid grid = new Obmevel.Report.Grid.Grid(this._report);
			this._content.Add(grid);
			return grid;
		}

		public IFlow AddFlow()
		{
			Flow.Flow flow = new Obmevel.Report.Flow.Flow(this._report);
			this._content.Add(flow);
			return flow;
		}

		public IList AddList()
		{
			List.List list = new Obmevel.Report.List.List(this._report);
			this._content.Add(list);
			return list;
		}

		public ITree AddTree()
		{
			Tree.Tree tree = new Obmevel.Report.Tree.Tree(this._report);
			this._content.Add(tree);
			return tree;
		}

		public ISite AddSite()
		{
			Site site = new Obmevel.Report.Site(this._report);
			this._content.Add(site);
			return site;
		}

		public ICanvas AddCanvas()
		{
			Canvas canvas = new Obmevel.Report.Canvas(this._report);
			this._content.Add(canvas);
			return canvas;
		}

		public IRotator AddRotator()
		{
			Rotator rotator = new Obmevel.Report.Rotator(this._report);
			this._content.Add(rotator);
			return rotator;
		}

		public IContainer AddContainer(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			Container container = new Obmevel.Report.Container(this._report, name);
			this._content.Add(container);
			return container;
		}

		/// <summary>
		/// The argument must be the concrete Container class, otherwise the cast throws
		/// InvalidCastException. The condition is recorded both in the container's Conditions and
		/// in this segment's content.
		/// </summary>
		public ICondition AddCondition(IContainer container, bool fit)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			Container target = (Container)container;
			Condition condition = new Obmevel.Report.Condition(this._report, target, fit);
			target.Conditions.Add(condition);
			this._content.Add(condition);
			return condition;
		}

		public IStretcher AddStretcher()
		{
			Stretcher stretcher = new Obmevel.Report.Stretcher(this._report);
			this._content.Add(stretcher);
			return stretcher;
		}

		/// <summary>
		/// Returns nothing; the child can be reached afterwards only through Content.
		/// </summary>
		public void AddDummy()
		{
			this._content.Add(new Dummy(this._report));
		}

		/// <summary>
		/// When Layout meets the PageBreak result, it counts the child as consumed, so the next
		/// page resumes after it.
		/// </summary>
		public void AddPageBreak()
		{
			this._content.Add(new PageBreak(this._report));
		}

		/// <summary>
		/// Only the first TOC of the report is attached. If the report already has one, the new
		/// instance is returned but is added neither here nor to the report.
		/// </summary>
		public ITOC AddTOC()
		{
			TOC.TOC toc = new TOC.TOC(this._report);
			if (this._report.TOC == null)
			{
				this._content.Add(toc);
				this._report.TOC = toc;
			}
			return toc;
		}

		/// <summary>
		/// Same rule as AddTOC: a second index is returned unattached.
		/// </summary>
		public IIndex AddIndex()
		{
			Index.Index index = new Obmevel.Report.Index.Index(this._report);
			if (this._report.Index == null)
			{
				this._content.Add(index);
				this._report.Index = index;
			}
			return index;
		}

		/// <summary>
		/// Each case either moves _state on and loops, or returns. In Normal mode the segment
		/// checks for room and lays out its children with possible breaks. In Flush mode it places
		/// everything only if the parent has residual height. In MasterFlush mode it always places
		/// everything. A BreakBefore or ContentBreak result leaves _state at FreshBreak, so the
		/// caller measures again on a new page and the segment resumes at _marker.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			// Create sets container and content and then always moves to Layout or Flush in the
			// same call, so both are set when those states read them. masterHeader and
			// masterFooter stay null when no header or footer is used.
			Composition container = null;
			Composition content = null;
			Composition masterHeader = null;
			Composition masterFooter = null;
			while (true)
			{
				switch (_state)
				{
				case MeasureState.End:
					return MeasureResult.Ok;
				case MeasureState.Start:
					// This is the segment's first pass, not a fresh page.
					_freshBreak = false;
					// Seeds the per-pass lists. Reset clears them; without that, a second
					// measuring run would append the headers after the old entries.
					foreach (Header header in _headers)
					{
						_bodyHeaders.Add(header);
					}
					foreach (Footer footer in _footers)
					{
						_bodyFooters.Add(footer);
					}
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						break;
					case MeasureMode.Flush:
						// In Flush mode, a segment with no room left in the parent adds nothing
						// and finishes.
						if (composition.ResidualHeight > 0.0f)
						{
							_state = MeasureState.Create;
						}
						else
						{
							_state = MeasureState.End;
						}
						break;
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						break;
					}
					break;
				case MeasureState.FreshBreak:
					// Marks that this call starts on a new page. Layout uses this to force a child
					// that does not fit even there.
					_freshBreak = true;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						break;
					case MeasureMode.Flush:
						if (composition.ResidualHeight > 0.0f)
						{
							_state = MeasureState.Create;
						}
						else
						{
							_state = MeasureState.End;
						}
						break;
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						break;
					}
					break;
				case MeasureState.CheckOffset:
					{
						// The parent needs room for at least the top and bottom spacings. For
						// example, spacings of 5 and 5 with only 8 left make the segment break
						// before and retry on a fresh page.
						float offset = _spacings.Top + _spacings.Bottom;
						if (composition.ResidualHeight < offset)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						_state = MeasureState.Create;
					}
					break;
				case MeasureState.Create:
					// The container sits below what the parent already holds and is inset by the
					// spacings. For example, residual 200 with spacings of 10 top and 10 bottom
					// gives a container height of 180.
					container = new Composition();
					container.Parent = composition;
					container.Left = composition.Scene.Left + _spacings.Left;
					container.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
					container.Width = composition.Scene.Width - _spacings.Left - _spacings.Right;
					container.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					container.Borders = this._borders;
					container.Spacings = this._spacings;
					container.Paddings = this._paddings;
					container.Background = this._background;
					container.ResetScene();
					// Only Normal mode can break; both flush modes place all remaining children at
					// once.
					if ((mode == MeasureMode.Normal))
					{
						_state = MeasureState.Layout;
					}
					else
					{
						_state = MeasureState.Flush;
					}
					// The body area fills the container's scene, then gives up the height that
					// this pass's header and footer use.
					content = new Composition();
					content.Parent = container;
					content.Left = container.Scene.Left;
					content.Top = container.Scene.Top;
					content.Width = container.Scene.Width;
					content.Height = container.Scene.Height;
					// Picks the header for pass _bodyCounter. With headers [A] where A repeats,
					// pass 0 turns the list into [A, A], so pass 1 finds A again. A header that
					// does not repeat is used on one pass only.
					if (_bodyCounter < _bodyHeaders.Count)
					{
						Header bodyHeader = _bodyHeaders[_bodyCounter];
						if (bodyHeader.Content.Count > 0)
						{
							if (bodyHeader.Repeat)
							{
								_bodyHeaders.Add(bodyHeader);
							}
							// The header is measured in a fake composition ahead of the body so
							// its height is known. It is added to the container only in Layout or
							// Flush, above the body.
							masterHeader = new Composition();
							masterHeader.Parent = container;
							masterHeader.Fake = true;
							masterHeader.Left = container.Scene.Left;
							masterHeader.Top = container.Scene.Top;
							masterHeader.Width = container.Scene.Width;
							masterHeader.Height = container.Scene.Height;
							masterHeader.ResetScene();
							bodyHeader.Reset();
							bodyHeader.Measure(masterHeader, graphics, MeasureMode.MasterFlush);
							// Cut the header to the height it used. For example, height 180 with
							// 160 residual leaves 20, which is then taken off the body height.
							if (masterHeader.ResidualHeight > 0.0f)
							{
								masterHeader.Height -= masterHeader.ResidualHeight;
							}
							content.Height -= masterHeader.Height;
						}
					}
					// Footers are chosen and sized the same way as headers.
					if (_bodyCounter < _bodyFooters.Count)
					{
						Footer bodyFooter = _bodyFooters[_bodyCounter];
						if (bodyFooter.Content.Count > 0)
						{
							if (bodyFooter.Repeat)
							{
								_bodyFooters.Add(bodyFooter);
							}
							masterFooter = new Composition();
							masterFooter.Parent = container;
							masterFooter.Fake = true;
							masterFooter.Left = container.Scene.Left;
							masterFooter.Top = container.Scene.Top;
							masterFooter.Width = container.Scene.Width;
							masterFooter.Height = container.Scene.Height;
							masterFooter.ResetScene();
							bodyFooter.Reset();
							bodyFooter.Measure(masterFooter, graphics, MeasureMode.MasterFlush);
							if (masterFooter.ResidualHeight > 0.0f)
							{
								masterFooter.Height -= masterFooter.ResidualHeight;
							}
							content.Height -= masterFooter.Height;
						}
					}
					content.ResetScene();
					break;
				case MeasureState.Layout:
					{
						// marker advances locally; comparing it with _marker tells whether this
						// pass has consumed any child yet.
						bool contentBreak = false;
						bool freshBreak = _freshBreak;
						int marker = _marker;
						int count = _content.Count;
						while (!contentBreak && marker < count)
						{
							Element element = _content[marker];
							MeasureResult result = element.Measure(content, graphics, MeasureMode.Normal);
							if (result != MeasureResult.Ok)
							{
								// On a fresh page, a child that still does not fit would not fit
								// on any later page either. So it is forced with Flush and counted
								// as placed, and the page then breaks if children remain.
								if (freshBreak && result == MeasureResult.BreakBefore)
								{
									element.Measure(content, graphics, MeasureMode.Flush);
									marker++;
									if (marker < count)
									{
										contentBreak = true;
									}
								}
								else
								{
									// Nothing has been placed yet in this pass, so the whole
									// segment breaks before: it adds nothing to the parent and
									// starts again on the next page.
									if (_marker == marker && result == MeasureResult.BreakBefore)
									{
										_state = MeasureState.FreshBreak;
										return MeasureResult.BreakBefore;
									}
									// A page-break child is consumed so the next page starts after
									// it. Any other break leaves the child at marker, so it can
									// continue its own measuring on the next call.
									if (result == MeasureResult.PageBreak)
									{
										marker++;
									}
									contentBreak = true;
								}
							}
							else
							{
								marker++;
								// Once a child has fit, later children are no longer on a fresh
								// page and are not forced.
								freshBreak = false;
							}
						}
						// An empty pass adds no container and does not advance _bodyCounter.
						if (content.Content.Count > 0)
						{
							composition.Content.Add(container);
							_bodyCounter++;
							// Header, body and footer are stacked downward by growing
							// container.ActiveHeight.
							if (masterHeader != null)
							{
								container.Content.Add(masterHeader);
								masterHeader.Parent = container;
								masterHeader.Top = container.Scene.Top + container.ActiveHeight;
								container.ActiveHeight += masterHeader.Height;
							}
							container.Content.Add(content);
							content.Parent = container;
							// For example, a body of height 160 with 60 unused becomes 100, unless
							// Stretch is set.
							if (!_stretch && content.ResidualHeight > 0.0f)
							{
								content.Height -= content.ResidualHeight;
							}
							content.Top = container.Scene.Top + container.ActiveHeight;
							container.ActiveHeight += content.Height;
							content.ResetScene();
							Composition.AlignHorizontal(content, _alignment, Layout.Vertical);
							Composition.AlignVertical(content, _alignment, Layout.Vertical);
							if (masterFooter != null)
							{
								container.Content.Add(masterFooter);
								masterFooter.Parent = container;
								masterFooter.Top = container.Scene.Top + container.ActiveHeight;
								container.ActiveHeight += masterFooter.Height;
							}
							// The container shrinks to what it holds. The parent then advances by
							// the container height plus both vertical spacings, which Create left
							// outside the container.
							if (container.ResidualHeight > 0.0f)
							{
								container.Height -= container.ResidualHeight;
							}
							composition.ActiveHeight += container.Height + _spacings.Top + _spacings.Bottom;
						}
						// Saved even on a break, so the next call resumes at the first child not
						// yet placed.
						_marker = marker;
						if (contentBreak)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.ContentBreak;
						}
						_state = MeasureState.End;
					}
					break;
				case MeasureState.Flush:
					{
						// Places every remaining child with MasterFlush and always adds the
						// container, even when no child remains. The body is added only if it
						// still has a positive height after trimming.
						int index = _marker;
						while (index < _content.Count)
						{
							Element element = _content[index];
							element.Measure(content, graphics, MeasureMode.MasterFlush);
							index++;
						}
						composition.Content.Add(container);
						_bodyCounter++;
						if (masterHeader != null)
						{
							container.Content.Add(masterHeader);
							masterHeader.Parent = container;
							masterHeader.Top = container.Scene.Top + container.ActiveHeight;
							container.ActiveHeight += masterHeader.Height;
						}
						if (content.ResidualHeight > 0.0f)
						{
							content.Height -= content.ResidualHeight;
						}
						if (content.Height > 0.0f)
						{
							container.Content.Add(content);
							content.Parent = container;
							content.Top = container.Scene.Top + container.ActiveHeight;
							container.ActiveHeight += content.Height;
							content.ResetScene();
							Composition.AlignHorizontal(content, _alignment, Layout.Vertical);
							Composition.AlignVertical(content, _alignment, Layout.Vertical);
						}
						if (masterFooter != null)
						{
							container.Content.Add(masterFooter);
							masterFooter.Parent = container;
							masterFooter.Top = container.Scene.Top + container.ActiveHeight;
							container.ActiveHeight += masterFooter.Height;
						}
						if (container.ResidualHeight > 0.0f)
						{
							container.Height -= container.ResidualHeight;
						}
						composition.ActiveHeight += container.Height + _spacings.Top + _spacings.Bottom;
						_marker = index;
						_state = MeasureState.End;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Clears all progress so the segment and its children can be measured from the beginning
		/// again. The per-pass lists are refilled at the next Start.
		/// </summary>
		public override void Reset()
		{
			foreach (Element element in this._content)
			{
				element.Reset();
			}
			this._bodyHeaders.Clear();
			this._bodyFooters.Clear();
			this._bodyCounter = 0;
			this._marker = 0;
			base.Reset();
		}

		/// <summary>
		/// Visits the segment, then its headers, footers and content in list order, then exits. A
		/// visitor therefore sees every nested element between the Process and Exit calls for this
		/// segment.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (Header header in this._headers)
			{
				header.Process(visitor);
			}
			foreach (Footer footer in this._footers)
			{
				footer.Process(visitor);
			}
			foreach (Element element in this._content)
			{
				element.Process(visitor);
			}
			visitor.Exit(this);
		}
	}
}
