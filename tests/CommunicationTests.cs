/*
 * Exercises the HART communication transformer by writing each kind of message to XML and reading
 * it back, and by feeding it hand-built or broken documents. The broken documents must be refused
 * with FdtXmlTransformationException. Connect, disconnect, transaction, subscription, abort and
 * communication error messages each get a round trip. The classifiers GetTypeOfTransactionResponse
 * and GetTypeOfTransactionRequest are run mostly on documents the transformer wrote itself. The
 * helpers keep the writing and reading pairs and the address comparisons short, and Reference and
 * SystemTag are fixed Guids shared by the tests.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Xunit;

namespace Fdt.Transformers.Hart.Tests
{
    public class CommunicationTests
    {
        /// <summary>
        /// Default namespace of the hand-built documents. Documents the transformer writes are also
        /// searched in it through XName.Get, for example to reach SubscribeResponse.
        /// </summary>
        private const string NsHart = "x-schema:FDTHARTCommunicationSchema.xml";
        /// <summary>
        /// Communication reference carried by the messages. Its string form is also spelled out in
        /// the rows of BadTransactionRequestsAreRefused and BadTransactionResponsesAreRefused, so
        /// those rows must change with it.
        /// </summary>
        private static readonly Guid Reference = new Guid("44780ac9-0b46-42d3-95fd-2100cd7897da");
        /// <summary>
        /// Its string form is passed to the connect request reader, and it must come back as
        /// DtmSystemTag.
        /// </summary>
        private static readonly Guid SystemTag = new Guid("0b3c6c41-8c1d-4a43-9b0e-7d1f0f9e2a11");

        /// <summary>
        /// xUnit builds a new instance for each test, so Fdt120Compatibility set in
        /// Fdt120CompatibilityDropsSystemTagAndBurstFrame does not leak into other tests.
        /// </summary>
        private readonly HartFdtCommunicationSchemaTransformer transformer = new HartFdtCommunicationSchemaTransformer();

        /// <summary>
        /// Writes a connect request and reads it back. The reader gets null as second argument, the
        /// system tag as a string, and a list holding only the request's own protocol id. The cast
        /// throws if the reader returns any other request type.
        /// </summary>
        private HartConnectRequest RoundTrip(HartConnectRequest request)
        {
            string xml = transformer.CreateConnectRequestXml(request);
            return (HartConnectRequest)transformer.CreateConnectRequestFromXml(xml, null, SystemTag.ToString(), new List<Guid> { request.ProtocolId });
        }

        /// <summary>
        /// Compares the fields every HART address kind has. The five long address bytes are
        /// compared as one array, so a failure shows all five at once.
        /// </summary>
        private static void AssertSameAddress(HartDeviceAddress expected, HartDeviceAddress actual)
        {
            Assert.Equal(expected.ShortAddress, actual.ShortAddress);
            Assert.Equal(expected.ShortTag, actual.ShortTag);
            Assert.Equal(expected.LongTag, actual.LongTag);
            Assert.Equal(expected.AddressingMode, actual.AddressingMode);
            Assert.Equal(new[] { expected.LongAddress.Address1, expected.LongAddress.Address2, expected.LongAddress.Address3, expected.LongAddress.Address4, expected.LongAddress.Address5 },
                         new[] { actual.LongAddress.Address1, actual.LongAddress.Address2, actual.LongAddress.Address3, actual.LongAddress.Address4, actual.LongAddress.Address5 });
        }

        /// <summary>
        /// Wraps body in an FDT root with the HART namespace as default and the fdt prefix bound,
        /// so rows can use fdt:CommunicationData and fdt:CommunicationError.
        /// </summary>
        private static string Document(string body)
        {
            return "<FDT xmlns=\"" + NsHart + "\" xmlns:fdt=\"" + Fdt121Schema.NsFdt + "\">" + body + "</FDT>";
        }

        /// <summary>
        /// A short-address request on the basic protocol keeps its protocol id, system tag, short
        /// address 5, addressing mode, preamble count 7 and PrimaryMaster false.
        /// </summary>
        [Fact]
        public void BasicConnectRequestRoundTrips()
        {
            var address = new HartDeviceAddress(5, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress());
            var read = RoundTrip(new HartConnectRequest(HartBasicInfo.ProtocolId, SystemTag, address) { PreambleCount = 7, PrimaryMaster = false });

            Assert.Equal(HartBasicInfo.ProtocolId, read.ProtocolId);
            Assert.Equal(SystemTag, read.DtmSystemTag);
            Assert.Equal(5, read.Address.ShortAddress);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.shortAddress, read.Address.AddressingMode);
            Assert.Equal(7, read.PreambleCount);
            Assert.False(read.PrimaryMaster);
        }

        /// <summary>
        /// An IP address on the HART-IP protocol and a wireless address on the wireless protocol
        /// each come back as their own address subclass. This includes the IPv6 text, port 5094 and
        /// network id 1234.
        /// </summary>
        [Fact]
        public void ExtendedConnectRequestsRoundTrip()
        {
            var ip = new HartDeviceIpAddress("fe80::1", "SHORT", "long tag", 3, HartDeviceAddress.AddressingModeSelection.longAddress,
                                             new HartLongAddress(1, 2, 3, 4, 5), HartDeviceIpAddress.IpVersion.IPv6) { Port = 5094 };
            var read = RoundTrip(new HartConnectRequest(HartIpInfo.ProtocolId, SystemTag, ip) { PreambleCount = 5, PrimaryMaster = true });

            Assert.Equal(HartIpInfo.ProtocolId, read.ProtocolId);
            var readIp = Assert.IsType<HartDeviceIpAddress>(read.Address);
            AssertSameAddress(ip, readIp);
            Assert.Equal("fe80::1", readIp.Address);
            Assert.Equal(5094u, readIp.Port);
            Assert.Equal(HartDeviceIpAddress.IpVersion.IPv6, readIp.IpProtocolVersion);
            Assert.Equal(5, read.PreambleCount);
            Assert.True(read.PrimaryMaster);

            var wireless = new HartDeviceWirelessAddress("W1", "wireless", 0, HartDeviceAddress.AddressingModeSelection.longTag,
                                                         new HartLongAddress(9, 8, 7, 6, 5)) { NetworkID = 1234 };
            read = RoundTrip(new HartConnectRequest(HartWirelessInfo.ProtocolId, SystemTag, wireless));

            var readWireless = Assert.IsType<HartDeviceWirelessAddress>(read.Address);
            AssertSameAddress(wireless, readWireless);
            Assert.Equal((ushort)1234, readWireless.NetworkID);
            // The wireless request sets no PreambleCount, so the value read back is null rather
            // than a default number.
            Assert.Null(read.PreambleCount);
        }

        [Fact]
        public void ConnectResponseRoundTripsWithLongAddress()
        {
            var address = new HartDeviceAddress(2, "TAG", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress(18, 47, 1, 2, 3));
            var read = (HartConnectResponse)transformer.CreateConnectResponseFromXml(
                transformer.CreateConnectResponseXml(new HartConnectResponse(Reference, 5, true, address)));

            Assert.Equal(Reference, read.CommunicationReference);
            Assert.Equal(5, read.PreambleCount);
            Assert.True(read.PrimaryMaster);
            // The written address carries short tag TAG, yet the expected one has empty tags. Only
            // short address, mode and long address bytes come back from a connect response.
            AssertSameAddress(new HartDeviceAddress(2, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, address.LongAddress), read.Address);
        }

        [Fact]
        public void DisconnectAndAbortAreReadAsDisconnect()
        {
            // A plain disconnect request reads back with AbortPendingTransactions false.
            var request = (HartDisconnectRequest)transformer.CreateDisconnectRequestFromXml(transformer.CreateDisconnectRequestXml(new HartDisconnectRequest(Reference)));
            Assert.Equal(Reference, request.CommunicationReference);
            Assert.False(request.AbortPendingTransactions);

            // The abort document is given to the disconnect request reader and must still yield a
            // disconnect request, now with AbortPendingTransactions set.
            var abort = (HartDisconnectRequest)transformer.CreateDisconnectRequestFromXml(transformer.CreateAbortXml(Reference));
            Assert.Equal(Reference, abort.CommunicationReference);
            Assert.True(abort.AbortPendingTransactions);

            var response = (HartDisconnectResponse)transformer.CreateDisconnectResponseFromXml(transformer.CreateDisconnectResponseXml(new HartDisconnectResponse(Reference)));
            Assert.Equal(Reference, response.CommunicationReference);
            // CreateDisconnectResponseForAbort needs no document; it builds the response from the
            // reference alone.
            Assert.Equal(Reference, ((HartDisconnectResponse)transformer.CreateDisconnectResponseForAbort(Reference)).CommunicationReference);
        }

        /// <summary>
        /// The payload is written as hex digits without separators in the byteArray attribute of
        /// fdt:CommunicationData: bytes 0x82, 0x00, 0xFF become "8200FF". Reading parses them back
        /// into the same three bytes.
        /// </summary>
        [Fact]
        public void TransactionRequestRoundTripsBinHexPayload()
        {
            var request = new HartTransactionRequest(17) { CommunicationData = new byte[] { 0x82, 0x00, 0xFF } };
            string xml = transformer.CreateTransactionRequestXml(request, Reference);
            Assert.Equal("8200FF", XElement.Parse(xml).Element(XName.Get("DataExchangeRequest", NsHart)).Element(Fdt121Schema.NsFdt + "CommunicationData").Attribute("byteArray").Value);

            var read = (HartTransactionRequest)transformer.CreateTransactionRequestFromXml(xml);
            Assert.Equal(17, read.CommandNumber);
            Assert.Equal(request.CommunicationData, read.CommunicationData);
        }

        /// <summary>
        /// Device status 0x40 with command status 5 round-trips, and the unset communication status
        /// stays null. BurstFrame true survives here because compatibility is off.
        /// </summary>
        [Fact]
        public void TransactionResponseRoundTripsStatusAndPayload()
        {
            var response = new HartTransactionResponse(Reference, 3, true, new HartStatus(0x40) { CommandStatus = 5 }) { CommunicationData = new byte[] { 1, 0xAB } };
            var read = (HartTransactionResponse)transformer.CreateTransactionResponseFromXml(transformer.CreateTransactionResponseXml(response));

            Assert.Equal(Reference, read.CommunicationReference);
            Assert.Equal(3, read.CommandNumber);
            Assert.True(read.BurstFrame);
            Assert.Equal(0x40, read.Status.DeviceStatus);
            Assert.Equal(5, read.Status.CommandStatus);
            Assert.Null(read.Status.CommunicationStatus);
            Assert.Equal(response.CommunicationData, read.CommunicationData);

            // Only the type of the empty response is checked.
            Assert.IsType<HartTransactionResponse>(transformer.CreateEmptyTransactionResponse(new HartTransactionRequest(0)));
        }

        /// <summary>
        /// burstFrame 1 means a burst response, while 0 or a missing attribute means a plain one.
        /// Unsubscribe responses and aborts count as abort responses and a communication error
        /// counts as Error, while a ConnectResponse is refused.
        /// </summary>
        [Fact]
        public void TypeOfTransactionDocumentsIsRecognised()
        {
            Assert.Equal(TypeOfTransactionResponse.BurstTransactionResponse, transformer.GetTypeOfTransactionResponse(Document("<DataExchangeResponse burstFrame=\"1\"/>")));
            Assert.Equal(TypeOfTransactionResponse.TransactionResponse, transformer.GetTypeOfTransactionResponse(Document("<DataExchangeResponse burstFrame=\"0\"/>")));
            Assert.Equal(TypeOfTransactionResponse.TransactionResponse, transformer.GetTypeOfTransactionResponse(Document("<DataExchangeResponse/>")));
            Assert.Equal(TypeOfTransactionResponse.AbortTransactionResponse, transformer.GetTypeOfTransactionResponse(transformer.CreateUnsubscribeResponseXml(new HartUnsubscribeResponse(Reference))));
            Assert.Equal(TypeOfTransactionResponse.AbortTransactionResponse, transformer.GetTypeOfTransactionResponse(transformer.CreateAbortXml(Reference)));
            Assert.Equal(TypeOfTransactionResponse.Error, transformer.GetTypeOfTransactionResponse(transformer.CreateCommunicationErrorXmlForResponses("device")));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.GetTypeOfTransactionResponse(Document("<ConnectResponse/>")));

            Assert.Equal(TypeOfTransactionRequest.TransactionRequest, transformer.GetTypeOfTransactionRequest(transformer.CreateTransactionRequestXml(new HartTransactionRequest(1), Reference)));
            Assert.Equal(TypeOfTransactionRequest.SubscribeRequest, transformer.GetTypeOfTransactionRequest(transformer.CreateSubscribeRequestXml(new HartSubscribeRequest(Reference))));
            // A document holding two request elements is refused rather than classified by the
            // first one.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.GetTypeOfTransactionRequest(Document("<DataExchangeRequest/><SubscribeRequest/>")));
        }

        /// <summary>
        /// Each subscription message keeps its reference, and the subscribe response also keeps
        /// BurstModeDetected true.
        /// </summary>
        [Fact]
        public void SubscriptionsRoundTrip()
        {
            Assert.Equal(Reference, ((HartSubscribeRequest)transformer.CreateSubscribeRequestFromXml(transformer.CreateSubscribeRequestXml(new HartSubscribeRequest(Reference)))).CommunicationReference);

            var response = (HartSubscribeResponse)transformer.CreateSubscribeResponseFromXml(transformer.CreateSubscribeResponseXml(new HartSubscribeResponse(Reference, true)));
            Assert.Equal(Reference, response.CommunicationReference);
            Assert.True(response.BurstModeDetected);

            Assert.Equal(Reference, ((HartUnsubscribeRequest)transformer.CreateUnsubscribeRequestFromXml(transformer.CreateUnsubscribeRequestXml(new HartUnsubscribeRequest(Reference)))).CommunicationReference);
            Assert.Equal(Reference, ((HartUnsubscribeResponse)transformer.CreateUnsubscribeResponseFromXml(transformer.CreateUnsubscribeResponseXml(new HartUnsubscribeResponse(Reference)))).CommunicationReference);
        }

        /// <summary>
        /// The abort written from a reference reads back with one detail entry.
        /// </summary>
        [Fact]
        public void AbortIsReadBack()
        {
            var abort = (HartAbortMessage)transformer.CreateAbortFromXml(transformer.CreateAbortXml(Reference));
            Assert.Equal(Reference, abort.CommunicationReference);
            Assert.Single(abort.Details);

            // The reference is parsed from its string form, and the first detail names the
            // transformer class as its source.
            var onAbort = (HartAbortMessage)transformer.CreateOnAbortMessage(Reference.ToString());
            Assert.Equal(Reference, onAbort.CommunicationReference);
            Assert.Equal(nameof(HartFdtCommunicationSchemaTransformer), onAbort.Details[0].Source);
        }

        /// <summary>
        /// A full error keeps its value, written by enum name as communicationError="timeout",
        /// together with its label, code and descriptor.
        /// </summary>
        [Fact]
        public void CommunicationErrorsRoundTrip()
        {
            var error = new CommunicationError(CommunicationErrors.timeout, "Device 1") { ErrorCode = "16", ErrorDescriptor = "no answer" };
            string xml = transformer.CreateCommunicationErrorXml(error);
            Assert.Contains("communicationError=\"timeout\"", xml);
            var read = transformer.CreateCommunicationErrorFromXml(xml);
            Assert.Equal(CommunicationErrors.timeout, read.Error);
            Assert.Equal("Device 1", read.DtmSystemGuiLabel);
            Assert.Equal("16", read.ErrorCode);
            Assert.Equal("no answer", read.ErrorDescriptor);

            // The error built for responses reads back as unknownError with the given label and no
            // code.
            read = transformer.CreateCommunicationErrorFromXml(transformer.CreateCommunicationErrorXmlForResponses("Device 2"));
            Assert.Equal(CommunicationErrors.unknownError, read.Error);
            Assert.Equal("Device 2", read.DtmSystemGuiLabel);
            Assert.Null(read.ErrorCode);

            // The error variants for subscribe and unsubscribe responses put unknownError into the
            // fdt:communicationError attribute of the response element. They still read as
            // ordinary responses, and the subscribe one has BurstModeDetected false.
            xml = transformer.CreateCommunicationErrorXmlForSubscribeResponse(Reference);
            Assert.Equal("unknownError", XElement.Parse(xml).Element(XName.Get("SubscribeResponse", NsHart)).Attribute(Fdt121Schema.NsFdt + "communicationError").Value);
            Assert.False(((HartSubscribeResponse)transformer.CreateSubscribeResponseFromXml(xml)).BurstModeDetected);

            xml = transformer.CreateCommunicationErrorXmlForUnsubscribeResponse(Reference);
            Assert.Equal("unknownError", XElement.Parse(xml).Element(XName.Get("UnsubscribeResponse", NsHart)).Attribute(Fdt121Schema.NsFdt + "communicationError").Value);
            Assert.Equal(Reference, ((HartUnsubscribeResponse)transformer.CreateUnsubscribeResponseFromXml(xml)).CommunicationReference);
        }

        /// <summary>
        /// Null, empty and unterminated text and an FDT root without any message must all surface
        /// as exactly FdtXmlTransformationException. Assert.Throws does not accept subclasses or
        /// other exception types.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<FDT")]
        [InlineData("<FDT xmlns=\"" + NsHart + "\"/>")]
        public void UnusableDocumentsAreRefused(string xml)
        {
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectResponseFromXml(xml));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateAbortFromXml(xml));
        }

        /// <summary>
        /// Rows: commandNumber missing, commandNumber 256, a reference that is not a Guid, the
        /// reference missing, and a byteArray containing the non-hex character Z.
        /// </summary>
        [Theory]
        [InlineData("<DataExchangeRequest communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\"/>")]
        [InlineData("<DataExchangeRequest communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\" commandNumber=\"256\"/>")]
        [InlineData("<DataExchangeRequest communicationReference=\"not a guid\" commandNumber=\"1\"/>")]
        [InlineData("<DataExchangeRequest commandNumber=\"1\"/>")]
        [InlineData("<DataExchangeRequest communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\" commandNumber=\"1\"><fdt:CommunicationData byteArray=\"8Z\"/></DataExchangeRequest>")]
        public void BadTransactionRequestsAreRefused(string body)
        {
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateTransactionRequestFromXml(Document(body)));
        }

        /// <summary>
        /// Rows: no Status child, a Status holding only deviceStatus, and a deviceStatus of "x"
        /// that is not a number.
        /// </summary>
        [Theory]
        [InlineData("<DataExchangeResponse communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\" commandNumber=\"1\"/>")]
        [InlineData("<DataExchangeResponse communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\" commandNumber=\"1\"><Status deviceStatus=\"0\"/></DataExchangeResponse>")]
        [InlineData("<DataExchangeResponse communicationReference=\"44780ac9-0b46-42d3-95fd-2100cd7897da\" commandNumber=\"1\"><Status deviceStatus=\"x\"><CommandResponse value=\"0\"/></Status></DataExchangeResponse>")]
        public void BadTransactionResponsesAreRefused(string body)
        {
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateTransactionResponseFromXml(Document(body)));
        }

        [Fact]
        public void ResponseWithoutStatusValueIsNotWritten()
        {
            // A status holding only the device value, with neither command nor communication
            // status, cannot be written.
            var response = new HartTransactionResponse(Reference, 1, false, new HartStatus(0));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateTransactionResponseXml(response));
        }

        /// <summary>
        /// The extended-schema template takes the addressing mode and the fifth long address byte
        /// through string.Format placeholders {0} and {1}.
        /// </summary>
        [Fact]
        public void BadConnectRequestsAreRefused()
        {
            var basic = new List<Guid> { HartBasicInfo.ProtocolId };
            string extended = "<FDT xmlns=\"x-schema:#FDTHART_ExtendedCommunicationSchema\"><ConnectRequest shortAddress=\"0\" shortTag=\"\" longTag=\"\" addressingMode=\"{0}\" "
                              + "longAddressByte1=\"0\" longAddressByte2=\"0\" longAddressByte3=\"0\" longAddressByte4=\"0\" longAddressByte5=\"{1}\" /></FDT>";

            // The mode spelled ShortAddress is refused while shortAddress is the enum name, so
            // case matters. A long address byte of 256 is refused as well.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "ShortAddress", "0"), null, SystemTag.ToString(), basic));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "shortAddress", "256"), null, SystemTag.ToString(), basic));
            // A system tag that is not a Guid, or is null, makes reading fail.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "shortAddress", "0"), null, "not a guid", basic));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "shortAddress", "0"), null, null, basic));
            // Protocol lists holding only HART-IP or only wireless refuse the extended document,
            // as does a basic document whose ConnectRequest has no attributes.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "shortAddress", "0"), null, SystemTag.ToString(), new List<Guid> { HartIpInfo.ProtocolId }));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(string.Format(extended, "shortAddress", "0"), null, SystemTag.ToString(), new List<Guid> { HartWirelessInfo.ProtocolId }));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestFromXml(Document("<ConnectRequest/>"), null, SystemTag.ToString(), basic));
        }

        /// <summary>
        /// Writing is refused for a basic-protocol request addressed by short tag and for request
        /// and response objects that are not the HART subclasses. CreateOnAbortMessage refuses a
        /// reference that is not a Guid or is null. A null disconnect request gives
        /// ArgumentNullException instead.
        /// </summary>
        [Fact]
        public void ObjectsOfTheWrongKindAreRefused()
        {
            var tagged = new HartDeviceAddress(0, "TAG", "", HartDeviceAddress.AddressingModeSelection.shortTag, new HartLongAddress());
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestXml(new HartConnectRequest(HartBasicInfo.ProtocolId, SystemTag, tagged)));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateConnectRequestXml(new OtherConnectRequest()));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateTransactionResponseXml(new OtherTransactionResponse()));
            Assert.Throws<ArgumentNullException>(() => transformer.CreateDisconnectRequestXml(null));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateOnAbortMessage("not a guid"));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateOnAbortMessage(null));
        }

        /// <summary>
        /// With the switch on, the connect request is written without systemTag. A burst response
        /// written and read again comes back with BurstFrame false.
        /// </summary>
        [Fact]
        public void Fdt120CompatibilityDropsSystemTagAndBurstFrame()
        {
            transformer.Fdt120Compatibility = true;
            var address = new HartDeviceAddress(1, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress());
            Assert.DoesNotContain("systemTag", transformer.CreateConnectRequestXml(new HartConnectRequest(HartBasicInfo.ProtocolId, SystemTag, address)));

            var response = new HartTransactionResponse(Reference, 3, true, new HartStatus(0) { CommunicationStatus = 0 });
            Assert.False(((HartTransactionResponse)transformer.CreateTransactionResponseFromXml(transformer.CreateTransactionResponseXml(response))).BurstFrame);
        }

        /// <summary>
        /// An unknown error name falls back to unknownError, an empty tag gives the label "not
        /// available", and an empty errorCode gives null.
        /// </summary>
        [Fact]
        public void CommunicationErrorFallsBackOnEmptyTagAndUnknownError()
        {
            var read = transformer.CreateCommunicationErrorFromXml(Document("<fdt:CommunicationError communicationError=\"noSuchError\" tag=\"\" errorCode=\"\"/>"));
            Assert.Equal(CommunicationErrors.unknownError, read.Error);
            Assert.Equal("not available", read.DtmSystemGuiLabel);
            Assert.Null(read.ErrorCode);

            // An error element missing its tag and errorCode attributes is refused, as is a
            // document holding a ConnectResponse instead of an error.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateCommunicationErrorFromXml(Document("<fdt:CommunicationError communicationError=\"timeout\"/>")));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateCommunicationErrorFromXml(Document("<ConnectResponse/>")));
        }

        /// <summary>
        /// A basic-protocol connect request that is not a HartConnectRequest, which the writer must
        /// refuse.
        /// </summary>
        private class OtherConnectRequest : ConnectRequest
        {
            public OtherConnectRequest() : base(HartBasicInfo.ProtocolId)
            {
            }
        }

        /// <summary>
        /// A transaction response that is not a HartTransactionResponse, which the writer must
        /// refuse.
        /// </summary>
        private class OtherTransactionResponse : TransactionResponse
        {
        }
    }
}
