namespace Fdt.Frame
{
    /// <summary>
    /// The kinds of trace events a transformer writes.
    /// </summary>
    public enum TraceEventType
    {
        /// <summary>
        /// A document read or written, traced at verbose level.
        /// </summary>
        DataIo,

        /// <summary>
        /// Detail for debugging.
        /// </summary>
        Verbose,

        /// <summary>
        /// A problem that was worked around.
        /// </summary>
        Warning,

        /// <summary>
        /// A failure.
        /// </summary>
        Error
    }
}
