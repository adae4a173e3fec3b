/*
 * Exception with a fixed message saying the license does not allow uploads.
 */
using System;

namespace MimeTro
{
    public class ServerUnlicensedException : System.ApplicationException
    {
        public ServerUnlicensedException() : base("This server's licence does not allow uploads.") { }
    }
}
