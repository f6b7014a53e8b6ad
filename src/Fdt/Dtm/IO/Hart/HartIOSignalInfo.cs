namespace Fdt.Dtm.IO.Hart
{
    /// <summary>
    /// The HART part of a process signal: the device variable it reads.
    /// </summary>
    public class HartIOSignalInfo
    {
        /// <summary>
        /// The dynamic variable a signal is assigned to.
        /// </summary>
        public enum VariableAssignment
        {
            /// <summary>
            /// No dynamic variable.
            /// </summary>
            None,

            /// <summary>
            /// The primary value, read with command 1.
            /// </summary>
            PrimaryValue
        }

        /// <summary>
        /// Creates the HART part of a signal.
        /// </summary>
        /// <param name="assignment">The dynamic variable the signal is assigned to.</param>
        /// <param name="deviceVariableCode">The device variable code; 252 when not known.</param>
        public HartIOSignalInfo(VariableAssignment assignment, byte deviceVariableCode)
        {
            Assignment = assignment;
            DeviceVariableCode = deviceVariableCode;
        }

        /// <summary>
        /// The dynamic variable the signal is assigned to.
        /// </summary>
        public VariableAssignment Assignment { get; private set; }

        /// <summary>
        /// The device variable code.
        /// </summary>
        public byte DeviceVariableCode { get; private set; }
    }
}
