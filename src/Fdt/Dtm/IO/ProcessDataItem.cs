namespace Fdt.Dtm.IO
{
    /// <summary>
    /// An item of a device's process data: a signal or a group of items.
    /// </summary>
    public abstract class ProcessDataItem
    {
        /// <summary>
        /// A description of the item, or null.
        /// </summary>
        public string Descriptor { get; set; }
    }
}
