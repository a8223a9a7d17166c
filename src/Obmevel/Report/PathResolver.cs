/*
 * Turns web application paths into physical file paths with the HttpServerUtility passed in, which
 * must not be null.
 */
using System;
using System.Web;


namespace Obmevel.Report
{
	public class PathResolver : IPathResolver
	{
		private HttpServerUtility _server;


		public PathResolver(HttpServerUtility server)
		{
			if(server == null) { throw new ArgumentNullException("server"); }
			_server = server;
		}


		public string Resolve(string path) { return _server.MapPath(path); }
	}
}
