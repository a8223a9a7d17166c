/*
 * Represents one PDF page, which owns a content stream and a drawing surface and gathers the
 * fonts, images, graphics states and patterns that drawing asks for. Each Get method fetches the
 * shared object from the document, records it in the page's own set and flags the needed procedure
 * sets. Write can then emit a Resources dictionary that names only what this page uses.
 * Annotations and an optional thumbnail are registered both here and with the document. Write
 * detaches and drops the content stream, so it runs only once per page.
 */
namespace Obmevel.PDF {
	using Obmevel.PDF.Atoms;
	using Obmevel.Utils;

	internal partial class Page: Object, IPage {
		private PageCollection _parent;
		private float          _width;
		private float          _height;
		private Stream         _stream;
		private Thumbnail      _thumbnail;
		private AnnotCollection _annots;

		private Graphics       _graphics;
		private HashSet<Font>  _fonts;
		private HashSet<Image> _images;
		private HashSet<ExtGState> _egStates;
		private HashSet<Pattern>   _patterns;
		private Annot          _annot;

		public Page(PageCollection parent, float width, float height): base() {
			if(parent == null) {
				throw new System.ArgumentNullException("parent");
			}
			_parent = parent;
			_width = width;
			_height = height;
			_stream = new Stream();
			// Procedure-set flags are raised by GetFont and GetImage and read in Write.
			_procset = new Procset();
			_annots = new AnnotCollection();

			_fonts = new HashSet<Font>();
			_images = new HashSet<Image>();
			_egStates = new HashSet<ExtGState>();
			_patterns = new HashSet<Pattern>();

			_graphics = new Graphics(this);
		}

		public float Width {
			get {
				return _width;
			}
		}

		public float Height {
			get {
				return _height;
			}
		}

		public Stream Stream {
			get {
				return _stream;
			}
		}

		public IGraphics Graphics {
			get {
				return _graphics;
			}
		}

		/// <summary>
		/// Each call replaces the thumbnail. The previous one stays added to the document but is no
		/// longer referenced by Thumb.
		/// </summary>
		public void AttachThumbnail(Obmevel.Graphics.Image image) {
			_thumbnail = new Thumbnail(image);
			_document.Add(_thumbnail);
		}

		/// <summary>
		/// Registers the content stream as its own object once the page belongs to a document, so
		/// Contents can reference it.
		/// </summary>
		public override void AddNotify() {
			_document.Add(_stream);
		}

		/// <summary>
		/// Only the most recent annotation is offered a merge. When it declines, or none exists
		/// yet, a new annotation is added to both the page list and the document.
		/// </summary>
		public void AddAnnot(Obmevel.Graphics.Rectangle rectangle, Action action) {
			if(_annot != null && _annot.TryMerge(rectangle, action)) {
			} else {
				_annot = new Annot(rectangle, action);
				_annots.Add(_annot);
				_document.Add(_annot);
			}
		}

		/// <summary>
		/// The document supplies the font object; the page records it once and marks the Text
		/// procedure set.
		/// </summary>
		public Font GetFont(Obmevel.Graphics.Font font, bool embed, bool subset) {
			Font result = _document.GetFont(font, embed, subset);
			if(!_fonts.Contains(result)) {
				_fonts.Add(result);
				_procset.Text = true;
			}
			return result;
		}

		public Image GetImage(Obmevel.Graphics.Image image) {
			// RGB images need ImageC, while grey and black-and-white images need ImageB.
			switch(image.Preferences.Converter.Type) {
				case Obmevel.Graphics.Image.Converters.ConverterType.RGB:
					_procset.ImageC = true;
					break;
				case Obmevel.Graphics.Image.Converters.ConverterType.Grey:
				case Obmevel.Graphics.Image.Converters.ConverterType.BW:
					_procset.ImageB = true;
					break;
			}
			Image result = _document.GetImage(image);
			if(!_images.Contains(result)) {
				_images.Add(result);
			}
			return result;
		}

		public ExtGState GetExtGState(float strokeOpacity, float fillOpacity) {
			ExtGState result = _document.GetExtGState(strokeOpacity, fillOpacity);
			if(!_egStates.Contains(result)) {
				_egStates.Add(result);
			}
			return result;
		}

		public Pattern GetPattern(Obmevel.Graphics.Brush brush) {
			// The pattern lookup receives this page as well as the brush.
			Pattern result = _document.GetPattern(brush, this);
			if(!_patterns.Contains(result)) {
				_patterns.Add(result);
			}
			return result;
		}

		public override void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			dictionary.Add(
				new Name("Type"),
				new Name("Page")
			);
			dictionary.Add(
				new Name("Parent"),
				new Reference(_parent)
			);
			dictionary.Add(
				new Name("MediaBox"),
				new Obmevel.PDF.Atoms.Rectangle(0, 0, _width, _height)
			);
			// Resources is omitted entirely on a page that used no font, image, graphics state or
			// pattern.
			if(_fonts.Count > 0 || _images.Count > 0 || _egStates.Count > 0 || _patterns.Count > 0) {
				Dictionary resources = new Dictionary();
				resources.WrapBound = 1;
				Array procset = new Array();
				if(_procset.Text == true) {
					procset.Add(new Name("Text"));
				}
				if(_procset.ImageB == true) {
					procset.Add(new Name("ImageB"));
				}
				if(_procset.ImageC == true) {
					procset.Add(new Name("ImageC"));
				}
				resources.Add(
					new Name("ProcSet"),
					procset
				);
				if(_fonts.Count > 0) {
					Dictionary fonts = new Dictionary();
					fonts.WrapBound = 16;
					foreach(Font font in _fonts.Items) {
						int index = 0;
						// A font may carry several references. Each is named with ResourceName and
						// a counter that restarts at 0 for every font.
						foreach(FontReference reference in font.References) {
							fonts.Add(
								new Name(font.ResourceName(index)),
								new Reference(reference)
							);
							++index;
						}
					}
					resources.Add(
						new Name("Font"),
						fonts
					);
				}
				if(_images.Count > 0) {
					Dictionary images = new Dictionary();
					images.WrapBound = 16;
					foreach(Image image in _images.Items) {
						images.Add(
							new Name(image.ResourceName()),
							new Reference(image)
						);
					}
					resources.Add(
						new Name("XObject"),
						images
					);
				}
				if(_egStates.Count > 0) {
					Dictionary egStates = new Dictionary();
					egStates.WrapBound = 16;
					foreach(ExtGState egState in _egStates.Items) {
						egStates.Add(
							new Name(egState.ResourceName()),
							new Reference(egState)
						);
					}
					resources.Add(
						new Name("ExtGState"),
						egStates
					);
				}
				if(_patterns.Count > 0) {
					Dictionary patterns = new Dictionary();
					patterns.WrapBound = 16;
					foreach(Pattern pattern in _patterns.Items) {
						patterns.Add(
							new Name(pattern.ResourceName()),
							new Reference(pattern)
						);
					}
					resources.Add(
						new Name("Pattern"),
						patterns
					);
				}
				dictionary.Add(
					new Name("Resources"),
					resources
				);
			}
			// The stream reference is taken before _stream is cleared. After this, Stream returns
			// null, so Write must run only once.
			_stream.Detach();
			dictionary.Add(
				new Name("Contents"),
				new Reference(_stream)
			);
			_stream = null;
			if(_thumbnail != null) {
				dictionary.Add(
					new Name("Thumb"),
					new Reference(_thumbnail)
				);
			}
			// Annots lists every annotation kept, in the order it was added.
			if(_annots.Count > 0) {
				Array annots = new Array();
				foreach(Annot annot in _annots) {
					annots.Add(new Reference(annot));
				}
				dictionary.Add(
					new Name("Annots"),
					annots
				);
			}
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
