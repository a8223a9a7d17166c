/*
 * Produces a detached CMS signature over the written PDF in two passes. Write emits the signature
 * dictionary with blank placeholders for Contents and ByteRange. Apply is called once the whole
 * file is in writer.Stream. It fills ByteRange with the spans outside Contents, signs those bytes
 * and writes the signature into the reserved Contents space.
 */
namespace Obmevel.PDF {
	using System;
	using System.Security.Cryptography.Pkcs;
	using System.Security.Cryptography.X509Certificates;
	using Obmevel.PDF.Atoms;

	internal class Signature: Object {
		private X509Certificate2 _certificate;
		private string   _reason;
		private string   _location;
		private string   _contactInfo;

		private Marker   _contents;
		private Marker   _byteRange;

		public Signature(X509Certificate2 certificate, string reason, string location, string contactInfo): base() {
			_certificate = certificate;
			_location    = location;
			_contactInfo = contactInfo;
			_reason      = reason;
		}

		public override void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			// A signature over a single byte is computed only to learn its encoded size, which
			// sets how much room Contents reserves.
			byte[] emptyContent = new byte[1];
			ContentInfo contentInfo = new ContentInfo(emptyContent);
			SignedCms signedCms = new SignedCms(contentInfo, true);
			CmsSigner cmsSigner = new CmsSigner(_certificate);
			signedCms.ComputeSignature(cmsSigner);
			// Reserves twice the encoded length plus two characters. The final signature that
			// Apply writes has to fit within this span.
			_contents = new Marker(new Padding(' ', signedCms.Encode().Length*2+2));
			// Fifty spaces are kept for the four ByteRange numbers that Apply writes later.
			_byteRange = new Marker(new Padding(' ', 50));
			dictionary.Add(new Name("Type"), new Name("Sig"));
			dictionary.Add(new Name("Filter"), new Name("Adobe.PPKLite", false));
			dictionary.Add(new Name("SubFilter"), new Name("adbe.pkcs7.detached", false));
			dictionary.Add(new Name("Contents"), _contents);
			dictionary.Add(new Name("ByteRange"), _byteRange);
			dictionary.Add(new Name("M"), new Date(DateTime.Now));
			if(!string.IsNullOrEmpty(_reason)) {
				dictionary.Add(new Name("Reason"), new Atoms.String(_reason));
			}
			if(!string.IsNullOrEmpty(_location)) {
				dictionary.Add(new Name("Location"), new Atoms.String(_location));
			}
			if(!string.IsNullOrEmpty(_contactInfo)) {
				dictionary.Add(new Name("ContactInfo"), new Atoms.String(_contactInfo));
			}
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
		/// <summary>
		/// Must run after the whole document has been written, since the last ByteRange span and
		/// the signed bytes depend on the final stream length.
		/// </summary>
		public void Apply(Writer writer) {
			Atoms.Array byteRange = new Atoms.Array();
			byteRange.Add(new Integer(0));
			byteRange.Add(new Integer(_contents.Start));
			byteRange.Add(new Integer(_contents.End));
			// Four numbers covering everything but Contents. With length 10000 and Contents at
			// 500..3000, this gives [0 500 3000 7000].
			byteRange.Add(new Integer((int)(writer.Stream.Length-_contents.End)));
			writer.Stream.Position = _byteRange.Start;
			byteRange.Write(writer);
			// In the same example, 10000 - 3000 + 500 = 7500 bytes: the prefix before Contents
			// followed by the suffix after it.
			byte[] content = new byte[(int)writer.Stream.Length-_contents.End+_contents.Start];
			writer.Stream.Position = 0;
			writer.Stream.Read(content, 0, _contents.Start);
			writer.Stream.Position = _contents.End;
			writer.Stream.Read(content, _contents.Start, (int)writer.Stream.Length-_contents.End);
			ContentInfo contentInfo = new ContentInfo(content);
			SignedCms signedCms = new SignedCms(contentInfo, true);
			CmsSigner cmsSigner = new CmsSigner(_certificate);
			signedCms.ComputeSignature(cmsSigner);
			Literal sigData = new Literal(signedCms.Encode());
			// The real signature overwrites the placeholder from the start of Contents.
			writer.Stream.Position = _contents.Start;
			sigData.Write(writer);
		}
	}
}
