using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;

namespace Fdt.Transformers
{
    /// <summary>
    /// Turns the channels of a protocol into channel parameter documents and back.
    /// </summary>
    public abstract class FdtChannelParameterSchemaTransformer : FdtSchemaTransformer<FdtChannelParameterSchemaTransformer>
    {
        /// <summary>
        /// Creates the channel parameter document of an IO signal or of a communication channel.
        /// </summary>
        /// <param name="ioSignalInfo">The IO signal, or null.</param>
        /// <param name="communicationChannelInfo">The communication channel, or null.</param>
        /// <param name="deviceTypeInfo">The versions of the device type.</param>
        /// <returns>The channel parameter document.</returns>
        public abstract string CreateChannelParameterXml(IOSignalInfo ioSignalInfo, CommunicationChannelItem communicationChannelInfo, DeviceTypeInfo deviceTypeInfo);

        /// <summary>
        /// Reads the IO signal or the communication channel of a channel parameter document.
        /// </summary>
        /// <param name="xml">The channel parameter document.</param>
        /// <param name="ioSignalInfo">The IO signal, or null.</param>
        /// <param name="communicationChannelInfo">The communication channel, or null.</param>
        public abstract void CreateChannelInfoFromXml(string xml, out IOSignalInfo ioSignalInfo, out CommunicationChannelItem communicationChannelInfo);
    }
}
