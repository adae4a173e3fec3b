using System;

namespace MimeTro
{
    public class ServerUnlicensedException : System.ApplicationException
    {

    }
}
