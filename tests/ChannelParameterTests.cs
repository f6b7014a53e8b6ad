/*
 * Exercises the HART channel parameter transformer in both directions: objects are written with
 * CreateChannelParameterXml and read back with CreateChannelInfoFromXml. The reader fills two out
 * parameters, an IO signal and a communication channel, and in these tests exactly one of them is
 * non-null. Documents built by the Channel helper probe how single attributes are read. Theories
 * feed unusable documents and attributes that must end in FdtXmlTransformationException.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Fdt.Datatypes;
using Fdt.Datatypes.Xml;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Hart;
using Xunit;

namespace Fdt.Transformers.Hart.Tests
{
    public class ChannelParameterTests
    {
        /// <summary>
        /// Default namespace of the hand-built channel documents. The Channel helper and one row of
        /// UnusableChannelDocumentsAreRefused both use it.
        /// </summary>
        private const string NsChannel = "x-schema:FDTHARTChannelParameterSchema.xml";

        /// <summary>
        /// Every version number and info differs, so a swapped pair would show. For example, the
        /// third Version element written, of type Software, must hold Number "3" and Info
        /// "software".
        /// </summary>
        private static readonly DeviceTypeInfo DeviceType = new DeviceTypeInfo
        {
            HardwareVersionNumber = "1", HardwareVersionInfo = "hardware",
            ProductVersionNumber = "2", ProductVersionInfo = "product",
            SoftwareVersionNumber = "3", SoftwareVersionInfo = "software",
            FamilyVersionNumber = "4", FamilyVersionInfo = "family"
        };

        /// <summary>
        /// xUnit creates a new test class instance for each test, so this transformer and its
        /// Fdt120Compatibility switch start fresh every time; the switch set in
        /// Fdt120CompatibilityDropsTheDescriptor does not reach other tests.
        /// </summary>
        private readonly HartFdtChannelParameterSchemaTransformer transformer = new HartFdtChannelParameterSchemaTransformer();

        /// <summary>
        /// Returns a new HART input signal with the descriptor "flow rate" on each call, so no test
        /// changes another's object. The round-trip test checks its values after reading them back.
        /// </summary>
        private static IOSignalInfo Signal()
        {
            return new IOSignalInfo<HartIOSignalInfo>("ch-1", "Flow", "ch-1", "FT-101", true, SignalType.Input, false,
                                                      new HartIOSignalInfo(HartIOSignalInfo.VariableAssignment.PrimaryValue, 252)) { Descriptor = "flow rate" };
        }

        /// <summary>
        /// Wraps an FDTChannel element in an FDT root in the channel namespace, with the fdt prefix
        /// bound. The fixed fdt:id is "i" and fdt:tag is "t", so reads expect "t" as
        /// FrameApplicationTag. The caller's attributes go inside the start tag and content becomes
        /// the element's children.
        /// </summary>
        private static string Channel(string attributes, string content = "")
        {
            return "<FDT xmlns=\"" + NsChannel + "\" xmlns:fdt=\"" + Fdt121Schema.NsFdt + "\"><FDTChannel fdt:id=\"i\" fdt:tag=\"t\" " + attributes + ">" + content + "</FDTChannel></FDT>";
        }

        /// <summary>
        /// Writes the shared signal without a channel and expects four fdt Version elements in the
        /// order Hardware, Product, Software, Family. Reading it back must yield every written
        /// field and the Float data type.
        /// </summary>
        [Fact]
        public void IOSignalChannelRoundTrips()
        {
            string xml = transformer.CreateChannelParameterXml(Signal(), null, DeviceType);
            var versions = XElement.Parse(xml).Descendants(Fdt121Schema.NsFdt + "Version").ToList();
            Assert.Equal(new[] { "Hardware", "Product", "Software", "Family" }, versions.Select(version => version.Attribute("type").Value));
            Assert.Equal("3", versions[2].Element(Fdt121Schema.NsFdt + "Number").Value);
            Assert.Equal("software", versions[2].Element(Fdt121Schema.NsFdt + "Info").Value);

            IOSignalInfo signal;
            CommunicationChannelItem channel;
            // Only the signal may come back here, and it must have the same generic HART type that
            // was written.
            transformer.CreateChannelInfoFromXml(xml, out signal, out channel);

            Assert.Null(channel);
            Assert.IsType<IOSignalInfo<HartIOSignalInfo>>(signal);
            Assert.Equal("ch-1", signal.Id);
            Assert.Equal("Flow", signal.Name);
            Assert.Equal("FT-101", signal.FrameApplicationTag);
            Assert.True(signal.IsLocked);
            Assert.Equal(SignalType.Input, signal.SignalType);
            Assert.Equal("flow rate", signal.Descriptor);
            Assert.Equal(IECDatatype.Float, signal.IECDatatype);
        }

        /// <summary>
        /// Writing only a communication channel puts the HART basic protocol id, in Guid string
        /// form, into the gatewayBusCategory attribute of FDTChannelType. Reading back gives the
        /// channel's id and label and a null signal.
        /// </summary>
        [Fact]
        public void CommunicationChannelRoundTrips()
        {
            string xml = transformer.CreateChannelParameterXml(null, new CommunicationChannelItem("cc-1", "HART channel"), DeviceType);
            Assert.Equal(Fdt.Hart.HartBasicInfo.ProtocolId.ToString(), XElement.Parse(xml).Descendants().First(element => element.Name.LocalName == "FDTChannelType").Attribute("gatewayBusCategory").Value);

            IOSignalInfo signal;
            CommunicationChannelItem channel;
            transformer.CreateChannelInfoFromXml(xml, out signal, out channel);

            Assert.Null(signal);
            Assert.Equal("cc-1", channel.Id);
            Assert.Equal("HART channel", channel.Label);
        }

        /// <summary>
        /// A protectedByChannelAssignment of 0 yields an unlocked signal, and fdt:signalType output
        /// yields Output. The tag comes from fdt:tag, and a ReadCommand with commandNumber 1 yields
        /// the PrimaryValue assignment.
        /// </summary>
        [Fact]
        public void ChannelAttributesAreReadByTheirRules()
        {
            IOSignalInfo signal;
            CommunicationChannelItem channel;
            transformer.CreateChannelInfoFromXml(Channel("protectedByChannelAssignment=\"0\" fdt:signalType=\"output\" byteLength=\"4\" fdt:dataType=\"float\"",
                                                         "<ReadCommand commandNumber=\"1\"/>"), out signal, out channel);
            Assert.False(signal.IsLocked);
            Assert.Equal(SignalType.Output, signal.SignalType);
            Assert.Equal("t", signal.FrameApplicationTag);
            Assert.Equal(HartIOSignalInfo.VariableAssignment.PrimaryValue, ((IOSignalInfo<HartIOSignalInfo>)signal).ProtocolSpecificInfo.Assignment);

            // These documents differ from a readable one only in byteLength 2 or fdt:dataType int.
            // They yield a null signal rather than an exception.
            transformer.CreateChannelInfoFromXml(Channel("protectedByChannelAssignment=\"0\" fdt:signalType=\"input\" byteLength=\"2\" fdt:dataType=\"float\""), out signal, out channel);
            Assert.Null(signal);
            transformer.CreateChannelInfoFromXml(Channel("protectedByChannelAssignment=\"0\" fdt:signalType=\"input\" byteLength=\"4\" fdt:dataType=\"int\""), out signal, out channel);
            Assert.Null(signal);
        }

        /// <summary>
        /// With the switch on, a signal that is written and read again comes back without its
        /// descriptor.
        /// </summary>
        [Fact]
        public void Fdt120CompatibilityDropsTheDescriptor()
        {
            transformer.Fdt120Compatibility = true;
            IOSignalInfo signal;
            CommunicationChannelItem channel;
            transformer.CreateChannelInfoFromXml(transformer.CreateChannelParameterXml(Signal(), null, DeviceType), out signal, out channel);
            Assert.Null(signal.Descriptor);
        }

        /// <summary>
        /// A null device type gives ArgumentNullException. FdtXmlTransformationException follows
        /// when both a signal and a channel are given, when neither is given, or when the signal's
        /// protocol-specific part is an int instead of HartIOSignalInfo.
        /// </summary>
        [Fact]
        public void UnusableChannelObjectsAreRefused()
        {
            Assert.Throws<ArgumentNullException>(() => transformer.CreateChannelParameterXml(Signal(), null, null));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateChannelParameterXml(Signal(), new CommunicationChannelItem("c", "c"), DeviceType));
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateChannelParameterXml(null, null, DeviceType));
            var otherSignal = new IOSignalInfo<int>("c", "c", "c", "c", false, SignalType.Input, false, 0);
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateChannelParameterXml(otherSignal, null, DeviceType));
        }

        /// <summary>
        /// Assert.Throws accepts only the exact exception type, so null, empty and unterminated
        /// text must also surface as FdtXmlTransformationException. The same goes for a foreign
        /// namespace, the channel namespace without FDTChannel, and the basic channel schema.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<FDT")]
        [InlineData("<FDT xmlns=\"x-schema:Other.xml\"/>")]
        [InlineData("<FDT xmlns=\"" + NsChannel + "\"/>")]
        [InlineData("<FDT xmlns=\"x-schema:FDTBasicChannelParameterSchema.xml\"><FDTBasicChannel/></FDT>")]
        public void UnusableChannelDocumentsAreRefused(string xml)
        {
            IOSignalInfo signal;
            CommunicationChannelItem channel;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateChannelInfoFromXml(xml, out signal, out channel));
        }

        /// <summary>
        /// Each row breaks one rule of an otherwise readable channel: protectedByChannelAssignment
        /// is missing, byteLength is not a number, fdt:dataType is missing, or ReadCommand has no
        /// commandNumber.
        /// </summary>
        [Theory]
        [InlineData("fdt:signalType=\"input\" byteLength=\"4\" fdt:dataType=\"float\"", "")]
        [InlineData("protectedByChannelAssignment=\"0\" fdt:signalType=\"input\" byteLength=\"four\" fdt:dataType=\"float\"", "")]
        [InlineData("protectedByChannelAssignment=\"0\" fdt:signalType=\"input\" byteLength=\"4\"", "")]
        [InlineData("protectedByChannelAssignment=\"0\" fdt:signalType=\"input\" byteLength=\"4\" fdt:dataType=\"float\"", "<ReadCommand/>")]
        public void BadChannelAttributesAreRefused(string attributes, string content)
        {
            IOSignalInfo signal;
            CommunicationChannelItem channel;
            Assert.Throws<FdtXmlTransformationException>(() => transformer.CreateChannelInfoFromXml(Channel(attributes, content), out signal, out channel));
        }
    }
}
