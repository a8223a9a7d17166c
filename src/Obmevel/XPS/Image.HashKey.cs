/*
 * Combines an image reference and a transparent color into one lookup key. Equality and hashing
 * both go by the image's identity, plus the color when one is set.
 */
using System;
using Obmevel.Graphics;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.XPS
{
	internal partial class Image
	{
		public partial class HashKey
		{
			public HashKey(Obmevel.Graphics.Image image, Color transparentColor)
			{
				// A null image is rejected here because GetHashCode calls _image.GetHashCode()
				// with no check.
				if(image == null)
					throw new ArgumentNullException("image");

				_image = image;
				_transparentColor = transparentColor;
			}

			public Obmevel.Graphics.Image Image
			{
				get { return _image; }
			}

			public Color TransparentColor
			{
				get { return _transparentColor; }
			}

			public override int GetHashCode()
			{
				// Without a color the hash is just the image's hash. With one, the two hashes are
				// XORed.
				if(_transparentColor != null)
					return _image.GetHashCode() ^ _transparentColor.GetHashCode();
				
				return _image.GetHashCode();
			}

			public override bool Equals(object key)
			{
				if(key == null)
					return false;
				
				if(object.ReferenceEquals(key, this))
					return true;
				
				if(key is HashKey)
				{
					HashKey hashKey = (HashKey)key;

					// Images match by reference, so two separate image objects with identical
					// content are different keys. When this key's color is null, any key with the
					// same image matches.
					if(object.ReferenceEquals(_image, hashKey.Image))
					{
						if(_transparentColor != null)
						{
							if(_transparentColor.Equals(hashKey.TransparentColor))
								return true;
						}
						else
							return true;
					}
				}

				return false;
			}
		}
	}
}
