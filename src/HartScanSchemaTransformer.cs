/*
 * Turns HART scan-response XML strings into lists of AddressInfo, one entry per scanned device, in
 * document order. ReadAddressFromFdt12ScanResponse accepts either an FDT root wrapping
 * TopologyScan with extended HARTDevice elements, or a bare TopologyScan root with basic
 * HARTDevice elements. ReadAddressFromFdt121ScanResponse accepts an FDT root whose
 * ScanIdentifications sit in either the basic or the extended scan-ident namespace. Both parse
 * through CreateXElementWithCheck, then fill the HartDeviceAddress that
 * HartDtmParameterSchemaTransformer extracts from a freshly created AddressInfo. Malformed values
 * raise FdtXmlTransformationException.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Frame;
using Fdt.Hart;

namespace Fdt.Transformers.Hart
{
    /// <summary>
    /// Scan transformer for the six HART protocol variants reported by ProtocolId.
    /// </summary>
    public class HartScanSchemaTransformer : FdtScanSchemaTransformer
    {
        /// <summary>
        /// Qualifies only the shortAddress attribute in the bare TopologyScan format, while the
        /// element itself lives in NsHartDevice.
        /// </summary>
        private static readonly XNamespace NsHartCommunication = "x-schema:FDTHARTCommunicationSchema.xml";
        /// <summary>
        /// Namespace of the HARTDevice children under FDT/TopologyScan. Elements in any other
        /// namespace are not matched, so such a response yields an empty list rather than an error.
        /// </summary>
        private static readonly XNamespace NsHartScanExtended = "x-schema:#DTMHART_ExtendedDeviceSchema";

        private static readonly XNamespace NsHartDevice = "x-schema:DTMHARTDeviceSchema.xml";

        /// <summary>
        /// In both scan-ident formats the ScanIdentification and IdAddress elements use the
        /// ScanIdent namespace, but the IdAddress attributes use the matching Ident namespace.
        /// </summary>
        private static readonly XNamespace NsHartScanIdent = "x-schema:FDTHARTScanIdentSchema.xml";
        private static readonly XNamespace NsHartScanIdentExtended = "x-schema:FDTHART_ExtendedScanIdentSchema.xml";
        private static readonly XNamespace NsHartIdent = "x-schema:FDTHARTIdentSchema.xml";
        private static readonly XNamespace NsHartIdentExtended = "x-schema:FDTHART_ExtendedIdentSchema.xml";

        /// <summary>
        /// Builds a new array on every get, so a caller that changes its copy does not affect later
        /// reads.
        /// </summary>
        public override Guid[] ProtocolId
        {
            get
            {
                return new[]
                {               
                    HartBasicInfo.ProtocolId,
                    HartIpInfo.ProtocolId,
                    HartFskInfo.ProtocolId,
                    HartInfraredInfo.ProtocolId,
                    HartRs485Info.ProtocolId,
                    HartWirelessInfo.ProtocolId
                };
            }
        }

        /// <summary>
        /// Matches no namespace on the root: an FDT root uses the extended per-device format, a
        /// TopologyScan root uses the basic short-address-only format. If no matching HARTDevice
        /// elements are found, the result is an empty list.
        /// </summary>
        public override void ReadAddressFromFdt12ScanResponse(String scanResponseXml, out List<AddressInfo> scannedAddressInfo)
        {
            scannedAddressInfo = new List<AddressInfo>();
            var xml = CreateXElementWithCheck(scanResponseXml);
            // Comparing LocalName means an FDT root in any namespace takes this branch.
            if (xml.Name.LocalName == "FDT")
            {
                xml = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetElementWithCheck(xml, "TopologyScan");
                foreach (var element in xml.Elements(NsHartScanExtended + "HARTDevice"))
                {                   
                    // These defaults matter only for the IP fields. For non-IP protocols
                    // deviceAddress4122 stays empty and deviceIpPort stays null.
                    int deviceAddress = 0;
                    string deviceShortTag = "";
                    string deviceLongTag = "";
                    string deviceAddress4122 = "";
                    uint? deviceIpPort = null;
                    HartDeviceAddress.AddressingModeSelection selection = HartDeviceAddress.AddressingModeSelection.shortAddress; // default
                    // int.TryParse also accepts surrounding whitespace and a sign, so " 5" gives
                    // 5, while "A" throws.
                    if (!int.TryParse(GetAttributeWithCheck(element, "shortAddress").Value, out deviceAddress))
                    {
                        throw new FdtXmlTransformationException("Illegal value in shortAddress.");
                    }
                    deviceShortTag = GetAttributeWithCheck(element, "shortTag").Value;
                    deviceLongTag = GetAttributeWithCheck(element, "longTag").Value;
                    // The match is case-sensitive, so "ShortTag" falls to the default branch and
                    // throws.
                    switch (GetAttributeWithCheck(element, "addressingMode").Value)
                    {
                        case "shortTag":
                            selection = HartDeviceAddress.AddressingModeSelection.shortTag;
                            break;
                        case "longTag":
                            selection = HartDeviceAddress.AddressingModeSelection.longTag;
                            break;
                        case "shortAddress":
                            selection = HartDeviceAddress.AddressingModeSelection.shortAddress;
                            break;
                        default:
                            throw new FdtXmlTransformationException("Undefined enum value in addressingMode");
                    }
                    Guid protocolId;
                    try
                    {
                        // The Guid constructor's failure is wrapped so callers only see
                        // FdtXmlTransformationException.
                        protocolId = new Guid(GetAttributeWithCheck(element, "protocolId").Value);
                    }
                    catch (Exception e)
                    {
                        throw new FdtXmlTransformationException("Illegal value in protocolId.", e);
                    }

                    // Only HART-IP reads the ipAddress attribute, which is then mandatory. The
                    // port attribute is optional: port="1234" gives 1234, an absent port leaves
                    // null, and "-1" fails the unsigned parse and throws.
                    if (protocolId == HartIpInfo.ProtocolId)
                    {
                        deviceAddress4122 = GetAttributeWithCheck(element, "ipAddress").Value;
                        XAttribute portXAttribute = element.Attribute("port");
                        if (portXAttribute != null)
                        {
                            uint port;
                            if (!uint.TryParse(portXAttribute.Value, out port))
                            {
                                throw new FdtXmlTransformationException("Illegal value in port.");
                            }
                            deviceIpPort = port;
                        }
                    }
                    
                    // The helper receives addr by ref and may replace it, so the later Add stores
                    // whatever addr refers to after the call.
                    var addr = HartDtmParameterSchemaTransformer.CreateAddressInfo(protocolId);

                    var deviceAddr = HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref addr);
                    deviceAddr.AddressingMode = selection;
                    deviceAddr.LongTag = deviceLongTag;
                    deviceAddr.ShortAddress = deviceAddress;
                    deviceAddr.ShortTag = deviceShortTag;
                    // The IP values are copied only when the helper returned the IP subtype. For
                    // every other protocol they are not used.
                    if (deviceAddr is HartDeviceIpAddress)
                    {
                        (deviceAddr as HartDeviceIpAddress).Address = deviceAddress4122;
                        (deviceAddr as HartDeviceIpAddress).Port = deviceIpPort;
                    }

                    scannedAddressInfo.Add(addr);
                }
            }
            else if (xml.Name.LocalName == "TopologyScan")
            {
                foreach (var element in xml.Elements(NsHartDevice + "HARTDevice"))
                {
                    XAttribute shortAddress = element.Attribute(NsHartCommunication + "shortAddress");
                    // A missing attribute does not throw. It sets the whole result to null and
                    // discards entries already added. For example, with three devices where the
                    // third lacks it, the caller gets null rather than two entries.
                    if (shortAddress == null)
                    {
                        scannedAddressInfo = null;
                        return;
                    }
                    int addr = 0;
                    if (!int.TryParse(shortAddress.Value, out addr))
                    {
                        throw new FdtXmlTransformationException("Illegal value in shortAddress.");
                    }

                    var address = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartBasicInfo.ProtocolId);

                    var hartDeviceAddress = HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref address);
                    hartDeviceAddress.AddressingMode = HartDeviceAddress.AddressingModeSelection.shortAddress;
                    hartDeviceAddress.LongTag = "";
                    hartDeviceAddress.ShortAddress = addr;
                    hartDeviceAddress.ShortTag = "";

                    scannedAddressInfo.Add(address);
                }
            }
            else
            {
                // Any root other than FDT or TopologyScan ends up here.
                throw new FdtXmlTransformationException("XML does not comply with DTMHARTDeviceSchema definition.");
            }
        }

        /// <summary>
        /// Handles the FDT 1.2.1 layout: ScanIdentifications under an FDT root, in the basic or the
        /// extended scan-ident namespace.
        /// </summary>
        public override void ReadAddressFromFdt121ScanResponse(string scanResponseXml, out List<AddressInfo> scannedAddressInfo)
        {
            XElement xml = CreateXElementWithCheck(scanResponseXml);
            // This compares the full XName against a namespace-less "FDT", so an FDT root in a
            // namespace is rejected. The other method accepts such a root because it checks only
            // LocalName.
            if (xml.Name != "FDT")
            {
                throw new FdtXmlTransformationException("XML does not comply with FDTHART_ExtendedScanIdentSchema definition.");
            }
            // The list is created only after the root check passes.
            scannedAddressInfo = new List<AddressInfo>();

            // The basic namespace is tried first. When it is present, an extended
            // ScanIdentifications element is never looked at.
            XElement scanIdentifications = xml.Element(NsHartScanIdent + "ScanIdentifications");
            if (scanIdentifications == null)
            {
                scanIdentifications = xml.Element(NsHartScanIdentExtended + "ScanIdentifications");
                if (scanIdentifications == null)
                {
                    throw new FdtXmlTransformationException("XML does not comply with FDTHART_ExtendedScanIdentSchema definition.");
                }
                // In the extended format a single busCategory GUID on ScanIdentifications sets the
                // protocol for every entry. It is read from the FDT namespace, not the HART one.
                string busCategory = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(scanIdentifications, Fdt121Schema.NsFdt, "busCategory").Value;
                Guid protocolId;
                try
                {
                    protocolId = new Guid(busCategory);
                }
                catch (Exception e)
                {
                    throw new FdtXmlTransformationException("Illegal value in busCategory.", e);
                }
                // Each ScanIdentification must contain an IdAddress element carrying shortAddress,
                // shortTag, longTag and addressingMode in the extended Ident namespace.
                foreach (var scanIdentification in scanIdentifications.Elements(NsHartScanIdentExtended + "ScanIdentification"))
                {
                    int deviceAddress = 0;
                    string deviceShortTag = "";
                    string deviceLongTag = "";
                    string deviceAddress4122 = "";
                    uint? deviceIpPort = null;
                    XElement deviceIdentification = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetElementWithCheck(scanIdentification, NsHartScanIdentExtended, "IdAddress");
                    if (!int.TryParse(FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdentExtended, "shortAddress").Value, out deviceAddress))
                    {
                        throw new FdtXmlTransformationException("Illegal value in shortAddress.");
                    }
                    deviceShortTag = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdentExtended, "shortTag").Value;
                    deviceLongTag = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdentExtended, "longTag").Value;
                    HartDeviceAddress.AddressingModeSelection selection = HartDeviceAddress.AddressingModeSelection.shortAddress; // default
                    switch (FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdentExtended, "addressingMode").Value)
                    {
                        case "shortTag":
                            selection = HartDeviceAddress.AddressingModeSelection.shortTag;
                            break;
                        case "longTag":
                            selection = HartDeviceAddress.AddressingModeSelection.longTag;
                            break;
                        case "shortAddress":
                            selection = HartDeviceAddress.AddressingModeSelection.shortAddress;
                            break;
                        default:
                            throw new FdtXmlTransformationException("Undefined enum value in addressingMode");
                    }

                    // Same IP handling as the 1.2 path, except that both attributes are qualified
                    // by NsHartIdentExtended.
                    if (protocolId == HartIpInfo.ProtocolId)
                    {
                        deviceAddress4122 = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdentExtended, "ipAddress").Value;
                        XAttribute portXAttribute = deviceIdentification.Attribute(NsHartIdentExtended + "port");
                        if (portXAttribute != null)
                        {
                            uint port;
                            if (!uint.TryParse(portXAttribute.Value, out port))
                            {
                                throw new FdtXmlTransformationException("Illegal value in port.");
                            }
                            deviceIpPort = port;
                        }
                    }

                    // Same construction as the 1.2 path: addr may be swapped by the ref call
                    // before it is stored.
                    var addr = HartDtmParameterSchemaTransformer.CreateAddressInfo(protocolId);

                    var deviceAddr = HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref addr);
                    deviceAddr.AddressingMode = selection;
                    deviceAddr.LongTag = deviceLongTag;
                    deviceAddr.ShortAddress = deviceAddress;
                    deviceAddr.ShortTag = deviceShortTag;
                    if (deviceAddr is HartDeviceIpAddress)
                    {
                        (deviceAddr as HartDeviceIpAddress).Address = deviceAddress4122;
                        (deviceAddr as HartDeviceIpAddress).Port = deviceIpPort;
                    }

                    scannedAddressInfo.Add(addr);
                }
            }
            else
            {
                // Basic scan-ident entries give only a short address, so each entry is forced to
                // HartBasicInfo with blank tags.
                foreach (var scanIdentification in scanIdentifications.Elements(NsHartScanIdent + "ScanIdentification"))
                {
                    int deviceAddress = 0;
                    // The element lookup uses NsHartScanIdent but the attribute lookup uses
                    // NsHartIdent, following the split described at the namespace fields.
                    XElement deviceIdentification = FdtSchemaTransformer<FdtScanSchemaTransformer>.GetElementWithCheck(scanIdentification, NsHartScanIdent, "IdAddress");
                    if (!int.TryParse(FdtSchemaTransformer<FdtScanSchemaTransformer>.GetAttributeWithCheck(deviceIdentification, NsHartIdent, "shortAddress").Value, out deviceAddress))
                    {
                        throw new FdtXmlTransformationException("Illegal value in shortAddress.");
                    }

                    var addr = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartBasicInfo.ProtocolId);

                    var deviceAddr = HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref addr);
                    deviceAddr.AddressingMode = HartDeviceAddress.AddressingModeSelection.shortAddress;
                    deviceAddr.LongTag = "";
                    deviceAddr.ShortAddress = deviceAddress;
                    deviceAddr.ShortTag = "";

                    scannedAddressInfo.Add(addr);
                }
            }
        }

        /// <summary>
        /// Null or "" is rejected before parsing. Whitespace-only text passes that check but fails
        /// in XDocument.Parse, and the parse error is wrapped with the same exception type.
        /// </summary>
        private XElement CreateXElementWithCheck(String xmlDocument)
        {
            if (String.IsNullOrEmpty(xmlDocument))
            {
                throw new FdtXmlTransformationException("XmlDocument is invalid.");
            }

            try
            {
                // Tracing happens before parsing, so the raw text is logged even when parsing
                // fails.
                TraceEvent(TraceEventType.DataIo, xmlDocument);
                XDocument doc = XDocument.Parse(xmlDocument);
                return doc.Root;
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("The provided xml document could not be parsed.", e);
            }
        }
    }
}
