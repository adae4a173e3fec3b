/*
 * SOAP client proxy for a four-operation upload service, built on the Web Services Enhancements 3
 * client protocol. Each method packs its arguments into an object array in parameter order and
 * passes it, with the operation name, to Invoke. The reply array holds the return value at index 0
 * and any out parameters after it, in declaration order. StartUpload returns a string and a chunk
 * size, and UploadPart, CompleteUpload and CancelUpload each take an identifier string. Only
 * UploadPart has a Begin/End pair, so several parts can be in flight at once. The event-argument
 * classes carry only the base exception, the cancelled flag and the user state.
 */
namespace JalviBex.MimeTro {
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Proxy of the server's upload web service (TransferService.asmx), with the calls that
    /// UploadClient makes.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="TransferServiceSoap", Namespace="http://www.transfer-service.example/TransferService/")]
    public class TransferServiceWse : Microsoft.Web.Services3.WebServicesClientProtocol {
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.transfer-service.example/TransferService/StartUpload", RequestNamespace="http://www.transfer-service.example/TransferService/", ResponseNamespace="http://www.transfer-service.example/TransferService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string StartUpload(string fileName, long fileSize, out int chunkSize, out string message) {
            // The reply is unpacked as [0] return string, [1] chunk size and [2] message. A reply
            // whose elements have other types makes the casts below throw InvalidCastException.
            object[] results = this.Invoke("StartUpload", new object[] {
                        fileName,
                        fileSize});
            chunkSize = ((int)(results[1]));
            message = ((string)(results[2]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.transfer-service.example/TransferService/UploadPart", RequestNamespace="http://www.transfer-service.example/TransferService/", ResponseNamespace="http://www.transfer-service.example/TransferService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UploadPart(string identifier, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] data, long position, int length, bool compressed) {
            // The data array is sent base64-encoded in the XML body. Position, length and the
            // compressed flag travel as separate elements beside it.
            object[] results = this.Invoke("UploadPart", new object[] {
                        identifier,
                        data,
                        position,
                        length,
                        compressed});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUploadPart(string identifier, byte[] data, long position, int length, bool compressed, System.AsyncCallback callback, object asyncState) {
            // Returns at once, and the callback runs when the reply arrives. EndUploadPart must
            // then be called with the returned IAsyncResult to get the reply string or the call's
            // exception.
            return this.BeginInvoke("UploadPart", new object[] {
                        identifier,
                        data,
                        position,
                        length,
                        compressed}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndUploadPart(System.IAsyncResult asyncResult) {
            // EndInvoke throws here any fault or transport error the call met, so errors surface
            // at the End call rather than at BeginUploadPart.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.transfer-service.example/TransferService/CompleteUpload", RequestNamespace="http://www.transfer-service.example/TransferService/", ResponseNamespace="http://www.transfer-service.example/TransferService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CompleteState CompleteUpload(string identifier, string fileName, uint crc, out string message) {
            // The crc is sent as an unsigned 32-bit value, the same type as CrcStream.ReadCrc.
            object[] results = this.Invoke("CompleteUpload", new object[] {
                        identifier,
                        fileName,
                        crc});
            message = ((string)(results[1]));
            // The first reply element is deserialized as CompleteState, and the second is the
            // reply's message text.
            return ((CompleteState)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.transfer-service.example/TransferService/CancelUpload", RequestNamespace="http://www.transfer-service.example/TransferService/", ResponseNamespace="http://www.transfer-service.example/TransferService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CancelUpload(string identifier) {
            // This reply carries no values, so its result array is discarded, but a fault still
            // throws from Invoke.
            this.Invoke("CancelUpload", new object[] {
                        identifier});
        }
    }
    
    /// <remarks/>
    public class StartUploadCompletedEventArgs : AsyncCompletedEventArgs {
        internal StartUploadCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public class UploadPartCompletedEventArgs : AsyncCompletedEventArgs {
        internal UploadPartCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public class CompleteUploadCompletedEventArgs : AsyncCompletedEventArgs {
        internal CompleteUploadCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
    
    /// <remarks/>
    public class CancelUploadCompletedEventArgs : AsyncCompletedEventArgs {
        internal CancelUploadCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
        }
    }
}
