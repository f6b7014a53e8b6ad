using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fdt.Communication;

namespace Fdt.Transformers
{
    /// <summary>
    /// Turns the communication objects of a protocol into FDT communication documents and back.
    /// </summary>
    public abstract class FdtCommunicationSchemaTransformer : FdtSchemaTransformer<FdtCommunicationSchemaTransformer>
    {
        /// <summary>
        /// True when devices of the protocol send data unasked (burst responses).
        /// </summary>
        public abstract bool IsDeviceInitiatedDataTransferSupportedByProtocol { get; }

        /// <summary>
        /// Reads a connect request.
        /// </summary>
        public abstract ConnectRequest CreateConnectRequestFromXml(string xmlConnectRequest, string xmlParameterDocument, string fdt121SystemTag, List<Guid> activeProtocolId);

        /// <summary>
        /// Writes a connect request.
        /// </summary>
        public abstract string CreateConnectRequestXml(ConnectRequest request);

        /// <summary>
        /// Reads a connect response.
        /// </summary>
        public abstract ConnectResponse CreateConnectResponseFromXml(string xmlDocument);

        /// <summary>
        /// Writes a connect response.
        /// </summary>
        public abstract string CreateConnectResponseXml(ConnectResponse response);

        /// <summary>
        /// Reads a disconnect request, or an abort in its place.
        /// </summary>
        public abstract DisconnectRequest CreateDisconnectRequestFromXml(string xmlDocument);

        /// <summary>
        /// Writes a disconnect request.
        /// </summary>
        public abstract string CreateDisconnectRequestXml(DisconnectRequest request);

        /// <summary>
        /// Reads a disconnect response.
        /// </summary>
        public abstract DisconnectResponse CreateDisconnectResponseFromXml(string xmlDocument);

        /// <summary>
        /// Creates the disconnect response for a connection that was aborted.
        /// </summary>
        public abstract DisconnectResponse CreateDisconnectResponseForAbort(Guid communicationReference);

        /// <summary>
        /// Writes a disconnect response.
        /// </summary>
        public abstract string CreateDisconnectResponseXml(DisconnectResponse response);

        /// <summary>
        /// Reads a transaction request.
        /// </summary>
        public abstract TransactionRequest CreateTransactionRequestFromXml(string xmlDocument);

        /// <summary>
        /// Writes a transaction request for the given connection.
        /// </summary>
        public abstract string CreateTransactionRequestXml(TransactionRequest request, Guid communicationReference);

        /// <summary>
        /// Creates the transaction response that is filled once the response document has arrived.
        /// </summary>
        public abstract TransactionResponse CreateEmptyTransactionResponse(TransactionRequest transactionRequest);

        /// <summary>
        /// Reads a transaction response.
        /// </summary>
        public abstract TransactionResponse CreateTransactionResponseFromXml(string xmlDocument);

        /// <summary>
        /// Writes a transaction response.
        /// </summary>
        public abstract string CreateTransactionResponseXml(TransactionResponse response);

        /// <summary>
        /// Tells which kind of transaction response a document holds.
        /// </summary>
        public abstract TypeOfTransactionResponse GetTypeOfTransactionResponse(string xmlDocument);

        /// <summary>
        /// Tells which kind of transaction request a document holds.
        /// </summary>
        public abstract TypeOfTransactionRequest GetTypeOfTransactionRequest(string xmlDocument);

        /// <summary>
        /// Writes a subscribe request.
        /// </summary>
        public abstract string CreateSubscribeRequestXml(SubscribeRequest subscriptionRequest);

        /// <summary>
        /// Reads a subscribe request.
        /// </summary>
        public abstract SubscribeRequest CreateSubscribeRequestFromXml(string xmlDocument);

        /// <summary>
        /// Writes a subscribe response.
        /// </summary>
        public abstract string CreateSubscribeResponseXml(SubscribeResponse subscribeResponse);

        /// <summary>
        /// Reads a subscribe response.
        /// </summary>
        public abstract SubscribeResponse CreateSubscribeResponseFromXml(string xmlDocument);

        /// <summary>
        /// Writes an unsubscribe request.
        /// </summary>
        public abstract string CreateUnsubscribeRequestXml(UnsubscribeRequest unsubscriptionRequest);

        /// <summary>
        /// Reads an unsubscribe request.
        /// </summary>
        public abstract UnsubscribeRequest CreateUnsubscribeRequestFromXml(string xmlDocument);

        /// <summary>
        /// Writes an unsubscribe response.
        /// </summary>
        public abstract string CreateUnsubscribeResponseXml(UnsubscribeResponse unsubscribeResponse);

        /// <summary>
        /// Reads an unsubscribe response.
        /// </summary>
        public abstract UnsubscribeResponse CreateUnsubscribeResponseFromXml(string xmlDocument);

        /// <summary>
        /// Writes an abort of the given connection.
        /// </summary>
        public abstract string CreateAbortXml(Guid communicationReference);

        /// <summary>
        /// Reads an abort.
        /// </summary>
        public abstract AbortMessage CreateAbortFromXml(string xmlDocument);

        /// <summary>
        /// Writes a communication error.
        /// </summary>
        public abstract string CreateCommunicationErrorXml(CommunicationError error);

        /// <summary>
        /// Reads a communication error.
        /// </summary>
        public abstract CommunicationError CreateCommunicationErrorFromXml(string errorXml);

        /// <summary>
        /// Creates the abort message for an abort that came in place of a response.
        /// </summary>
        public abstract AbortMessage CreateOnAbortMessage(string communicationReference);

        /// <summary>
        /// Writes the communication error for a response that was broken off.
        /// </summary>
        public abstract string CreateCommunicationErrorXmlForResponses(string systemGuiLabel);

        /// <summary>
        /// Writes the communication error for a subscribe response that did not come.
        /// </summary>
        public abstract string CreateCommunicationErrorXmlForSubscribeResponse(Guid communicationReference);

        /// <summary>
        /// Writes the communication error for an unsubscribe response that did not come.
        /// </summary>
        public abstract string CreateCommunicationErrorXmlForUnsubscribeResponse(Guid communicationReference);

        /// <summary>
        /// Parses a GUID.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">The text is not a GUID.</exception>
        protected static Guid CreateGuidWithCheck(string text)
        {
            Guid result;
            if (!Guid.TryParse(text, out result))
            {
                throw new FdtXmlTransformationException("'" + text + "' is not a valid GUID.");
            }
            return result;
        }

        /// <summary>
        /// Turns bin-hex text, two hex digits a byte, into bytes.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">The text is not bin-hex.</exception>
        protected static byte[] ConvertBinhexStringToArrayOfBytes(string binhex)
        {
            try
            {
                return Convert.FromHexString(binhex);
            }
            catch (FormatException e)
            {
                throw new FdtXmlTransformationException("'" + binhex + "' is not a bin-hex value.", e);
            }
        }

        /// <summary>
        /// Turns bytes into bin-hex text, two upper case hex digits a byte.
        /// </summary>
        protected static string ConvertArrayOfBytesToBinHexString(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// Returns the first fdt:CommunicationError below the element, or null.
        /// </summary>
        protected static XElement GetErrorInformationFromXmlWithoutCheck(XElement xml)
        {
            return xml.Descendants(Fdt121Schema.NsFdt + "CommunicationError").FirstOrDefault();
        }

        /// <summary>
        /// Returns the first fdt:CommunicationError below the element.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">There is none.</exception>
        protected static XElement GetErrorInformationFromXmlWithCheck(XElement xml)
        {
            XElement element = GetErrorInformationFromXmlWithoutCheck(xml);
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'CommunicationError' could not be found in the provided xml document.");
            }
            return element;
        }
    }
}
