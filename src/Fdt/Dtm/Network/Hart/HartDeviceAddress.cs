using System;

namespace Fdt.Dtm.Network.Hart
{
    /// <summary>
    /// The address of a HART device: short address, tags, long address and the mode that addresses
    /// it.
    /// </summary>
    public class HartDeviceAddress
    {
        /// <summary>
        /// How the device is addressed. The names are those of the XML.
        /// </summary>
        public enum AddressingModeSelection
        {
            /// <summary>
            /// By its polling address.
            /// </summary>
            shortAddress,

            /// <summary>
            /// By its short tag.
            /// </summary>
            shortTag,

            /// <summary>
            /// By its long tag.
            /// </summary>
            longTag,

            /// <summary>
            /// By its unique long address.
            /// </summary>
            longAddress
        }

        /// <summary>
        /// Creates the address.
        /// </summary>
        /// <param name="shortAddress">The polling address, 0 to 63.</param>
        /// <param name="shortTag">The short tag, at most 8 characters.</param>
        /// <param name="longTag">The long tag, at most 32 characters.</param>
        /// <param name="addressingMode">How the device is addressed.</param>
        /// <param name="longAddress">The unique long address.</param>
        public HartDeviceAddress(int shortAddress, string shortTag, string longTag, AddressingModeSelection addressingMode, HartLongAddress longAddress)
        {
            ShortAddress = shortAddress;
            ShortTag = shortTag;
            LongTag = longTag;
            AddressingMode = addressingMode;
            LongAddress = longAddress;
        }

        /// <summary>
        /// The polling address, 0 to 63.
        /// </summary>
        public int ShortAddress { get; set; }

        /// <summary>
        /// The short tag, at most 8 characters.
        /// </summary>
        public string ShortTag { get; set; }

        /// <summary>
        /// The long tag, at most 32 characters.
        /// </summary>
        public string LongTag { get; set; }

        /// <summary>
        /// How the device is addressed.
        /// </summary>
        public AddressingModeSelection AddressingMode { get; set; }

        /// <summary>
        /// The unique long address.
        /// </summary>
        public HartLongAddress LongAddress { get; set; }

        /// <summary>
        /// Throws when the address cannot be used: a short address outside 0 to 63, a null tag or
        /// long address, a short tag over 8 or a long tag over 32 characters.
        /// </summary>
        /// <exception cref="InvalidOperationException">The address cannot be used.</exception>
        public void Verify()
        {
            if (ShortAddress < 0 || ShortAddress > 63)
            {
                throw new InvalidOperationException("The short address " + ShortAddress + " is outside 0 to 63.");
            }
            if (ShortTag == null || LongTag == null || LongAddress == null)
            {
                throw new InvalidOperationException("The short tag, long tag and long address must be set.");
            }
            if (ShortTag.Length > 8)
            {
                throw new InvalidOperationException("The short tag is longer than 8 characters.");
            }
            if (LongTag.Length > 32)
            {
                throw new InvalidOperationException("The long tag is longer than 32 characters.");
            }
        }
    }
}
