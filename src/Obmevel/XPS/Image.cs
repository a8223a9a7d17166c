/*
 * Describes one picture placed in the XPS package: the path of its part, the relationship id that
 * refers to it, its file format and its encoded bytes. GetExtension and GetData make the same
 * choice, so the name always matches the content. A transparent colour forces PNG; otherwise a
 * JPEG compressor gives JPEG and any other compressor gives PNG. The hash key combines the source
 * image with the transparent colour, so one picture used with two different transparent colours
 * gets two keys.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Obmevel.XPS
{
    /// <summary>
    /// Image of the Document.
    /// </summary>
    internal partial class Image
    {
        private int                         _index;
        private int                         _relationId;
        private Obmevel.Graphics.Image      _image;
        private Obmevel.Graphics.Color      _transparentColor;
        
        
        public Image(int index, int relationId, Obmevel.Graphics.Image image, Obmevel.Graphics.Color transparentColor)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }
            
            _index            = index;
            _relationId       = relationId;
            _image            = image;
            _transparentColor = transparentColor;
        }
                

        /// <summary>
        /// With relative set, the path is seen from a part one folder inside Documents/1; otherwise
        /// it is the path from the package root. Example: index 3 with a JPEG compressor and no
        /// transparency gives image3.jpg in either form.
        /// </summary>
        public string ResourceName(bool relative)
        {
            if (relative)
            {
                return "../Resources/Images/image"
                    + _index + GetExtension();
            }
            else
            {
                return "Documents/1/Resources/Images/image"
                    + _index + GetExtension();
            }
        }
        

        /// <summary>
        /// Example: a relation id of 5 gives "rId5".
        /// </summary>
        public string RelationId()
        {
            return "rId" + _relationId;
        }
        

        /// <summary>
        /// Get image file extension.
        /// </summary>
        /// <returns>Image file extension.</returns>
        public string GetExtension()
        {
            if (_transparentColor == null &&
                _image.Preferences.Compressor.Type == Obmevel.Graphics.Image.Compressors.CompressorType.JPEG)
            {
                return ".jpg";
            }
            return ".png";
        }
           

        /// <summary>
        /// Get image data.
        /// </summary>
        /// <returns>Image data.</returns>
        public MemoryStream GetData()
        {
            // Save leaves the returned stream positioned at its end, so a reader must rewind it
            // first.
            MemoryStream stream = new MemoryStream();

            Bitmap image = _image.Preferences.Converter.ToNative(_image);

            if (_transparentColor != null)
            {
                // Pixels of the transparent colour become fully transparent. PNG is used because
                // JPEG has no alpha channel to keep that transparency.
                image.MakeTransparent(_transparentColor.ToNative());
                image.Save(stream, ImageFormat.Png);
            }
            else if (_image.Preferences.Compressor.Type == Obmevel.Graphics.Image.Compressors.CompressorType.JPEG)
            {
                ImageCodecInfo jpgEncoder = Obmevel.Graphics.Image.GetEncoderInfo("image/jpeg");
                Encoder        encoder    = Encoder.Quality;
                
                EncoderParameters parameters = new EncoderParameters(1);
                
                // The quality comes from the compressor, which this cast requires to be a
                // JPEGCompressor whenever its type is JPEG.
                EncoderParameter parameter = new EncoderParameter(encoder,
                    ((Obmevel.Graphics.Image.Compressors.JPEGCompressor)_image.Preferences.Compressor).Quality);

                parameters.Param[0] = parameter;
                image.Save(stream, jpgEncoder, parameters);
            }
            else
            {
                image.Save(stream, ImageFormat.Png);
            }
            
            return stream;
        }
        
        
        /// <summary>
        /// Gets the images hash key.
        /// </summary>
        /// <returns>Image hash key.</returns>
        public HashKey GetHashKey()
        {
            return new HashKey(_image, _transparentColor);
        }
    }
}
