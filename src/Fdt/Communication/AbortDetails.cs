namespace Fdt.Communication
{
    /// <summary>
    /// Why a connection or transaction was aborted, and who said so.
    /// </summary>
    public class AbortDetails
    {
        /// <summary>
        /// Creates the details.
        /// </summary>
        /// <param name="description">Why it was aborted.</param>
        /// <param name="source">Who aborted it.</param>
        public AbortDetails(string description, string source)
        {
            Description = description;
            Source = source;
        }

        /// <summary>
        /// Why it was aborted.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Who aborted it.
        /// </summary>
        public string Source { get; private set; }
    }
}
