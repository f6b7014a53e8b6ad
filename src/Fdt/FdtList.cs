using System.Collections.Generic;

namespace Fdt
{
    /// <summary>
    /// A list of FDT data objects, created with its items.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class FdtList<T> : List<T>
    {
        /// <summary>
        /// Creates the list holding the given items in the given order.
        /// </summary>
        /// <param name="items">The items of the list.</param>
        public FdtList(params T[] items) : base(items)
        {
        }
    }
}
