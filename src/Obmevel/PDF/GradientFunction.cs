/*
 * Turns a ColorBlend into a sampled PDF function, function type 0, written as a stream object.
 * CreateGradient fills a fixed 35 samples by linear interpolation between the blend stops. Write
 * packs each sample as three RGB bytes, compresses the bytes with the document's Flate compressor,
 * encrypts them when the writer has an encryptor, and then records the final length in the
 * dictionary before writing the stream.
 */
using System.IO;
using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    /// <summary>
    /// Represents a function object that creates binary value.
    /// This is also an indirect object.
    /// </summary>
    partial class GradientFunction : Object
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="blend">The color blend object.</param>
        public GradientFunction(ColorBlend blend)
        {
            if (blend == null)
            {
                throw new System.ArgumentNullException("blend");
            }

            _blend = blend;
        }

        /// <summary>
        /// Each segment starts at index i with stop k's color and steps linearly toward stop k+1
        /// until index Offset[k+1] * length; after the last stop, the rest is filled with its
        /// color. Example: two stops, black at 0 and white at 1, length 35: next is 35, the step is
        /// 255 / 35, about 7.29, so sample 34 is about 247. The first stop's offset is never read.
        /// A single stop fills every sample with its color.
        /// </summary>
        Color[] CreateGradient(int length)
        {
            Color[] colors = new Color[length];
            int i = 0, k = 0, c = _blend.Count;
            while (i < length)
            {
                if (k < c - 1)
                {
                    Color sc = _blend[k].Color;
                    Color ec = _blend[k + 1].Color;
                    int next = (int)(_blend[k + 1].Offset * length);
                    float diff = next - i;
                    // Guards the division when a stop falls on the current index. The loop then
                    // writes nothing for that segment and moves on.
                    if (diff == 0.0f)
                    {
                        diff = 1.0f;
                    }
                    float rinc = (ec.R - sc.R) / diff;
                    float ginc = (ec.G - sc.G) / diff;
                    float binc = (ec.B - sc.B) / diff;
                    float r = sc.R, g = sc.G, b = sc.B;
                    for (; i < next; i++)
                    {
                        // The byte cast truncates, so 247.9 becomes 247.
                        colors[i] = new Color((byte)r, (byte)g, (byte)b);
                        r += rinc;
                        g += ginc;
                        b += binc;
                    }
                    k++;
                }
                else
                {
                    Color fc = _blend[k].Color;
                    for (; i < length; i++)
                    {
                        colors[i] = fc;
                    }
                }
            }
            return colors;
        }

        public override void Write(Writer writer)
        {
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)0x0a);

            Dictionary dictionary = new Dictionary();
            dictionary.WrapBound = 1;
            dictionary.Add(new Name("FunctionType"), new Integer(0));
            dictionary.Add(new Name("BitsPerSample"), new Integer(8));
            Array domain = new Array();
            domain.Add(new Integer(0));
            domain.Add(new Integer(1));
            dictionary.Add(new Name("Domain"), domain);

            // Computes the number of colors and creates the gradient sequence.
            int colorCount = 35;
            Color[] colors = CreateGradient(colorCount);
            
            // Creates the colors sequence.
            Array size = new Array();
            size.Add(new Integer(colorCount));
            dictionary.Add(new Name("Size"), size);
            Array encode = new Array();
            encode.Add(new Integer(0));
            encode.Add(new Integer(colorCount - 1));
            dictionary.Add(new Name("Encode"), encode);
            Array range = new Array();
            range.Add(new Integer(0));
            range.Add(new Integer(1));
            range.Add(new Integer(0));
            range.Add(new Integer(1));
            range.Add(new Integer(0));
            range.Add(new Integer(1));
            dictionary.Add(new Name("Range"), range);

            // Writes the sequence.
            MemoryStream data = new MemoryStream();
            // Three bytes per sample, so 35 samples give 105 bytes before compression.
            for (int i = 0; i < colorCount; i++)
            {
                Color color = colors[i];
                data.WriteByte(color.R);
                data.WriteByte(color.G);
                data.WriteByte(color.B);
            }
            // Each stream is rewound before it is read, for the compressor and again for the
            // cipher.
            data.Position = 0;
            data = _document.FlateCompressor.Deflate(data);
            Encryptor encryptor = writer.Encryptor;
            if (encryptor != null)
            {
                data.Position = 0;
                data = encryptor.Cipher.Encrypt(data, encryptor.Key, encryptor.Document.Cipher);
            }

            // Length is taken after compression and encryption, so it matches the bytes written
            // below.
            dictionary.Add(new Name("Length"), new Long(data.Length));
            dictionary.Add(new Name("Filter"), new Name("FlateDecode"));
            dictionary.Write(writer);

            writer.Write((byte)0x0a);
            writer.Write("stream");
            // The stream data sits between CR LF pairs, after the stream keyword and before
            // endstream.
            writer.Write((byte)0x0D);
            writer.Write((byte)0x0A);
            writer.WriteUnchecked(data.ToArray());
            writer.Write((byte)0x0D);
            writer.Write((byte)0x0A);
            writer.Write("endstream");
            writer.Write((byte)0x0a);

            writer.Write("endobj");
            writer.Write((byte)0x0a);
        }
    }
}
