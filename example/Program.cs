/*
 * Exercises the HART transformers the way a frame application calls them: each section builds
 * objects, has a transformer write them as XML, reads that XML back into objects and prints both,
 * so the round trip can be checked by eye. The sections run one after another and share only the
 * list of IP protocol ids. The parameter section leans on two helpers: IpAddressInfo builds the
 * AddressInfo for an IP device with a given tag and short address, and PrintParameters parses a
 * parameter document and prints its address, network data and active protocol.
 */
using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Communication.Hart;
using Fdt.Datatypes.Xml;
using Fdt.Dtm;
using Fdt.Dtm.Channels;
using Fdt.Dtm.IO;
using Fdt.Dtm.IO.Hart;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Fdt.Transformers.Hart;

namespace Example
{
    /// <summary>
    /// Plays the FDT frame application that calls the HART transformers, on values of its own.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // This single-entry list is passed to each transformer call here that takes a list of
            // protocol ids: the connect read-back, CreateParameterXml and ChangeAddress.
            var ip = new List<Guid> { HartIpInfo.ProtocolId };

            // Communication: an IP connect request, then a transaction request and its response.
            var communication = new HartFdtCommunicationSchemaTransformer();
            var address = new HartDeviceIpAddress("127.0.0.1", "PT-1", "pressure transmitter", 0, HartDeviceAddress.AddressingModeSelection.longTag,
                                                  new HartLongAddress(0x26, 0x0A, 1, 2, 3), HartDeviceIpAddress.IpVersion.IPv4) { Port = 5094 };
            Guid systemTag = Guid.NewGuid();
            string connectXml = communication.CreateConnectRequestXml(new HartConnectRequest(HartIpInfo.ProtocolId, systemTag, address) { PreambleCount = 5 });
            // The result is cast to HartConnectRequest, and its Address to HartDeviceIpAddress on
            // the next line; if the transformer returns another type, the cast throws
            // InvalidCastException.
            var connect = (HartConnectRequest)communication.CreateConnectRequestFromXml(connectXml, null, systemTag.ToString(), ip);
            var readAddress = (HartDeviceIpAddress)connect.Address;
            Console.WriteLine("== Connect request\n" + connectXml);
            Console.WriteLine("read back: " + readAddress.LongTag + " at " + readAddress.Address + ":" + readAddress.Port + ", " + connect.PreambleCount + " preambles\n");

            // The same reference is given to the request document and to the response object, so
            // both printed documents carry it.
            Guid reference = Guid.NewGuid();
            string requestXml = communication.CreateTransactionRequestXml(new HartTransactionRequest(1), reference);
            // BitConverter.ToString prints these five data bytes as 27-42-C8-00-00, which makes it
            // easy to compare the read-back data with what went in.
            var response = new HartTransactionResponse(reference, 1, false, new HartStatus(0) { CommandStatus = 0 }) { CommunicationData = new byte[] { 0x27, 0x42, 0xC8, 0x00, 0x00 } };
            string responseXml = communication.CreateTransactionResponseXml(response);
            var readResponse = (HartTransactionResponse)communication.CreateTransactionResponseFromXml(responseXml);
            Console.WriteLine("== Transaction request\n" + requestXml + "\n== Transaction response\n" + responseXml);
            Console.WriteLine("read back: command " + readResponse.CommandNumber + ", " + communication.GetTypeOfTransactionResponse(responseXml)
                              + ", data " + BitConverter.ToString(readResponse.CommunicationData) + "\n");

            // Scan: the addresses of an FDT 1.2.1 scan response.
            List<AddressInfo> scanned;
            // The scan document holds two ScanIdentification entries, with short addresses 0 and
            // 12, both in the id namespace. The count printed next is whatever the transformer
            // returned in scanned.
            new HartScanSchemaTransformer().ReadAddressFromFdt121ScanResponse(
                "<FDT><ScanIdentifications xmlns=\"x-schema:FDTHARTScanIdentSchema.xml\" xmlns:id=\"x-schema:FDTHARTIdentSchema.xml\">"
                + "<ScanIdentification><IdAddress id:shortAddress=\"0\"/></ScanIdentification>"
                + "<ScanIdentification><IdAddress id:shortAddress=\"12\"/></ScanIdentification></ScanIdentifications></FDT>", out scanned);
            Console.WriteLine("== Scan response: " + scanned.Count + " devices");
            foreach (AddressInfo found in scanned)
            {
                // The element is copied to a local because GetHartDeviceAddress takes its argument
                // by ref, and C# forbids passing a foreach iteration variable by ref.
                AddressInfo info = found;
                Console.WriteLine("short address " + HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref info).ShortAddress);
            }

            // Parameter document: create it, change the address, read it back.
            var parameters = new HartDtmParameterSchemaTransformer();
            // PrintParameters reads back only NetworkDataItems[0] and casts it to
            // NetworkData<HartNetworkData>, so this single item has to stay first and keep that
            // type.
            var networkData = new NetworkDataInfo(HartBasicInfo.ProtocolId, false)
            {
                NetworkDataItems = new FdtList<NetworkDataItem>(new NetworkData<HartNetworkData>(1, new HartNetworkData(7, HartNetworkData.PollingAddressRangeSelection.Range_0_to_63)))
            };
            string document = parameters.CreateParameterXml(IpAddressInfo("PT-1", 0), null, null, networkData, "Pressure 1", ip);
            Console.WriteLine("\n== Parameter document: " + document.Length + " characters");
            PrintParameters(parameters, document);
            Console.WriteLine("after ChangeAddress:");
            // The new tag PT-2 and short address 4 differ from the PT-1 and 0 used to create the
            // document, so the second printout shows whether ChangeAddress took effect.
            PrintParameters(parameters, parameters.ChangeAddress(document, IpAddressInfo("PT-2", 4), ip));
            Console.WriteLine();

            // Channel parameter document of an IO signal.
            var channels = new HartFdtChannelParameterSchemaTransformer();
            var signal = new IOSignalInfo<HartIOSignalInfo>("pv", "PV", "pv", "PT-1 PV", false, SignalType.Input, false,
                                                            new HartIOSignalInfo(HartIOSignalInfo.VariableAssignment.PrimaryValue, 252)) { Descriptor = "pressure" };
            var deviceType = new DeviceTypeInfo { HardwareVersionNumber = "1", ProductVersionNumber = "1", SoftwareVersionNumber = "2", FamilyVersionNumber = "1" };
            string channelXml = channels.CreateChannelParameterXml(signal, null, deviceType);
            IOSignalInfo readSignal;
            CommunicationChannelItem readChannel;
            channels.CreateChannelInfoFromXml(channelXml, out readSignal, out readChannel);
            Console.WriteLine("== Channel parameter document\n" + channelXml);
            Console.WriteLine("read back: " + readSignal.Name + " (" + readSignal.Descriptor + "), " + readSignal.SignalType + ", " + readSignal.IECDatatype);
        }

        /// <summary>
        /// The cast to HartDeviceIpAddress relies on CreateAddressInfo, given the IP protocol id,
        /// producing an address of that type. Address, tag and short address are set on it before
        /// addressInfo is returned.
        /// </summary>
        private static AddressInfo IpAddressInfo(string shortTag, int shortAddress)
        {
            AddressInfo addressInfo = HartDtmParameterSchemaTransformer.CreateAddressInfo(HartIpInfo.ProtocolId);
            var address = (HartDeviceIpAddress)HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref addressInfo);
            address.Address = "127.0.0.1";
            address.ShortTag = shortTag;
            address.ShortAddress = shortAddress;
            return addressInfo;
        }

        /// <summary>
        /// Both ref arguments start as null, so everything printed here comes from the document.
        /// activeProtocolId[0] is indexed without a check, so an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void PrintParameters(HartDtmParameterSchemaTransformer parameters, string document)
        {
            AddressInfo addressInfo = null;
            NetworkDataInfo networkDataInfo = null;
            List<Guid> activeProtocolId;
            parameters.CreateParameterInfoFromXml(document, ref addressInfo, ref networkDataInfo, out activeProtocolId);
            var address = (HartDeviceIpAddress)HartDtmParameterSchemaTransformer.GetHartDeviceAddress(ref addressInfo);
            var networkData = ((NetworkData<HartNetworkData>)networkDataInfo.NetworkDataItems[0]).ProtocolSpecificNetworkData;
            Console.WriteLine("read back: tag '" + address.ShortTag + "' at '" + address.Address + "', short address " + address.ShortAddress
                              + ", HART " + networkData.HartRevision + ", " + networkData.PollingAddressRange + ", active protocol " + activeProtocolId[0]);
        }
    }
}
