/*
 * Reads and writes HART device-address, protocol and network settings stored as FDT DtmVariable
 * elements inside the FdtHartExtension group of a device's parameter XML. The constructor either
 * builds that group from scratch with default values or finds an existing one, then checks that
 * the required variables can be read. Every property locates its DtmVariable by name through
 * GetVariableNode on each call and passes it to a typed get or set helper that walks Value and
 * Variant down to the element holding the data. The XML tree is the only state: nothing is cached,
 * so every change lands in the caller's document at once.
 */
using System;
using System.Xml.Linq;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;

namespace Fdt.Transformers.Hart
{
    /// <summary>
    /// Accessors and creating support for the FdtHartExtension section of the Parameter XML.
    /// </summary>
    ///
    /// Instantiation can create the FdtHartExtension nodes if missing.
    ///
    /// Simple getter and setter implemented to write/read values from their XML elements.
    ///
    /// \ingroup HART_TRANSFORMERS
    internal class HartExtensions
    {
        /// <summary>
        /// The FdtHartExtension DtmVariables element that every lookup starts from; it is assigned
        /// once in the constructor and is never null afterwards, because the constructor throws
        /// instead.
        /// </summary>
        private XElement hartExtensions;

        /// <summary>
        /// Each accessor re-finds its node on every call, so a variable removed from the tree after
        /// construction makes GetVariableNode throw FdtXmlTransformationException here rather than
        /// return a stale value.
        /// </summary>
        public string LongTag { 
            get { return GetStringVariable(GetVariableNode("longTag", "HartDeviceAddress")); }
            set { SetStringVariable(GetVariableNode("longTag", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// The text is stored exactly as given; the created variant is typed packedAscii, but
        /// nothing here packs the text, checks its characters or limits its length.
        /// </summary>
        public string ShortTag
        {
            get { return GetStringVariable(GetVariableNode("shortTag", "HartDeviceAddress")); }
            set { SetStringVariable(GetVariableNode("shortTag", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// ipAddress is not among the variables the constructor checks, so loaded XML that lacks it
        /// passes construction and first fails when this property is used.
        /// </summary>
        public string IpAddress
        {
            get { return GetStringVariable(GetVariableNode("ipAddress", "HartDeviceAddress")); }
            set { SetStringVariable(GetVariableNode("ipAddress", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// Parsed with uint.Parse although the created variant says int, so stored text such as
        /// "-1" throws OverflowException on read; port is also left out of the constructor check.
        /// </summary>
        public uint Port
        {
            get { return GetIntVariable(GetVariableNode("port", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("port", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// Like port and ipAddress, networkID is not verified by the constructor, so its absence
        /// surfaces only on first access.
        /// </summary>
        public uint NetworkID
        {
            get { return GetIntVariable(GetVariableNode("networkID", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("networkID", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// The five long-address bytes are kept as uint with no range check: the variant is typed
        /// byte, yet setting 300 writes "300" and reading it returns 300.
        /// </summary>
        public uint LongAddressByte1
        {
            get { return GetIntVariable(GetVariableNode("longAddressByte1", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("longAddressByte1", "HartDeviceAddress"), value); }
        }

        public uint LongAddressByte2
        {
            get { return GetIntVariable(GetVariableNode("longAddressByte2", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("longAddressByte2", "HartDeviceAddress"), value); }
        }

        public uint LongAddressByte3
        {
            get { return GetIntVariable(GetVariableNode("longAddressByte3", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("longAddressByte3", "HartDeviceAddress"), value); }
        }

        public uint LongAddressByte4
        {
            get { return GetIntVariable(GetVariableNode("longAddressByte4", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("longAddressByte4", "HartDeviceAddress"), value); }
        }

        public uint LongAddressByte5
        {
            get { return GetIntVariable(GetVariableNode("longAddressByte5", "HartDeviceAddress")); }
            set { SetIntVariable(GetVariableNode("longAddressByte5", "HartDeviceAddress"), value); }
        }

        /// <summary>
        /// The getter matches on the entry name only and ignores the parsed index. A node just
        /// built by the constructor holds the empty name, which this switch does not list, so
        /// reading Mode throws until a mode has been set.
        /// </summary>
        public HartDeviceAddress.AddressingModeSelection Mode
        {
            get
            {
                int index;
                string name = GetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), out index);

                switch (name)
                {
                    case "shortAddress": return HartDeviceAddress.AddressingModeSelection.shortAddress;
                    case "shortTag": return HartDeviceAddress.AddressingModeSelection.shortTag;
                    case "longTag": return HartDeviceAddress.AddressingModeSelection.longTag;
                    case "longAddress": return HartDeviceAddress.AddressingModeSelection.longAddress;
                }

                throw new FdtXmlTransformationException("Undefined enum value in addressingMode");
            }

            set
            {
                // Each case writes the name and index pair found at the same position in the
                // constructor's addressingMode table, for example longTag with 2. The table is not
                // consulted, so both places must change together. A value outside these four cases
                // writes nothing.
                switch (value)
                {
                    case HartDeviceAddress.AddressingModeSelection.shortAddress:
                        SetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), "shortAddress", 0);
                        break;

                    case HartDeviceAddress.AddressingModeSelection.shortTag:
                        SetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), "shortTag", 1);
                        break;

                    case HartDeviceAddress.AddressingModeSelection.longTag:
                        SetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), "longTag", 2);
                        break;

                    case HartDeviceAddress.AddressingModeSelection.longAddress:
                        SetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), "longAddress", 3);
                        break;
                }
            }
        }

        /// <summary>
        /// ipProtocolVersion is created by the constructor but not verified by it. The getter also
        /// throws on a freshly created node, whose current entry name is empty.
        /// </summary>
        public HartDeviceIpAddress.IpVersion IpVersion
        {
            get
            {
                int index;
                string name = GetEnumVariable(GetVariableNode("ipProtocolVersion", "HartDeviceAddress"), out index);

                switch (name)
                {
                    case "IPv4": return HartDeviceIpAddress.IpVersion.IPv4;
                    case "IPv6": return HartDeviceIpAddress.IpVersion.IPv6;
                }

                throw new FdtXmlTransformationException("Undefined ipProtocolVersion enum value in addressingMode");
            }

            set
            {
                switch (value)
                {
                    case HartDeviceIpAddress.IpVersion.IPv4:
                        // Indexes 0 and 1 mirror the order of the constructor's table, which lists
                        // IPv4 and then IPv6.
                        SetEnumVariable(GetVariableNode("ipProtocolVersion", "HartDeviceAddress"), "IPv4", 0);
                        break;

                    case HartDeviceIpAddress.IpVersion.IPv6:
                        SetEnumVariable(GetVariableNode("ipProtocolVersion", "HartDeviceAddress"), "IPv6", 1);
                        break;
                }
            }
        }

        /// <summary>
        /// activeProtocolId sits directly under FdtHartExtension rather than in a subgroup, so both
        /// lookups pass a null subgroup. The getter turns the current entry name into a Guid, so
        /// the name must already be in Guid string form, as the constructor's table entries are.
        /// </summary>
        public Guid ActiveProtocolId
        {
            get
            {
                int index;
                return new Guid(GetEnumVariable(GetVariableNode("activeProtocolId", null), out index));
            }

            // Unlike the other enum setters, this one takes the name and index from the variable's
            // own EnumeratorEntries table, so only protocols listed there can be stored.
            set
            {
                bool found = false;

                XElement activeProtocolIdNode = GetVariableNode("activeProtocolId", null);
                if (activeProtocolIdNode == null)
                {
                    throw new FdtXmlTransformationException("EnumeratorVariable for <activeProtocolId> is missing");
                }

                try
                {
                    // XElement.Element returns null for a missing child, and the next call in the
                    // chain then throws NullReferenceException, which the catch below turns into a
                    // schema error.
                    XElement entriesNode = activeProtocolIdNode.Element(Fdt121Schema.NsFdt + "Value").
                                                      Element(Fdt121Schema.NsFdt + "Variant").
                                                      Element(Fdt121Schema.NsFdt + "EnumeratorVariable").
                                                      Element(Fdt121Schema.NsFdt + "EnumeratorEntries");

                    foreach (var entryNode in entriesNode.Elements(Fdt121Schema.NsFdt + "EnumeratorEntry"))
                    {
                        // Guid.ToString() gives the lowercase hyphenated form, and ToUpper makes
                        // it match the uppercase names in the constructor's table, for example the
                        // first GUID listed there matches the entry with index 0. The comparison
                        // is exact, so a table written in lowercase or with braces never matches.
                        if (entryNode.Attribute("name").Value == value.ToString().ToUpper())
                        {
                            // The index comes from the matched table entry rather than from the
                            // loop position, so the stored pair stays consistent with the table
                            // even when entries are reordered.
                            SetEnumVariable(activeProtocolIdNode, entryNode.Attribute("name").Value, int.Parse(entryNode.Attribute("index").Value));
                            found = true;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception raised in the try block, including a missing name or index
                    // attribute, a non-numeric index or an FdtXmlTransformationException from
                    // SetEnumVariable, is replaced by this message and its original type is lost.
                    throw new FdtXmlTransformationException("EnumeratorVariable for <activeProtocolId> is not according to schema");
                }

                // found stays false only when no table entry matched, and in that case nothing was
                // written.
                if (!found)
                {
                    throw new FdtXmlTransformationException("EnumeratorVariable for <activeProtocolId> is not valid");
                }
            }
        }

        /// <summary>
        /// hartVersion lives in the HartNetworkData subgroup rather than in HartDeviceAddress, and
        /// it is read with the same uint parsing as the other numeric variables.
        /// </summary>
        public uint HartVersion
        {
            get
            {
                return GetIntVariable(GetVariableNode("hartVersion", "HartNetworkData"));
            }

            set
            {
                SetIntVariable(GetVariableNode("hartVersion", "HartNetworkData"), value);
            }
        }

        /// <summary>
        /// The parsed index is ignored; only the entry name selects the result.
        /// </summary>
        public HartNetworkData.PollingAddressRangeSelection PollingAddressRange
        {
            get
            {
                int index;
                // The names are literal strings with spaces, "0 to 15" and "0 to 63". They must
                // match the constructor's table character for character. The empty name the
                // constructor starts with, which the setter leaves for NoPollingAddressRange,
                // reads as NoPollingAddressRange.
                string name = GetEnumVariable(GetVariableNode("pollingAddressRange", "HartNetworkData"), out index);

                switch (name)
                {
                    case "": return HartNetworkData.PollingAddressRangeSelection.NoPollingAddressRange;
                    case "0 to 15": return HartNetworkData.PollingAddressRangeSelection.Range_0_to_15;
                    case "0 to 63": return HartNetworkData.PollingAddressRangeSelection.Range_0_to_63;
                }

                throw new FdtXmlTransformationException("Undefined enum value in addressingMode");
            }

            set
            {
                // Indexes 0 and 1 must stay aligned with the positions of the two names in the
                // constructor's pollingAddressRange table.
                switch (value)
                {
                    case HartNetworkData.PollingAddressRangeSelection.Range_0_to_15:
                        SetEnumVariable(GetVariableNode("pollingAddressRange", "HartNetworkData"), "0 to 15", 0);
                        break;

                    case HartNetworkData.PollingAddressRangeSelection.Range_0_to_63:
                        SetEnumVariable(GetVariableNode("pollingAddressRange", "HartNetworkData"), "0 to 63", 1);
                        break;
                }
            }
         }

        /// <summary>
        /// With createNewExportedVariables true, the constructor builds the whole subtree with
        /// defaults and attaches it to deviceNode; otherwise it searches for an existing
        /// FdtHartExtension. In both cases the block at the end reads the required variables, so a
        /// wrong structure fails here rather than on a later property access.
        /// </summary>
        public HartExtensions(XElement deviceNode, bool createNewExportedVariables)
        {
            if (createNewExportedVariables)
            {
                // create
                //    <ExportedVariables>
                //      <DtmVariables name="DtmVariablesRoot">
                //        <DtmVariables name="FdtHartExtension">

                XElement exportNode = new XElement(DtmParameterSchemaTransformer.NsParameters + "ExportedVariables");
                // A new ExportedVariables element is appended to deviceNode without looking for an
                // existing one, and hartExtensions then points into this new subtree.
                deviceNode.Add(exportNode);

                XElement pNode = new XElement(Fdt121Schema.NsFdt + "DtmVariables");
                // GetHartExtensionNode does not check this root's name attribute; it only requires
                // the root to be the first DtmVariables element under ExportedVariables.
                pNode.SetAttributeValue("name", "DtmVariablesRoot");

                exportNode.Add(pNode);

                // create
                //         <DtmVariables name="FdtHartExtension">
                hartExtensions = new XElement(Fdt121Schema.NsFdt + "DtmVariables");
                hartExtensions.SetAttributeValue("name", "FdtHartExtension");
                pNode.Add(hartExtensions);

                // create
                //          <DtmVariables name="HartDeviceAddress">
                //            <DtmVariable name="shortTag"/>
                //            <DtmVariable name="longTag"/>
                //            <DtmVariable name="addressingMode"/>
                //            <DtmVariable name="ipAddress"/>
                //            <DtmVariable name="port"/>
                //            <DtmVariable name="ipProtocolVersion"/>
                //            <DtmVariable name="networkID"/>
                //            <DtmVariable name="longAddressByte1"/>
                //            <DtmVariable name="longAddressByte2"/>
                //            <DtmVariable name="longAddressByte3"/>
                //            <DtmVariable name="longAddressByte4"/>
                //            <DtmVariable name="longAddressByte5"/>
                //          </DtmVariables>
                XElement haddsNode = new XElement(Fdt121Schema.NsFdt + "DtmVariables");
                haddsNode.SetAttributeValue("name", "HartDeviceAddress");
                hartExtensions.Add(haddsNode);

                // String variables start with an empty string attribute; no variable is required
                // to hold a non-empty value.
                haddsNode.Add(CreateStringVariable("shortTag", "packedAscii"));
                haddsNode.Add(CreateStringVariable("longTag", "ascii"));

                // The index and name arrays are parallel, so position i pairs index i with name i.
                // The property setters hard-code the same pairs, so a change here must be repeated
                // in the setter.
                haddsNode.Add(CreateEnumVariable("addressingMode", new int[] {0,1,2,3}, new string[] {"shortAddress", "shortTag", "longTag", "longAddress"}));
                haddsNode.Add(CreateStringVariable("ipAddress", "ascii"));
                haddsNode.Add(CreateIntVariable("port", "int"));
                haddsNode.Add(CreateEnumVariable("ipProtocolVersion", new int[] {0,1}, new string[] {"IPv4", "IPv6"}));
                haddsNode.Add(CreateIntVariable("networkID", "unsigned"));
                haddsNode.Add(CreateIntVariable("longAddressByte1", "byte"));
                haddsNode.Add(CreateIntVariable("longAddressByte2", "byte"));
                haddsNode.Add(CreateIntVariable("longAddressByte3", "byte"));
                haddsNode.Add(CreateIntVariable("longAddressByte4", "byte"));
                haddsNode.Add(CreateIntVariable("longAddressByte5", "byte"));

                // Added directly to FdtHartExtension, which is why lookups for activeProtocolId
                // pass a null subgroup. The GUID strings become the entry names, and the third
                // array supplies a descriptor attribute for each entry, for example HART IP for
                // index 5.
                hartExtensions.Add(CreateEnumVariable("activeProtocolId", new int[] {0,1,2,3,4,5}, new string[]
                                                                                      {
                                                                                          "036D1498-387B-11D4-86E1-00E0987270B9",
                                                                                          "98503B8F-0FFB-4EB7-BB67-F4D6BD16DB8D",
                                                                                          "74D29D22-F752-40EF-A747-ACA72C791155",
                                                                                          "58001A08-C178-4A59-A76B-9EF9111CB83D",
                                                                                          "EF708CB7-A2A1-42AF-890C-15CEB680CC12",
                                                                                          "D122D172-F0C7-4B03-965B-512CD4C0871E",
                                                                                      },
                                                                                     new string[]
                                                                                      {
                                                                                          "HART",
                                                                                          "HART FSK",
                                                                                          "HART Wireless",
                                                                                          "HART RS485",
                                                                                          "HART Infrared",
                                                                                          "HART IP",
                                                                                      }));


                // create
                //            <DtmVariables name="HartNetworkData">
                //              <DtmVariable name="hartVersion">
                //              <DtmVariable name="pollingAddressRange">
                //            </DtmVariables>

                XElement hartNetworkDataNode = new XElement(Fdt121Schema.NsFdt + "DtmVariables");
                hartNetworkDataNode.SetAttributeValue("name", "HartNetworkData");
                hartExtensions.Add(hartNetworkDataNode);

                hartNetworkDataNode.Add(CreateIntVariable("hartVersion", "int"));
                // The current entry starts with the empty name, which the PollingAddressRange
                // getter reads as NoPollingAddressRange.
                hartNetworkDataNode.Add(CreateEnumVariable("pollingAddressRange", new int[] { 0, 1 }, new string[] { "0 to 15", "0 to 63" }));
            }
            else
            {
                // try to find FdtHartExtension element
                hartExtensions = GetHartExtensionNode(deviceNode);
            }

            // Only the search branch can leave hartExtensions null, because the create branch
            // always assigns it.
            if (hartExtensions == null)
            {
                throw new FdtXmlTransformationException("Missing mandatory FdtHartExtension in Parameter XML");
            }

            // make sure that mandatory variables exist
            {
                // The indexes these checks parse are discarded; only successful navigation and
                // parsing matter.
                int idx;

                // Each read throws if its variable or its Value/Variant structure is missing.
                // Numeric or index text that cannot be parsed escapes as the parser's own
                // exception rather than FdtXmlTransformationException. ipAddress, port, networkID
                // and ipProtocolVersion are not checked, and enum names are not checked against
                // their tables.
                GetStringVariable(GetVariableNode("longTag", "HartDeviceAddress"));
                GetStringVariable(GetVariableNode("shortTag", "HartDeviceAddress"));
                GetIntVariable(GetVariableNode("longAddressByte1", "HartDeviceAddress"));
                GetIntVariable(GetVariableNode("longAddressByte2", "HartDeviceAddress"));
                GetIntVariable(GetVariableNode("longAddressByte3", "HartDeviceAddress"));
                GetIntVariable(GetVariableNode("longAddressByte4", "HartDeviceAddress"));
                GetIntVariable(GetVariableNode("longAddressByte5", "HartDeviceAddress"));
                GetEnumVariable(GetVariableNode("addressingMode", "HartDeviceAddress"), out idx);
                GetEnumVariable(GetVariableNode("activeProtocolId", null), out idx);
                GetIntVariable(GetVariableNode("hartVersion", "HartNetworkData"));
                GetEnumVariable(GetVariableNode("pollingAddressRange", "HartNetworkData"), out idx);
            }
        }

        /// <summary>
        /// Builds a detached DtmVariable subtree with an empty string value; the caller attaches it
        /// under a group.
        /// </summary>
        private static XElement CreateStringVariable(string name, string typeName)
        {
            // <DtmVariable name="longTag">
            //   <Value>
            //     <Variant dataType="ascii">
            //       <StringData string=""/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement node = new XElement(Fdt121Schema.NsFdt + "DtmVariable");
            node.SetAttributeValue("name", name);

            XElement valueNode = new XElement(Fdt121Schema.NsFdt + "Value");
            XElement variantNode = new XElement(Fdt121Schema.NsFdt + "Variant");
            variantNode.SetAttributeValue("dataType", typeName);
            XElement stringNode = new XElement(Fdt121Schema.NsFdt + "StringData");
            stringNode.SetAttributeValue("string", "");

            node.Add(valueNode);
            valueNode.Add(variantNode);
            variantNode.Add(stringNode);

            return node;
        }

        /// <summary>
        /// Builds a detached DtmVariable subtree whose number starts at "0"; dataType is written as
        /// given and is never read back by this class.
        /// </summary>
        private static XElement CreateIntVariable(string name, string dataType)
        {
            // <DtmVariable name="hartVersion">
            //   <Value>
            //     <Variant dataType="int">
            //       <NumberData number="0"/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement node = new XElement(Fdt121Schema.NsFdt + "DtmVariable");
            node.SetAttributeValue("name", name);

            XElement valueNode = new XElement(Fdt121Schema.NsFdt + "Value");
            XElement variantNode = new XElement(Fdt121Schema.NsFdt + "Variant");
            variantNode.SetAttributeValue("dataType", dataType);
            XElement numberNode = new XElement(Fdt121Schema.NsFdt + "NumberData");
            numberNode.SetAttributeValue("number", "0");

            node.Add(valueNode);
            valueNode.Add(variantNode);
            variantNode.Add(numberNode);

            return node;
        }

        /// <summary>
        /// Builds an enumerator variable with a current entry and a table of allowed entries. The
        /// loop runs over enumIndex.Length, so a shorter enumName or enumDescr array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static XElement CreateEnumVariable(string name, int[] enumIndex, string[] enumName, string[] enumDescr = null)
        {
            XElement node = new XElement(Fdt121Schema.NsFdt + "DtmVariable");
            node.SetAttributeValue("name", name);

            XElement valueNode = new XElement(Fdt121Schema.NsFdt + "Value");
            XElement variantNode = new XElement(Fdt121Schema.NsFdt + "Variant");
            variantNode.SetAttributeValue("dataType", "enumerator");
            XElement enumVariableNode = new XElement(Fdt121Schema.NsFdt + "EnumeratorVariable");

            // <EnumeratorEntry index="_Index_" name="_Name_"/>
            // <EnumeratorEntries>
            //   <EnumeratorEntry index="_Index_" name="_Name_"/>
            //   <EnumeratorEntry index="_Index_" name="_Name_"/>
            // </EnumeratorEntries>

            XElement varNode = new XElement(Fdt121Schema.NsFdt + "Variable");
            // var number empty default value
            XElement enumEntryNode = new XElement(Fdt121Schema.NsFdt + "EnumeratorEntry");
            // The default entry shares index 0 with the first table entry but has an empty name,
            // and the getters match by name, so it is not read as that first entry.
            enumEntryNode.SetAttributeValue("index", "0");
            enumEntryNode.SetAttributeValue("name", "");

            XElement enumEntriesNode = new XElement(Fdt121Schema.NsFdt + "EnumeratorEntries");

            // list of enumeration elements
            for (int i = 0; i < enumIndex.Length; i++)
            {
                XElement childNode = new XElement(Fdt121Schema.NsFdt + "EnumeratorEntry");
                childNode.SetAttributeValue("index", enumIndex[i].ToString());
                childNode.SetAttributeValue("name", enumName[i]);

                // Descriptors are written only when a descriptor array is passed, which happens
                // only for activeProtocolId.
                if (enumDescr != null)
                {
                    childNode.SetAttributeValue("descriptor", enumDescr[i]);
                }
                
                enumEntriesNode.Add(childNode);
            }

            node.Add(valueNode);
            valueNode.Add(variantNode);
            variantNode.Add(enumVariableNode);

            // <EnumeratorEntry index="_Index_" name="_Name_"/>
            // <EnumeratorEntries>
            //   <EnumeratorEntry index="_Index_" name="_Name_"/>
            //   <EnumeratorEntry index="_Index_" name="_Name_"/>
            // </EnumeratorEntries>

            enumVariableNode.Add(varNode);
            // Variable is added before EnumeratorEntries, so the current entry precedes the table
            // in the output, as in the commented layout above.
            enumVariableNode.Add(enumEntriesNode);
            varNode.Add(enumEntryNode);

            return node;
        }

        /// <summary>
        /// Follows only the first ExportedVariables and the first DtmVariables under it, then
        /// returns the first direct child named FdtHartExtension. A null return at any step becomes
        /// the constructor's missing-extension exception.
        /// </summary>
        private static XElement GetHartExtensionNode(XElement deviceNode)
        {
            XElement exportNode = deviceNode.Element(DtmParameterSchemaTransformer.NsParameters + "ExportedVariables");
            if (exportNode == null)
            {
                return null;
            }

            XElement variablesNode = exportNode.Element(Fdt121Schema.NsFdt + "DtmVariables");
            if (variablesNode == null)
            {
                return null;
            }

            // Only direct children of the root are searched, so an FdtHartExtension group nested
            // deeper is not found.
            foreach (var node in variablesNode.Elements(Fdt121Schema.NsFdt + "DtmVariables"))
            {
                XAttribute nameAttribute = node.Attribute("name");
                if ((nameAttribute != null) && (nameAttribute.Value == "FdtHartExtension"))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// With a null or empty subGroup, the variable is looked up directly under
        /// FdtHartExtension; otherwise it is looked up inside the named DtmVariables group. Name
        /// matches are exact and case-sensitive, and only elements in the Fdt121Schema namespace
        /// count.
        /// </summary>
        private XElement GetVariableNode(string variableName, string subGroup)
        {
            XElement parent = null;

            if (string.IsNullOrEmpty(subGroup))
            {
                parent = hartExtensions;
            }
            else
            {
                // The loop does not stop at a match, so if two groups share a name, the last one
                // is used.
                foreach (var node in hartExtensions.Elements(Fdt121Schema.NsFdt + "DtmVariables"))
                {
                    XAttribute nameAttribute = node.Attribute("name");
                    if ((nameAttribute != null) && (nameAttribute.Value == subGroup))
                    {
                        parent = node;
                    }
                }
            }

            if (parent == null)
            {
                // A null subGroup concatenates as empty text, so a missing top-level variable
                // reports "DtmVariable /activeProtocolId is missing."
                throw new FdtXmlTransformationException("DtmVariable " + subGroup + "/" + variableName + " is missing.");
            }

            // Unlike the group search, the first variable with a matching name wins.
            foreach (var node in parent.Elements(Fdt121Schema.NsFdt + "DtmVariable"))
            {
                XAttribute nameAttribute = node.Attribute("name");
                if ((nameAttribute != null) && (nameAttribute.Value == variableName))
                {
                    return node;
                }
            }

            throw new FdtXmlTransformationException("DtmVariable " + subGroup + "/" + variableName + " is missing.");
        }

        /// <summary>
        /// Walks Value, Variant and StringData through GetElementWithCheck and returns the string
        /// attribute. The Variant's dataType is not consulted.
        /// </summary>
        private string GetStringVariable(XElement variableNode)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="longTag">
            //   <Value>
            //     <Variant dataType="ascii">
            //       <StringData string=""/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement stringNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "StringData");
            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(stringNode, "string");

            return attr.Value;
        }

        /// <summary>
        /// Overwrites the existing attribute in place and creates nothing that is missing;
        /// XAttribute.SetValue throws ArgumentNullException for a null value.
        /// </summary>
        private void SetStringVariable(XElement variableNode, string value)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="longTag">
            //   <Value>
            //     <Variant dataType="ascii">
            //       <StringData string=""/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement stringNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "StringData");
            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(stringNode, "string");

            attr.SetValue(value);
        }

        /// <summary>
        /// uint.Parse throws FormatException for non-numeric text and OverflowException for
        /// negative values or values above uint.MaxValue.
        /// </summary>
        private uint GetIntVariable(XElement variableNode)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="hartVersion">
            //   <Value>
            //     <Variant dataType="int">
            //       <NumberData number="1"/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement numberNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "NumberData");
            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(numberNode, "number");

            return uint.Parse(attr.Value);
        }

        /// <summary>
        /// A uint always formats as plain digits, so any value written here can be parsed back by
        /// GetIntVariable.
        /// </summary>
        private void SetIntVariable(XElement variableNode, uint value)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="hartVersion">
            //   <Value>
            //     <Variant dataType="int">
            //       <NumberData number="1"/>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement numberNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "NumberData");
            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(numberNode, "number");

            attr.SetValue(value.ToString());
        }

        /// <summary>
        /// Reads only the current entry under Variable and never looks at the EnumeratorEntries
        /// table. The index is parsed before the name is read, so non-numeric index text throws
        /// even when the name is fine.
        /// </summary>
        private string GetEnumVariable(XElement variableNode, out int index)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="addressingMode">
            //   <Value>
            //     <Variant dataType="enumerator">
            //       <EnumeratorVariable>
            //         <Variable>
            //           <EnumeratorEntry index="0" name="shortAddress"/>
            //         <Variable>
            //       <EnumeratorVariable>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement enumNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "EnumeratorVariable");
            XElement varNode = FdtSchemaTransformer<int>.GetElementWithCheck(enumNode, Fdt121Schema.NsFdt, "Variable");
            XElement entryNode = FdtSchemaTransformer<int>.GetElementWithCheck(varNode, Fdt121Schema.NsFdt, "EnumeratorEntry");

            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(entryNode, "index");
            index = int.Parse(attr.Value);

            attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(entryNode, "name");
            return attr.Value;
        }

        /// <summary>
        /// Overwrites the index and name of the current entry without checking them against the
        /// EnumeratorEntries table; keeping the pair valid is the caller's job.
        /// </summary>
        private void SetEnumVariable(XElement variableNode, string valueName, int valueIndex)
        {
            // read https://fdt-jt.opcfoundation.org/Fdt121/schema/DTMParameter_v1_02.xsd
            //
            // example:
            // <DtmVariable name="addressingMode">
            //   <Value>
            //     <Variant dataType="enumerator">
            //       <EnumeratorVariable>
            //         <Variable>
            //           <EnumeratorEntry index="0" name="shortAddress"/>
            //         <Variable>
            //       <EnumeratorVariable>
            //     </Variant>
            //   </Value>
            // </DtmVariable>

            XElement valueNode = FdtSchemaTransformer<int>.GetElementWithCheck(variableNode, Fdt121Schema.NsFdt, "Value");
            XElement variantNode = FdtSchemaTransformer<int>.GetElementWithCheck(valueNode, Fdt121Schema.NsFdt, "Variant");
            XElement enumNode = FdtSchemaTransformer<int>.GetElementWithCheck(variantNode, Fdt121Schema.NsFdt, "EnumeratorVariable");
            XElement varNode = FdtSchemaTransformer<int>.GetElementWithCheck(enumNode, Fdt121Schema.NsFdt, "Variable");
            XElement entryNode = FdtSchemaTransformer<int>.GetElementWithCheck(varNode, Fdt121Schema.NsFdt, "EnumeratorEntry");

            XAttribute attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(entryNode, "index");
            attr.SetValue(valueIndex.ToString());

            attr = FdtSchemaTransformer<int>.GetAttributeWithCheck(entryNode, "name");
            attr.SetValue(valueName);
        }
    }
}
