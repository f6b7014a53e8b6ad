using Fdt.Datatypes;
using Fdt.Datatypes.Xml;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Hart;
using Fdt.Hart;
using Fdt.Transformers;
using System;
using System.Xml.Linq;

namespace Fdt.Transformers.Hart
{
    /// <summary>
    /// Transforms c# data objects into xml (as specified in FDTHARTChannelParameterSchema.xsd) and xml containing channel parameters thereof into c# data objects.
    /// </summary>
    /// <remarks>
    /// Only implemented: <seealso cref="HartFdtChannelParameterSchemaTransformer.CreateChannelParameterXml(IOSignalInfo, CommunicationChannelItem, Dtm.DeviceTypeInfo)"/> and <seealso cref="HartFdtChannelParameterSchemaTransformer.CreateChannelInfoFromXml(string, out IOSignalInfo, out CommunicationChannelItem)"/>.
    /// </remarks>
    public class HartFdtChannelParameterSchemaTransformer : FdtChannelParameterSchemaTransformer
    {
        private Guid protocolId = HartBasicInfo.ProtocolId;

        /// <summary>
        /// The ProtocolId the transformer is supposed to handle. Mandatory.
        /// </summary>
        public override Guid[] ProtocolId { get { return new Guid[] { HartBasicInfo.ProtocolId, HartIpInfo.ProtocolId, HartFskInfo.ProtocolId, HartInfraredInfo.ProtocolId, HartRs485Info.ProtocolId, HartWirelessInfo.ProtocolId }; } }

        private static readonly XNamespace NsChannelParameters = "x-schema:FDTHARTChannelParameterSchema.xml";
        private static readonly XNamespace NsBasicChannelParameters = "x-schema:FDTBasicChannelParameterSchema.xml";
        /// <summary>
        /// Creates a Hart ChannelParameter XML representation for <paramref name="ioSignalInfo"/> or <paramref name="communicationChannelInfo"/>.
        /// </summary>
        /// <param name="ioSignalInfo">Shall be null if <paramref name="communicationChannelInfo"/> is set.</param>
        /// <param name="communicationChannelInfo">Shall be null if <paramref name="ioSignalInfo"/> is set.</param>
        /// <param name="deviceTypeInfo">An object with device type information required for channel parameters.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="FdtXmlTransformationException">Thrown if channel parameters cannot be created.</exception>
        /// <returns>
        /// If <paramref name="communicationChannelInfo"/> is provided a Hart ChannelParameter XML representation for <paramref name="communicationChannelInfo"/> utilizing <see cref="FdtSchemaTransformer{T}.Fdt121Schema.NsFdt"/> are returned.
        /// <para>If <paramref name="ioSignalInfo"/> is provided a Hart ChannelParameter XML representation for <paramref name="ioSignalInfo"/> utilizing <see cref="FdtSchemaTransformer{T}.Fdt121Schema.NsFdt"/> are returned.</para>
        /// </returns>
        /// <remarks>
        /// <para>
        /// For an <paramref name="communicationChannelInfo"/>, the root node will belong to the "FDTBasicChannelParameterSchema.xml" namespace.
        /// </para>
        /// <example>
        /// <code language="xml">
        /// &lt;FDT xmlns:fdt="FDT"&gt;
        ///  &lt;FDTChannelType gatewayBusCategory="{9...}"&gt;
        ///    &lt;fdt:Version type="Hardware"&gt;
        ///       &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///       &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///    &lt;/fdt:Version&gt;
        ///    &lt;fdt:Version type="Product"&gt;
        ///       &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///       &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///    &lt;/fdt:Version&gt;
        ///    &lt;fdt:Version type="Software"&gt;
        ///       &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///       &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///    &lt;/fdt:Version&gt;
        ///    &lt;fdt:Version type="Family"&gt;
        ///       &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///       &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///    &lt;/fdt:Version&gt;
        /// &lt;/FDTChannelType&gt;
        /// &lt;FDTBasicChannel fdt:tag="0000" fdt:id="000-000-000" /&gt;
        /// &lt;/FDT&gt;
        /// </code>
        /// </example>
        /// For a <paramref name="ioSignalInfo"/>, the root node will belong to the "FDTHARTChannelParameterSchema.xml" namespace.
        /// <example>
        /// <code language="xml">
        /// &lt;FDT xmlns:fdt="FDT"&gt;
        ///    &lt;FDTChannelType&gt;
        ///       &lt;fdt:Version type="Hardware"&gt;
        ///          &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///          &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///       &lt;/fdt:Version&gt;
        ///       &lt;fdt:Version type="Product"&gt;
        ///          &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///          &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///       &lt;/fdt:Version&gt;
        ///       &lt;fdt:Version type="Software"&gt;
        ///          &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///          &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///       &lt;/fdt:Version&gt;
        ///       &lt;fdt:Version type="Family"&gt;
        ///          &lt;fdt:Number&gt;...&lt;/fdt:Number&gt;
        ///          &lt;fdt:Info&gt;...&lt;/fdt:Info&gt;
        ///       &lt;/fdt:Version&gt;
        ///    &lt;/FDTChannelType&gt;
        ///    &lt;FDTChannel fdt:tag="..." fdt:id="..." protectedByChannelAssignment="1" fdt:dataType="float" byteLength="4" fdt:signalType="input" fdt:descriptor="..." frameApplicationTag="..." /&gt;
        /// &lt;/FDT&gt;
        /// </code>
        /// </example>
        /// </remarks>
        public override string CreateChannelParameterXml(IOSignalInfo ioSignalInfo, CommunicationChannelItem communicationChannelInfo, DeviceTypeInfo deviceTypeInfo)
        {
            // Only deviceTypeInfo is null-checked here; the two channel objects may each be null,
            // as long as exactly one is set.
            CheckForNull(deviceTypeInfo);

            // Exactly one of the two channel objects must be given; both set is an error here,
            // neither set falls through to the exception at the end.
            if (ioSignalInfo != null && communicationChannelInfo != null) { throw new FdtXmlTransformationException("Only one of the properties IOSignalInfo and CommunicationChannelItem shall be set."); }
            if (ioSignalInfo != null)
            {
                var hartSignalInfo = ioSignalInfo as IOSignalInfo<HartIOSignalInfo>;
                // Only the HART-specific generic signal type is accepted; other IOSignalInfo
                // subclasses are rejected.
                if (hartSignalInfo == null) { throw new FdtXmlTransformationException("Invalid data type for property IOSignalInfo."); }
                var signalInfo = hartSignalInfo.ProtocolSpecificInfo;

                // The fdt prefix is declared on the root so that the fdt-qualified attributes and
                // version elements serialize with that prefix and not generated ones.
                var root = new XElement(NsChannelParameters + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
                var channelTypeInfo = new XElement(NsChannelParameters + "FDTChannelType");
                channelTypeInfo.Add(DtmParameterSchemaTransformer.CreateVersionInformationElement(deviceTypeInfo));
                root.Add(channelTypeInfo);
                var channel = new XElement(NsChannelParameters + "FDTChannel");

                // base attributes
                string id = ioSignalInfo.Id;
                string tag = ioSignalInfo.Name;
                string lockState = ioSignalInfo.IsLocked ? "1" : "0";

                // signalInfo attributes
                string signalType = ioSignalInfo.SignalType == SignalType.Input ? "input" : "output";
                // Data type and byte length are always written as float and 4, which are the only
                // values CreateChannelInfoFromXml accepts back.
                string dataType = "float";
                uint byteLength = 4;

                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", tag));
                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "id", id));
                // "1" and "0" match the parsing in CreateChannelInfoFromXml, where anything but
                // "0" means locked.
                channel.Add(new XAttribute("protectedByChannelAssignment", lockState));

                // Optional channelType attributes, for all protocols
                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "dataType", dataType));
                channel.Add(new XAttribute("byteLength", byteLength.ToString()));
                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "signalType", signalType));

                string descriptor = ((ProcessDataItem)ioSignalInfo).Descriptor;
                // The descriptor is left out in FDT 1.2.0 compatibility mode and when empty.
                if (!string.IsNullOrEmpty(descriptor) && !Fdt120Compatibility)
                {
                    channel.Add(new XAttribute(Fdt121Schema.NsFdt + "descriptor", descriptor));
                }

                // protocol specific
                channel.Add(new XAttribute("frameApplicationTag", ioSignalInfo.FrameApplicationTag));

                root.Add(channel);
                return root.ToString();
            }
            if (communicationChannelInfo != null)
            {
                var root = new XElement(NsBasicChannelParameters + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));

                var channelTypeInfo = new XElement(NsBasicChannelParameters + "FDTChannelType");
                // gatewayBusCategory always uses the basic HART protocol id from the field, even
                // though ProtocolId lists every HART transport variant.
                channelTypeInfo.Add(new XAttribute("gatewayBusCategory", protocolId.ToString()));
                channelTypeInfo.Add(DtmParameterSchemaTransformer.CreateVersionInformationElement(deviceTypeInfo));
                root.Add(channelTypeInfo);

                var channel = new XElement(NsBasicChannelParameters + "FDTBasicChannel");
                // base attributes
                string id = communicationChannelInfo.Id;
                // The channel Label is written as the tag, and CreateChannelInfoFromXml passes the
                // tag back as the second constructor argument.
                string tag = communicationChannelInfo.Label;

                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", tag));
                channel.Add(new XAttribute(Fdt121Schema.NsFdt + "id", id));

                root.Add(channel);
                return root.ToString();
            }

            // Reached only when both channel objects are null.
            throw new FdtXmlTransformationException("No data available in property IOSignalInfo or CommunicationChannelInfo.");
        }

        /// <summary>
        /// Creates a c# data object utilizing <paramref name="ioSignalInfo"/> represented by <paramref name="xml"/>.
        /// </summary>
        /// <param name="xml">Xml data compliant with http://www.fdtgroup.org/unspec/ChannelParameterSchema.htm and protocol specific channel parameter schema definitions.</param>
        /// <param name="ioSignalInfo">Shall be returned if the specified channel is an IO channel.</param>
        /// <param name="communicationChannelInfo">Shall be returned if the specifiec channel is a communication channel.</param>
        /// <exception cref="FdtXmlTransformationException">Thrown if the xml is null, empty or does not comply with the channel parameter schema definitions.</exception>
        /// <remarks>
        /// For an <paramref name="communicationChannelInfo"/>, the namespace of the root tag must be "x-schema:FDTBasicChannelParameterSchema.xml" accordingly.
        /// For a <paramref name="ioSignalInfo"/>, the namespace of the root tag must be "x-schema:FDTHARTChannelParameterSchema.xml" accordingly.
        /// </remarks>
        public override void CreateChannelInfoFromXml(string xml, out IOSignalInfo ioSignalInfo, out CommunicationChannelItem communicationChannelInfo)
        {
            // Both outputs are cleared first so that every early return leaves them null.
            ioSignalInfo = null;
            communicationChannelInfo = null;
            var root = GetRootFromXml(xml);
            // The two namespace checks are independent ifs; GetRootFromXml guarantees the root is
            // in exactly one of them, so exactly one branch runs.
            if (root.Name.Namespace == NsChannelParameters)
            {
                var channelElem = GetElementWithCheck(root, NsChannelParameters, "FDTChannel");
                var id = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "id").Value;
                var tag = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "tag").Value;

                // base
                string name = tag;
                string identifier = id;
                // Any value other than "0", including "1" or unexpected text, is read as locked.
                bool isLocked = GetAttributeWithCheck(channelElem, "protectedByChannelAssignment").Value == "0" ? false : true;
                // Any signalType other than exactly "input" becomes Output, so an unknown value is
                // never rejected.
                SignalType direction = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "signalType").Value == "input" ? SignalType.Input : SignalType.Output;

                // Protocol specific
                bool supportsBurst = false;
                uint byteLength;
                try
                {
                    // uint.Parse failures and the missing-attribute error from
                    // GetAttributeWithCheck are both rewrapped here with a single message, so the
                    // original cause is not kept.
                    byteLength = uint.Parse(GetAttributeWithCheck(channelElem, "byteLength").Value);
                }
                catch (Exception)
                {
                    throw new FdtXmlTransformationException("Invalid value in attribute byteLength.");
                }
                // Only a 4-byte length is accepted; any other value leaves both out parameters
                // null without an error, matching the fixed 4 written by
                // CreateChannelParameterXml.
                if (byteLength != 4) { return; }

                string fdtDatatype = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "dataType").Value;
                switch (fdtDatatype)
                {
                    case "float":
                        break;
                    default:
                        // Any data type other than "float" also returns silently with both outputs
                        // null, so callers must check for null rather than expect an exception.
                        return;
                }


                // When frameApplicationTag is absent the channel tag is used instead, so the
                // attribute is optional on input even though it is always written on output.
                string frameApplicationTag = tag;
                XAttribute appTagAttr = channelElem.Attribute("frameApplicationTag");
                if (appTagAttr != null) { frameApplicationTag = appTagAttr.Value; }

                HartIOSignalInfo.VariableAssignment variableAssignment = HartIOSignalInfo.VariableAssignment.None;
                var readCommand = channelElem.Element(NsChannelParameters + "ReadCommand");
                if (readCommand != null)
                {
                    int cmdNo;
                    // A non-numeric commandNumber is ignored and leaves the assignment None, but a
                    // missing commandNumber attribute fails through GetAttributeWithCheck.
                    if (int.TryParse(GetAttributeWithCheck(readCommand, "commandNumber").Value, out cmdNo))
                    {
                        // Only command number 1 maps to a variable assignment (PrimaryValue);
                        // every other command keeps None.
                        if (cmdNo == 1) { variableAssignment = HartIOSignalInfo.VariableAssignment.PrimaryValue; }
                    }
                }

                ioSignalInfo = new IOSignalInfo<HartIOSignalInfo>(id, name, identifier, frameApplicationTag, isLocked, direction, supportsBurst, new HartIOSignalInfo(variableAssignment, 252));

                XAttribute descrAttr = channelElem.Attribute(Fdt121Schema.NsFdt + "descriptor");
                // The descriptor is applied after construction because the constructor takes no
                // descriptor argument.
                if (descrAttr != null) { ((ProcessDataItem)ioSignalInfo).Descriptor = descrAttr.Value; }

                // Set unconditionally because only 4-byte float channels reach this point.
                ioSignalInfo.IECDatatype = IECDatatype.Float;
            }
            if (root.Name.Namespace == NsBasicChannelParameters)
            {
                var channelElem = GetElementWithCheck(root, NsBasicChannelParameters, "FDTBasicChannel");
                var id = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "id").Value;
                var tag = GetAttributeWithCheck(channelElem, Fdt121Schema.NsFdt, "tag").Value;
                communicationChannelInfo = new CommunicationChannelItem(id, tag);
            }
        }

        private XElement GetRootFromXml(string xml)
        {
            // Null and empty input are rejected before parsing, so XDocument.Parse never sees
            // them.
            if (string.IsNullOrEmpty(xml)) { throw new FdtXmlTransformationException("XML does not comply with FDTHARTChannelParameterSchema definition."); }
            try
            {
                var doc = XDocument.Parse(xml);
                var root = doc.Root;
                // The root must be in one of the two channel parameter namespaces;
                // CreateChannelInfoFromXml relies on this to choose its branch.
                if ((root.Name.Namespace != NsChannelParameters) && (root.Name.Namespace != NsBasicChannelParameters))
                {
                    throw new FdtXmlTransformationException(string.Format("Invalid document name space '{0}'.", root.Name.NamespaceName));
                }
                return root;
            }
            catch (Exception ex) { throw new FdtXmlTransformationException("XML does not comply with FDTHARTChannelParameterSchema definition.", ex); }
        }
    }
}
