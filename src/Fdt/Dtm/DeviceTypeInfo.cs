namespace Fdt.Dtm
{
    /// <summary>
    /// The versions of a device type: hardware, product, software and family, each a number and a
    /// text.
    /// </summary>
    public class DeviceTypeInfo
    {
        /// <summary>
        /// The hardware version number.
        /// </summary>
        public string HardwareVersionNumber { get; set; }

        /// <summary>
        /// The hardware version text.
        /// </summary>
        public string HardwareVersionInfo { get; set; }

        /// <summary>
        /// The product version number.
        /// </summary>
        public string ProductVersionNumber { get; set; }

        /// <summary>
        /// The product version text.
        /// </summary>
        public string ProductVersionInfo { get; set; }

        /// <summary>
        /// The software version number.
        /// </summary>
        public string SoftwareVersionNumber { get; set; }

        /// <summary>
        /// The software version text.
        /// </summary>
        public string SoftwareVersionInfo { get; set; }

        /// <summary>
        /// The family version number.
        /// </summary>
        public string FamilyVersionNumber { get; set; }

        /// <summary>
        /// The family version text.
        /// </summary>
        public string FamilyVersionInfo { get; set; }
    }
}
