namespace Fdt.Dtm.IO
{
    /// <summary>
    /// A group of process data items.
    /// </summary>
    public class ProcessDataGroup : ProcessDataItem
    {
        /// <summary>
        /// The signals and groups in the group.
        /// </summary>
        public FdtList<ProcessDataItem> ProcessDataItems { get; set; }
    }
}
