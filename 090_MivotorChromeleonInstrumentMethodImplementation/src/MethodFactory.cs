/*
 * Converts methods to and from the serialization library's writer and reader under the root name
 * InstrumentMethod, and writes a readable form for reports. Serialize writes any IMethod through
 * ToMethod; Deserialize fills a new Method that carries the caller's options and returns it
 * unmodified.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>Stores methods as XML documents, reads them back, and writes them for reports.</summary>
    public static class MethodFactory
    {
        private const string RootName = "InstrumentMethod";

        public static CmDataWriter Serialize(IMethod method, SerializationOptions options)
        {
            if (method == null)
                throw new ArgumentNullException(nameof(method));
            var writer = new CmDataWriter();
            writer.Target.WriteObject(RootName, ToMethod(method));
            return writer;
        }

        public static IMethod Deserialize(CmDataReader reader, SerializationOptions options)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            // Options are set before reading so that ReadFrom can drop blocks of unknown types
            // when IgnoreMissingSubclass is given.
            var method = new Method { Options = options };
            reader.Source.ReadObject(RootName, method, true);
            method.Modified = false;
            return method;
        }

        /// <summary>The comment and each data block that can describe itself, for reports and comparisons.</summary>
        public static void SerializeFormatted(IMethod method, ICmFormattedSerializationTarget target)
        {
            // A null method writes nothing.
            if (method == null)
                return;
            ICmFormattedSerializationTarget node = target.AddSubObject(RootName, RootName);
            node.WriteProperty("Comment", method.Comment);
            foreach (IMethodDataBlock block in method.MethodData)
            {
                // A block that formats itself gets a sub-object named by its ID and labelled with
                // its type name; any other block becomes one property holding its ToString text.
                var formatted = block as ICmFormattedSerializable;
                if (formatted != null)
                    formatted.WriteTo(node.AddSubObject(block.ID, block.GetType().Name));
                else
                    node.WriteProperty(block.ID, block.ToString());
            }
        }

        private static Method ToMethod(IMethod method)
        {
            var own = method as Method;
            // A Method is written as it is; any other IMethod is copied into a new Method that
            // takes its comment, symbol table and data blocks.
            if (own != null)
                return own;
            var copy = new Method { Comment = method.Comment, SymbolTable = method.SymbolTable };
            foreach (IMethodDataBlock block in method.MethodData)
                copy.SetData(block);
            return copy;
        }
    }
}
