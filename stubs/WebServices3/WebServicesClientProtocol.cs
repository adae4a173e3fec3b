// Stand-in for Web Services Enhancements 3.0 (Microsoft.Web.Services3), which no package registry
// serves. It holds only what the client calls: the proxy base class, which hands every call on to
// the framework's SoapHttpClientProtocol (plain SOAP over HTTP, which the server's .asmx reads),
// and the exception whose fault message the client inspects.
using System;
using System.Web.Services.Protocols;

namespace Microsoft.Web.Services3
{
    public class WebServicesClientProtocol : SoapHttpClientProtocol
    {
        /// <summary>
        /// Kept for the callers that ask for MTOM; the messages are sent as plain SOAP, with
        /// byte arrays in base64.
        /// </summary>
        public bool RequireMtom { get; set; }
    }

    /// <summary>
    /// A SOAP message as received, with the fault it carries.
    /// </summary>
    public class SoapEnvelope
    {
        public SoapException Fault { get; set; }
    }

    /// <summary>
    /// Raised when a response cannot be processed; Response holds the message and its fault.
    /// </summary>
    public class ResponseProcessingException : Exception
    {
        public ResponseProcessingException(SoapEnvelope response) : base(response.Fault.Message)
        {
            Response = response;
        }

        public SoapEnvelope Response { get; private set; }
    }
}
