using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;

using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// This class is used to describe all needed informations to obtain symbol
    /// values out of the remote host process. One SymbolReferance object
    /// handles a single symbol. Symbols can be properties or commands.
    /// </summary>
    internal class SymbolReference
    {
        /// <summary>
        /// This holds a pointer value in the host process, not in this process.
        /// </summary>
        private IntPtr m_Device;

        // The full path to the symbol. Each integer represents a pointer to a
        // symbol (the process space of the host process). See the SymbolTree
        // class (also part of the host process) to resolve this pointers.
        // The pointers are always sorted from top to down. The first pointer
        // is the same as Device.
        private IntPtr[] m_SymbolPath;

        // Offset to the symbol. Exists only if the symbol is a property.
        // Otherwise (i.e. if the symbol is a command) it contains the command
        // id used in the InstrumentControl::ExecuteCommand method.
        private int m_OffsetOrCommandId;

        // Indicates that the symbol is a command. In this case the property
        // stores the command id. Otherwise the property contains an offset
        // (the symbol is a property).
        // This is a convenience property.
        private bool m_IsCommand;

        // Indicates that the symbol is an property. In this case the property
        // stores an offset. Otherwise (i.e. the symbol is a command) the
        // property stores the command ID.
        private bool m_IsProperty;

        // The internal type of the property (i.e. not the external
        // (Chromeleon) type like boolean or float, but int8, uint8 or
        // double). We need this because TDataStoreItem internally unpack
        // its data items (e.g. cell values).
        private InternalTypeCode m_InternalType;

        // Cached property memory address to increase the speed. See also the
        // OptimizedConstBuffer class for more details.
        private int m_PropertyAddress;

        // cached property object for the remoting interface css
        private ISymbol m_Symbol;

        /// <summary>
        /// This constructor creates a new SysmbolReference definition
        /// out of the given node. The node contains the symbol reference
        /// information stored in a xml notation (see the Symbol class).
        /// </summary>
        /// <param name="symbolNode"></param>
        public SymbolReference(IXPathNavigable symbolNode)
        {
            // Initialize the symbol path by parsing the xml data in the
            // node. Also, initialize the property status and command status
            // flags.
            bool deviceFound = false;
            var navigator = symbolNode.CreateNavigator();
            var path = new List<IntPtr>();  // used for building the symbol path members
            // The walk goes from the given node up through its parents until it reaches the
            // Symbols element, so the deepest node is visited first.
            for (; navigator.Name != "Symbols"; navigator = navigator.SelectSingleNode(".."))
            {
                if (navigator.Name == "Device")
                {
                    // Only the first Device found on the way up is used.
                    if (!deviceFound)
                    {
                        deviceFound = true; // single device support
                        m_Device = GetIntPtrAttribute(navigator, "Device-Pointer");
                        // The property node lies below the device, so it is visited first and
                        // m_IsProperty is already set here. Struct offsets found between the two
                        // are already included in the address.
                        if (m_IsProperty)
                        {
                            // cache the property address as soon as possible
                            int propertySpaceOffset = GetIntAttribute(navigator, "Property-Space-Offset");
                            // The address is computed as a 32-bit int, e.g. device 4096 plus space
                            // offset 16 plus offset 8 gives 4120.
                            m_PropertyAddress = ((int)m_Device + propertySpaceOffset + m_OffsetOrCommandId);
                        }
                    }
                }
                else if (navigator.Name == "Property")
                {
                    m_IsProperty = true;
                    // Note: IsProperty could be true BEFORE property string!
                    m_OffsetOrCommandId = GetIntAttribute(navigator, "Property-Offset");
                    string typeStr = navigator.GetAttribute("Internal-Type", string.Empty);
                    switch (typeStr)
                    {
                        case "small":
                            m_InternalType = InternalTypeCode.SByte;
                            break;
                        case "short":
                            m_InternalType = InternalTypeCode.Int16;
                            break;
                        case "long":
                            m_InternalType = InternalTypeCode.Int32;
                            break;
                        case "float":
                            m_InternalType = InternalTypeCode.Single;
                            break;
                        case "double":
                            m_InternalType = InternalTypeCode.Double;
                            break;
                        case "string":
                            m_InternalType = InternalTypeCode.AnsiString;
                            break;
                        // A missing attribute returns an empty string, which is reported
                        // separately from an unknown type name.
                        case "":
                            throw new ArgumentException("Missing Internal-Type: " + navigator.OuterXml);
                        default:
                            throw new ArgumentException("Invalid Internal-Type: " + typeStr);
                    }
                }
                else if (navigator.Name == "Command")
                {
                    m_IsCommand = true;
                    m_OffsetOrCommandId = GetIntAttribute(navigator, "Command-ID");
                }
                else if (navigator.Name == "Struct")
                {
                    // A Struct counts only when a Property below it was already visited; its
                    // offset adds to the member offset.
                    if (!m_IsProperty)
                        throw new ArgumentException("Direct Struct references are not allowed. Please reference the appropriate default member explicitly.");
                    // add the struct offset
                    m_OffsetOrCommandId += GetIntAttribute(navigator, "Property-Offset");
                }

                // add the current node's address
                path.Insert(0, GetIntPtrAttribute(navigator, "Symbol-Pointer"));
            }

            m_SymbolPath = path.ToArray();
        }

        /// <summary>
        /// Constructor to be used by the InstrumentControl class
        /// (only to store the symbol object for the remoting interface)
        /// </summary>
        /// <param name="symbol">the remoting object</param>
        /// <param name="symbolNode">the xml node</param>
        public SymbolReference(ISymbol symbol, IXPathNavigable symbolNode)
            : this(symbolNode)
        {
            m_Symbol = symbol;
        }

        /// <summary>
        /// Test-only constructor; it sets the fields directly instead of parsing XML, and computes
        /// the address the same way.
        /// </summary>
        private SymbolReference(int device, int propertySpaceOffset, int offset,
            bool isCommand, bool isProperty, InternalTypeCode type, int[] symbolPath)
        {
            m_Device = new IntPtr(device);
            m_OffsetOrCommandId = offset;
            m_IsCommand = isCommand;
            m_IsProperty = isProperty;
            m_InternalType = type;
            m_PropertyAddress = device + propertySpaceOffset + offset;
            m_SymbolPath = Array.ConvertAll(symbolPath, anInt => new IntPtr(anInt));
        }

        public static SymbolReference TestStubForDevice(int device, params int[] symbolPath)
        {
            return new SymbolReference(
                device, 0, 0, false, false, InternalTypeCode.Invalid, symbolPath);
        }

        public static SymbolReference TestStubForProperty(int device, int offset, params int[] symbolPath)
        {
            return new SymbolReference(
                device, 0, offset, false, true, InternalTypeCode.Invalid, symbolPath);
        }

        public static SymbolReference TestStubForProperty(int device, int offset,
            int propertySpaceOffset, InternalTypeCode type, params int[] symbolPath)
        {
            return new SymbolReference(
                device, propertySpaceOffset, offset, false, true, type, symbolPath);
        }

        public static SymbolReference TestStubForCommand(int device, int commandId, params int[] symbolPath)
        {
            return new SymbolReference(
                device, 0, commandId, true, false, InternalTypeCode.Invalid, symbolPath);
        }

        /// <summary>
        /// Symbol device pointer (== address)
        /// </summary>
        public IntPtr Device
        {
            get { return m_Device; }
        }

        /// <summary>
        /// Symbol path ordered from top (the Device member) to down (targeted
        /// symbol itself; members are addresses as integers
        /// </summary>
        public IntPtr[] SymbolPath
        {
            get { return m_SymbolPath; }
        }

        /// <summary>
        /// Indicates that the symbol is an property. In this case the property
        /// stores an offset. Otherwise (i.e. the symbol is a command) the
        /// property stores the command ID.
        /// </summary>
        public bool IsProperty
        {
            get { return m_IsProperty; }
        }

        /// <summary>
        /// Offset of the property within the device object
        /// </summary>
        public int Offset
        {
            get { return m_OffsetOrCommandId; }
        }

        /// <summary>
        /// Type of the of the property
        /// </summary>
        public InternalTypeCode InternalType
        {
            get { return m_InternalType; }
        }

        /// <summary>
        /// Cached absolute address of the property within the device object
        /// </summary>
        public int PropertyAddress
        {
            get { return m_PropertyAddress; }
        }

        /// <summary>
        /// Indicates that the symbol is a command. In this case the property
        /// stores the command id. Otherwise the property contains an offset
        /// (the symbol is a property).
        /// This is a convenience property.
        /// </summary>
        public bool IsCommand
        {
            get { return m_IsCommand; }
        }

        /// <summary>
        /// Command ID -- only for commands
        /// </summary>
        public int CommandId
        {
            get { return m_OffsetOrCommandId; }
        }

        /// <summary>
        /// the symbol object for the remoting interface
        /// </summary>
        public ISymbol Symbol
        {
            get { return m_Symbol; }
            internal set { m_Symbol = value; }
        }

        /// <summary>
        /// Get the integer attribute for each symbol node. Explicitly report
        /// a status exception if the attribute is missed.
        /// </summary>
        /// <param name="navigator">the current node in the symbols tree</param>
        /// <param name="attributeName">the name of the attribute to lookup</param>
        /// <returns></returns>
        private static IntPtr GetIntPtrAttribute(XPathNavigator navigator, string attributeName)
        {
            return new IntPtr(GetIntAttribute(navigator, attributeName));
        }

        /// <summary>
        /// Get the integer attribute for each symbol node. Explicitly report
        /// a status exception if the attribute is missed.
        /// </summary>
        /// <param name="navigator">the current node in the symbols tree</param>
        /// <param name="attributeName">the name of the attribute to lookup</param>
        /// <returns></returns>
        private static int GetIntAttribute(XPathNavigator navigator, string attributeName)
        {
            string attributeValue = navigator.GetAttribute(attributeName, string.Empty);
            // A missing attribute yields an empty string, which makes Convert.ToInt32 throw a
            // FormatException.
            return Convert.ToInt32(attributeValue, CultureInfo.InvariantCulture);
        }
    }
}
