using Fdt.Datatypes.Xml;

namespace Fdt.Dtm.IO
{
    /// <summary>
    /// A process signal of a device, holding the protocol specific part.
    /// </summary>
    /// <typeparam name="T">The type of the protocol specific part.</typeparam>
    public class IOSignalInfo<T> : IOSignalInfo
    {
        /// <summary>
        /// Creates the signal.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        /// <param name="name">The name (tag) of the signal.</param>
        /// <param name="identifier">The identifier of the signal.</param>
        /// <param name="frameApplicationTag">The tag the frame application shows.</param>
        /// <param name="isLocked">True when the channel is protected by its assignment.</param>
        /// <param name="signalType">The direction of the signal.</param>
        /// <param name="supportsBurst">True when the device sends the signal unasked.</param>
        /// <param name="protocolSpecificInfo">The protocol specific part.</param>
        public IOSignalInfo(string id, string name, string identifier, string frameApplicationTag, bool isLocked, SignalType signalType, bool supportsBurst, T protocolSpecificInfo)
            : base(id, name, identifier, frameApplicationTag, isLocked, signalType, supportsBurst)
        {
            ProtocolSpecificInfo = protocolSpecificInfo;
        }

        /// <summary>
        /// The protocol specific part.
        /// </summary>
        public T ProtocolSpecificInfo { get; private set; }
    }
}
