// Collects embeddable resources from report and assigns ids

using System;
using System.Collections.Generic;
using Obmevel.Report;
using Obmevel.Report.List;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Shapes;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

namespace Obmevel.Report.Collectors
{
	internal partial class ResourceCollector : Visitor
	{
		#region Fields (3) 

		/// <summary>
		/// Every embedded font, image and metafile resource, in order of first encounter, whatever
		/// its type.
		/// </summary>
		private ResourceCollection _resources;
		/// <summary>
		/// Images and metafiles are keyed by the object itself and fonts by name and style, so each
		/// source is turned into a resource only once.
		/// </summary>
		private Dictionary<Obmevel.Graphics.Image, Resource> _images;
		private Dictionary<Obmevel.Graphics.Metafile, Resource> _metafiles;

		#endregion Fields 

		#region Constructors (1) 

		public ResourceCollector()
		{
			_resources = new ResourceCollection();
			_fonts = new Dictionary<Obmevel.Graphics.Font.ShortHashKey,Resource>(25);
			_images = new Dictionary<Obmevel.Graphics.Image,Resource>(25);
			_metafiles = new Dictionary<Obmevel.Graphics.Metafile,Resource>(25);
		}

		#endregion Constructors 

		#region Properties (1) 

		public ResourceCollection Resources
		{
			get { return _resources; }
		}

		#endregion Properties 

		#region Methods (18) 

		// Public Methods (18) 

		public override void Process(Report report)
		{
			// Collects the fonts, images and brushes attached to the report itself; a brush
			// matters only when it carries a texture image.
			foreach (Obmevel.Graphics.Font font in report.Fonts)
			{
				AddFont(font);
			}
			foreach (Obmevel.Graphics.Image image in report.Images)
			{
				AddImage(image);
			}
			foreach (Obmevel.Graphics.Brush brush in report.Brushes)
			{
				ProcessBrush(brush);
			}
		} 

		public override void Process(Section.Section section)
		{
			if (section.PageNumbering != null)
			{
				ProcessStyle(section.PageNumbering.Style);
			}
			if (section.LineNumbering != null)
			{
				ProcessStyle(section.LineNumbering.Style);
			}
		} 

		public override void Process(Text.Text text)
		{
			Text.Style prev = text.Style;
			ProcessStyle(prev);
			if (text.LineNumbering != null)
			{
				ProcessStyle(text.LineNumbering.Style);
			}
			if (text.FirstLetter != null)
			{
				ProcessStyle(text.FirstLetter.Style);
			}
			// An atom's style is processed only when it is a different object from the previous
			// one, starting from the text's own style. For atom styles S, S, T, S after text style
			// S, only T and the final S are processed, and repeats are dropped anyway by the Add
			// methods.
			for (int i = 0; i < text.Atoms.Count; i++)
			{
				if (!ReferenceEquals(prev, text.Atoms[i].Style))
				{
					prev = text.Atoms[i].Style;
					ProcessStyle(prev);
				}
			}
		} 

		public override void Process(Image image)
		{
			AddImage(image.Value);
		} 

		public override void Process(Metafile metafile)
		{
			AddMetafile(metafile.Value);
		} 

		public override void Process(List.List list)
		{
			ProcessStyle(list.Bullets.Style);
		} 

		public override void Process(QuickText.QuickText text)
		{
			AddFont(text.Font);
			ProcessBrush(text.Brush);
		} 

		public override void Process(QuickList.QuickList list)
		{
			AddFont(list.Font);
			ProcessBrush(list.Brush);
		} 

		public override void Process(Obmevel.Report.QuickTable.TextCell cell)
		{
			AddFont(cell.Font);
			ProcessBrush(cell.Brush);
		} 

		public override void Process(Obmevel.Report.QuickTable.ImageCell cell)
		{
			AddImage(cell.Image);
		} 

		public override void Process(Obmevel.Report.Shapes.Label label)
		{
			AddFont(label.Font);
			ProcessBrush(label.Brush);
		} 

		public override void Process(Obmevel.Report.Shapes.Polygon polygon)
		{
			ProcessBrush(polygon.Brush);
		} 

		public override void Process(Obmevel.Report.Shapes.Rectangle rectangle)
		{
			ProcessBrush(rectangle.Brush);
		} 

		public override void Process(Obmevel.Report.Shapes.Ellipse ellipse)
		{
			ProcessBrush(ellipse.Brush);
		} 

		public override void Process(Obmevel.Report.Shapes.Pie pie)
		{
			ProcessBrush(pie.Brush);
		} 

		public override void Process(Obmevel.Report.Shapes.Path path)
		{
			ProcessBrush(path.Brush);
		} 

		public override void Process(Obmevel.Report.TOC.TOC toc)
		{
			for (int i = 0; i < toc.Levels.Count; i++)
			{
				ProcessStyle(toc.Levels[i].Style);
			}
		} 

		public override void Process(Obmevel.Report.Index.Index index)
		{
			ProcessStyle(index.Alphabet.Style);
			for (int i = 0; i < index.Levels.Count; i++)
			{
				ProcessStyle(index.Levels[i].Style);
			}
		} 

		#endregion Methods 

		#region Utility (5) 

		/// <summary>
		/// A style contributes its font, its brush and its highlight brush.
		/// </summary>
		void ProcessStyle(Text.Style style)
		{
			AddFont(style.Font);
			ProcessBrush(style.Brush);
			ProcessBrush(style.Highlight);
		}

		/// <summary>
		/// Only texture and direct texture brushes contribute, through their image. The switch on
		/// Type decides which cast is valid, and other brush types add nothing.
		/// </summary>
		void ProcessBrush(Obmevel.Graphics.Brush brush)
		{
			if (brush == null)
			{
				return;
			}
			switch (brush.Type)
			{
				case Obmevel.Graphics.BrushType.Texture:
				{
					Obmevel.Graphics.TextureBrush texture = (Obmevel.Graphics.TextureBrush)brush;
					AddImage(texture.Image);
					break;
				}
				case Obmevel.Graphics.BrushType.TextureDirect:
				{
					Obmevel.Graphics.TextureDirectBrush texture = (Obmevel.Graphics.TextureDirectBrush)brush;
					AddImage(texture.Image);
					break;
				}
			}
		}

		void AddFont(Graphics.Font font)
		{
			if (font == null)
			{
				return;
			}
			// Only fonts whose preferences ask for embedding become resources.
			if (font.Preferences.Embed)
			{
				// Fonts are deduplicated by name and style only, so two font objects with the same
				// name and style share the first one's resource and stream.
				Obmevel.Graphics.Font.ShortHashKey key = new Obmevel.Graphics.Font.ShortHashKey(font.Name, font.Style);
				if (!_fonts.ContainsKey(key))
				{
					// Ids count per resource type from 1: the third distinct embedded font gets id
					// 3 even if images were added before it.
					Resource resource = new Resource(ResourceType.Font, _fonts.Count + 1, font.ToStream());
					_resources.Add(resource);
					_fonts.Add(key, resource);
				}
			}
		}

		void AddImage(Graphics.Image image)
		{
			if (image == null)
			{
				return;
			}
			if (image.Preferences.Embed)
			{
				if (!_images.ContainsKey(image))
				{
					Resource resource = new Resource(ResourceType.Image, _images.Count + 1, image.ToStream());
					_resources.Add(resource);
					_images.Add(image, resource);
				}
			}
		}

		void AddMetafile(Graphics.Metafile metafile)
		{
			if (metafile == null)
			{
				return;
			}
			if (metafile.Preferences.Embed)
			{
				if (!_metafiles.ContainsKey(metafile))
				{
					Resource resource = new Resource(ResourceType.Metafile, _metafiles.Count + 1, metafile.ToStream());
					_resources.Add(resource);
					_metafiles.Add(metafile, resource);
				}
			}
		}

		#endregion Utility 

		/// <summary>
		/// Looks up by name and style, so it may return the resource of another embedded font with
		/// the same name and style. Returns null for a null font or when nothing matches.
		/// </summary>
		public Resource GetResource(Graphics.Font font)
		{
			if (font == null)
			{
				return null;
			}
			else
			{
				Obmevel.Graphics.Font.ShortHashKey key = new Obmevel.Graphics.Font.ShortHashKey(font.Name, font.Style);
				if (_fonts.ContainsKey(key))
				{
					return _fonts[key];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Returns the image's resource, or null when the image is null, was not embedded, or was
		/// not met during the visit.
		/// </summary>
		public Resource GetResource(Graphics.Image image)
		{
			if (image == null)
			{
				return null;
			}
			else
			{
				if (_images.ContainsKey(image))
				{
					return _images[image];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Same rule for metafiles: returns null unless this metafile was embedded during the
		/// visit.
		/// </summary>
		public Resource GetResource(Graphics.Metafile metafile)
		{
			if (metafile == null)
			{
				return null;
			}
			else
			{
				if (_metafiles.ContainsKey(metafile))
				{
					return _metafiles[metafile];
				}
				else
				{
					return null;
				}
			}
		}
	}
}
