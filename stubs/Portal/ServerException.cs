// Stand-in for the id.net SDK's ServerException (the portal's server could not be reached). The
// stand-in has no server, so it never raises one itself.
using System;

public class ServerException : Exception {
	public ServerException(string message) : base(message) {
	}
}
