using Fdt.Dtm.Network.Hart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fdt.Communication.Hart;
using Fdt.Frame;
using Fdt.Hart;
using Fdt.Transformers;
using Fdt.Communication;

namespace Fdt.Transformers.Hart
{
    /// <summary>
    /// Derived transformer class in order to transform information which depend on a specific communication protocol.
    /// Please see also the documentation of the base class FdtTransformer.
    /// </summary>
    public class HartFdtCommunicationSchemaTransformer : FdtCommunicationSchemaTransformer
    {
        /// <summary>
        /// Namespace of the basic dialect. Every element this class writes, apart from fdt-prefixed
        /// ones, uses it.
        /// </summary>
        private static readonly XNamespace NsHartCommunication = "x-schema:FDTHARTCommunicationSchema.xml";

        /// <summary>
        /// Namespace of the extended dialect, used only for ConnectRequest parsing and for the
        /// template.
        /// </summary>
        private static readonly XNamespace NsHartCommunicationExtended = "x-schema:#FDTHART_ExtendedCommunicationSchema";

        public HartFdtCommunicationSchemaTransformer()
        {
            // FDT 1.2.1 behaviour is the default. When set, it drops the system tag and burstFrame
            // and adds warnings for subscribe messages.
            base.Fdt120Compatibility = false;
        }

        /// <summary>
        /// Get the protocol id's implemented with these classes
        /// </summary>
        public override Guid[] ProtocolId
        {
            // A new array is built on every call, so callers may modify the result without
            // affecting this class.
            get
            {
                // Implement all HART protocols
                return new Guid[] { HartBasicInfo.ProtocolId,
                    HartIpInfo.ProtocolId,
                    HartFskInfo.ProtocolId,
                    HartInfraredInfo.ProtocolId,
                    HartRs485Info.ProtocolId,
                    HartWirelessInfo.ProtocolId};
            }
        }

        /// <summary>
        /// Description see base class, please define this for your protocol.
        /// </summary>
        public override bool IsDeviceInitiatedDataTransferSupportedByProtocol
        {
            // HART supports device-initiated transfers, which arrive as burst responses.
            get { return true; }
        }

        /// <summary>
        /// Create corresponding .NET class of a connect request
        /// </summary>
        /// <param name="xmlConnectRequest">Xml document as specified in FDT 1.2, which represents an instance of the communication object 'Connect Request'(see [1]chapter 5.2.3.14 Connect Request)</param>
        /// <param name="xmlParameterDocument">
        /// Not used. Previously intended to be used to provider additional communication parameters during connect exchange.
        /// </param>
        /// <param name="fdt121SystemTag">Fdt121 conform system tag for Connect request creation</param>
        /// <param name="activeProtocolId">List containing all available protocol ids at the BEGIN FDT command. Necessary to distinguish between IP an Ip Wireless</param>
        /// <returns>
        /// A .NET object of type ConnectRequest derived from FDT base class ConnectRequest.
        /// If the parameter xmlConnectRequest is null or empty an exception will be thrown.
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.ConnectRequest CreateConnectRequestFromXml(string xmlConnectRequest, string xmlParameterDocument, string fdt121SystemTag, List<Guid> activeProtocolId)
        {
            // The system tag is checked before the XML is parsed, so a missing tag is reported
            // even when the document is also malformed.
            if (string.IsNullOrEmpty(fdt121SystemTag))
            {
                throw new FdtXmlTransformationException("Fdt121SystemTag is invalid.");
            }
            XElement rootElement = this.CreateXElementWithCheck(xmlConnectRequest);
            // The dialect is chosen by namespace. A ConnectRequest that is a direct child of the
            // root in the extended namespace selects the extended parser. Anything else, including
            // a ConnectRequest nested deeper or in the basic namespace, falls through to the basic
            // parser, which then fails if it finds no basic ShortAddress.
            if (CheckInlineSchema(rootElement))
            {
                return this.CreateConnectRequestFromExtendedXml(rootElement, fdt121SystemTag, activeProtocolId);
            }
            return this.CreateConnectRequestFromBasicXml(rootElement, fdt121SystemTag);
        }

        /// <summary>
        /// The extended dialect carries the full address, and the active protocol id decides
        /// between basic, IP and wireless address objects.
        /// </summary>
        private Fdt.Communication.ConnectRequest CreateConnectRequestFromExtendedXml(XElement rootElement, string fdt121SystemTag, List<Guid> activeProtocolId)
        {
            XElement connectRequestElement = GetElementWithCheck(rootElement, NsHartCommunicationExtended, "ConnectRequest");
            // shortAddress, shortTag and longTag are mandatory whatever the addressing mode.
            int shortAddress = ParseIntWithCheck(GetAttributeWithCheck(connectRequestElement, "shortAddress"));
            string shortTag = GetAttributeWithCheck(connectRequestElement, "shortTag").Value;
            string longTag = GetAttributeWithCheck(connectRequestElement, "longTag").Value;
            // The single-element array only holds the built request so that the optional
            // attributes below can be applied through a cast. It is never exposed.
            var createConnectRequest = new Fdt.Communication.ConnectRequest[1];
            Guid dtmSystemTag = CreateGuidWithCheck(fdt121SystemTag);
            string attrAddressingMode = GetAttributeWithCheck(connectRequestElement, "addressingMode").Value;
            HartDeviceAddress.AddressingModeSelection addressingMode = HartDeviceAddress.AddressingModeSelection.shortAddress;
            // The mapping is case-sensitive and exhaustive. Any other text, including a different
            // casing, aborts the whole conversion.
            switch (attrAddressingMode)
            {
                case "shortAddress":
                    addressingMode = HartDeviceAddress.AddressingModeSelection.shortAddress;
                    break;
                case "shortTag":
                    addressingMode = HartDeviceAddress.AddressingModeSelection.shortTag;
                    break;
                case "longTag":
                    addressingMode = HartDeviceAddress.AddressingModeSelection.longTag;
                    break;
                case "longAddress":
                    addressingMode = HartDeviceAddress.AddressingModeSelection.longAddress;
                    break;
                default:
                    throw new FdtXmlTransformationException("Undefined enum value in addressingMode");
            }

            // All five long-address bytes are mandatory in the extended dialect, even when the
            // addressing mode does not use them. Each must be a decimal in 0..255; "256" or "0x12"
            // fails.
            byte longAddress1, longAddress2, longAddress3, longAddress4, longAddress5;
            try
            {
                var attrLongAddress = GetAttributeWithCheck(connectRequestElement, "longAddressByte1");
                longAddress1 = byte.Parse(attrLongAddress.Value);
                attrLongAddress = GetAttributeWithCheck(connectRequestElement, "longAddressByte2");
                longAddress2 = byte.Parse(attrLongAddress.Value);
                attrLongAddress = GetAttributeWithCheck(connectRequestElement, "longAddressByte3");
                longAddress3 = byte.Parse(attrLongAddress.Value);
                attrLongAddress = GetAttributeWithCheck(connectRequestElement, "longAddressByte4");
                longAddress4 = byte.Parse(attrLongAddress.Value);
                attrLongAddress = GetAttributeWithCheck(connectRequestElement, "longAddressByte5");
                longAddress5 = byte.Parse(attrLongAddress.Value);
            }
            catch
            {
                throw new FdtXmlTransformationException("Invalid LongAddress in ConnectRequest");
            }

            var longAddress = new HartLongAddress(longAddress1, longAddress2, longAddress3, longAddress4, longAddress5);
            string ipAddress = null;
            XAttribute attribute = connectRequestElement.Attribute("ipAddress");
            if (attribute != null)
            {
                ipAddress = attribute.Value;
            }

            HartDeviceIpAddress.IpVersion? ipVersion = null;
            attribute = connectRequestElement.Attribute("ipVersion");
            if (attribute != null)
            {
                // Only the exact strings "IPv4" and "IPv6" are accepted, case-sensitive. Any other
                // present value is rejected, while an absent attribute leaves the version null.
                if (attribute.Value == "IPv4")
                {
                    ipVersion = HartDeviceIpAddress.IpVersion.IPv4;
                }
                else if (attribute.Value == "IPv6")
                {
                    ipVersion = HartDeviceIpAddress.IpVersion.IPv6;
                }
                else
                {
                    throw new FdtXmlTransformationException("Invalid ipVersion in ConnectRequest");
                }
            }
            uint? ipPort = null;
            attribute = connectRequestElement.Attribute("port");
            if (attribute != null)
            {
                // The port is parsed as uint with no range check. A value outside uint throws
                // OverflowException, and a non-numeric value throws FormatException, and both
                // propagate as they are.
                ipPort = uint.Parse(attribute.Value);
            }
            ushort? networkID = null;
            attribute = connectRequestElement.Attribute("networkID");
            if (attribute != null)
            {
                networkID = ushort.Parse(attribute.Value);
            }

            HartDeviceAddress address = null;
            // The active protocol id alone selects the address type; the attributes present in the
            // document do not. For example, an ipAddress attribute on a wireless connect is read
            // but dropped, and a networkID on an IP connect is ignored.
            if (HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(activeProtocolId) == Fdt.Hart.HartWirelessInfo.ProtocolId)
            {
                // Under the wireless protocol networkID is mandatory. An empty or non-numeric
                // networkID never reaches this check, because ushort.Parse above throws a
                // FormatException rather than the transformation exception.
                if (networkID == null)
                { throw new FdtXmlTransformationException("Invalid networkID in ConnectRequest"); }

                address = new HartDeviceWirelessAddress(shortTag, longTag, shortAddress, addressingMode, longAddress)
                {
                    NetworkID = networkID,
                };
            }
            else if (HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(activeProtocolId) == Fdt.Hart.HartIpInfo.ProtocolId)
            {
                // Under the IP protocol both ipAddress and ipVersion are mandatory, while port
                // stays optional and may be null on the resulting address.
                if (ipAddress == null)
                { throw new FdtXmlTransformationException("Invalid ipAddress in ConnectRequest"); }

                if (ipVersion == null)
                { throw new FdtXmlTransformationException("Invalid ipVersion in ConnectRequest"); }

                address = new HartDeviceIpAddress(ipAddress, shortTag, longTag, shortAddress, addressingMode, longAddress, (HartDeviceIpAddress.IpVersion)ipVersion)
                {
                    Port = ipPort,
                };
            }
            else
            {
                address = new HartDeviceAddress(shortAddress, shortTag, longTag, addressingMode, longAddress);
            }

            // The protocol id is read a third time here; all three reads use the same list, so
            // they agree on the result.
            createConnectRequest[0] = new HartConnectRequest(HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(activeProtocolId), dtmSystemTag, address);

            // Add optional attributes
            if (connectRequestElement.Attribute("preambleCount") != null)
            {
                ((HartConnectRequest)createConnectRequest[0]).PreambleCount = ParseIntWithCheck(connectRequestElement.Attribute("preambleCount"));
            }

            // primaryMaster is true only for the exact string "1". "true" or "0" both yield false,
            // but an absent attribute leaves the property unset.
            if (connectRequestElement.Attribute("primaryMaster") != null)
            {
                ((HartConnectRequest)createConnectRequest[0]).PrimaryMaster = connectRequestElement.Attribute("primaryMaster").Value == "1";
            }

            // Return resulting connect request from list
            return (ConnectRequest)createConnectRequest[0];
        }

        /// <summary>
        /// Parses the basic dialect, where only a short address and the optional preamble and
        /// master settings are carried.
        /// </summary>
        private Fdt.Communication.ConnectRequest CreateConnectRequestFromBasicXml(XElement rootElement, string fdt121SystemTag)
        {
            // GetShortAddressWithCheck searches the whole document for the first basic-namespace
            // ShortAddress, not just the children of ConnectRequest.
            int shortAddress = GetShortAddressWithCheck(rootElement);
            Guid dtmSystemTag = CreateGuidWithCheck(fdt121SystemTag);
            var createConnectRequest = new Fdt.Communication.ConnectRequest[1];
            // The basic dialect carries only a short address, so the tags are empty strings, the
            // mode is fixed to shortAddress and the long address is all zero bytes. The protocol
            // id is always the basic one, whatever the active list holds.
            HartDeviceAddress address = new HartDeviceAddress(shortAddress, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress(0, 0, 0, 0, 0));
            createConnectRequest[0] = new HartConnectRequest(Fdt.Hart.HartBasicInfo.ProtocolId, dtmSystemTag, address);

            // The short address has already been read by this point, so a document with a
            // ShortAddress but no ConnectRequest still fails here.
            XElement connectRequestElement = rootElement.Descendants(NsHartCommunication + "ConnectRequest").FirstOrDefault();
            if (connectRequestElement == null)
            {
                throw new FdtXmlTransformationException("The expected element 'ConnectRequest' could not be found in the provided xml document.");
            }

            // Add optional attributes
            if (connectRequestElement.Attribute("preambleCount") != null)
            {
                ((HartConnectRequest)createConnectRequest[0]).PreambleCount = ParseIntWithCheck(connectRequestElement.Attribute("preambleCount"));
            }

            if (connectRequestElement.Attribute("primaryMaster") != null)
            {
                ((HartConnectRequest)createConnectRequest[0]).PrimaryMaster = connectRequestElement.Attribute("primaryMaster").Value == "1";
            }
            // Return resulting connect request from list
            return (ConnectRequest)createConnectRequest[0];
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 connect request
        /// </summary>
        /// <param name="request">
        /// Communication object of type ConnectRequest (see [1] chapter 5.2.3.14 Connect Request).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd and FDTHART_ExtendedCommunicationSchema_1_0_0.xsd, i.e.: 
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema" xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        ///     &lt;ConnectRequest fdt:systemTag="44780ac9-0b46-42d3-95fd-2100cd7897da" &gt;
        ///         &lt;ShortAddress shortAddress="0"/&gt;
	    ///     &lt;/ConnectRequest&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtTransformationException" />
        public override string CreateConnectRequestXml(Fdt.Communication.ConnectRequest request)
        {
            CheckForNull(request);
            HartConnectRequest hartConnectRequest = request as HartConnectRequest;
            if (hartConnectRequest == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            // Only the basic protocol id produces the basic dialect. The IP, FSK, infrared, RS485
            // and wireless ids all produce the extended template.
            if (request.ProtocolId == HartBasicInfo.ProtocolId)
            {
                return CreateConnectRequestBasicXml(hartConnectRequest);
            }
            return CreateConnectRequestExtendedXml(hartConnectRequest);
        }

        private string CreateConnectRequestExtendedXml(HartConnectRequest hartConnectRequest)
        {
            // The extended document starts from a shared template. The template must contain a
            // ConnectRequest that is a direct child of the root in the extended namespace,
            // otherwise connectRequestElement is null and the next line throws.
            var xml = ConnectRequestTemplate();
            var connectRequestElement = xml.Element(NsHartCommunicationExtended + "ConnectRequest");

            // SetAttributeValue replaces any value the template already holds, so calling it on
            // template attributes is idempotent.
            connectRequestElement.SetAttributeValue("systemTag", hartConnectRequest.DtmSystemTag);

            // Set optional attributes
            if (hartConnectRequest.PreambleCount != null)
            {
                connectRequestElement.SetAttributeValue("preambleCount", hartConnectRequest.PreambleCount.Value.ToString());
            }
            if (hartConnectRequest.PrimaryMaster != null)
            {
                connectRequestElement.SetAttributeValue("primaryMaster", (hartConnectRequest.PrimaryMaster.Value ? "1" : "0"));
            }

            // An addressing mode outside the four cases leaves whatever addressingMode value the
            // template carries.
            switch (hartConnectRequest.Address.AddressingMode)
            {
                case HartDeviceAddress.AddressingModeSelection.shortTag:
                    connectRequestElement.SetAttributeValue("addressingMode", "shortTag");
                    break;
                case HartDeviceAddress.AddressingModeSelection.longTag:
                    connectRequestElement.SetAttributeValue("addressingMode", "longTag");
                    break;
                case HartDeviceAddress.AddressingModeSelection.shortAddress:
                    connectRequestElement.SetAttributeValue("addressingMode", "shortAddress");
                    break;
                case HartDeviceAddress.AddressingModeSelection.longAddress:
                    connectRequestElement.SetAttributeValue("addressingMode", "longAddress");
                    break;
            }
            connectRequestElement.SetAttributeValue("shortAddress", hartConnectRequest.Address.ShortAddress);
            connectRequestElement.SetAttributeValue("longTag", hartConnectRequest.Address.LongTag);
            connectRequestElement.SetAttributeValue("shortTag", hartConnectRequest.Address.ShortTag);

            // The IP and wireless checks are independent ifs, so an address type deriving from
            // both would emit both attribute sets.
            if (hartConnectRequest.Address is HartDeviceIpAddress)
            {
                var ipAddress = hartConnectRequest.Address as HartDeviceIpAddress;
                connectRequestElement.SetAttributeValue("ipAddress", ipAddress.Address);

                if (ipAddress.Port != null)
                {
                    connectRequestElement.SetAttributeValue("port", ipAddress.Port);
                }

                // The enum name is written with ToString, giving "IPv4" or "IPv6", which are
                // exactly the strings the parser accepts.
                connectRequestElement.SetAttributeValue("ipVersion", ipAddress.IpProtocolVersion.ToString());
            }
            if (hartConnectRequest.Address is HartDeviceWirelessAddress)
            {
                var wirelessAddress = hartConnectRequest.Address as HartDeviceWirelessAddress;
                // A null NetworkID becomes an empty string here. The parser rejects an empty
                // networkID with a FormatException.
                connectRequestElement.SetAttributeValue("networkID", wirelessAddress.NetworkID.ToString());
            }
            connectRequestElement.SetAttributeValue("longAddressByte1", hartConnectRequest.Address.LongAddress.Address1.ToString());
            connectRequestElement.SetAttributeValue("longAddressByte2", hartConnectRequest.Address.LongAddress.Address2.ToString());
            connectRequestElement.SetAttributeValue("longAddressByte3", hartConnectRequest.Address.LongAddress.Address3.ToString());
            connectRequestElement.SetAttributeValue("longAddressByte4", hartConnectRequest.Address.LongAddress.Address4.ToString());
            connectRequestElement.SetAttributeValue("longAddressByte5", hartConnectRequest.Address.LongAddress.Address5.ToString());
            return xml.ToString();
        }

        /// <summary>
        /// Emits the basic dialect, which can carry only a short address.
        /// </summary>
        private string CreateConnectRequestBasicXml(HartConnectRequest hartConnectRequest)
        {
            // The fdt prefix is declared on the root so that systemTag and tag serialise as
            // fdt:... rather than with generated prefixes.
            var xml = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));

            // Add actual connect request
            XElement connectRequestElement = new XElement(NsHartCommunication + "ConnectRequest");
            // In FDT 1.2.0 compatibility mode the system tag is omitted entirely. The constructor
            // sets the flag to false, so by default it is always written.
            if (!Fdt120Compatibility)
            { connectRequestElement.Add(new XAttribute(Fdt121Schema.NsFdt + "systemTag", hartConnectRequest.DtmSystemTag)); }

            // Set optional attributes
            if (hartConnectRequest.PreambleCount != null)
            {
                connectRequestElement.Add(new XAttribute("preambleCount", hartConnectRequest.PreambleCount.Value.ToString()));
            }
            if (hartConnectRequest.PrimaryMaster != null)
            {
                connectRequestElement.Add(new XAttribute("primaryMaster", (hartConnectRequest.PrimaryMaster.Value ? "1" : "0")));
            }

            // According to extended schema all 4 addressing modes are supported, though according to addendum only shortAddress is supported
            if (hartConnectRequest.Address.AddressingMode == HartDeviceAddress.AddressingModeSelection.shortAddress)
            {
                // See 3.3.2.2, page 17 in [5] for missing tag
                connectRequestElement.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", hartConnectRequest.Address.ShortTag));
            }
            else
            {
                throw new FdtXmlTransformationException(String.Format("Addressing mode is set to {0}, but with HART BASIC only shortAddress is supported.", hartConnectRequest.Address.AddressingMode.ToString()));
            }

            var shortAddressElement = new XElement(NsHartCommunication + "ShortAddress");
            shortAddressElement.Add(new XAttribute("shortAddress", hartConnectRequest.Address.ShortAddress.ToString()));
            connectRequestElement.Add(shortAddressElement);
            xml.Add(connectRequestElement);

            return xml.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a connect response
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0</param>
        /// <returns>FDT .NET object of type ConnectResponse, the object is guaranteed to have a valid communication reference.
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.ConnectResponse CreateConnectResponseFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement connectResponse = GetConnectResponseFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(connectResponse);

            // Unlike the request, preambleCount and primaryMaster are mandatory in a response, and
            // a missing one aborts the conversion.
            var preambleCountAttr = GetAttributeWithCheck(connectResponse, "preambleCount");
            int preambleCount = ParseIntWithCheck(preambleCountAttr);

            var primaryMasterAttr = GetAttributeWithCheck(connectResponse, "primaryMaster");
            bool primaryMaster = primaryMasterAttr.Value == "1";

            // for HART, a 5 byte unique ID is required. 
            // this will be transmitted by the 'longAddress' element of the connect response
            // shortAddress is mandatory in FDT
            int shortAddress = 0;
            // ShortAddress is optional here despite the note above. When it is absent the address
            // defaults to 0. Only direct children in the basic namespace are considered.
            XElement shortAddressXmlElement = connectResponse.Element(NsHartCommunication + "ShortAddress");
            if (shortAddressXmlElement != null)
            {
                try
                {
                    XAttribute attrLongAddress = GetAttributeWithCheck(shortAddressXmlElement, "shortAddress");
                    // A short address that is present but out of int range or not a number is
                    // reported as "Invalid ShortAddress".
                    shortAddress = int.Parse(attrLongAddress.Value);
                }
                catch
                {
                    throw new FdtXmlTransformationException("Invalid ShortAddress.");
                }
            }
            // The response address always uses shortAddress mode with empty tags, whatever mode
            // the request used.
            HartConnectResponse responses = new HartConnectResponse(communicationReference, preambleCount, primaryMaster, new HartDeviceAddress(shortAddress, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress()));

            // add the long address if present in the connect response
            HartLongAddress longAddress = new HartLongAddress();
            XElement longAddressXmlElement = connectResponse.Element(NsHartCommunication + "LongAddress");
            try
            {
                if (longAddressXmlElement != null)
                {
                    // Attribute order maps manufacturerId to byte 1, deviceTypeId to byte 2 and
                    // address1..3 to bytes 3..5. The writer below uses the same mapping, so a
                    // round trip keeps byte positions.
                    longAddress.Address1 = byte.Parse(GetAttributeWithCheck(longAddressXmlElement, "manufacturerId").Value);
                    longAddress.Address2 = byte.Parse(GetAttributeWithCheck(longAddressXmlElement, "deviceTypeId").Value);
                    longAddress.Address3 = byte.Parse(GetAttributeWithCheck(longAddressXmlElement, "address1").Value);
                    longAddress.Address4 = byte.Parse(GetAttributeWithCheck(longAddressXmlElement, "address2").Value);
                    longAddress.Address5 = byte.Parse(GetAttributeWithCheck(longAddressXmlElement, "address3").Value);
                    responses.Address.LongAddress = longAddress;
                }
            }
            catch
            {
                throw new FdtXmlTransformationException("Invalid LongAddress.");
            }
            return responses;
        }

        /// <summary>
        /// Create corresponding .NET class of a connect response
        /// </summary>
        /// <param name="response">.NET object of type ConnectResponse.
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.</param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd and FDTHART_ExtendedCommunicationSchema_1_0_0.xsd, i.e.: 
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema" xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
	    ///     &lt;ConnectResponse fdt:tag="my tag" preambleCount="4" primaryMaster="1" communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" &gt;
	    /// 	    &lt;LongAddress manufacturerId="18" deviceTypeId="47" address1="0" address2="0" address3="0"/&gt;
        /// 	    &lt;ShortAddress shortAddress="0"/&gt;
	    ///     &lt;/ConnectResponse&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateConnectResponseXml(Fdt.Communication.ConnectResponse response)
        {
            CheckForNull(response);
            HartConnectResponse hartConnectResponse = response as HartConnectResponse;
            if (hartConnectResponse == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }
            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement connectResponseElement = new XElement(NsHartCommunication + "ConnectResponse");
            // A null ShortTag is written as an empty fdt:tag, because the attribute is always
            // emitted.
            connectResponseElement.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", (hartConnectResponse.Address.ShortTag ?? "")));
            connectResponseElement.Add(new XAttribute("preambleCount", hartConnectResponse.PreambleCount));
            connectResponseElement.Add(new XAttribute("primaryMaster", (hartConnectResponse.PrimaryMaster ? "1" : "0")));
            connectResponseElement.Add(new XAttribute("communicationReference", hartConnectResponse.CommunicationReference));
            // The LongAddress element is written only when a long address object exists. Its bytes
            // are written as decimal, matching byte.Parse on read.
            if (hartConnectResponse.Address.LongAddress != null)
            {
                var longAddressElement = new XElement(NsHartCommunication + "LongAddress");
                longAddressElement.Add(new XAttribute("manufacturerId", hartConnectResponse.Address.LongAddress.Address1));
                longAddressElement.Add(new XAttribute("deviceTypeId", hartConnectResponse.Address.LongAddress.Address2));
                longAddressElement.Add(new XAttribute("address1", hartConnectResponse.Address.LongAddress.Address3));
                longAddressElement.Add(new XAttribute("address2", hartConnectResponse.Address.LongAddress.Address4));
                longAddressElement.Add(new XAttribute("address3", hartConnectResponse.Address.LongAddress.Address5));
                connectResponseElement.Add(longAddressElement);
            }
            // ShortAddress is always emitted, so the parser's default of 0 only applies to
            // documents that come from elsewhere.
            var shortAddressElement = new XElement(NsHartCommunication + "ShortAddress");
            shortAddressElement.Add(new XAttribute("shortAddress", hartConnectResponse.Address.ShortAddress.ToString()));
            connectResponseElement.Add(shortAddressElement);
            rootElement.Add(connectResponseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a disconnect request
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0(whereby element 'DisconnectRequest' or 'Abort' is expected), see [1].</param>
        /// <returns>FDT .NET object of type DisconnectRequest, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.DisconnectRequest CreateDisconnectRequestFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            bool isAbort;
            // An Abort is accepted in place of a DisconnectRequest, and the flag records which one
            // was found. DisconnectRequest wins when both are present.
            XElement disconnectRequestOrAbortElement = GetDisconnectRequestOrAbortFromXml(rootElement, out isAbort);

            Guid communicationReference = GetCommunicationReferenceWithCheck(disconnectRequestOrAbortElement);
            HartDisconnectRequest disconnectRequest = new HartDisconnectRequest(communicationReference);
            // AbortPendingTransactions is true only when the document held an Abort rather than a
            // DisconnectRequest.
            disconnectRequest.AbortPendingTransactions = isAbort;
            return disconnectRequest;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 disconnect request
        /// </summary>
        /// <param name="request">
        /// Communication object of type DisconnectRequest (see [1] chapter 5.2.3.15 Disconnect Request).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;DisconnectRequest communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateDisconnectRequestXml(Fdt.Communication.DisconnectRequest request)
        {
            CheckForNull(request);
            HartDisconnectRequest hartDisconnectRequest = request as HartDisconnectRequest;
            if (hartDisconnectRequest == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            // No fdt namespace is declared because a disconnect request carries only unprefixed
            // attributes.
            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement disconnectRequest = new XElement(NsHartCommunication + "DisconnectRequest");
            disconnectRequest.Add(new XAttribute("communicationReference", hartDisconnectRequest.CommunicationReference.ToString()));

            rootElement.Add(disconnectRequest);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a disconnect response
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0(whereby element 'DisconnectResponse' or 'Abort' is expected), see [1].</param>
        /// <returns>FDT .NET object of type DisconnectResponse, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.DisconnectResponse CreateDisconnectResponseFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            // Only DisconnectResponse is accepted here. An Abort in its place has to be handled by
            // the caller through CreateDisconnectResponseForAbort or CreateOnAbortMessage.
            XElement disconnectResponseElement = GetDisconnectResponseFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(disconnectResponseElement);
            return new HartDisconnectResponse(communicationReference);
        }

        /// <summary>
        /// Create corresponding .NET class of a disconnect response, i.e. when it is needed in special cases before receiving it
        /// </summary>
        /// <param name="communicationReference">Communication reference as received in the disconnect request</param>
        /// <returns>Create corresponding .NET class of a disconnect response</returns>
        public override Fdt.Communication.DisconnectResponse CreateDisconnectResponseForAbort(Guid communicationReference)
        {
            return new HartDisconnectResponse(communicationReference);
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 disconnect response
        /// </summary>
        /// <param name="response">
        /// Communication object of type DisconnectResponse(see [1] chapter 5.2.3.3 Disconnect response).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;DisconnectResponse communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateDisconnectResponseXml(Fdt.Communication.DisconnectResponse response)
        {
            CheckForNull(response);
            HartDisconnectResponse hartDisconnectResponse = response as HartDisconnectResponse;
            if (hartDisconnectResponse == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement disconnectResponseElement = new XElement(NsHartCommunication + "DisconnectResponse");

            disconnectResponseElement.Add(new XAttribute("communicationReference", hartDisconnectResponse.CommunicationReference));

            rootElement.Add(disconnectResponseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a transaction request
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0(whereby element 'DataExchangeRequest' is expected), see [1]</param>
        /// <returns>FDT .NET object of type TransactionRequest, the object is guaranteed to have a valid communication reference and command number (see [1]).
        /// If communication reference or command number is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.TransactionRequest CreateTransactionRequestFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement dataExchangeRequest = GetDataExchangeRequestFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(dataExchangeRequest);
            
            // FDT/DTM has to check if the user provided correct command number (values from 0-255). This can only be done with
            // a copy of the command table, which is only available in the DD (not in FDT).
            byte commandNumber = ParseByteWithCheck(GetAttributeWithCheck(dataExchangeRequest, "commandNumber"));

            // CommunicationData is searched from the root, not from DataExchangeRequest, so the
            // first fdt:CommunicationData anywhere in the document is used.
            XElement communicationData = GetCommunicationDataFromXml(rootElement);
            HartTransactionRequest request;
            // No data element and an empty byteArray both produce a request without payload. They
            // differ only in trace level, Verbose versus Warning.
            if (communicationData == null)
            {
                this.TraceEvent(TraceEventType.Verbose, "The Transaction request (" + communicationReference + ") contains no communication data.");
                request = new HartTransactionRequest(commandNumber);
            }
            else
            {
                XAttribute byteArrayAttr = GetAttributeWithCheck(communicationData, "byteArray");
                string hexStringData = byteArrayAttr.Value;
                if (hexStringData == string.Empty)
                {
                    this.TraceEvent(TraceEventType.Warning, "The Transaction request (" + communicationReference + ") contains an attribute 'byteArray'. However, the value of this attribute is an empty string.");
                    request = new HartTransactionRequest(commandNumber);
                }
                else
                {
                    request = new HartTransactionRequest(commandNumber);
                    if (!(string.IsNullOrEmpty(hexStringData)))
                    {
                        // The attribute holds bin-hex text, two hex digits per byte, so "82"
                        // becomes the single byte 0x82.
                        byte[] payload = ConvertBinhexStringToArrayOfBytes(hexStringData);
                        request.CommunicationData = payload;
                    }
                }
            }

            return request;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 transaction request
        /// </summary>
        /// <param name="request">
        /// Communication object of type TransactionRequest (see [1] chapter 5.2.3.3 Transaction response).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <param name="communicationReference">
        /// Unique communication reference (GUID) retrieved from DTM layer.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema" xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;DataExchangeRequest communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" commandNumber="0"&gt;
        /// &lt;fdt:CommunicationData byteArray="82"/&gt;
        /// &lt;/DataExchangeRequest&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateTransactionRequestXml(Fdt.Communication.TransactionRequest request, Guid communicationReference)
        {
            CheckForNull(request);
            HartTransactionRequest hartTransactionRequest = request as HartTransactionRequest;
            if (hartTransactionRequest == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement request2 = new XElement(NsHartCommunication + "DataExchangeRequest");
            request2.Add(new XAttribute("communicationReference", communicationReference));
            // hexData stays empty for both a null and a zero-length payload, so neither writes a
            // CommunicationData element. The reader then treats both as no data.
            string hexData = "";

            request2.Add(new XAttribute("commandNumber", hartTransactionRequest.CommandNumber));
            if (hartTransactionRequest.CommunicationData == null)
            {
                this.TraceEvent(TraceEventType.Verbose, "The Transaction request contains no communication data.");
            }
            else
            {
                hexData += ConvertArrayOfBytesToBinHexString(hartTransactionRequest.CommunicationData);
            }

            if (!(string.IsNullOrEmpty(hexData)))
            {
                XElement communicationData = new XElement(Fdt121Schema.NsFdt + "CommunicationData");
                communicationData.Add(new XAttribute("byteArray", hexData));
                request2.Add(communicationData);
            }

            rootElement.Add(request2);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create one (!) empty transaction response in which the content will be transmitted in a first step,
        /// i.e. in a later step (when the response was fully received) the method CreateTransactionResponseFromXml is used
        /// to create the full response.
        /// This method is used in asynchronous data transmission.
        /// </summary>
        /// <param name="transactionRequest">
        /// Transaction request object which will be used by the DTM user to access the transaction result after calling back DtmHost.FinishTransaction.
        /// </param>
        /// <returns>Transaction response where the Xml response communication data is inserted later (when it is fully received)</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.TransactionResponse CreateEmptyTransactionResponse(Fdt.Communication.TransactionRequest transactionRequest)
        {
            // The result carries no reference, command or status yet. These are filled when
            // CreateTransactionResponseFromXml runs on the completed document, and the request
            // argument is not used.
            return new HartTransactionResponse();
        }

        /// <summary>
        /// Create a communication object of type TransactionResponse which is defined in the FDT base standard (i.e. communication object).
        /// This method is used in asynchronous data transmission.
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0(whereby element 'DataExchangeResponse' or 'Abort' is expected), see [1]</param>
        /// <returns>
        /// FDT .NET object of type TransactionResponse, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference or status is missing, invalid or the xml document is empty or invalid an exception will be thrown.
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.TransactionResponse CreateTransactionResponseFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement dataExchangeResponse = GetDataExchangeResponseFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(dataExchangeResponse);
            
            // Optional burstFrame attribute
            bool burstFrame = false;
            // burstFrame is true only for the exact value "1"; an absent or other value means an
            // ordinary response.
            var burstFrameAttr = dataExchangeResponse.Attribute("burstFrame");
            if (burstFrameAttr != null && burstFrameAttr.Value == "1")
            {
                burstFrame = true;
            }
            
            XAttribute commandNumberAttr = GetAttributeWithCheck(dataExchangeResponse, "commandNumber");
            byte commandNumber = ParseByteWithCheck(commandNumberAttr);

            // As with the request, the first fdt:CommunicationData anywhere under the root is
            // taken. An empty byteArray leaves the payload null rather than a zero-length array.
            XElement communicationData = GetCommunicationDataFromXml(rootElement);
            byte[] payload = null;
            if (communicationData != null)
            {
                XAttribute byteArrayAttr = GetAttributeWithCheck(communicationData, "byteArray");
                string hexStringData = byteArrayAttr.Value;
                if (hexStringData != string.Empty)
                {
                    payload = ConvertBinhexStringToArrayOfBytes(hexStringData);
                }
            }

            // Status is mandatory and its deviceStatus must parse as int. CommunicationStatus and
            // CommandResponse are searched below Status's parent, the whole DataExchangeResponse,
            // at any depth.
            XElement status = GetStatusFromXml(dataExchangeResponse);
            XAttribute deviceStatusAttr = GetAttributeWithCheck(status, "deviceStatus");
            int deviceStatus = ParseIntWithCheck(deviceStatusAttr);
            HartStatus hartStatus = new HartStatus(deviceStatus);

            XElement communicationStatus = GetCommunicationStatusFromXml(dataExchangeResponse);
            XElement commandResponse = GetCommandResponseFromXml(dataExchangeResponse);
            // At least one of the two must exist. When both exist both are stored, while the
            // writer below emits only CommunicationStatus in that case.
            if (communicationStatus == null && commandResponse == null)
            {
                throw new FdtXmlTransformationException("There is no status provided. It is expected that either the element 'CommunicationStatus' or 'CommandResponse' is present");
            }
            if (communicationStatus != null)
            {
                XAttribute valueAttr = GetAttributeWithCheck(communicationStatus, "value");
                hartStatus.CommunicationStatus = ParseIntWithCheck(valueAttr);
            }
            if (commandResponse != null)
            {
                XAttribute valueAttr = GetAttributeWithCheck(commandResponse, "value");
                hartStatus.CommandStatus = ParseIntWithCheck(valueAttr);
            }
            
            return new HartTransactionResponse(communicationReference, commandNumber, burstFrame, hartStatus) { CommunicationData = payload};
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 transaction response
        /// </summary>
        /// <param name="response">
        /// Communication object of type TransactionResponse (see [1] chapter 5.2.3.4 Transaction response).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema" xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;DataExchangeResponse communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" commandNumber="0"&gt;
        /// &lt;Status deviceStatus="0"&gt;
        /// &lt;CommunicationStatus value="0"/&gt;
        /// &lt;/Status&gt;
        /// &lt;/DataExchangeResponse&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        public override string CreateTransactionResponseXml(Fdt.Communication.TransactionResponse response)
        {
            CheckForNull(response);
            HartTransactionResponse hartTransactionResponse = response as HartTransactionResponse;
            if (hartTransactionResponse == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));

            XElement dataExchangeResponseElement = new XElement(NsHartCommunication + "DataExchangeResponse");
            dataExchangeResponseElement.Add(new XAttribute("communicationReference", ((TransactionResponse)hartTransactionResponse).CommunicationReference));
            // burstFrame is written only outside FDT 1.2.0 compatibility mode, and only when true,
            // so the reader's default of false round-trips.
            if (!Fdt120Compatibility && hartTransactionResponse.BurstFrame)
            {
                dataExchangeResponseElement.Add(new XAttribute("burstFrame", "1"));
            }

            XElement statusElement = new XElement(NsHartCommunication + "Status");
            statusElement.Add(new XAttribute("deviceStatus", hartTransactionResponse.Status.DeviceStatus.ToString()));
            // CommunicationStatus takes priority; CommandStatus is written only when there is no
            // communication status. At least one must be set or the whole response is rejected.
            if (hartTransactionResponse.Status.CommunicationStatus != null)
            {
                var communicationStatusElement = new XElement(NsHartCommunication + "CommunicationStatus");
                communicationStatusElement.Add(new XAttribute("value", hartTransactionResponse.Status.CommunicationStatus));
                statusElement.Add(communicationStatusElement);
            }
            else if (hartTransactionResponse.Status.CommandStatus != null)
            {
                var commandResponseElement = new XElement(NsHartCommunication + "CommandResponse");
                commandResponseElement.Add(new XAttribute("value", hartTransactionResponse.Status.CommandStatus));
                statusElement.Add(commandResponseElement);
            }
            else
            {
                throw new FdtXmlTransformationException("The HartTransactionResponse contains no CommandStatus and no CommunicationStatus");
            }

            string communicationDataHexString = "";

            // commandNumber is added after communicationReference and burstFrame, and Status is
            // appended after CommunicationData. This keeps the child order CommunicationData then
            // Status.
            dataExchangeResponseElement.Add(new XAttribute("commandNumber", hartTransactionResponse.CommandNumber.ToString()));
            if (hartTransactionResponse.CommunicationData != null)
            {
                communicationDataHexString += ConvertArrayOfBytesToBinHexString(hartTransactionResponse.CommunicationData);
            }

            if (!(string.IsNullOrEmpty(communicationDataHexString)))
            {
                var communicationDataElement = new XElement(Fdt121Schema.NsFdt + "CommunicationData");
                communicationDataElement.Add(new XAttribute("byteArray", communicationDataHexString));
                dataExchangeResponseElement.Add(communicationDataElement);
            }
            dataExchangeResponseElement.Add(statusElement);
            rootElement.Add(dataExchangeResponseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Obtain information from XML document which type of transaction response is given.
        /// </summary>
        /// <param name="xmlDocument">Xml document as string in FDT 1.2 format</param>
        /// <returns>Valid for special transaction responses like Error and Abort. For all other cases return TransactionResponseType.TransactionResponse, the check if it is possible to create a .NET object of type TransactionResponse or Error in the called CreateTransactionResponseFromXml</returns>
        /// <exception cref="FdtTransformationException" />
        public override TypeOfTransactionResponse GetTypeOfTransactionResponse(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);

            // An error element takes precedence over everything else, so a document holding both
            // an error and a DataExchangeResponse is classified as Error.
            if (GetErrorInformationFromXmlWithoutCheck(rootElement) != null)
            {
                return TypeOfTransactionResponse.Error;
            }

            XElement element = rootElement.Descendants(NsHartCommunication + "DataExchangeResponse").FirstOrDefault();
            if (element != null)
            {
                // As in the parser, only burstFrame="1" marks a burst response.
                XAttribute burstFrame = element.Attribute("burstFrame");
                if (burstFrame != null && burstFrame.Value == "1")

                {
                    return TypeOfTransactionResponse.BurstTransactionResponse;
                }
                return TypeOfTransactionResponse.TransactionResponse;
            }
            // An UnsubscribeResponse, which the caller uses to end the burst stream, and an Abort
            // are reported as an abort-type transaction response.
            element = rootElement.Descendants(NsHartCommunication + "UnsubscribeResponse").FirstOrDefault() ?? rootElement.Descendants(NsHartCommunication + "Abort").FirstOrDefault();
            if (element != null)
            {
                return TypeOfTransactionResponse.AbortTransactionResponse;
            }
            throw new FdtXmlTransformationException("Unknown type of transaction response xml document provided!");
        }

        /// <summary>
        /// Obtain information from XML document which type of transaction request is given.
        /// </summary>
        /// <param name="xmlDocument">Xml document as string in FDT 1.2 format</param>
        /// <returns>SubscribeRequest if no 'DataExchangeRequest' element is given, TransactionRequest if it is given without a 'SubscribeRequest' element. Throws an exception if both are given.</returns>
        /// <exception cref="FdtTransformationException" />
        public override TypeOfTransactionRequest GetTypeOfTransactionRequest(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);

            // A document without DataExchangeRequest is classified as a subscribe request without
            // checking that a SubscribeRequest element exists. The later parse fails if it is
            // missing.
            XElement element = rootElement.Descendants(NsHartCommunication + "DataExchangeRequest").FirstOrDefault();
            if (element == null)
            {
                return TypeOfTransactionRequest.SubscribeRequest;
            }

            // Reached only when DataExchangeRequest exists: with no SubscribeRequest it is a
            // transaction, with both present it throws.
            element = rootElement.Descendants(NsHartCommunication + "SubscribeRequest").FirstOrDefault();
            if (element == null)
            {
                return TypeOfTransactionRequest.TransactionRequest;
            }

            throw new FdtXmlTransformationException("Unknown type of transaction request xml document provided!");
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART subscribe request
        /// </summary>
        /// <param name="subscriptionRequest">
        /// Communication object of type SubscribeRequest (see [1] chapter 5.2.3.16 Subscribe Request).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;SubscribeRequest communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateSubscribeRequestXml(Fdt.Communication.SubscribeRequest subscriptionRequest)
        {
            CheckForNull(subscriptionRequest);

            // In FDT 1.2.0 compatibility mode the document is still produced; the mismatch is only
            // traced as a warning.
            if (Fdt120Compatibility)
            {
                TraceEvent(TraceEventType.Warning, "HART subscribe request Xml is not compatible with FDT 1.2.");
            }
            HartSubscribeRequest hartSubscribeRequest = subscriptionRequest as HartSubscribeRequest;
            if (hartSubscribeRequest == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement subscribeRequestElement = new XElement(NsHartCommunication + "SubscribeRequest");

            subscribeRequestElement.Add(new XAttribute("communicationReference", hartSubscribeRequest.CommunicationReference));

            rootElement.Add(subscribeRequestElement);
            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a subscribe request
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'SubscribeRequest' is expected).</param>
        /// <returns>FDT .NET object of type SubscribeRequest, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.SubscribeRequest CreateSubscribeRequestFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement subscribeRequest = GetSubscribeRequestFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(subscribeRequest);
            
            HartSubscribeRequest hartSubscribeRequest = new HartSubscribeRequest(communicationReference);
            return hartSubscribeRequest;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART subscribe response
        /// </summary>
        /// <param name="subscribeResponse">
        /// Communication object of type SubscribeResponse (see [1] chapter 5.2.3.17 Subscribe Response).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;SubscribeResponse communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" burstModeDetected="0"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateSubscribeResponseXml(Fdt.Communication.SubscribeResponse subscribeResponse)
        {
            CheckForNull(subscribeResponse);

            if (Fdt120Compatibility)
            {
                TraceEvent(TraceEventType.Warning, "HART subscribe response Xml is not compatible with FDT 1.2.");
            }
            HartSubscribeResponse hartSubscribeResponse = subscribeResponse as HartSubscribeResponse;
            if (hartSubscribeResponse == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement subscribeResponseElement = new XElement(NsHartCommunication + "SubscribeResponse");
            subscribeResponseElement.Add(new XAttribute("communicationReference", hartSubscribeResponse.CommunicationReference));
            subscribeResponseElement.Add(new XAttribute("burstModeDetected", (hartSubscribeResponse.BurstModeDetected ? "1" : "0")));

            rootElement.Add(subscribeResponseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a subscribe response
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'SubscribeResponse' is expected), see [1].</param>
        /// <returns>FDT .NET object of type SubscribeResponse, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.SubscribeResponse CreateSubscribeResponseFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            bool burstModeDetected = false;
            XElement subscribeResponseElement = GetSubscribeResponseFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(subscribeResponseElement);

            // burstModeDetected defaults to false and becomes true only for exactly "1", matching
            // the "1"/"0" the writer emits.
            var burstModeDetectedAttr = subscribeResponseElement.Attribute("burstModeDetected");
            if (burstModeDetectedAttr != null && burstModeDetectedAttr.Value == "1")
            {
                burstModeDetected = true;
            }

            HartSubscribeResponse hartSubscribeResponse = new HartSubscribeResponse(communicationReference, burstModeDetected);
            return hartSubscribeResponse;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART unsubscribe request
        /// </summary>
        /// <param name="unsubscriptionRequest">
        /// Communication object of type UnsubscribeRequest (see [1] chapter 5.2.3.16 Unsubscribe Request).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;UnsubscribeRequest communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateUnsubscribeRequestXml(Fdt.Communication.UnsubscribeRequest unsubscriptionRequest)
        {
            CheckForNull(unsubscriptionRequest);

            if (Fdt120Compatibility)
            {
                TraceEvent(TraceEventType.Warning, "HART subscribe request Xml is not compatible with FDT 1.2.");
            }
            HartUnsubscribeRequest hartUnsubscribeRequest = unsubscriptionRequest as HartUnsubscribeRequest;
            if (hartUnsubscribeRequest == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement unsubscribeRequestElement = new XElement(NsHartCommunication + "UnsubscribeRequest");

            unsubscribeRequestElement.Add(new XAttribute("communicationReference", hartUnsubscribeRequest.CommunicationReference));

            rootElement.Add(unsubscribeRequestElement);
            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a unsubscribe request
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'UnsubscribeRequest' is expected), see [1].</param>
        /// <returns>FDT .NET object of type UnsubscribeRequest, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.UnsubscribeRequest CreateUnsubscribeRequestFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement unsubscribeRequestElement = GetUnsubscribeRequestFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(unsubscribeRequestElement);

            HartUnsubscribeRequest hartSubscribeRequest = new HartUnsubscribeRequest(communicationReference);
            return hartSubscribeRequest;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART unsubscribe response
        /// </summary>
        /// <param name="unsubscribeResponse">
        /// Communication object of type UnsubscribeResponse (see [1] chapter 5.2.3.17 Subscribe Response).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
	    ///     &lt;UnsubscribeResponse communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateUnsubscribeResponseXml(Fdt.Communication.UnsubscribeResponse unsubscribeResponse)
        {
            CheckForNull(unsubscribeResponse);

            if (Fdt120Compatibility)
            {
                TraceEvent(TraceEventType.Warning, "HART unsubscribe response Xml is not compatible with FDT 1.2.");
            }
            HartUnsubscribeResponse hartUnsubscribeResponse = unsubscribeResponse as HartUnsubscribeResponse;
            if (hartUnsubscribeResponse == null)
            {
                throw new FdtXmlTransformationException("The provided object is not of expected type");
            }

            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement unsubscribeResponseElement = new XElement(NsHartCommunication + "UnsubscribeResponse");
            unsubscribeResponseElement.Add(new XAttribute("communicationReference", hartUnsubscribeResponse.CommunicationReference));

            rootElement.Add(unsubscribeResponseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a unsubscribe response
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'UnsubscribeResponse' is expected), see [1].</param>
        /// <returns>FDT .NET object of type UnsubscribeResponse, the object is guaranteed to have a valid communication reference (see [1]).
        /// If communication reference is missing, invalid or the xml document is empty or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.UnsubscribeResponse CreateUnsubscribeResponseFromXml(string xmlDocument)
        {
            XElement rootElement = this.CreateXElementWithCheck(xmlDocument);
            XElement unsubscribeResponseElement = GetUnsubscribeResponseFromXml(rootElement);

            Guid communicationReference = GetCommunicationReferenceWithCheck(unsubscribeResponseElement);

            HartUnsubscribeResponse hartUnsubscribeResponse = new HartUnsubscribeResponse(communicationReference);
            return hartUnsubscribeResponse;
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 abort
        /// </summary>
        /// <param name="communicationReference">
        /// The communication reference to be used (i.e. which specifies the transaction to abort)(see [1] chapter 5.2.3.9 Abort).
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"&gt;
        /// &lt;Abort communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" /&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        public override string CreateAbortXml(Guid communicationReference)
        {
            XElement rootElement = new XElement(NsHartCommunication + "FDT");
            XElement abortElement = new XElement(NsHartCommunication + "Abort");
            abortElement.Add(new XAttribute("communicationReference", communicationReference));

            rootElement.Add(abortElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of an abort message
        /// </summary>
        /// <param name="xmlDocument">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'Abort' is expected), see [1].</param>
        /// <returns>FDT .NET object of type AbortMessage. The object is guaranteed to have a valid communication reference and abort details. Details may depent on ProtocolId
        /// see [1]. 
        /// If an exception occurs in the below mentioned parsing different abort details will be returned (according to FDT 1.2.0 schema, the communication reference (GUID) and the reason why
        /// the transaction was aborted is optional. 
        /// In contrary to FDT standard, for HART Addendum the communicationReference attribute is mandatory. Furthermore, detailed information are mandatory in Abort, which means
        /// at least a string for this reason has to be provided.
        /// </returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.AbortMessage CreateAbortFromXml(string xmlDocument)
        {
            // Every failure inside this block becomes one FdtXmlTransformationException with the
            // original as inner exception: empty input, unparsable XML, no Abort element, no
            // reference attribute, or a reference that is not a GUID. The raw document is traced
            // first so the rejected input can be inspected.
            try
            {
                Guid communicationReference = GetCommunicationReferenceFromAbortXml(CreateXElementWithCheck(xmlDocument));
                // The abort details are fixed text, not read from the document, so callers always
                // get exactly one AbortDetails entry whatever reason the sender gave.
                return new HartAbortMessage(communicationReference, new FdtList<AbortDetails>(new AbortDetails("Unknown cause of abort due to mixed topology", this.GetType().Name)));
            }
            catch (Exception ex)
            {
                // The document is logged at Verbose, and the cause at Error, before rethrowing.
                this.TraceEvent(TraceEventType.Verbose, xmlDocument);
                this.TraceEvent(TraceEventType.Error, "An xml document was passed for Abort which does not contain a communication reference!\nThis is valid according to FDT 1.2 schema but does not work in practice.\nThe Addendum for HART makes thew usage of the communicationReference attribute for an Abort mandatory!");
                throw new FdtXmlTransformationException("An xml document was passed for Abort which does not contain a communication reference!\nThis is valid according to FDT 1.2 schema but does not work in practice.\nThe Addendum for HART makes thew usage of the communicationReference attribute for an Abort mandatory!", ex);
            }
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 communication error
        /// </summary>
        /// <param name="error">
        /// Communication object of type CommunicationError (see [1] chapter 5.2.3.18 Communication Error).
        /// If different types than this are provided (i.e. derived class as defined in FdtCommunicationSchemaTransformer) an exception will be thrown.
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"
        /// xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;fdt:CommunicationError communicationError="timeout'
        /// tag="Device with tag xyz" /&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        /// <exception cref="FdtImplementationException" />
        /// <exception cref="FdtXmlTransformationException" />
        public override string CreateCommunicationErrorXml(Fdt.Communication.CommunicationError error)
        {
            CheckForNull(error);

            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement errorElement = new XElement(Fdt121Schema.NsFdt + "CommunicationError");
            // The enum member name is written with its first letter lowered, for example a member
            // named Timeout becomes "timeout". The parser reads it back case-insensitively. A
            // value with no named member gives a null name, and the Substring call then fails.
            string sError = Enum.GetName(error.Error.GetType(), error.Error);
            sError = String.Format("{0}{1}", sError.Substring(0, 1).ToLowerInvariant(), sError.Substring(1));
            errorElement.Add(new XAttribute("communicationError", sError));
            // DtmSystemGuiLabel is always written. A null label makes XAttribute throw, so callers
            // must supply one.
            errorElement.Add(new XAttribute("tag", error.DtmSystemGuiLabel));
            // errorCode and descriptor appear only when set. The parser treats an empty value like
            // an absent one, leaving the property unset.
            if (error.ErrorCode != null)
            {
                errorElement.Add(new XAttribute("errorCode", error.ErrorCode));
            }
            if (error.ErrorDescriptor != null)
            {
                errorElement.Add(new XAttribute("descriptor", error.ErrorDescriptor));
            }
            rootElement.Add(errorElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding .NET class of a communication error
        /// </summary>
        /// <param name="errorXml">Xml document as string with valid content as specified in FDT 1.2.0 (whereby element 'CommunicationError' is expected), see [1].</param>
        /// <returns>FDT .NET object of type CommunicationError, the object is guaranteed to have a valid tag and communication error enum, see [1].
        /// If tag is missing, empty, or communication error is missing or invalid an exception will be thrown.</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.CommunicationError CreateCommunicationErrorFromXml(string errorXml)
        {
            XElement rootElement = this.CreateXElementWithCheck(errorXml);
            XElement communicationErrorElement = GetErrorInformationFromXmlWithCheck(rootElement);
            XAttribute tagAttr = GetAttributeWithCheck(communicationErrorElement, "tag");
            string tag = tagAttr.Value;
            // An empty tag is replaced by "not available", so the resulting error always has a
            // non-empty tag. A missing tag attribute still throws.
            if (tag == string.Empty)
            {
                this.TraceEvent(TraceEventType.Warning, "The tag is an empty string.");
                tag = "not available";
            }

            CommunicationErrors ce = CommunicationErrors.unknownError;
            XAttribute communicationErrorAttr = GetAttributeWithCheck(communicationErrorElement, "communicationError");
            try
            {
                // Parsing ignores case and falls back to unknownError when the text matches no
                // member, so a bad value is traced but not fatal. Enum.Parse also accepts numeric
                // strings, which map to the underlying value even if undefined.
                ce = (CommunicationErrors)Enum.Parse(ce.GetType(), communicationErrorAttr.Value, true);
            }
            catch (Exception)
            {
                this.TraceEvent(TraceEventType.Warning, "The communicationError attribute is not valid.");
            }

            var communicationError = new CommunicationError(ce, tag);

            XAttribute errorCodeAttr = communicationErrorElement.Attribute("errorCode");
            if (errorCodeAttr != null)
            {
                if (errorCodeAttr.Value == string.Empty)
                {
                    this.TraceEvent(TraceEventType.Warning, "The errorCode is an empty string.");
                }
                else
                {
                    communicationError.ErrorCode = errorCodeAttr.Value;
                }
            }
            else
            {
                this.TraceEvent(TraceEventType.Verbose, "The errorCode is not provided.");
            }

            XAttribute descriptorAttr = communicationErrorElement.Attribute("descriptor");
            if (descriptorAttr != null)
            {
                if (descriptorAttr.Value == string.Empty)
                {
                    this.TraceEvent(TraceEventType.Warning, "The descriptor is an empty string.");
                }
                else
                {
                    communicationError.ErrorDescriptor = descriptorAttr.Value;
                }
            }
            else
            {
                this.TraceEvent(TraceEventType.Verbose, "The descriptor is not provided.");
            }
            return communicationError;
        }

        /// <summary>
        /// Create corresponding .NET class of an abort message
        /// This method is used in case that an abort message is sent in place of a connect response, or a disconnect response, or a subscribe response, or an unsubscribe response, or a communication error!
        /// </summary>
        /// <param name="communicationReference">The communicationReference as valid string</param>
        /// <returns>FDT .NET object of type AbortMessage, the object is guaranteed to have a valid abort details containing at least the empty string (see [1]).</returns>
        /// <exception cref="FdtXmlTransformationException" />
        public override Fdt.Communication.AbortMessage CreateOnAbortMessage(string communicationReference)
        {
            try
            {
                // Only the Guid constructor can throw here. Each of its failure types is wrapped
                // so callers see a single exception type.
                HartAbortMessage abortMessage = new HartAbortMessage(new Guid(communicationReference), new FdtList<AbortDetails>(new AbortDetails("Unknown cause of abort due to mixed topology", this.GetType().Name)));
                return abortMessage;
            }
            catch (ArgumentNullException e)
            {
                throw new FdtXmlTransformationException("The provided string is invalid (null)", e);
            }
            catch (FormatException e)
            {
                throw new FdtXmlTransformationException("The provided string is of invalid format)", e);
            }
            catch (OverflowException e)
            {
                throw new FdtXmlTransformationException("The provided string is invalid)", e);
            }
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 communication error which DTM Device type is unknown
        /// !!!! This communication object of type CommunicationError is just used in case a response is aborted in the middle of the road, i.e. when no
        /// communication reference is known. !!!!
        /// !!!! This corner case is not yet described in the FDT base standard !!!!
        /// </summary>
        /// <param name="systemGuiLabel">
        /// The system GUI label to be used for the device of type "Not Known"
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"
        /// xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;fdt:CommunicationError communicationError="unknownError' tag="Device with tag xyz" /&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        public override string CreateCommunicationErrorXmlForResponses(string systemGuiLabel)
        {
            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement errorElement = new XElement(Fdt121Schema.NsFdt + "CommunicationError");
            // The error is fixed to unknownError, because no communication reference or detail is
            // known at this point.
            errorElement.Add(new XAttribute("communicationError", "unknownError"));
            errorElement.Add(new XAttribute("tag", systemGuiLabel));
            rootElement.Add(errorElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART subscribe response error (also known as subscription timeout)
        /// !!!! This connect response is just used in case a subscribe response does not match any of the expected behavior:
        /// Valid subscribe respond   
        /// Exception handling
        /// Transaction abort or
        /// Communication error
        ///  !!!!
        /// </summary>
        /// <param name="communicationReference">
        /// The communicationReference specified as valid string
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"
        /// xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;fdt:SubscribeResponse communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" burstModeDetected="0" communicationError="unknownError"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        public override string CreateCommunicationErrorXmlForSubscribeResponse(Guid communicationReference)
        {
            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement responseElement = new XElement(NsHartCommunication + "SubscribeResponse");
            responseElement.Add(new XAttribute("communicationReference", communicationReference));
            responseElement.Add(new XAttribute("burstModeDetected", "0"));
            // communicationError sits in the fdt namespace on a basic-namespace SubscribeResponse.
            // burstModeDetected is forced to "0", so the parser reads this as a normal response
            // without burst mode.
            responseElement.Add(new XAttribute(Fdt121Schema.NsFdt + "communicationError", "unknownError"));
            rootElement.Add(responseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create corresponding xml document of a Fdt 1.2 HART unsubscribe response error (also known as unsubscription timeout)
        /// !!!! This connect response is just used in case a unsubscribe response does not match any of the expected behavior:
        /// Valid subscribe respond   
        /// Exception handling
        /// Transaction abort or
        /// Communication error
        ///  !!!!
        /// </summary>
        /// <param name="communicationReference">
        /// The communicationReference specified as valid string
        /// </param>
        /// <returns>
        /// An xml document as string according to schema definition FDTHARTCommunicationSchema_1_0_0.xsd, i.e.:
        /// &lt;FDT xmlns="x-schema:#FDTHART_CommunicationSchema"
        /// xmlns:fdt="x-schema:FDTCommunicationSchema.xml"&gt;
        /// &lt;fdt:Unsubscribe communicationReference="44780ac9-0b46-42d3-95fd-2100cd7897da" communicationError="unknownError"/&gt;
        /// &lt;/FDT&gt;
        /// </returns>
        public override string CreateCommunicationErrorXmlForUnsubscribeResponse(Guid communicationReference)
        {
            XElement rootElement = new XElement(NsHartCommunication + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            XElement responseElement = new XElement(NsHartCommunication + "UnsubscribeResponse");
            responseElement.Add(new XAttribute("communicationReference", communicationReference));
            // Same shape as the subscribe variant, without burstModeDetected.
            responseElement.Add(new XAttribute(Fdt121Schema.NsFdt + "communicationError", "unknownError"));
            rootElement.Add(responseElement);

            return rootElement.ToString();
        }

        /// <summary>
        /// Create XElement with check
        /// </summary>
        /// <param name="xmlDocument"> </param>
        /// <returns> </returns>
        /// <exception cref="FdtXmlTransformationException" />
        private XElement CreateXElementWithCheck(string xmlDocument)
        {
            // Null and empty input are rejected before parsing, so XDocument.Parse never sees
            // them.
            if (string.IsNullOrEmpty(xmlDocument))
            {
                throw new FdtXmlTransformationException("XmlDocument is invalid.");
            }
            try
            {
                // The raw document is traced before parsing, so even unparsable input shows up in
                // the Verbose log.
                this.TraceEvent(TraceEventType.Verbose, xmlDocument);
                return XDocument.Parse(xmlDocument).Root;
            }
            catch (Exception ex)
            {
                // Any parse failure is wrapped, with the original exception kept as the inner
                // exception.
                throw new FdtXmlTransformationException("The provided xml document could not be parsed.", ex);
            }
        }

        private static XElement GetSlaveAddressFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "ShortAddress").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'ShortAddress' could not be found in the provided xml document.");
            }
            return element;
        }

        /// <summary>
        /// isAbort is set to true before the null check. On the throw path the out value is never
        /// observed by callers.
        /// </summary>
        private static XElement GetDisconnectRequestOrAbortFromXml(XElement xml, out bool isAbort)
        {
            isAbort = false;
            XElement element = xml.Descendants(NsHartCommunication + "DisconnectRequest").FirstOrDefault();
            if (element == null)
            {
                element = xml.Descendants(NsHartCommunication + "Abort").FirstOrDefault();
                isAbort = true;
                if (element == null)
                {
                    throw new FdtXmlTransformationException("The expected element 'DisconnectRequest' or 'Abort' could not be found in the provided xml document.");
                }
            }
            return element;
        }

        private static XElement GetDisconnectResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "DisconnectResponse").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'DisconnectResponse' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetConnectResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "ConnectResponse").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'ConnectResponse' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetDataExchangeRequestFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "DataExchangeRequest").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'DataExchangeRequest' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetDataExchangeResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "DataExchangeResponse").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'DataExchangeResponse' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetSubscribeResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "SubscribeResponse").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'SubscribeResponse' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetUnsubscribeResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "UnsubscribeResponse").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'UnsubscribeResponse' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetSubscribeRequestFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "SubscribeRequest").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'SubscribeRequest' could not be found in the provided xml document.");
            }
            return element;
        }

        private static XElement GetUnsubscribeRequestFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "UnsubscribeRequest").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'UnsubscribeRequest' could not be found in the provided xml document.");
            }
            return element;
        }

        /// <summary>
        /// CommunicationData is optional, so this returns null instead of throwing. It uses the fdt
        /// namespace, not the HART one.
        /// </summary>
        private static XElement GetCommunicationDataFromXml(XElement xml)
        {
            XElement element = xml.Descendants(Fdt121Schema.NsFdt + "CommunicationData").FirstOrDefault();
            return element;
        }

        private static XElement GetLongAddressFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "LongAddress").FirstOrDefault();
            return element;
        }

        private static XElement GetStatusFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "Status").FirstOrDefault();
            if (element == null)
            {
                throw new FdtXmlTransformationException("The expected element 'Status' could not be found in the provided xml document.");
            }
            return element;
        }

        /// <summary>
        /// Both status lookups return null when absent; the caller decides whether at least one is
        /// required.
        /// </summary>
        private static XElement GetCommunicationStatusFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "CommunicationStatus").FirstOrDefault();
            return element;
        }

        private static XElement GetCommandResponseFromXml(XElement xml)
        {
            XElement element = xml.Descendants(NsHartCommunication + "CommandResponse").FirstOrDefault();
            return element;
        }

        /// <summary>
        /// Gets the communication reference from abort XML. Throws exception if no attribute found
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        /// <exception cref="FdtXmlTransformationException"></exception>
        private static Guid GetCommunicationReferenceFromAbortXml(XElement xml)
        {
            // Scans every descendant whose qualified name contains "Abort", in any namespace, and
            // takes the first attribute whose name contains "communicationReference". This is
            // looser than the other lookups because an Abort can arrive in place of several
            // different responses and under either schema namespace. The first match in document
            // order wins.
            foreach (XElement element in xml.Descendants().Select(element => element))
            {
                if (element.Name.ToString().Contains("Abort"))
                {
                    foreach (XAttribute attribute in element.Attributes())
                    {
                        if (attribute.Name.ToString().Contains("communicationReference"))
                        {
                            return CreateGuidWithCheck(attribute.Value);
                        }
                    }
                }
            }
            throw new FdtXmlTransformationException("No communicationReference attribute found in provided XML element!");
        }

        /// <summary>
        /// Reads only a direct attribute of the given element, unlike the abort lookup. Missing,
        /// empty, malformed and overflowing values each get their own message.
        /// </summary>
        private static Guid GetCommunicationReferenceWithCheck(XElement element)
        {
            XAttribute communicationReferenceAttr = element.Attribute("communicationReference");
            if (communicationReferenceAttr == null)
            {
                throw new FdtXmlTransformationException("No communicationReference found in provided XML element");
            }
            if (string.IsNullOrEmpty(communicationReferenceAttr.Value))
            {
                throw new FdtXmlTransformationException("The attribute 'communicationReference' has an empty value. a string representation of System.Guid is expected.");
            }
            try
            {
                // The Guid constructor accepts the common textual forms, for example
                // "44780ac9-0b46-42d3-95fd-2100cd7897da" with or without braces.
                Guid communicationReference = new Guid(communicationReferenceAttr.Value);
                return communicationReference;
            }
            catch (FormatException e)
            {
                throw new FdtXmlTransformationException("The attribute 'communicationReference' has an invalid value (invalid format).", e);
            }
            catch (OverflowException e)
            {
                throw new FdtXmlTransformationException("The attribute 'communicationReference' has an invalid value (overflow).", e);
            }
        }

        private static int GetShortAddressWithCheck(XElement xmlElement)
        {
            XElement slaveAddressElement = GetSlaveAddressFromXml(xmlElement);
            XAttribute attr = GetAttributeWithCheck(slaveAddressElement, "shortAddress");
            return ParseIntWithCheck(attr);
        }

        /// <summary>
        /// Accepts only 0..255 in the current culture's integer format. A value of "256" raises the
        /// overflow message, and "-1" raises it as well.
        /// </summary>
        private static byte ParseByteWithCheck(XAttribute attr)
        {
            if (string.IsNullOrEmpty(attr.Value))
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' is empty. A number is expected.");
            }

            try
            {
                byte value = byte.Parse(attr.Value);
                return value;
            }
            catch (FormatException e)
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' has an invalid value (invalid format).", e);
            }
            catch (OverflowException e)
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' has an invalid value (overflow).", e);
            }
        }

        /// <summary>
        /// Same rules for int. Surrounding whitespace is allowed by int.Parse, so " 4 " gives 4.
        /// </summary>
        private static int ParseIntWithCheck(XAttribute attr)
        {
            if (string.IsNullOrEmpty(attr.Value))
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' is empty. A number is expected.");
            }

            try
            {
                int value = int.Parse(attr.Value);
                return value;
            }
            catch (FormatException e)
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' has an invalid value (invalid format).", e);
            }
            catch (OverflowException e)
            {
                throw new FdtXmlTransformationException("The attribute '" + attr.Name + "' has an invalid value (overflow).", e);
            }
        }

        /// <summary>
        /// Only a direct child of the root is checked, and only in the extended namespace.
        /// </summary>
        private static bool CheckInlineSchema(XElement rootElement)
        {
            XElement connectRequestElement = rootElement.Element(NsHartCommunicationExtended + "ConnectRequest");
            return connectRequestElement != null;
        }

        private static XElement ConnectRequestTemplate()
        {
            // The template is parsed again on each call, so the extended writer never shares or
            // mutates a cached tree.
            string template = XmlTemplates.ConnectRequestXmlTemplate;
            XDocument xml = XDocument.Parse(template);
            return xml.Root;
        }
    }
}
