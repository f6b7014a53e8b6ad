/*
 * Exercises the HART parameter-schema transformer by building DTM parameter XML from address,
 * process-data, channel and network-data objects, then reading it back with
 * CreateParameterInfoFromXml. Shared helpers build a HART-IP address with fixed field values, a
 * one-item network-data list and a reference IP document. Read parses a document and unwraps the
 * first network-data item and the HART device address, so each test can check a round trip field
 * by field. The edit operations SetActiveProtocol, ChangeAddress and ChangeNetworkDataInfo each
 * start from a freshly built document and are then read back. Malformed or unsupported input is
 * expected to raise FdtXmlTransformationException rather than any other exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fdt.Datatypes.Xml;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Hart;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Xunit;

namespace Fdt.Transformers.Hart.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// The six protocol ids that every HART transformer must report.
        /// ProtocolIdsAndAddressHelpersServeEveryHartProtocol sorts both sides before comparing, so
        /// the order here does not matter.
        /// </summary>
        private static readonly Guid[] HartIds =
        {
            HartBasicInfo.ProtocolId, HartFskInfo.ProtocolId, HartWirelessInfo.ProtocolId,
            HartRs485Info.ProtocolId, HartInfraredInfo.ProtocolId, HartIpInfo.ProtocolId
        };

        /// <summary>
        /// xUnit creates a new instance of the test class for every test, so no transformer state
        /// is carried from one test to the next.
        /// </summary>
        private readonly HartDtmParameterSchemaTransformer transformer = new HartDtmParameterSchemaTransformer();

        /// <summary>
        /// GetHartDeviceAddress hands back the address object held inside info, so setting its
        /// properties changes what info carries. The round-trip asserts depend on this. The long
        /// tag is derived from the short tag, so "PT-1" becomes "long tag of PT-1".
        /// </summary>
        private static AddressInfo IpAddressInfo(int shortAddress, string shortTag)
        {
            AddressInfo info = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartIpInfo.ProtocolId);
            // The cast holds because CreateAddressInfo for the HART-IP id yields an IP-typed
            // address. For wireless or FSK the helper returns other types, and this cast would
            // throw.
            var ip = (HartDeviceIpAddress)HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref info);
            ip.ShortAddress = shortAddress;
            ip.ShortTag = shortTag;
            ip.LongTag = "long tag of " + shortTag;
            ip.AddressingMode = HartDeviceAddress.AddressingModeSelection.longTag;
            ip.LongAddress = new HartLongAddress(1, 2, 3, 4, 5);
            ip.Address = "::1";
            ip.Port = 5094;
            ip.IpProtocolVersion = HartDeviceIpAddress.IpVersion.IPv6;
            return info;
        }

        /// <summary>
        /// Null revision and range are passed straight through so tests can express "not given".
        /// The network data is always tagged with the basic HART protocol id, whatever protocol is
        /// active.
        /// </summary>
        private static NetworkDataInfo NetworkData(uint? revision, HartNetworkData.PollingAddressRangeSelection? range)
        {
            return new NetworkDataInfo(HartBasicInfo.ProtocolId, false)
            {
                NetworkDataItems = new FdtList<NetworkDataItem>(new NetworkData<HartNetworkData>(1, new HartNetworkData(revision, range)))
            };
        }

        /// <summary>
        /// Reference document: short address 3, tag PT-1, revision 5, range 0 to 15, no signals or
        /// channels, with HART-IP active. The edit tests compare against these values to see what
        /// changed and what stayed.
        /// </summary>
        private string CreateIpDocument()
        {
            return transformer.CreateParameterXml(IpAddressInfo(3, "PT-1"), null, null, NetworkData(5, HartNetworkData.PollingAddressRangeSelection.Range_0_to_15),
                                                  "Pressure 1", new List<Guid> { HartIpInfo.ProtocolId });
        }

        /// <summary>
        /// address and network start as null and are filled through ref. If the read yields no
        /// network items or an item of another type, the cast on the next line throws before any
        /// assertion runs.
        /// </summary>
        private HartDeviceAddress Read(string document, out HartNetworkData networkData, out List<Guid> activeProtocolId)
        {
            AddressInfo address = null;
            NetworkDataInfo network = null;
            transformer.CreateParameterInfoFromXml(document, ref address, ref network, out activeProtocolId);
            networkData = ((NetworkData<HartNetworkData>)network.NetworkDataItems[0]).ProtocolSpecificNetworkData;
            return HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref address);
        }

        /// <summary>
        /// A minimal parameter document with only a bus-level SlaveAddress and no HART-specific
        /// part. The slave address text is spliced in unescaped, so callers pass plain tokens.
        /// </summary>
        private static string BasicDocumentWithoutExtension(string slaveAddress)
        {
            return "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"" + Fdt121Schema.NsFdt + "\"><DtmDevice fdt:tag=\"Device\">"
                   + "<BusInformation><SlaveAddress slaveAddress=\"" + slaveAddress + "\"/></BusInformation></DtmDevice></FDT>";
        }

        [Fact]
        public void ParameterDocumentIsCreatedAndReadBack()
        {
            // The second signal sits inside a ProcessDataGroup, to show that nested signals also
            // get a channel reference.
            var signals = new ProcessDataInfo
            {
                ProcessDataItems = new FdtList<ProcessDataItem>(
                    new IOSignalInfo<HartIOSignalInfo>("pv", "PV", "pv", "PV", false, SignalType.Input, false, new HartIOSignalInfo(HartIOSignalInfo.VariableAssignment.PrimaryValue, 252)),
                    new ProcessDataGroup
                    {
                        ProcessDataItems = new FdtList<ProcessDataItem>(
                            new IOSignalInfo<HartIOSignalInfo>("sv", "SV", "sv", "SV", false, SignalType.Input, false, new HartIOSignalInfo(HartIOSignalInfo.VariableAssignment.None, 252)))
                    })
            };
            var channels = new CommunicationChannelInfo { ChannelItems = new FdtList<ChannelItem>(new ModuleChannelGroup { ChannelItems = new FdtList<ChannelItem>(new CommunicationChannelItem("cc", "Channel")) }) };
            string document = transformer.CreateParameterXml(IpAddressInfo(3, "PT-1"), signals, channels, NetworkData(5, HartNetworkData.PollingAddressRangeSelection.Range_0_to_15),
                                                             "Pressure 1", new List<Guid> { HartIpInfo.ProtocolId });

            // Expected order: top-level signal, then the grouped signal, then the communication
            // channel from inside the module group. Process signals come before channels.
            Assert.Equal(new[] { "pv", "sv", "cc" }, XElement.Parse(document).Descendants(Fdt121Schema.NsFdt + "ChannelReference").Select(reference => reference.Attribute("idref").Value));

            // The HART address is found behind another entry and in an IP-typed wrapper too.
            AddressInfo info = IpAddressInfo(3, "PT-1");
            var wrapped = new AddressInfo(HartIpInfo.ProtocolId) { DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<int>(),
                new DeviceAddress<HartDeviceIpAddress> { ProtocolSpecificDeviceAddress = (HartDeviceIpAddress)HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref info) }) };
            // The comparison is exact string equality, so the same inputs must produce
            // byte-identical XML whichever way the address is wrapped.
            Assert.Equal(document, transformer.CreateParameterXml(wrapped, signals, channels, NetworkData(5, HartNetworkData.PollingAddressRangeSelection.Range_0_to_15),
                                                                  "Pressure 1", new List<Guid> { HartIpInfo.ProtocolId }));

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            // The address must come back as the IP type because the active protocol list names
            // HART-IP.
            var ip = Assert.IsType<HartDeviceIpAddress>(Read(document, out networkData, out activeProtocolId));
            Assert.Equal(new List<Guid> { HartIpInfo.ProtocolId }, activeProtocolId);
            Assert.Equal(3, ip.ShortAddress);
            Assert.Equal("PT-1", ip.ShortTag);
            Assert.Equal("long tag of PT-1", ip.LongTag);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.longTag, ip.AddressingMode);
            Assert.Equal("::1", ip.Address);
            Assert.Equal(5094u, ip.Port);
            Assert.Equal(HartDeviceIpAddress.IpVersion.IPv6, ip.IpProtocolVersion);
            // The five long-address bytes must survive in their original order.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, new[] { ip.LongAddress.Address1, ip.LongAddress.Address2, ip.LongAddress.Address3, ip.LongAddress.Address4, ip.LongAddress.Address5 });
            Assert.Equal(5u, networkData.HartRevision);
            Assert.Equal(HartNetworkData.PollingAddressRangeSelection.Range_0_to_15, networkData.PollingAddressRange);
        }

        [Fact]
        public void NetworkDataWithoutRangeReadsBackAsNoRange()
        {
            AddressInfo address = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartBasicInfo.ProtocolId);
            // Both revision and range are null here, so the test checks what creation writes when
            // neither value is given.
            string document = transformer.CreateParameterXml(address, null, null, NetworkData(null, null), "Device", new List<Guid> { HartBasicInfo.ProtocolId });

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            Read(document, out networkData, out activeProtocolId);
            // After creation, a missing revision reads back as 0 and a missing range as
            // NoPollingAddressRange, not as null. Compare the missing-extension case, where
            // HartRevision stays null.
            Assert.Equal(0u, networkData.HartRevision);
            Assert.Equal(HartNetworkData.PollingAddressRangeSelection.NoPollingAddressRange, networkData.PollingAddressRange);
        }

        [Fact]
        public void SetActiveProtocolChangesTheActiveProtocol()
        {
            // The random id ahead of the wireless id is skipped. The document switches to the
            // wireless protocol, the read-back address becomes a wireless address, and the active
            // list holds only that one id.
            string document = transformer.SetActiveProtocol(CreateIpDocument(), new List<Guid> { Guid.NewGuid(), HartWirelessInfo.ProtocolId });

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            Assert.IsType<HartDeviceWirelessAddress>(Read(document, out networkData, out activeProtocolId));
            Assert.Equal(new List<Guid> { HartWirelessInfo.ProtocolId }, activeProtocolId);
            // A list with no HART id at all is refused.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.SetActiveProtocol(CreateIpDocument(), new List<Guid> { Guid.NewGuid() }));
        }

        [Fact]
        public void ChangeAddressWritesTheNewAddress()
        {
            // Only the address is rewritten. The revision of 5 from the reference document must
            // still be there afterwards.
            string document = transformer.ChangeAddress(CreateIpDocument(), IpAddressInfo(9, "FT-2"), new List<Guid> { HartIpInfo.ProtocolId });

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            HartDeviceAddress address = Read(document, out networkData, out activeProtocolId);
            Assert.Equal(9, address.ShortAddress);
            Assert.Equal("FT-2", address.ShortTag);
            Assert.Equal("long tag of FT-2", address.LongTag);
            Assert.Equal(5u, networkData.HartRevision);

            // A short address of 64 is refused, while 3 and 9 are accepted.
            AddressInfo invalid = IpAddressInfo(64, "FT-2");
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ChangeAddress(CreateIpDocument(), invalid, new List<Guid> { HartIpInfo.ProtocolId }));
            // An AddressInfo with no device addresses has nothing to write. Assert.Same shows that
            // the very same string instance comes back unchanged.
            Assert.Same(document, transformer.ChangeAddress(document, new AddressInfo(HartIpInfo.ProtocolId), new List<Guid> { HartIpInfo.ProtocolId }));
        }

        [Fact]
        public void ChangeNetworkDataInfoWritesTheNewNetworkData()
        {
            var ip = new List<Guid> { HartIpInfo.ProtocolId };
            string document = transformer.ChangeNetworkDataInfo(CreateIpDocument(), NetworkData(7, HartNetworkData.PollingAddressRangeSelection.Range_0_to_63), ip);

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            Read(document, out networkData, out activeProtocolId);
            Assert.Equal(7u, networkData.HartRevision);
            Assert.Equal(HartNetworkData.PollingAddressRangeSelection.Range_0_to_63, networkData.PollingAddressRange);

            // When editing, null revision and range mean "leave as is": 7 and 0 to 63 survive. At
            // creation, nulls read back as 0 and NoPollingAddressRange instead.
            Read(transformer.ChangeNetworkDataInfo(document, NetworkData(null, null), ip), out networkData, out activeProtocolId);
            Assert.Equal(7u, networkData.HartRevision);
            Assert.Equal(HartNetworkData.PollingAddressRangeSelection.Range_0_to_63, networkData.PollingAddressRange);

            // Network data without any items is refused, and so is XML that does not parse.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ChangeNetworkDataInfo(document, new NetworkDataInfo(HartBasicInfo.ProtocolId, false), ip));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ChangeNetworkDataInfo("<FDT", NetworkData(7, null), ip));
        }

        [Fact]
        public void ProtocolIdsAndAddressHelpersServeEveryHartProtocol()
        {
            // Sorting makes these checks compare sets. Each of the four HART transformers must
            // report exactly the six ids.
            Assert.Equal(HartIds.OrderBy(id => id), transformer.ProtocolId.OrderBy(id => id));
            Assert.Equal(HartIds.OrderBy(id => id), new HartScanSchemaTransformer().ProtocolId.OrderBy(id => id));
            Assert.Equal(HartIds.OrderBy(id => id), new HartFdtChannelParameterSchemaTransformer().ProtocolId.OrderBy(id => id));
            Assert.Equal(HartIds.OrderBy(id => id), new HartFdtCommunicationSchemaTransformer().ProtocolId.OrderBy(id => id));

            AddressInfo wireless = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartWirelessInfo.ProtocolId);
            Assert.Equal(HartWirelessInfo.ProtocolId, wireless.ProtocolId);
            // The address type follows the protocol: wireless yields a wireless address, and FSK
            // yields the plain HartDeviceAddress.
            Assert.IsType<HartDeviceWirelessAddress>(HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref wireless));
            AddressInfo fsk = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartFskInfo.ProtocolId);
            Assert.IsType<HartDeviceAddress>(HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref fsk));
            var hartIp = new HartDeviceIpAddress("::1", "", "", 0, HartDeviceAddress.AddressingModeSelection.shortAddress, new HartLongAddress(), HartDeviceIpAddress.IpVersion.IPv4);
            AddressInfo mixed = new AddressInfo(HartIpInfo.ProtocolId)
            {
                DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<string>(), new DeviceAddress<HartDeviceIpAddress> { ProtocolSpecificDeviceAddress = hartIp })
            };
            // The helper skips the string-typed entry and returns the existing IP address object
            // itself, not a copy.
            Assert.Same(hartIp, HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref mixed));
            AddressInfo empty = new AddressInfo(HartIpInfo.ProtocolId);
            // With no device addresses the helper returns null instead of throwing.
            Assert.Null(HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref empty));

            // Here the result is Rs485, the first HART id in list order. The unknown id before it
            // and the HART-IP id after it are both passed over.
            Assert.Equal(HartRs485Info.ProtocolId, HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(new List<Guid> { Guid.NewGuid(), HartRs485Info.ProtocolId, HartIpInfo.ProtocolId }));
            // Both a null list and a list without any HART id are refused.
            Assert.Throws<FdtXmlTransformationException>(() => HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(null));
            Assert.Throws<FdtXmlTransformationException>(() => HartDtmParameterSchemaTransformer.ReadHartActiveProtocolIdWithCheck(new List<Guid> { Guid.NewGuid() }));
        }

        [Fact]
        public void MissingExtensionIsAcceptedOnlyForTheBasicProtocol()
        {
            // An IP-typed address is written while the basic protocol is active, into a document
            // that lacks the HART part.
            string document = transformer.ChangeAddress(BasicDocumentWithoutExtension("3"), IpAddressInfo(9, "FT-2"), new List<Guid> { HartBasicInfo.ProtocolId });

            HartNetworkData networkData;
            List<Guid> activeProtocolId;
            HartDeviceAddress address = Read(document, out networkData, out activeProtocolId);
            Assert.Equal(new List<Guid> { HartBasicInfo.ProtocolId }, activeProtocolId);
            Assert.Equal(9, address.ShortAddress);
            // The addressing mode comes back as shortAddress, not the longTag set by
            // IpAddressInfo. Only the short address of 9 carries over in this case.
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.shortAddress, address.AddressingMode);
            // Without the extension, the revision stays null. This contrasts with the 0 seen after
            // a normal creation.
            Assert.Null(networkData.HartRevision);

            var ip = new List<Guid> { HartIpInfo.ProtocolId };
            // With HART-IP active, all three edit operations refuse a document lacking the HART
            // part.
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ChangeAddress(BasicDocumentWithoutExtension("3"), IpAddressInfo(9, "FT-2"), ip));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.SetActiveProtocol(BasicDocumentWithoutExtension("3"), ip));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ChangeNetworkDataInfo(BasicDocumentWithoutExtension("3"), NetworkData(7, null), ip));
        }

        /// <summary>
        /// The cases are: null, empty, truncated XML, a root without DtmDevice, a DtmDevice with no
        /// tag or bus information, and a non-numeric slave address.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<FDT")]
        [InlineData("<FDT xmlns=\"x-schema:DTMParameterSchema.xml\"/>")]
        [InlineData("<FDT xmlns=\"x-schema:DTMParameterSchema.xml\"><DtmDevice/></FDT>")]
        [InlineData("<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><DtmDevice fdt:tag=\"D\"><BusInformation><SlaveAddress slaveAddress=\"x\"/></BusInformation></DtmDevice></FDT>")]
        public void UnusableParameterDocumentsAreRefused(string document)
        {
            // Both start as null because the call fills them through ref. An exception must be
            // thrown before they are used.
            AddressInfo address = null;
            NetworkDataInfo network = null;
            List<Guid> activeProtocolId;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateParameterInfoFromXml(document, ref address, ref network, out activeProtocolId));
        }
    }
}
