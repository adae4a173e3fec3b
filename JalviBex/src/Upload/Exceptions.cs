using System;

namespace JalviBex.Upload
{
    /// <summary>
    /// The server refused a call with a message of its own, or could not be reached.
    /// </summary>
    public class ServerMessageException : ApplicationException
    {
        public ServerMessageException(string message) : base(message) { }
        public ServerMessageException(string message, Exception inner) : base(message, inner) { }
    }

    public class ServerNotFoundException : ApplicationException
    {
        public ServerNotFoundException(string message, Exception inner) : base(message, inner) { }
    }

    public class BadAuthenticationException : ApplicationException
    {
        public BadAuthenticationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The server refused the message's security timestamp: the two clocks are too far apart.
    /// </summary>
    public class WSETimeSyncException : ApplicationException
    {
        public WSETimeSyncException() { }
        public WSETimeSyncException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The server's checksum of the received file differs from the client's.
    /// </summary>
    public class CRCFailureException : ApplicationException
    {
        public CRCFailureException(string message) : base(message) { }
    }

    public class UnableToAccessFileException : ApplicationException
    {
        public UnableToAccessFileException(string message, Exception inner) : base(message, inner) { }
    }

    public class UnableToAccessFileOnResumeException : ApplicationException
    {
        public UnableToAccessFileOnResumeException(string message, Exception inner) : base(message, inner) { }
    }
}
