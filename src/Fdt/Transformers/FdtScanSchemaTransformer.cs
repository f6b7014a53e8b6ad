using System.Collections.Generic;
using Fdt.Dtm.Network;

namespace Fdt.Transformers
{
    /// <summary>
    /// Reads the device addresses from the scan responses of a protocol.
    /// </summary>
    public abstract class FdtScanSchemaTransformer : FdtSchemaTransformer<FdtScanSchemaTransformer>
    {
        /// <summary>
        /// Reads the addresses from an FDT 1.2 scan response.
        /// </summary>
        /// <param name="scanResponseXml">The scan response.</param>
        /// <param name="scannedAddressInfo">One address info for each device found.</param>
        /// <exception cref="FdtXmlTransformationException">The document does not comply with the schema.</exception>
        public abstract void ReadAddressFromFdt12ScanResponse(string scanResponseXml, out List<AddressInfo> scannedAddressInfo);

        /// <summary>
        /// Reads the addresses from an FDT 1.2.1 scan response.
        /// </summary>
        /// <param name="scanResponseXml">The scan response.</param>
        /// <param name="scannedAddressInfo">One address info for each device found.</param>
        /// <exception cref="FdtXmlTransformationException">The document does not comply with the schema.</exception>
        public abstract void ReadAddressFromFdt121ScanResponse(string scanResponseXml, out List<AddressInfo> scannedAddressInfo);
    }
}
