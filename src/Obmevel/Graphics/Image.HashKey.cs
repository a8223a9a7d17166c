/*
 * Serves as a hash key for an image: a location string plus the converter and compressor applied
 * to it. Two keys are equal when the location strings match and both the converter and the
 * compressor report Equals.
 */
using System;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public partial class HashKey
		{
			/// <summary>
			/// All three parts must be non-null, which lets GetHashCode and Equals call into them
			/// without checks.
			/// </summary>
			public HashKey(string location, Converters.Converter converter, Compressors.Compressor compressor)
			{
				if (location == null)
					throw new ArgumentNullException("location");

				if (converter == null)
					throw new ArgumentNullException("converter");

				if (compressor == null)
					throw new ArgumentNullException("compressor");

				_location = location;
				_converter = converter;
				_compressor = compressor;
			}

			public string Location
			{
				get { return _location; }
			}

			public Converters.Converter Converter
			{
				get { return _converter; }
			}

			public Compressors.Compressor Compressor
			{
				get { return _compressor; }
			}

			public override int GetHashCode()
			{
				// XOR of the three hashes; since equal converters and equal compressors hash
				// alike, equal keys do too.
				return _location.GetHashCode() ^ _converter.GetHashCode() ^ _compressor.GetHashCode();
			}

			public override bool Equals(object key)
			{
				if (key == null)
					return false;

				if (key == this)
					return true;

				if (key is HashKey)
				{
					HashKey k = (HashKey)key;

					// The location is compared by string value, so two distinct string objects
					// with the same text still match.
					if ((_location == k.Location) && _converter.Equals(k.Converter) && _compressor.Equals(k.Compressor))
						return true;
				}

				return false;
			}
		}
	}
}
