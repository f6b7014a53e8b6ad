/*
 * Converts DTM parameter XML between the HART-specific layout and the FDT transformer objects. It
 * builds a new DtmDevice element from an address, channel lists and network data, and reads
 * address and network data back out of such an element. It also edits an existing document's
 * active protocol, address or network data. Each edit method parses the document string, finds the
 * DtmDevice element, opens the HART extension through OpenHartExtensions, writes the new values
 * and returns the serialized root. ReadHartActiveProtocolIdWithCheck picks the HART id out of the
 * caller's protocol list, and GetHartDeviceAddress picks the HART address out of an AddressInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fdt.Dtm;
using Fdt.Communication.Hart;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Dtm.IO;
using Fdt.Dtm.Channels;
using Fdt.Hart;

namespace Fdt.Transformers.Hart
{
    /// <summary>
    /// This class transformes the xml object data of the PIT from HART specific definition to FDT standard definition
    /// and vice versa. The implementation is based on FDT1.2.1 standards. 
    /// </summary>
    public class HartDtmParameterSchemaTransformer : DtmParameterSchemaTransformer
    {
        /// <summary>
        /// The protocol ID this implementation supports.
        /// </summary>
        public override Guid[] ProtocolId
        {
            // Returns a new array of the six HART variant ids on each call. These are the same six
            // ids that ReadHartActiveProtocolIdWithCheck accepts, so a variant added here also
            // needs adding there.
            get { return new[] { HartBasicInfo.ProtocolId, 
                                 HartIpInfo.ProtocolId, 
                                 HartFskInfo.ProtocolId, 
                                 HartInfraredInfo.ProtocolId,
                                 HartRs485Info.ProtocolId,
                                 HartWirelessInfo.ProtocolId }; }
        }

        /// <summary>
        /// Rewrites only the active protocol id held in the HART extension; the rest of the parsed
        /// document is returned as it was read.
        /// </summary>
        public override String SetActiveProtocol(string oldParameterDocument, List<Guid> activeProtocolId)
        {
            // Every failure lands in the catch below, including a null or non-HART
            // activeProtocolId list. Callers therefore see one exception type, with the real cause
            // as the inner exception.
            try
            {
                var xmlRoot = GetRootFromXml(oldParameterDocument);
                var root = GetElementWithCheck(xmlRoot, NsParameters, "DtmDevice");

                // Only the basic protocol variant may lack the HART extension; for it the document
                // is returned unchanged.
                HartExtensions attributes = OpenHartExtensions(root, activeProtocolId);

                if (attributes != null)
                    attributes.ActiveProtocolId = ReadHartActiveProtocolIdWithCheck(activeProtocolId);

                return xmlRoot.ToString();
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition.", e);
            }
        }


        public override String ChangeAddress(string oldParameterDocument, AddressInfo newAddress, List<Guid> activeProtocolId)
        {
            // Takes the first HART address from newAddress. A null AddressInfo, or one with no
            // HART address, is not an error: the same document string comes back.
            var address = GetHartDeviceAddress(ref newAddress);
            if (address == null)
                return oldParameterDocument;

            try
            {
                // The address is checked before the document is parsed. An invalid address
                // therefore reports "Invalid parameter newAddress" even when the XML is also
                // broken.
                address.Verify();
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("Invalid parameter newAddress.", e);
            }

            try
            {
                var oldRoot = GetRootFromXml(oldParameterDocument);
                var root = GetElementWithCheck(oldRoot, NsParameters, "DtmDevice");

                // Written before the extension is opened, so the slave address still changes for
                // the basic variant without an extension. If BusInformation or SlaveAddress is
                // absent, this step writes nothing.
                SetSlaveAddressFromDtmDevice(root, address.ShortAddress);

                HartExtensions attributes = OpenHartExtensions(root, activeProtocolId);

                if (attributes != null)
                {
                    // The active protocol id is rewritten as well, so the stored id follows the
                    // list passed with this call.
                    attributes.ActiveProtocolId = ReadHartActiveProtocolIdWithCheck(activeProtocolId);

                    attributes.LongTag = address.LongTag;
                    attributes.ShortTag = address.ShortTag;

                    attributes.Mode = address.AddressingMode;

                    attributes.LongAddressByte1 = address.LongAddress.Address1;
                    attributes.LongAddressByte2 = address.LongAddress.Address2;
                    attributes.LongAddressByte3 = address.LongAddress.Address3;
                    attributes.LongAddressByte4 = address.LongAddress.Address4;
                    attributes.LongAddressByte5 = address.LongAddress.Address5;

                    if (address is HartDeviceIpAddress)
                    {
                        attributes.IpAddress = (address as HartDeviceIpAddress).Address;
                        // A port without a value keeps the stored port, while the IP address and
                        // IP version are always overwritten.
                        if ((address as HartDeviceIpAddress).Port.HasValue)
                            attributes.Port = (address as HartDeviceIpAddress).Port.Value;
                        attributes.IpVersion = (address as HartDeviceIpAddress).IpProtocolVersion;
                    }

                    if (address is HartDeviceWirelessAddress)
                    {
                        var networkID = (address as HartDeviceWirelessAddress).NetworkID;
                        // A wireless address without a network id leaves the stored network id
                        // unchanged.
                        if (networkID.HasValue)
                            attributes.NetworkID = networkID.Value;
                    }
                }

                return oldRoot.ToString();
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition.", e);
            }
        }

        /// <summary>
        /// Copies the HART revision and polling address range from the first HART network data item
        /// in newInfo into the existing document's extension.
        /// </summary>
        public override String ChangeNetworkDataInfo(string oldParameterDocument, NetworkDataInfo newInfo, List<Guid> activeProtocolId)
        {
            try
            {
                // A null newInfo also fails here, because the call raises NullReferenceException
                // and the catch reports it as an invalid parameter.
                newInfo.Verify();
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("Invalid parameter newInfo.", e);
            }

            // Network data info that holds no HART network data leaves the document as given.
            var networkData = newInfo.NetworkDataItems.OfType<NetworkData<HartNetworkData>>().FirstOrDefault();
            if (networkData == null)
                return oldParameterDocument;

            try
            {
                var oldRoot = GetRootFromXml(oldParameterDocument);
                var root = GetElementWithCheck(oldRoot, NsParameters, "DtmDevice");

                // Same rule as in SetActiveProtocol: a missing extension is tolerated only for
                // the basic variant, which then keeps no network data.
                HartExtensions attributes = OpenHartExtensions(root, activeProtocolId);

                if (attributes != null)
                {
                    // A null value keeps the stored one.
                    var nd = networkData.ProtocolSpecificNetworkData;
                    if (nd.HartRevision.HasValue)
                        attributes.HartVersion = nd.HartRevision.Value;
                    if (nd.PollingAddressRange.HasValue)
                        attributes.PollingAddressRange = nd.PollingAddressRange.Value;
                }

                return oldRoot.ToString();
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition.", e);
            }
        }



        /// <summary>
        /// Create the device information node.
        /// </summary>
        /// <param name="addressInfo">The address this transformer is capable of transforming.</param>
        /// <param name="processDataInfo">The process data information that should be added. If null no
        /// process data will be added to this device.</param>
        /// <param name="channelInfo">The communication channels that should be added. If null no
        /// channel information will be added to this device.</param>
        /// <param name="systemGuiLabel">The system GUI label that should be set.</param>
        /// <returns>The new device XML based on the FDT version of this transformer.</returns>
        protected override XElement CreateDeviceInformationXml(AddressInfo addressInfo, ProcessDataInfo processDataInfo, CommunicationChannelInfo channelInfo, NetworkDataInfo networkDataInfo, String systemGuiLabel, List<Guid> activeProtocolId)
        {
            // Builds the element in a fixed order: the fdt:tag attribute, then an optional
            // ChannelReferences child, then BusInformation with the slave address, and finally the
            // HART extension attributes.
            var node = new XElement(NsParameters + "DtmDevice");

            // The first HART device address is used, as GetHartDeviceAddress finds it.
            var address = new DeviceAddress<HartDeviceAddress> { ProtocolSpecificDeviceAddress = GetHartDeviceAddress(ref addressInfo) };

            node.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", systemGuiLabel));

            // Both helpers append to this one element in call order, so process data references
            // come before communication channel references.
            var channelRefsNode = new XElement(Fdt121Schema.NsFdt + "ChannelReferences");

            if (processDataInfo != null)
                CreateProcessChannelReference(processDataInfo.ProcessDataItems, channelRefsNode);

            if (channelInfo != null)
                CreateCommunicationChannelReference(channelInfo.ChannelItems, channelRefsNode);

            // An empty ChannelReferences element is not written. With both infos null, or with no
            // signals or channels in them, the device gets no such child.
            if (channelRefsNode.Elements().Count() > 0)
                node.Add(channelRefsNode);

            // set bus and slave address
            var busNode = new XElement(NsParameters + "BusInformation");
            // Declares the fdt prefix on BusInformation so that fdt-qualified names below it
            // serialize with that prefix.
            busNode.Add(new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));

            var slaveNode = new XElement(NsParameters + "SlaveAddress");
            // The short address is stored as decimal text. For example, ShortAddress 15 becomes
            // slaveAddress="15", which GetSlaveAddressFromDtmDevice reads back with int.Parse.
            slaveNode.Add(new XAttribute("slaveAddress", address.ProtocolSpecificDeviceAddress.ShortAddress.ToString()));

            busNode.Add(slaveNode);

            node.Add(busNode);

            // set information from HART address
            var attributes = new HartExtensions(node, true);

            attributes.ActiveProtocolId = ReadHartActiveProtocolIdWithCheck(activeProtocolId);

            attributes.LongTag = address.ProtocolSpecificDeviceAddress.LongTag;
            attributes.ShortTag = address.ProtocolSpecificDeviceAddress.ShortTag;

            attributes.Mode = address.ProtocolSpecificDeviceAddress.AddressingMode;

            if (address.ProtocolSpecificDeviceAddress is HartDeviceIpAddress)
            {
                attributes.IpAddress = (address.ProtocolSpecificDeviceAddress as HartDeviceIpAddress).Address;
                var port = (address.ProtocolSpecificDeviceAddress as HartDeviceIpAddress).Port;
                if (port != null)
                    attributes.Port = (address.ProtocolSpecificDeviceAddress as HartDeviceIpAddress).Port.Value;
                attributes.IpVersion = (address.ProtocolSpecificDeviceAddress as HartDeviceIpAddress).IpProtocolVersion;
            }

            if (address.ProtocolSpecificDeviceAddress is HartDeviceWirelessAddress)
            {
                var networkID = (address.ProtocolSpecificDeviceAddress as HartDeviceWirelessAddress).NetworkID;
                if (networkID.HasValue)
                    attributes.NetworkID = networkID.Value;
            }

            attributes.LongAddressByte1 = address.ProtocolSpecificDeviceAddress.LongAddress.Address1;
            attributes.LongAddressByte2 = address.ProtocolSpecificDeviceAddress.LongAddress.Address2;
            attributes.LongAddressByte3 = address.ProtocolSpecificDeviceAddress.LongAddress.Address3;
            attributes.LongAddressByte4 = address.ProtocolSpecificDeviceAddress.LongAddress.Address4;
            attributes.LongAddressByte5 = address.ProtocolSpecificDeviceAddress.LongAddress.Address5;

            // Verify runs only after the address part has been written, so a failure here leaves
            // the method before the node is returned.
            networkDataInfo.Verify();

            // Only the first network data item is read, and it is cast to the HART type.
            var nd = (NetworkData<HartNetworkData>)networkDataInfo.NetworkDataItems[0];
            // A missing HART revision is written as 0. A missing range, like NoPollingAddressRange,
            // leaves the range empty, which reads back as NoPollingAddressRange.
            attributes.HartVersion = nd.ProtocolSpecificNetworkData.HartRevision ?? 0;
            attributes.PollingAddressRange = nd.ProtocolSpecificNetworkData.PollingAddressRange ?? HartNetworkData.PollingAddressRangeSelection.NoPollingAddressRange;

            return node;
        }



        /// <summary>
        /// Read the address and the network data from the protocol specific parameter XML into an FDT transformer XML.
        /// </summary>
        /// <param name="root">The parameter XML element to transform.</param>
        /// <param name="activeProtocolId">The active protocol ID of this parameter.</param>
        protected override void ReadProtocolSpecificInformationFromXml(XElement root, ref AddressInfo addressInfo, ref NetworkDataInfo networkDataInfo, out List<Guid> activeProtocolId)
        {
            // Fills addressInfo, networkDataInfo and the active protocol from a parsed DtmDevice
            // element. Each one is either reused or replaced, depending on what the element holds
            // and what the caller passed.
            var node = GetElementWithCheck(root, NsParameters, "DtmDevice");

            // Basic is the protocol reported when the extension cannot be opened.
            activeProtocolId = new List<Guid> { HartBasicInfo.ProtocolId };

            var tagAttribute = node.Attribute(Fdt121Schema.NsFdt + "tag");
            // The fdt:tag attribute is mandatory, even though its value is not used here.
            if (tagAttribute == null)
                throw new FdtXmlTransformationException("Missing Tag Information");

            HartExtensions attributes = null;
            try
            {
                // Any failure to open the extension is swallowed, and the document is then read as
                // the basic variant.
                attributes = new HartExtensions(node, false);
            }
            catch { }

            if (attributes != null)
                activeProtocolId = new List<Guid> { attributes.ActiveProtocolId };

            // Whether a slave address is present decides all that follows. Without one,
            // addressInfo becomes null and networkDataInfo stays as passed.
            Int32? shortAddress = GetSlaveAddressFromDtmDevice(node);
            if (shortAddress != null)
            {
                // A caller's AddressInfo is reused only if it verifies and holds a HART address.
                // Otherwise a new one typed for the active protocol is created; for example, a
                // HART-IP id yields a HartDeviceIpAddress.
                if (addressInfo == null)
                    addressInfo = CreateAddressInfo(activeProtocolId[0]);
                else
                {
                    try
                    {
                        addressInfo.Verify();
                    }
                    catch (Exception e)
                    {
                        throw new FdtXmlTransformationException("Invalid Address Information", e);
                    }
                    if (GetHartDeviceAddress(ref addressInfo) == null)
                        addressInfo = CreateAddressInfo(activeProtocolId[0]);
                }

                // Not null at this point, because every branch above leaves an AddressInfo that
                // holds a HART address.
                var hartAddress = GetHartDeviceAddress(ref addressInfo);

                if (attributes != null)
                {
                    hartAddress.AddressingMode = attributes.Mode;
                    hartAddress.LongTag = attributes.LongTag;
                    hartAddress.ShortTag = attributes.ShortTag;
                    hartAddress.ShortAddress = (Int32)shortAddress;
                    hartAddress.LongAddress = new HartLongAddress((byte)attributes.LongAddressByte1, (byte)attributes.LongAddressByte2, (byte)attributes.LongAddressByte3,
                                                                  (byte)attributes.LongAddressByte4, (byte)attributes.LongAddressByte5);

                    if (hartAddress is HartDeviceIpAddress)
                    {
                        var hipa = hartAddress as HartDeviceIpAddress;
                        hipa.Address = attributes.IpAddress;
                        hipa.Port = (UInt32?)attributes.Port;
                        hipa.IpProtocolVersion = attributes.IpVersion;
                    }
                    if (hartAddress is HartDeviceWirelessAddress)
                        (hartAddress as HartDeviceWirelessAddress).NetworkID = (UInt16?)attributes.NetworkID;
                }

                // For the basic variant, the mode is forced to short addressing and the short
                // address is set, whether or not the extension was read. A basic document without
                // an extension still yields a usable address this way.
                if (activeProtocolId[0] == HartBasicInfo.ProtocolId)
                {
                    hartAddress.AddressingMode = HartDeviceAddress.AddressingModeSelection.shortAddress;
                    hartAddress.ShortAddress = (Int32)shortAddress;
                }

                // Network data is filled only when the caller passed none; a NetworkDataInfo that
                // was passed in is left untouched.
                if (networkDataInfo == null)
                {
                    if (attributes != null)
                    {
                        // Both branches start from a basic item with revision and range unset.
                        // When the extension is present, its stored values replace them.
                        networkDataInfo = CreateHartBasicNetworkDataInfo();
                        var nd = ((NetworkData<HartNetworkData>)networkDataInfo.NetworkDataItems[0]).ProtocolSpecificNetworkData;
                        nd.HartRevision = attributes.HartVersion;
                        nd.PollingAddressRange = attributes.PollingAddressRange;
                    }
                    else
                        networkDataInfo = CreateHartBasicNetworkDataInfo();
                }
            }
            else
                addressInfo = null;
        }



        /// <summary>
        /// Create AddressInfo.
        /// </summary>
        public static AddressInfo CreateAddressInfo(Guid protocolId)
        {
            // Builds an AddressInfo holding one default HART address whose concrete type follows
            // the protocol id. HART-IP and wireless get their own types, and every other id,
            // unknown ones included, gets the plain type. The defaults are empty strings, zero
            // numbers, short addressing and a default long address.
            var da = new DeviceAddress<HartDeviceAddress>();
            var result = new AddressInfo(protocolId);

            if (protocolId == HartIpInfo.ProtocolId)
            {
                var heda = new HartDeviceIpAddress("", "", "", 0,
                    HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress(),
                    HartDeviceIpAddress.IpVersion.IPv4);
                da.ProtocolSpecificDeviceAddress = heda;
            }
            else if (protocolId == HartWirelessInfo.ProtocolId)
            {
                var hdwmd = new HartDeviceWirelessAddress("", "", 0,
                    HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress());
                da.ProtocolSpecificDeviceAddress = hdwmd;
            }
            else
            {
                var hda = new HartDeviceAddress(0, "", "", HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress());
                da.ProtocolSpecificDeviceAddress = hda;
            }

            // Each variant is wrapped as DeviceAddress<HartDeviceAddress>, which
            // GetHartDeviceAddress matches with its second type test.
            result.DeviceAddresses = new FdtList<DeviceAddress>(da);

            return result;
        }

        /// <summary>
        /// Builds a one-item network data info under the basic protocol id, with revision and range
        /// left null. ChangeNetworkDataInfo treats such null values as keeping the stored ones.
        /// </summary>
        private NetworkDataInfo CreateHartBasicNetworkDataInfo()
        {
            var result = new NetworkDataInfo(HartBasicInfo.ProtocolId, false);
            var hnd = new HartNetworkData(null, null);
            var nd = new NetworkData<HartNetworkData>(1, hnd);
            result.NetworkDataItems = new FdtList<NetworkDataItem>(nd);
            return result;
        }


        /// <summary>
        /// Gets the first HART address from the DeviceAddress list, or null.
        /// Takes the first element that either a DeviceAddress&lt;HartDeviceIpAddress&gt; 
        /// or a DeviceAddress&lt;HartDeviceAddress&gt;. If none of those is found, null is returned.
        /// </summary>
        /// <param name="addressInfo">The address info to check.</param>
        /// <returns>The contained HART address, or null</returns>
        public static HartDeviceAddress GetHartDeviceAddress(ref AddressInfo addressInfo)
        {
            if (addressInfo == null)
                return null;

            if (addressInfo.DeviceAddresses == null)
                return null;

            // The test is on the wrapper's generic type, not on the address object. A wireless
            // address wrapped as DeviceAddress<HartDeviceAddress> is therefore found, and list
            // order decides which match is returned.
            foreach (var device in addressInfo.DeviceAddresses)
            {
                if (device is DeviceAddress<HartDeviceIpAddress>)
                    return (device as DeviceAddress<HartDeviceIpAddress>).ProtocolSpecificDeviceAddress;
                if (device is DeviceAddress<HartDeviceAddress>)
                    return (device as DeviceAddress<HartDeviceAddress>).ProtocolSpecificDeviceAddress;
            }

            return null;
        }



        /// <summary>
        /// Walks process data depth-first and appends one fdt:ChannelReference per IOSignalInfo,
        /// using its Id as idref. Groups are expanded in place, so a group [A, B] followed by
        /// signal C yields the references A, B, C.
        /// </summary>
        private static void CreateProcessChannelReference(FdtList<ProcessDataItem> items, XElement channelRefs)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item is IOSignalInfo)
                    {
                        var signal = (item as IOSignalInfo).Id;

                        var signalRef = new XElement(Fdt121Schema.NsFdt + "ChannelReference", new XAttribute("idref", signal));
                        channelRefs.Add(signalRef);
                    }

                    if (item is ProcessDataGroup)
                        CreateProcessChannelReference((item as ProcessDataGroup).ProcessDataItems, channelRefs);
                }
            }
        }

        /// <summary>
        /// The same depth-first walk as for process data, for communication channels, with
        /// ModuleChannelGroup as the nesting type.
        /// </summary>
        private static void CreateCommunicationChannelReference(FdtList<ChannelItem> items, XElement channelRefs)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item is CommunicationChannelItem)
                    {
                        string id = (item as CommunicationChannelItem).Id;

                        var channelRef =
                            new XElement(Fdt121Schema.NsFdt + "ChannelReference", new XAttribute("idref", id));
                        channelRefs.Add(channelRef);
                    }

                    if (item is ModuleChannelGroup)
                        CreateCommunicationChannelReference((item as ModuleChannelGroup).ChannelItems, channelRefs);
                }
            }
        }

        /// <summary>
        /// Returns null when BusInformation or SlaveAddress is missing. A present SlaveAddress must
        /// carry slaveAddress text that parses as an int: "3" gives 3, while "x3" throws.
        /// </summary>
        private static int? GetSlaveAddressFromDtmDevice(XElement xml)
        {
            int? slaveAddress = null;

            var rootBus = xml.Element(NsParameters + "BusInformation");
            if (rootBus != null)
            {
                var node = rootBus.Element(NsParameters + "SlaveAddress");
                if (node != null)
                {
                    var xa = GetAttributeWithCheck(node, "slaveAddress");
                    try
                    {
                        slaveAddress = int.Parse(xa.Value);
                    }
                    catch (Exception e)
                    {
                        throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition. (illegal value in <slaveAddress>", e);
                    }
                }
            }

            return slaveAddress;
        }

        /// <summary>
        /// Overwrites the text of the existing attribute. Nothing is created when BusInformation or
        /// SlaveAddress is absent.
        /// </summary>
        private static void SetSlaveAddressFromDtmDevice(XElement xml, int slaveAddress)
        {
            var rootBus = xml.Element(NsParameters + "BusInformation");
            if (rootBus != null)
            {
                var node = rootBus.Element(NsParameters + "SlaveAddress");
                if (node != null)
                {
                    var xa = GetAttributeWithCheck(node, "slaveAddress");
                    if (xa == null)
                        throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition. (missing <slaveAddress>");
                    xa.Value = slaveAddress.ToString();
                }
            }
        }

        /// <summary>
        /// Opens the FdtHartExtension of a DtmDevice. Only the basic protocol variant may lack it:
        /// for it null is returned, for any other variant the failure is rethrown.
        /// </summary>
        private static HartExtensions OpenHartExtensions(XElement deviceNode, List<Guid> activeProtocolId)
        {
            try
            {
                return new HartExtensions(deviceNode, false);
            }
            catch (Exception e)
            {
                // The protocol list is read only when opening fails. A null or non-HART list then
                // throws from ReadHartActiveProtocolIdWithCheck rather than with the extension
                // message.
                if (ReadHartActiveProtocolIdWithCheck(activeProtocolId) != HartBasicInfo.ProtocolId)
                    throw new FdtXmlTransformationException("Missing or incomplete mandatory FdtHartExtension in Parameter XML", e);
                return null;
            }
        }

        /// <summary>
        /// Returns the first id, in list order, that is one of the six HART ids, skipping any
        /// others before it. For example, [unknown, HART-IP, basic] gives HART-IP.
        /// </summary>
        public static Guid ReadHartActiveProtocolIdWithCheck(List<Guid> activeProtocolId)
        {
            if (activeProtocolId == null)
                throw new FdtXmlTransformationException("Parameter ActiveProtocolId must not be null.");

            foreach (var m in activeProtocolId)
            {
                if (m == HartBasicInfo.ProtocolId ||
                    m == HartIpInfo.ProtocolId ||
                    m == HartFskInfo.ProtocolId ||
                    m == HartInfraredInfo.ProtocolId ||
                    m == HartRs485Info.ProtocolId ||
                    m == HartWirelessInfo.ProtocolId
                    )
                    return m;
            }
            // Reached for an empty list or for a list with no HART id.
            throw new FdtXmlTransformationException("ActiveProtocolId must contain an HART protocol id.");
        }

    }
}
