namespace Fdt.Communication.Hart
{
    /// <summary>
    /// The status of a HART response: the device status and either the communication status or the
    /// command status.
    /// </summary>
    public class HartStatus
    {
        /// <summary>
        /// Creates the status.
        /// </summary>
        /// <param name="deviceStatus">The device status byte.</param>
        public HartStatus(int deviceStatus)
        {
            DeviceStatus = deviceStatus;
        }

        /// <summary>
        /// The device status byte.
        /// </summary>
        public int DeviceStatus { get; private set; }

        /// <summary>
        /// The communication status, or null.
        /// </summary>
        public int? CommunicationStatus { get; set; }

        /// <summary>
        /// The command status, or null.
        /// </summary>
        public int? CommandStatus { get; set; }
    }
}
