using Fdt.Datatypes;
using Fdt.Datatypes.Xml;

namespace Fdt.Dtm.IO
{
    /// <summary>
    /// A process signal of a device. IOSignalInfo&lt;T&gt; holds the protocol specific part.
    /// </summary>
    public abstract class IOSignalInfo : ProcessDataItem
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
        protected IOSignalInfo(string id, string name, string identifier, string frameApplicationTag, bool isLocked, SignalType signalType, bool supportsBurst)
        {
            Id = id;
            Name = name;
            Identifier = identifier;
            FrameApplicationTag = frameApplicationTag;
            IsLocked = isLocked;
            SignalType = signalType;
            SupportsBurst = supportsBurst;
        }

        /// <summary>
        /// The id of the channel.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The name (tag) of the signal.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The identifier of the signal.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// The tag the frame application shows.
        /// </summary>
        public string FrameApplicationTag { get; private set; }

        /// <summary>
        /// True when the channel is protected by its assignment.
        /// </summary>
        public bool IsLocked { get; private set; }

        /// <summary>
        /// The direction of the signal.
        /// </summary>
        public SignalType SignalType { get; private set; }

        /// <summary>
        /// True when the device sends the signal unasked.
        /// </summary>
        public bool SupportsBurst { get; private set; }

        /// <summary>
        /// The IEC data type of the signal.
        /// </summary>
        public IECDatatype IECDatatype { get; set; }
    }
}
