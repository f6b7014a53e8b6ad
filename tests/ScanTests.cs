/*
 * Checks that the HART scan transformer turns FDT 1.2 topology-scan XML and FDT 1.2.1
 * scan-identification XML into lists of AddressInfo, one entry per device in document order.
 * Device unwraps an entry through the same GetHartDeviceAddress helper used for parameter
 * documents. Fdt12Device and Fdt121Extended wrap test attributes into a minimal single-device
 * response. The tests cover extended schemas, which carry protocol id, tags, addressing mode and
 * IP endpoint, and plain schemas, which carry only a short address, as well as inputs both readers
 * must refuse.
 */
using System.Collections.Generic;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Xunit;

namespace Fdt.Transformers.Hart.Tests
{
    public class ScanTests
    {
        private readonly HartScanSchemaTransformer transformer = new HartScanSchemaTransformer();

        /// <summary>
        /// The entry is copied to a local because the helper takes its argument by ref. The index
        /// must be within the list.
        /// </summary>
        private static HartDeviceAddress Device(List<AddressInfo> addresses, int index)
        {
            AddressInfo info = addresses[index];
            return HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref info);
        }

        /// <summary>
        /// HARTDevice is placed in the extended device schema's default namespace. The attributes
        /// are spliced in verbatim, so each theory row can vary one of them.
        /// </summary>
        private static string Fdt12Device(string attributes)
        {
            return "<FDT><TopologyScan><HARTDevice xmlns=\"x-schema:#DTMHART_ExtendedDeviceSchema\" " + attributes + "/></TopologyScan></FDT>";
        }

        /// <summary>
        /// busCategory becomes an fdt-namespaced attribute on ScanIdentifications. identAttributes
        /// go onto IdAddress and use the id prefix declared here.
        /// </summary>
        private static string Fdt121Extended(string busCategory, string identAttributes)
        {
            return "<FDT xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><ScanIdentifications xmlns=\"x-schema:FDTHART_ExtendedScanIdentSchema.xml\" "
                   + "xmlns:id=\"x-schema:FDTHART_ExtendedIdentSchema.xml\" fdt:busCategory=\"" + busCategory + "\">"
                   + "<ScanIdentification><IdAddress " + identAttributes + "/></ScanIdentification></ScanIdentifications></FDT>";
        }

        [Fact]
        public void Fdt12ScanResponsesAreRead()
        {
            List<AddressInfo> found;
            // Two devices are read: a basic one addressed by short tag, and a HART-IP one with an
            // endpoint. The extended schema uses unprefixed attributes.
            transformer.ReadAddressFromFdt12ScanResponse(
                "<FDT><TopologyScan xmlns:d=\"x-schema:#DTMHART_ExtendedDeviceSchema\">"
                + "<d:HARTDevice shortAddress=\"1\" shortTag=\"PT-1\" longTag=\"pressure\" addressingMode=\"shortTag\" protocolId=\"" + HartBasicInfo.ProtocolId + "\"/>"
                + "<d:HARTDevice shortAddress=\"2\" shortTag=\"\" longTag=\"ip device\" addressingMode=\"longTag\" protocolId=\"" + HartIpInfo.ProtocolId + "\" ipAddress=\"127.0.0.1\" port=\"5094\"/>"
                + "</TopologyScan></FDT>", out found);

            Assert.Equal(2, found.Count);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.shortTag, Device(found, 0).AddressingMode);
            Assert.Equal("PT-1", Device(found, 0).ShortTag);
            Assert.Equal(1, Device(found, 0).ShortAddress);
            // The protocolId attribute decides the address type. The HART-IP id yields an IP
            // address with address and port parsed, and the port is unsigned.
            var ip = Assert.IsType<HartDeviceIpAddress>(Device(found, 1));
            Assert.Equal(HartIpInfo.ProtocolId, found[1].ProtocolId);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.longTag, ip.AddressingMode);
            Assert.Equal("ip device", ip.LongTag);
            Assert.Equal("127.0.0.1", ip.Address);
            Assert.Equal(5094u, ip.Port);

            // Plain schema without an FDT root, with the short address in the communication
            // namespace. No protocol id or mode is given, so entries default to basic HART and
            // shortAddress mode.
            transformer.ReadAddressFromFdt12ScanResponse(
                "<TopologyScan xmlns:c=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:d=\"x-schema:DTMHARTDeviceSchema.xml\">"
                + "<d:HARTDevice c:shortAddress=\"3\"/><d:HARTDevice c:shortAddress=\"4\"/></TopologyScan>", out found);

            Assert.Equal(new[] { 3, 4 }, new[] { Device(found, 0).ShortAddress, Device(found, 1).ShortAddress });
            Assert.Equal(HartBasicInfo.ProtocolId, found[1].ProtocolId);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.shortAddress, Device(found, 1).AddressingMode);
        }

        [Fact]
        public void Fdt121ScanResponsesAreRead()
        {
            List<AddressInfo> found;
            // The plain 1.2.1 form has no bus category, and its entries default to the basic HART
            // protocol.
            transformer.ReadAddressFromFdt121ScanResponse(
                "<FDT><ScanIdentifications xmlns=\"x-schema:FDTHARTScanIdentSchema.xml\" xmlns:id=\"x-schema:FDTHARTIdentSchema.xml\">"
                + "<ScanIdentification><IdAddress id:shortAddress=\"5\"/></ScanIdentification>"
                + "<ScanIdentification><IdAddress id:shortAddress=\"6\"/></ScanIdentification>"
                + "</ScanIdentifications></FDT>", out found);

            Assert.Equal(new[] { 5, 6 }, new[] { Device(found, 0).ShortAddress, Device(found, 1).ShortAddress });
            Assert.Equal(HartBasicInfo.ProtocolId, found[0].ProtocolId);

            // A bus category equal to the HART-IP id string makes the entry an IP address, with
            // tags, mode and endpoint taken from the id attributes.
            transformer.ReadAddressFromFdt121ScanResponse(
                Fdt121Extended(HartIpInfo.ProtocolId.ToString(), "id:shortAddress=\"7\" id:shortTag=\"FT\" id:longTag=\"flow\" id:addressingMode=\"longTag\" id:ipAddress=\"::1\" id:port=\"20004\""),
                out found);

            var ip = Assert.IsType<HartDeviceIpAddress>(Device(found, 0));
            Assert.Equal(7, ip.ShortAddress);
            Assert.Equal("FT", ip.ShortTag);
            Assert.Equal("flow", ip.LongTag);
            Assert.Equal(HartDeviceAddress.AddressingModeSelection.longTag, ip.AddressingMode);
            Assert.Equal("::1", ip.Address);
            Assert.Equal(20004u, ip.Port);
        }

        [Fact]
        public void MissingShortAddressInTopologyScanGivesNoList()
        {
            List<AddressInfo> found;
            // The second device lacks a short address. The call is not wrapped in Assert.Throws,
            // so the reader signals this by returning null rather than by an exception or a
            // shorter list.
            transformer.ReadAddressFromFdt12ScanResponse(
                "<TopologyScan xmlns:c=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:d=\"x-schema:DTMHARTDeviceSchema.xml\">"
                + "<d:HARTDevice c:shortAddress=\"3\"/><d:HARTDevice/></TopologyScan>", out found);
            Assert.Null(found);
        }

        /// <summary>
        /// Null, empty, truncated, wrong-root and empty-FDT inputs must be refused by both readers
        /// alike.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<FDT>")]
        [InlineData("<Scan/>")]
        [InlineData("<FDT/>")]
        public void UnusableScanResponsesAreRefused(string document)
        {
            List<AddressInfo> found;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ReadAddressFromFdt12ScanResponse(document, out found));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ReadAddressFromFdt121ScanResponse(document, out found));
        }

        /// <summary>
        /// Each row breaks one thing: a non-numeric short address, the mode "longAddress", a
        /// protocolId that is not a GUID, a missing longTag, and a negative port.
        /// </summary>
        [Theory]
        [InlineData("shortAddress=\"x\" shortTag=\"\" longTag=\"\" addressingMode=\"shortTag\" protocolId=\"036D1498-387B-11D4-86E1-00E0987270B9\"")]
        [InlineData("shortAddress=\"1\" shortTag=\"\" longTag=\"\" addressingMode=\"longAddress\" protocolId=\"036D1498-387B-11D4-86E1-00E0987270B9\"")]
        [InlineData("shortAddress=\"1\" shortTag=\"\" longTag=\"\" addressingMode=\"shortTag\" protocolId=\"HART\"")]
        [InlineData("shortAddress=\"1\" shortTag=\"\" addressingMode=\"shortTag\" protocolId=\"036D1498-387B-11D4-86E1-00E0987270B9\"")]
        [InlineData("shortAddress=\"1\" shortTag=\"\" longTag=\"\" addressingMode=\"shortTag\" protocolId=\"D122D172-F0C7-4B03-965B-512CD4C0871E\" ipAddress=\"::1\" port=\"-1\"")]
        public void BadFdt12DevicesAreRefused(string attributes)
        {
            List<AddressInfo> found;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ReadAddressFromFdt12ScanResponse(Fdt12Device(attributes), out found));
        }

        /// <summary>
        /// The rows are: a bus category that is not a GUID, the mode "tag", a non-numeric port, and
        /// finally the same bus category with ipAddress and port both left out.
        /// </summary>
        [Theory]
        [InlineData("HART IP", "id:shortAddress=\"1\"")]
        [InlineData("D122D172-F0C7-4B03-965B-512CD4C0871E", "id:shortAddress=\"1\" id:shortTag=\"\" id:longTag=\"\" id:addressingMode=\"tag\" id:ipAddress=\"::1\"")]
        [InlineData("D122D172-F0C7-4B03-965B-512CD4C0871E", "id:shortAddress=\"1\" id:shortTag=\"\" id:longTag=\"\" id:addressingMode=\"shortTag\" id:ipAddress=\"::1\" id:port=\"x\"")]
        [InlineData("D122D172-F0C7-4B03-965B-512CD4C0871E", "id:shortAddress=\"1\" id:shortTag=\"\" id:longTag=\"\" id:addressingMode=\"shortTag\"")]
        public void BadFdt121DevicesAreRefused(string busCategory, string identAttributes)
        {
            List<AddressInfo> found;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.ReadAddressFromFdt121ScanResponse(Fdt121Extended(busCategory, identAttributes), out found));
        }
    }
}
