using System.Xml.Linq;

namespace Fdt.Transformers
{
    /// <summary>
    /// Namespaces of the FDT 1.2.1 schemas shared by all transformers.
    /// </summary>
    public static class Fdt121Schema
    {
        /// <summary>
        /// The namespace of the FDT data types, written with the fdt prefix.
        /// </summary>
        public static readonly XNamespace NsFdt = "x-schema:FDTDataTypesSchema.xml";
    }
}
