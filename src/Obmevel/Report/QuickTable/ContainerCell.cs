using System;
using System.Diagnostics;
using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.Index;
using Obmevel.Report.List;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickText;
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.Tree;
using Obmevel.Report.TOC;

namespace Obmevel.Report.QuickTable
{
	/// <summary>
	/// Cell that stacks any kind of element vertically. Measuring resumes across compositions
	/// through _marker and _state, so one cell can span several pages.
	/// </summary>
	internal class ContainerCell : Cell, IContainerCell
	{
		private ElementCollection _content;
		/// <summary>
		/// Index of the first content element not yet finished. It persists between Measure calls
		/// and returns to 0 only in Reset.
		/// </summary>
		private int _marker;

		public ContainerCell(Report report, Row row)
			: base(report, row)
		{
			_content = new ElementCollection();
		}

		public override ElementType Type
		{
			get
			{
				return ElementType.QuickTableContainerCell;
			}
		}

		public ElementCollection Content
		{
			get
			{
				return _content;
			}
		}

		public IQuickText AddQuickText(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// Create new quicktext
			QuickText.QuickText quickText = new QuickText.QuickText(_report, text);

			// Add to content
			this._content.Add(quickText);

			return quickText;
		}

		public IQuickImage AddQuickImage(Graphics.Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			// Create new quickimage
			QuickImage quickImage = new QuickImage(_report, image);

			// Add to content
			this._content.Add(quickImage);

			return quickImage;
		}

		public IQuickList AddQuickList()
		{
			// Create new quicklist
			QuickList.QuickList quickList = new QuickList.QuickList(_report);

			// Add to content
			this._content.Add(quickList);

			return quickList;
		}

		public IQuickTable AddQuickTable()
		{
			// Create new quicktable
			QuickTable quickTable = new QuickTable(_report);

			// Add to content
			this._content.Add(quickTable);

			return quickTable;
		}

		public IText AddText()
		{
			// Create new text
			Text.Text text = new Text.Text(_report);

			// Add to content
			this._content.Add(text);

			return text;
		}

		public IImage AddImage(Graphics.Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			// Create new image
			Image localImage = new Image(_report, image);

			// Add to content
			this._content.Add(localImage);

			return localImage;
		}

		public IMetafile AddMetafile(Graphics.Metafile metafile)
		{
			if (metafile == null)
			{
				throw new ArgumentNullException("metafile");
			}

			// Create new metafile
			Metafile localMetafile = new Metafile(_report, metafile);

			// Add to content
			this._content.Add(localMetafile);

			return localMetafile;
		}

		public IRule AddRule()
		{
			// Create new rule
			Rule rule = new Rule(_report);

			// Add to content
			this._content.Add(rule);

			return rule;
		}

		public IGap AddGap()
		{
			// Create new gap
			Gap gap = new Gap(_report);

			// Add to content
			this._content.Add(gap);

			return gap;
		}

		public IGroup AddGroup()
		{
			// Create new group
			Group group = new Group(_report);

			// Add to content
			this._content.Add(group);

			return group;
		}

		public IChain AddChain()
		{
			// Create new chain
			Chain chain = new Chain(_report);

			// Add to content
			this._content.Add(chain);

			return chain;
		}

		public IBand AddBand()
		{
			// Create new band
			Band.Band band = new Band.Band(_report);

			// Add to content
			this._content.Add(band);

			return band;
		}

		public ITable AddTable()
		{
			// Create new table
			Table.Table table = new Table.Table(_report);

			// Add to content
			this._content.Add(table);

			return table;
		}

		public IGrid AddGrid()
		{
			// Create new grid
			Grid.Grid grid = new Grid.Grid(_report);

			// Add to content
			this._content.Add(grid);

			return grid;
		}

		public IFlow AddFlow()
		{
			// Create new flow
			Flow.Flow flow = new Flow.Flow(_report);

			// Add to content
			this._content.Add(flow);

			return flow;
		}

		public IList AddList()
		{
			// Create new list
			List.List list = new List.List(_report);

			// Add to content
			this._content.Add(list);

			return list;
		}

		public ITree AddTree()
		{
			// Create new tree
			Tree.Tree tree = new Tree.Tree(_report);

			// Add to content
			this._content.Add(tree);

			return tree;
		}

		public ISite AddSite()
		{
			// Create new site
			Site site = new Site(_report);

			// Add to content
			this._content.Add(site);

			return site;
		}

		public ICanvas AddCanvas()
		{
			// Create new canvas
			Canvas canvas = new Canvas(_report);

			// Add to content
			this._content.Add(canvas);

			return canvas;
		}

		public IRotator AddRotator()
		{
			// Create new rotator
			Rotator rotator = new Rotator(_report);

			// Add to content
			this._content.Add(rotator);

			return rotator;
		}

		public IContainer AddContainer(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// Create new container
			Container container = new Container(_report,name);

			// Add to content
			this._content.Add(container);

			return container;
		}

		/// <summary>
		/// The argument must be a Container instance, or the cast throws. The condition is
		/// registered with the target and also placed in this cell's content.
		/// </summary>
		public ICondition AddCondition(IContainer container,bool fit)
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			Container target = (Container)container;

			// Create new condition
			Condition condition = new Condition(_report, target, fit);

			// Add to container
			target.Conditions.Add(condition);

			// Add to content
			this._content.Add(condition);

			return condition;
		}

		public IStretcher AddStretcher()
		{
			// Create new stretcher
			Stretcher stretcher = new Stretcher(_report);

			// Add to content
			this._content.Add(stretcher);

			return stretcher;
		}

		public void AddDummy()
		{
			// Create new dummy
			Dummy dummy = new Dummy(_report);

			// Add to content
			this._content.Add(dummy);
		}

		public void AddPageBreak()
		{
			// Create new page break
			PageBreak pageBreak = new PageBreak(_report);

			// Add to content
			this._content.Add(pageBreak);
		}

		/// <summary>
		/// Only the report's first TOC is added here and registered. Later calls return a new TOC
		/// that is neither added nor registered.
		/// </summary>
		public ITOC AddTOC()
		{
			TOC.TOC toc = new TOC.TOC(_report);
			if (_report.TOC == null)
			{
				this._content.Add(toc);
				_report.TOC = toc;
			}
			return toc;
		}

		/// <summary>
		/// Same rule as AddTOC: later calls return an index that is neither added to content nor
		/// registered.
		/// </summary>
		public IIndex AddIndex()
		{
			Index.Index index = new Index.Index(_report);
			if (_report.Index == null)
			{
				this._content.Add(index);
				_report.Index = index;
			}
			return index;
		}

		/// <summary>
		/// State machine. After BreakBefore or ContentBreak, _state is left at FreshBreak, so the
		/// next call restarts on a new composition from _marker.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			Composition localComposition = null;

			while (true)
			{
				switch (_state)
				{
				case MeasureState.Start:
					_freshBreak = false;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;
					case MeasureMode.Flush:
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				case MeasureState.FreshBreak:
					// Marks a restart after a break. The first element that still breaks before is
					// then forced in flush mode instead of breaking again forever.
					_freshBreak = true;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;
					case MeasureMode.Flush:
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				case MeasureState.CheckOffset:
					// Only the vertical spacings must fit. For example, top 5 and bottom 5 against
					// a scene height of 8 breaks before.
					float height = _spacings.Top + _spacings.Bottom;
					if (composition.Scene.Height < height)
					{
						// Restart on next composition
						_state = MeasureState.FreshBreak;
						return MeasureResult.BreakBefore;
					}
					_state = MeasureState.Create;
					continue;

				case MeasureState.Create:
					// Create new composition
					localComposition = new Composition();
					localComposition.Parent = composition;
					localComposition.Left = composition.Scene.Left + _spacings.Left;
					localComposition.Top = composition.Scene.Top + _spacings.Top;
					// For example, an active width of 100 with left and right spacings of 4 gives
					// 92.
					localComposition.Width = _activeWidth - _spacings.Left - _spacings.Right;
					localComposition.Height = composition.Scene.Height - _spacings.Top - _spacings.Bottom;
					localComposition.Borders = _borders;
					localComposition.Spacings = _spacings;
					localComposition.Paddings = _paddings;
					localComposition.Background = _background;
					localComposition.ResetScene();

					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.Layout;
						continue;
					default:
						// Flush modes skip the offset check and layout and place all remaining
						// elements regardless of space.
						_state = MeasureState.Flush;
						continue;
					}

				case MeasureState.Layout:
					// Measure content
					bool result = false;
					int marker = _marker;
					int count = _content.Count;
					// Cleared once an element fits, so only the first element of a restarted
					// composition can be forced.
					bool freshBreak = _freshBreak;
					while (!result && marker < count)
					{
						// Measure element
						Element element = _content[marker];
						MeasureResult measureResult = element.Measure(localComposition, graphics, MeasureMode.Normal);
						if (measureResult == MeasureResult.Ok)
						{
							// Next element
							marker++;
							freshBreak = false;
						}
						else
						{
							// The element did not fit even on a fresh composition. It is flushed
							// and counted as done, and any remaining elements continue on the next
							// composition.
							if (freshBreak && measureResult == MeasureResult.BreakBefore)
							{
								// Measure element in the flush mode
								element.Measure(localComposition, graphics, MeasureMode.Flush);

								// Next element
								marker++;
								if (marker < count)
								{
									result = true;
								}
							}
							else
							{
								// Nothing from this pass has been placed, so the whole cell moves
								// to the next composition and localComposition is dropped without
								// being added.
								if ((_marker == marker) && (measureResult == MeasureResult.BreakBefore))
								{
									// Restart on next composition
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
								// A page break element is consumed. Any other break keeps the
								// marker, so that element resumes on the next composition.
								if (measureResult == MeasureResult.PageBreak)
								{
									// Next element
									marker++;
								}
								result = true;
							}
						}
					}

					// Add composition to parent
					composition.Content.Add(localComposition);

					// Align height
					if (localComposition.ResidualHeight > 0)
					{
						// Shrinks the composition to the height its content actually used.
						localComposition.Height -= localComposition.ResidualHeight;
					}

					// Check result
					if (localComposition.Content.Count == 0)
					{
						localComposition.Empty = true;
					}

					// Save marker position
					_marker = marker;

					// ContentBreak signals that this cell continues on the next composition.
					if (result)
					{
						// Restart on next composition
						_state = MeasureState.FreshBreak;
						return MeasureResult.ContentBreak;
					}
					_state = MeasureState.End;
					continue;

				case MeasureState.Flush:
					// Measure content
					int markerFlush = _marker;
					int countFlush = _content.Count;
					for (; markerFlush < countFlush; markerFlush++)
					{
						// Measure element in the master flush mode
						Element element = _content[markerFlush];
						element.Measure(localComposition, graphics, MeasureMode.MasterFlush);
					}

					// Add composition to parent
					composition.Content.Add(localComposition);

					// Align height
					if (localComposition.ResidualHeight > 0)
					{
						localComposition.Height -= localComposition.ResidualHeight;
					}

					// Check result
					if (localComposition.Content.Count == 0)
					{
						localComposition.Empty = true;
					}

					// Save marker position
					_marker = markerFlush;
					_state = MeasureState.End;
					continue;
				
				case MeasureState.End:
					return MeasureResult.Ok;
				}
			}
		}

		public override void Align(Area area)
		{
			// Only compositions are aligned; other areas are left unchanged.
			if (area is Composition)
			{
				Composition composition = (Composition)area;

				Composition.AlignHorizontal(composition, _alignment, Layout.Vertical);
				Composition.AlignVertical(composition, _alignment, Layout.Vertical);
			}
		}

		public override void Reset()
		{
			// Reset all elements
			foreach (Element element in _content)
			{
				element.Reset();
			}
			_marker = 0;

			// Child elements are reset before the cell's own state.
			base.Reset();
		}

		/// <summary>
		/// The visitor sees the cell, then each content element in order, then the exit.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (Element element in _content)
			{
				element.Process(visitor);
			}
			visitor.Exit(this);
		}
	}
}
