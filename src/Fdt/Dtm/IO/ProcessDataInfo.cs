namespace Fdt.Dtm.IO
{
    /// <summary>
    /// The process data of a device.
    /// </summary>
    public class ProcessDataInfo
    {
        /// <summary>
        /// The signals and groups of the device.
        /// </summary>
        public FdtList<ProcessDataItem> ProcessDataItems { get; set; }
    }
}
