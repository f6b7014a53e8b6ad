using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;

namespace Fdt.Transformers
{
    /// <summary>
    /// Creates and changes the DTM parameter document of a device, and reads its address, network
    /// data and active protocol back. The protocol specific part is left to the derived class.
    /// </summary>
    public abstract class DtmParameterSchemaTransformer : FdtSchemaTransformer<DtmParameterSchemaTransformer>
    {
        /// <summary>
        /// The namespace of the DTM parameter schema.
        /// </summary>
        public static readonly XNamespace NsParameters = "x-schema:DTMParameterSchema.xml";

        /// <summary>
        /// Creates the DTM parameter document of a device.
        /// </summary>
        /// <param name="addressInfo">The address of the device.</param>
        /// <param name="processDataInfo">The process data whose signals are referenced, or null.</param>
        /// <param name="channelInfo">The communication channels that are referenced, or null.</param>
        /// <param name="networkDataInfo">The network data of the device.</param>
        /// <param name="systemGuiLabel">The system GUI label of the device.</param>
        /// <param name="activeProtocolId">The active protocol ids.</param>
        /// <returns>A root in the parameter namespace holding the DtmDevice element.</returns>
        public string CreateParameterXml(AddressInfo addressInfo, ProcessDataInfo processDataInfo, CommunicationChannelInfo channelInfo, NetworkDataInfo networkDataInfo, string systemGuiLabel, List<Guid> activeProtocolId)
        {
            XElement root = new XElement(NsParameters + "FDT", new XAttribute(XNamespace.Xmlns + "fdt", Fdt121Schema.NsFdt.ToString()));
            root.Add(CreateDeviceInformationXml(addressInfo, processDataInfo, channelInfo, networkDataInfo, systemGuiLabel, activeProtocolId));
            return root.ToString();
        }

        /// <summary>
        /// Reads the address, the network data and the active protocol from a DTM parameter document.
        /// </summary>
        /// <param name="parameterDocument">The DTM parameter document.</param>
        /// <param name="addressInfo">An address info to fill, or null for a new one; null on return
        /// when the document holds no address.</param>
        /// <param name="networkDataInfo">Network data to keep, or null for the document's.</param>
        /// <param name="activeProtocolId">The active protocol ids of the document.</param>
        /// <exception cref="FdtXmlTransformationException">The document does not comply with the schema.</exception>
        public void CreateParameterInfoFromXml(string parameterDocument, ref AddressInfo addressInfo, ref NetworkDataInfo networkDataInfo, out List<Guid> activeProtocolId)
        {
            ReadProtocolSpecificInformationFromXml(GetRootFromXml(parameterDocument), ref addressInfo, ref networkDataInfo, out activeProtocolId);
        }

        /// <summary>
        /// Sets the active protocol of a DTM parameter document.
        /// </summary>
        public abstract string SetActiveProtocol(string oldParameterDocument, List<Guid> activeProtocolId);

        /// <summary>
        /// Writes a new address into a DTM parameter document.
        /// </summary>
        public abstract string ChangeAddress(string oldParameterDocument, AddressInfo newAddress, List<Guid> activeProtocolId);

        /// <summary>
        /// Writes new network data into a DTM parameter document.
        /// </summary>
        public abstract string ChangeNetworkDataInfo(string oldParameterDocument, NetworkDataInfo newInfo, List<Guid> activeProtocolId);

        /// <summary>
        /// Creates the fdt:Version elements of a device type: Hardware, Product, Software and Family,
        /// each with fdt:Number and fdt:Info.
        /// </summary>
        public static XElement[] CreateVersionInformationElement(DeviceTypeInfo deviceTypeInfo)
        {
            return new[]
            {
                CreateVersionElement("Hardware", deviceTypeInfo.HardwareVersionNumber, deviceTypeInfo.HardwareVersionInfo),
                CreateVersionElement("Product", deviceTypeInfo.ProductVersionNumber, deviceTypeInfo.ProductVersionInfo),
                CreateVersionElement("Software", deviceTypeInfo.SoftwareVersionNumber, deviceTypeInfo.SoftwareVersionInfo),
                CreateVersionElement("Family", deviceTypeInfo.FamilyVersionNumber, deviceTypeInfo.FamilyVersionInfo)
            };
        }

        /// <summary>
        /// Parses a document and returns its root.
        /// </summary>
        /// <exception cref="FdtXmlTransformationException">The document is null, empty or not XML.</exception>
        protected static XElement GetRootFromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition.");
            }
            try
            {
                return XDocument.Parse(xml).Root;
            }
            catch (Exception e)
            {
                throw new FdtXmlTransformationException("XML does not comply with DTMParameterSchema definition.", e);
            }
        }

        /// <summary>
        /// Creates the DtmDevice element of a device.
        /// </summary>
        protected abstract XElement CreateDeviceInformationXml(AddressInfo addressInfo, ProcessDataInfo processDataInfo, CommunicationChannelInfo channelInfo, NetworkDataInfo networkDataInfo, string systemGuiLabel, List<Guid> activeProtocolId);

        /// <summary>
        /// Reads the address, the network data and the active protocol below the root.
        /// </summary>
        protected abstract void ReadProtocolSpecificInformationFromXml(XElement root, ref AddressInfo addressInfo, ref NetworkDataInfo networkDataInfo, out List<Guid> activeProtocolId);

        private static XElement CreateVersionElement(string type, string number, string info)
        {
            return new XElement(Fdt121Schema.NsFdt + "Version",
                new XAttribute("type", type),
                new XElement(Fdt121Schema.NsFdt + "Number", number),
                new XElement(Fdt121Schema.NsFdt + "Info", info));
        }
    }
}
