/*
 * Resource stores a resource type, an integer id and a MemoryStream of its data exactly as given,
 * and exposes them read-only. ResourceCollection is a plain list of them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obmevel.Report
{
	internal class Resource
	{
		private ResourceType _type;
		private int _id;
		private MemoryStream _stream;

		public Resource(ResourceType type, int id, MemoryStream stream)
		{
			_type = type;
			_id = id;
			_stream = stream;
		}

		public ResourceType Type
		{
			get { return _type; }
		}

		public int Id
		{
			get { return _id; }
		}

		public MemoryStream Stream
		{
			get { return _stream; }
		}
	}

	internal class ResourceCollection : List<Resource>
	{
		public ResourceCollection()
		{ }
	}
}
