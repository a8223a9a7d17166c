/*
 * Collects the pages, fonts, images, link targets, bookmarks, attachments and metadata of one XPS
 * package, then writes them out as package parts. While pages are drawn, they call back into
 * GetFont, GetImage and GetTarget. These cache each resource by hash key, so every distinct
 * resource is stored once and numbered from the shared _indexes counters. Generate(Stream) passes
 * every part in turn to a Packager over an in-memory buffer, seals it and copies the bytes out. It
 * then drops every collection, so a Document can be written only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;

using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.XPS
{
	/// <summary>
	/// Represents an XPS package that can contain one or more documents.
	/// </summary>
	public partial class Document : IPageCollection, IEnumerable<IPage>, System.Collections.IEnumerable
	{
		/// <summary>
		/// Slot 0 counts fonts, slot 1 images and slot 2 link targets. The sum of slots 0 and 1
		/// also serves as the relationship number for fonts and images. That sum rises by one with
		/// each stored font or image, so the rId values never repeat. Example: font (1+0=1), image
		/// (1+1=2), font (2+1=3).
		/// </summary>
		int[] _indexes = new int[3];
		/// <summary>
		/// These lists hold stored resources in creation order, and Generate writes one part per
		/// entry. The hash tables are only used to look resources up.
		/// </summary>
		List<Font>  _fonts  = new List<Font>(25);
		List<Image> _images = new List<Image>(25);

		Info           _info;
		PageCollection _pages;
		Bookmark       _bookmarks;
		AttachmentCollection _attachments;
		/// <summary>
		/// Package-level thumbnail. While it is null, neither the thumbnail part nor its
		/// relationship is written.
		/// </summary>
		Obmevel.Graphics.Image _thumbnail;

		FileBuffer _fb;

		/// <summary>
		/// Starts with empty caches and a root Bookmark bound to this document. The root's Content
		/// holds the top-level entries. Whether that Content is empty decides if a document
		/// structure part is produced at all.
		/// </summary>
		public Document()
		{
			_fontHash   = new Dictionary<Obmevel.Graphics.Font.ShortHashKey , Font>(100);
			_imageHash  = new Dictionary<Image.HashKey, Image>(100);
			_targetHash = new Dictionary<Target.HashKey , Target>(100);

			_info        = new Info();
			_pages       = new PageCollection();
			_bookmarks   = new Bookmark(this);
			_attachments = new AttachmentCollection();
		}

		#region Properties

		public IInfo Info
		{
			get { return _info; }
		}

		internal PageCollection Pages
		{
			get { return _pages; }
		}

		int IPageCollection.Count
		{
			get { return _pages.Count; }
		}

		IPage IPageCollection.this[int index]
		{
			get { return _pages[index]; }
		}

		/// <summary>
		/// Both enumerators wrap the same page list, so generic and non-generic iteration visit
		/// pages in the order they were added.
		/// </summary>
		System.Collections.Generic.IEnumerator<IPage> System.Collections.Generic.IEnumerable<IPage>.GetEnumerator()
		{
			return new PageEnumerator(_pages);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new PageEnumerator(_pages);
		}

		public FileBuffer FileBuffer
		{
			get { return _fb; }
			set { _fb = value; }
		}
		
		#endregion

		#region Methods

		public IPage AddPage()
		{
			return this.AddPage(612, 792);
		}

		/// <summary>
		/// Zero and negative sizes are rejected before the page exists, so no invalid page ever
		/// enters the list. The new page keeps a reference to this document, which lets it reach
		/// the resource caches.
		/// </summary>
		public IPage AddPage(float width, float height)
		{
			if (width <= 0)
				throw new ArgumentOutOfRangeException("width", "(0.0, ...]");

			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", "(0.0, ...]");

			Page p = new Page(this, width, height);

			_pages.Add(p);

			return p;
		}

		/// <summary>
		/// Only the title is checked here. The page index and coordinates go unchanged to the root
		/// bookmark, which holds the added entry in its Content.
		/// </summary>
		public IBookmark AddBookmark(int pageIndex, float x, float y, string title)
		{
			if (title == null)
				throw new ArgumentNullException("title");

			return _bookmarks.AddBookmark(pageIndex, x, y, title);
		}

		/// <summary>
		///     This method opens the specified file, reads all its content, encloses
		///     into an attachment object and adds to attachment collection.
		///     MIME-type defines the content type of the attachment.
		/// </summary>
		/// <param name="fileName">A string containing the name of the file to attach.</param>
		/// <param name="name">A string containing the name of the attachment as shown to users by Reader application.</param>
		/// <param name="mimeType">A string containing the MIME-type (Multipurpose Internet Mail Extensions) of the attachment.</param>
		public void AttachFile(string fileName, string name, string mimeType)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			if (name == null)
				throw new ArgumentNullException("name");

			// The whole file is copied into memory and the file stream is closed at once, so the
			// attachment holds no open file handle. The (int) casts limit the usable length to the
			// int range.
			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			int len = (int)fs.Length;
			byte[] data = new byte[len];
			fs.Read(data, 0, len);
			fs.Close();

			// mimeType is not checked. It is written as given into the content-type override for
			// this attachment.
			_attachments.Add(new Attachment(name, mimeType, new MemoryStream(data)));
		}

		/// <summary>
		///     This method encloses the specified stream into an attachment object
		///     and adds to attachment collection.
		///     MIME-type defines the content type of the attachment.
		/// </summary>
		/// <param name="stream">A stream containing the file content.</param>
		/// <param name="name">A string containing the name of the attachment as shown to users by Reader application.</param>
		/// <param name="mimeType">A string containing the MIME-type (Multipurpose Internet Mail Extensions) of the attachment.</param>
		public void AttachFile(Stream stream, string name, string mimeType)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			if (name == null)
				throw new ArgumentNullException("name");

			// The caller's stream is stored without being copied. It is handed to the packager
			// only during Generate, so it must stay readable until then.
			_attachments.Add(new Attachment(name, mimeType, stream));
		}

		public void AttachThumbnail(Obmevel.Graphics.Image image)
		{
			// Replaces any earlier thumbnail. Passing null removes the package thumbnail again.
			_thumbnail = image;
		}

		/// <summary>
		/// On a cache hit, the instance stored earlier is returned. On a miss, the counter is
		/// advanced first, because the constructor needs both the id and the relation number.
		/// </summary>
		internal Font GetFont(Obmevel.Graphics.Font font)
		{
			Obmevel.Graphics.Font.ShortHashKey key = font.GetShortHashKey();

			if (_fontHash.ContainsKey(key))
				return _fontHash[key];

			int id = ++_indexes[0];

			Font xpsFont = new Font(id, _indexes[0] + _indexes[1], font.ToStream());
			string internalName = xpsFont.InternalName;

			// A different hash key can still yield a font whose parsed name is already stored. In
			// that case the counter is stepped back and the stored font is returned. The new key
			// is not cached, so the next call with that key parses the stream again.
			foreach (Font f in _fonts)
			{
				if (internalName == f.InternalName)
				{
					// No new font index is required: use previous font with the same name
					_indexes[0]--;
					return f;
				}
			}

			_fonts.Add(xpsFont);
			_fontHash.Add(key, xpsFont);

			return xpsFont;
		}

		internal Image GetImage(Obmevel.Graphics.Image image, Color transparentColor)
		{
			// The key combines the picture with its transparent color. The same picture used with
			// two different transparent colors is therefore stored, and written, twice.
			Image.HashKey key = new Image.HashKey(image, transparentColor);

			if (_imageHash.ContainsKey(key))
				return _imageHash[key];

			int id = ++_indexes[1];

			Image xpsImage = new Image(id, _indexes[0] + _indexes[1], image, transparentColor);
			_images.Add(xpsImage);
			_imageHash.Add(key, xpsImage);

			return xpsImage;
		}

		internal Target GetTarget(Page page, float x, float y)
		{
			// Targets are cached by page and position. Their ids come from slot 2, separate from
			// the font and image relation numbers, because targets get no relationship entries.
			Target.HashKey key = new Target.HashKey(page, x, y);

			if (_targetHash.ContainsKey(key))
				return _targetHash[key];

			int id = ++_indexes[2];

			Target target = new Target(id, page, x, y);
			_targetHash.Add(key, target);

			return target;
		}

		/// <summary>
		///     Writes the document data as an XPS package into a stream.
		/// </summary>
		/// <returns>A stream containing the document.</returns>
		public MemoryStream Generate()
		{
			// The returned stream's position is at its end after writing, so a caller must rewind
			// it before reading.
			MemoryStream stream = new MemoryStream();

			Generate(stream);

			return stream;
		}

		/// <summary>
		///     Writes the XPS package into a file with the specified name. If the file
		///     already exists it gets overwritten.
		/// </summary>
		/// <param name="fileName">The name of the file containing the document.</param>
		public void Generate(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			// FileMode.Create truncates an existing file, so its old content is replaced by the
			// new package.
			FileStream stream = new FileStream(fileName, FileMode.Create);

			Generate(stream);

			stream.Close();
		}

		/// <summary>
		///     Writes the document data as an XPS package into the specified stream.
		/// </summary>
		/// <param name="stream">The stream containing the XPS document.</param>
		public void Generate(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			// The package is built completely in memory first. The caller's stream then receives
			// it in a single write at the end.
			MemoryStream mstream = new MemoryStream();
			Packager packager = new Packager(mstream);

			// Add package components
			packager.AddItem("_rels/.rels", this.GetPackageRelations());
			packager.AddItem("docProps/core.xml", this.GetCoreProperties());
			packager.AddItem("docProps/CustomProperties.xml", this.GetCustomProperties());

			if (_thumbnail != null)
			{
				// A throwaway Image with ids 0 is built only to get the extension and encoded
				// bytes. It never enters _images or the caches.
				Image img = new Image(0, 0, _thumbnail, null);
				packager.AddItem("docProps/thumbnail" + img.GetExtension(), img.GetData());
			}

			// Font and image parts use the non-relative name, which is the full package path. Page
			// relations refer to the same parts by the relative name.
			foreach (Font font in _fonts)
				packager.AddItem(font.ResourceName(false), font.GetData());

			foreach (Image image in _images)
				packager.AddItem(image.ResourceName(false), image.GetData());

			foreach (Attachment attach in _attachments)
				packager.AddItem("Documents/1/Attachments/" + attach.Name, attach.Content);


			// Add document components
			packager.AddItem("[Content_Types].xml", this.GetContentTypes());
			packager.AddItem("FixedDocumentSequence.fdseq", this.GetFixedDocumentSequence());
			packager.AddItem("Documents/1/_rels/FixedDocument.fdoc.rels", this.GetDocumentRelations());
			packager.AddItem("Documents/1/FixedDocument.fdoc", this.GetFixedDocument());
			// Uses the same test as GetDocumentRelations, so the structure relationship is only
			// written when this part exists.
			if (_bookmarks.Content.Count > 0)
				packager.AddItem("Documents/1/Structure/DocumentStructure.struct", this.GetDocumentStructure());

			// Page numbers start at 1. GetFixedDocument and GetPageRelations count the same way
			// over the same list, so the part names they reference match the names written here.
			int pageNo = 1;
			foreach (Page page in _pages)
			{
				if (page.Thumbnail != null)
				{
					Image img = new Image(0, 0, page.Thumbnail, null);
					packager.AddItem("Documents/1/Resources/Thumbnails/thumbnail" + pageNo.ToString() + img.GetExtension(), img.GetData());
				}

				// The relations part for page N is written before the page's own part. It lists
				// the page's fonts, images and thumbnail under the same rId values those resources
				// carry.
				packager.AddItem("Documents/1/Pages/_rels/" + pageNo.ToString() + ".fpage.rels", this.GetPageRelations(page, pageNo));

				page.Detach();
				page.FixContent();
				packager.AddItem("Documents/1/Pages/" + pageNo.ToString() + ".fpage", page.Stream);
				page.Cleanup();

				++pageNo;
			}

			// Seal runs before the buffer is read out, so the copy contains everything the
			// packager writes to finish the package.
			packager.Seal();

			// Write result into stream
			stream.Write(mstream.ToArray(), 0, (int)mstream.Length);

			// Release all resources
			_fonts  = null;
			// After this point, any further AddPage, GetFont or Generate call reaches a null
			// field. A Document is meant for a single Generate run.
			_images = null;
			_fontHash   = null;
			_imageHash  = null;
			_targetHash = null;
			_info       = null;
			_thumbnail  = null;
			_pages      = null;
			_bookmarks  = null;
			_attachments = null;
		}

		#region Metafile parts generators
		/// <summary>
		/// The fixed document sequence is rId1 and the core properties are rId2. rId3 is added only
		/// with a thumbnail. Its target name comes from the same wrapper used in Generate, so the
		/// extensions agree.
		/// </summary>
		private MemoryStream GetPackageRelations()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("Relationships");
			writer.SetAttribute("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

			writer.StartElement("Relationship");
			writer.SetAttribute("Id", "rId1");
			writer.SetAttribute("Type", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
			writer.SetAttribute("Target", "FixedDocumentSequence.fdseq");
			writer.EndElement();

			writer.StartElement("Relationship");
			writer.SetAttribute("Id", "rId2");
			writer.SetAttribute("Type", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties");
			writer.SetAttribute("Target", "docProps/core.xml");
			writer.EndElement();

			if (_thumbnail != null)
			{
				writer.StartElement("Relationship");
				writer.SetAttribute("Id", "rId3");
				writer.SetAttribute("Type", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
				writer.SetAttribute("Target", "docProps/thumbnail" + new Image(0, 0, _thumbnail, null).GetExtension());
				writer.EndElement();
			}

			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}

		/// <summary>
		/// Each optional metadata element is written only for a non-empty string. The creation
		/// stamp is always written.
		/// </summary>
		private MemoryStream GetCoreProperties()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("cp:coreProperties");
			writer.SetAttribute("xmlns:cp",      "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
			writer.SetAttribute("xmlns:dc",      "http://purl.org/dc/elements/1.1/");
			writer.SetAttribute("xmlns:dcterms", "http://purl.org/dc/terms/");
			writer.SetAttribute("xmlns:dcmitype","http://purl.org/dc/dcmitype/");
			writer.SetAttribute("xmlns:xsi",     "http://www.w3.org/2001/XMLSchema-instance");


			if (!String.IsNullOrEmpty(_info.Category))
			{
				writer.StartElement("cp:category");
				writer.WriteContent(_info.Category);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Creator))
			{
				writer.StartElement("dc:creator");
				writer.WriteContent(_info.Creator);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Title))
			{
				writer.StartElement("dc:title");
				writer.WriteContent(_info.Title);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Subject))
			{
				writer.StartElement("dc:subject");
				writer.WriteContent(_info.Subject);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Description))
			{
				writer.StartElement("dc:description");
				writer.WriteContent(_info.Description);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Keywords))
			{
				writer.StartElement("cp:keywords");
				writer.WriteContent(_info.Keywords);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Language))
			{
				writer.StartElement("dc:language");
				writer.WriteContent(_info.Language);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Status))
			{
				writer.StartElement("cp:contentStatus");
				writer.WriteContent(_info.Status);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Content))
			{
				writer.StartElement("cp:contentType");
				writer.WriteContent(_info.Content);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Version))
			{
				writer.StartElement("cp:version");
				writer.WriteContent(_info.Version);
				writer.EndElement();
			}

			if (!String.IsNullOrEmpty(_info.Identifier))
			{
				writer.StartElement("dc:identifier");
				writer.WriteContent(_info.Identifier);
				writer.EndElement();
			}

			writer.StartElement("dcterms:created");
			writer.SetAttribute("xsi:type", "dcterms:W3CDTF");
			writer.WriteContent(_info.Created);
			writer.EndElement();

			// The modified stamp is written only when it is strictly later than the creation
			// stamp. Equal or earlier values leave it out.
			if (_info.Modified.CompareTo(_info.Created) > 0)
			{
				writer.StartElement("dcterms:modified");
				writer.SetAttribute("xsi:type", "dcterms:W3CDTF");
				writer.WriteContent(_info.Modified);
				writer.EndElement();
			}

			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}

		private MemoryStream GetCustomProperties()
		{
			Writer writer = new Writer(new MemoryStream());

			// The file-IO permission is asserted only around reading the assembly name. It is
			// reverted right away, so the assertion does not extend to the XML writing that
			// follows.
			new FileIOPermission(PermissionState.Unrestricted).Assert();
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			CodeAccessPermission.RevertAssert();

			// The comment carries the major, minor and build numbers of the executing assembly.
			// This part gets no StartDocument call, unlike the relationship parts.
			writer.WriteComment(" Created with Obmevel Report Writer " +
				version.Major.ToString() + '.' +
				version.Minor.ToString() + '.' +
				version.Build.ToString() + " ");

			writer.StartElement("CustomProperties");

			// Each custom property becomes one Property element with its key and value as
			// attributes, in the dictionary's enumeration order.
			foreach (KeyValuePair<string, string> prop in _info.Properties)
			{
				writer.StartElement("Property");
				writer.SetAttribute("Name", prop.Key);
				writer.SetAttribute("Value", prop.Value);
				writer.EndElement();
			}

			writer.EndElement();
			writer.Flush();

			return writer.Stream;
		}

		private MemoryStream GetContentTypes()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("Types");
			writer.SetAttribute("xmlns", "http://schemas.openxmlformats.org/package/2006/content-types");

			// The Default entries map every extension Generate produces to a content type: xml,
			// rels, fdseq, fdoc, fpage, png, jpg, ttf, odttf and struct. Any part with an unlisted
			// extension needs an Override.
			writer.StartElement("Default");
			writer.SetAttribute("Extension", "xml");
			writer.SetAttribute("ContentType", "application/xml");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "rels");
			writer.SetAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "fdseq");
			writer.SetAttribute("ContentType", "application/vnd.ms-package.xps-fixeddocumentsequence+xml");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "fdoc");
			writer.SetAttribute("ContentType", "application/vnd.ms-package.xps-fixeddocument+xml");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "fpage");
			writer.SetAttribute("ContentType", "application/vnd.ms-package.xps-fixedpage+xml");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "png");
			writer.SetAttribute("ContentType", "image/png");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "jpg");
			writer.SetAttribute("ContentType", "image/jpeg");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "ttf");
			writer.SetAttribute("ContentType", "application/vnd.ms-opentype");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "odttf");
			writer.SetAttribute("ContentType", "application/vnd.ms-package.obfuscated-opentype");
			writer.EndElement();

			writer.StartElement("Default");
			writer.SetAttribute("Extension", "struct");
			writer.SetAttribute("ContentType", "application/vnd.ms-package.xps-documentstructure+xml");
			writer.EndElement();


			writer.StartElement("Override");
			writer.SetAttribute("PartName", "/docProps/core.xml");
			writer.SetAttribute("ContentType", "application/vnd.openxmlformats-package.core-properties+xml");
			writer.EndElement();

			// Attachment names may carry any extension. Each attachment therefore gets an Override
			// by full part name, using the caller's MIME type.
			foreach (Attachment attach in _attachments)
			{
				writer.StartElement("Override");
				writer.SetAttribute("PartName", "/Documents/1/Attachments/" + attach.Name);
				writer.SetAttribute("ContentType", attach.MimeType);
				writer.EndElement();
			}


			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}

		private MemoryStream GetFixedDocumentSequence()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartElement("FixedDocumentSequence");
			writer.SetAttribute("xmlns", "http://schemas.microsoft.com/xps/2005/06");

			writer.StartElement("DocumentReference");
			// The fixed document path is a fixed string, matching the "Documents/1" prefix that
			// every other part name in Generate uses.
			writer.SetAttribute("Source", "/Documents/1/FixedDocument.fdoc");
			writer.EndElement();

			writer.EndElement();
			writer.Flush();

			return writer.Stream;
		}

		private MemoryStream GetDocumentRelations()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("Relationships");
			writer.SetAttribute("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

			if (_bookmarks.Content.Count > 0)
			{
				writer.StartElement("Relationship");
				writer.SetAttribute("Id", "rId1");
				writer.SetAttribute("Type", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
				writer.SetAttribute("Target", "Structure/DocumentStructure.struct");
				writer.EndElement();
			}

			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}

		/// <summary>
		/// Writes one PageContent per page, in list order. A page's targets are listed as
		/// LinkTarget names, which gives the "#name" fragments written by WriteBookmarks something
		/// to resolve against.
		/// </summary>
		private MemoryStream GetFixedDocument()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartElement("FixedDocument");
			writer.SetAttribute("xmlns", "http://schemas.microsoft.com/xps/2005/06");

			int pageNo = 1;
			foreach (Page page in _pages)
			{
				writer.StartElement("PageContent");
				writer.SetAttribute("Source", "Pages/" + pageNo.ToString() + ".fpage");

				if (page.Targets.Count > 0)
				{
					writer.StartElement("PageContent.LinkTargets");
					foreach (Target target in page.Targets)
					{
						writer.StartElement("LinkTarget");
						writer.SetAttribute("Name", target.ResourceName());
						writer.EndElement();
					}
					writer.EndElement();
				}

				writer.EndElement();

				++pageNo;
			}

			writer.EndElement();
			writer.Flush();

			return writer.Stream;
		}

		private MemoryStream GetDocumentStructure()
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("DocumentStructure");
			writer.SetAttribute("xmlns", "http://schemas.microsoft.com/xps/2005/06/documentstructure");

			writer.StartElement("DocumentStructure.Outline");
			writer.StartElement("DocumentOutline");
			writer.SetAttribute("xml:lang", "en-US");

			// Top-level bookmarks start at outline level 1.
			this.WriteBookmarks(writer, _bookmarks.Content, 1);

			writer.EndElement();
			writer.EndElement();

			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}

		/// <summary>
		/// Writes a depth-first, flat sequence in which only OutlineLevel shows nesting. Example:
		/// entry A with child B and sibling C gives A at level 1, B at level 2, then C at level 1.
		/// </summary>
		private void WriteBookmarks(Writer writer, BookmarkCollection bookmarks, int level)
		{
			foreach (Bookmark b in bookmarks)
			{
				writer.StartElement("OutlineEntry");
				writer.SetAttribute("OutlineLevel", level);
				writer.SetAttribute("Description", b.Title);
				writer.SetAttribute("OutlineTarget", "../FixedDocument.fdoc#" + b.Target.ResourceName());
				writer.EndElement();

				if (b.Content.Count > 0)
					this.WriteBookmarks(writer, b.Content, level + 1);
			}
		}

		/// <summary>
		/// Lists every font and image the page uses as a required resource, with ids from their
		/// RelationId.
		/// </summary>
		private MemoryStream GetPageRelations(Page page, int pageNo)
		{
			Writer writer = new Writer(new MemoryStream());

			writer.StartDocument();
			writer.StartElement("Relationships");
			writer.SetAttribute("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

			foreach (Font font in page.Fonts)
			{
				writer.StartElement("Relationship");
				writer.SetAttribute("Id", font.RelationId());
				writer.SetAttribute("Type", "http://schemas.microsoft.com/xps/2005/06/required-resource");
				writer.SetAttribute("Target", font.ResourceName(true));
				writer.EndElement();
			}

			foreach (Image image in page.Images)
			{
				writer.StartElement("Relationship");
				writer.SetAttribute("Id", image.RelationId());
				writer.SetAttribute("Type", "http://schemas.microsoft.com/xps/2005/06/required-resource");
				writer.SetAttribute("Target", image.ResourceName(true));
				writer.EndElement();
			}

			if (page.Thumbnail != null)
			{
				writer.StartElement("Relationship");
				// The thumbnail id adds the page number to the final font and image count. Every
				// font or image relation number is at most that count, so no id repeats. Example:
				// with 2 fonts and 3 images, page 1 gets rId6 and page 2 gets rId7.
				writer.SetAttribute("Id", "rId"+(_indexes[0]+_indexes[1]+pageNo).ToString());
				writer.SetAttribute("Type", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail");
				writer.SetAttribute("Target", "../Resources/Thumbnails/thumbnail" +
					pageNo.ToString() + new Image(0, 0, page.Thumbnail, null).GetExtension());
				writer.EndElement();
			}

			writer.EndElement();
			writer.EndDocument();
			writer.Flush();

			return writer.Stream;
		}
		#endregion

		#endregion
	}
}
