namespace Fdt.Datatypes
{
    /// <summary>
    /// The IEC data types of a process signal.
    /// </summary>
    public enum IECDatatype
    {
        /// <summary>
        /// A 4 byte floating point value.
        /// </summary>
        Float
    }
}
