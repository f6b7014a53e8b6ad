namespace Fdt.Datatypes.Xml
{
    /// <summary>
    /// The direction of a process signal.
    /// </summary>
    public enum SignalType
    {
        /// <summary>
        /// The signal is read from the device.
        /// </summary>
        Input,

        /// <summary>
        /// The signal is written to the device.
        /// </summary>
        Output
    }
}
