/*
 * Tests the formatted node-tree serialization. A Role object writes properties, yes/no values and
 * a sub-object through the target interface, and the resulting tree is checked after a protobuf
 * round trip, after localization, under culture-dependent formatting, after being appended into
 * another tree, and when read back through the print target and the XML reader. WriteRole builds
 * the tree that several tests start from, and Texts flattens a node's children into
 * DisplayName=Value strings for positional comparison. Localization changes a tree in place, so
 * each test that localizes builds its own tree.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivotor.Common.Serialization.Implementation;
using Mivotor.Common.Serialization.ProtoBuf;
using Xunit;

namespace Mivotor.Common.Serialization.Tests
{
    public class FormattedTreeTests
    {
        /// <summary>
        /// Always writes the same nodes: a localizable RoleName, a yes/no flag, and a Privileges
        /// sub-object holding one yes/no entry labelled with localizable markup defaulting to
        /// "Sign". A last RoleName is marked not localizable, so it keeps its key.
        /// </summary>
        private class Role : ICmFormattedSerializable
        {
            public void WriteTo(ICmFormattedSerializationTarget target)
            {
                target.WriteProperty("RoleName", "Chemist", "name");
                target.WriteYesNo("IsLogonRole", true);
                target.AddSubObject("Privileges", "List").WriteYesNo(DefaultBaseNodeTextLocalizer.MakeLocalizableMarkupTextWithDefault("PRIV_Sign", "Sign"), false);
                target.WritePropertyNotLocalizable("RoleName", "RoleName");
            }
        }

        private static IBaseNode WriteRole()
        {
            // Wraps the Role in an object node of type Role with id r1 and returns the writer's
            // root, whose first child is that object.
            var writer = new CmUnifiedDataWriter();
            writer.Target.WriteObject("Role", new Role(), "Role", "r1");
            return writer.RootNode;
        }

        private static string[] Texts(IBaseNode node)
        {
            return node.ChildNodes.Select(n => n.DisplayName + "=" + n.Value).ToArray();
        }

        [Fact]
        public void DetailsPairTreesSurviveProtobufRoundTrip()
        {
            // ChangedVersion is left null to check that a missing tree is still null after the
            // round trip.
            var pair = new DetailsPair { OriginalVersion = WriteRole(), ChangedVersion = null };

            // The pair is written through its interface type and read back as the concrete
            // DetailsPair.
            var read = ProtoBufImpl.DeserializeFromMemory<DetailsPair>(ProtoBufImpl.SerializeToMemory<IDetailsPair>(pair));

            var role = IBaseNodeTreeUtils.FindFirstChildByObjectType("Role", read.OriginalVersion);
            Assert.Equal("r1", role.Id);
            Assert.Equal(Texts(role), Texts(pair.OriginalVersion.ChildNodes.First()));
            Assert.Equal("List", IBaseNodeTreeUtils.FindFirstChildByObjectType("List", read.OriginalVersion).ObjectType);
            Assert.Null(read.ChangedVersion);
        }

        [Fact]
        public void DamagedProtobufDataThrowsSerializationException()
        {
            // These bytes are not valid data for a DetailsPair, so reading throws
            // ProtoBufSerializationException with the underlying message kept in OriginalMessage;
            // serializing null returns null instead of throwing.
            var e = Assert.Throws<ProtoBufSerializationException>(() => ProtoBufImpl.DeserializeFromMemory<DetailsPair>(new byte[] { 0x0A, 0x7F, 0x41 }));
            Assert.False(string.IsNullOrEmpty(e.OriginalMessage));
            Assert.Null(ProtoBufImpl.SerializeToMemory<DetailsPair>(null));
        }

        [Fact]
        public void LocalizingResolvesKeysAndMarkupButLeavesNotLocalizableNodes()
        {
            var tree = WriteRole();
            var localizer = new DefaultBaseNodeTextLocalizer(null);
            // Replacement maps keys to localized text; only RoleName and Yes are given here.
            localizer.Replacement["RoleName"] = "Rollenname";
            localizer.Replacement["Yes"] = "Ja";
            IBaseNodeTreeUtils.LocalizeIBaseNodeTree(localizer, tree);

            var role = tree.ChildNodes.First();
            // Localizable names and the Yes text are replaced, the sub-object shows an empty
            // value, and the not-localizable RoleName keeps its key. The markup label resolves to
            // its default "Sign", and No stays untranslated because no replacement was given.
            Assert.Equal(new[] { "Rollenname=Chemist", "IsLogonRole=Ja", "Privileges=", "RoleName=RoleName" }, Texts(role));
            Assert.Equal(new[] { "Sign=No" }, Texts(IBaseNodeTreeUtils.FindFirstNodeByDisplayName("Privileges", tree)));

            // A list of key/text pairs renames display names as well, turning Privileges into
            // Rechte.
            IBaseNodeTreeUtils.LocalizeIBaseNodeTree(new List<DictionaryEntry> { new DictionaryEntry("Privileges", "Rechte") }, tree);
            Assert.NotNull(IBaseNodeTreeUtils.FindFirstNodeByDisplayName("Rechte", tree));
        }

        [Fact]
        public void FormattedValuesTakeTheReadersCulture()
        {
            var writer = new CmUnifiedDataWriter();
            // The value is stored with its format rather than as text, so it is formatted only
            // when the tree is localized, under that thread's culture: F2 in de-DE gives "1,50".
            writer.Target.WriteProperty("Flow", DefaultBaseNodeTextLocalizer.MakeLocalizableDoubleWithFormat(1.5, "F2"));
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                IBaseNodeTreeUtils.LocalizeIBaseNodeTree(new DefaultBaseNodeTextLocalizer(null), writer.RootNode);
            }
            finally
            {
                // Restored in finally so de-DE does not carry over to other tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal("1,50", writer.RootNode.ChildNodes.Single().Value);
        }

        [Fact]
        public void AppendingANodeOfAnotherTreeCopiesIt()
        {
            var source = WriteRole();
            var writer = new CmUnifiedDataWriter();
            writer.Target.AddSubObject("Root", "Root").AddSubObject("ComparisonInfo", "ComparisonInfo");

            // Appending a node from another tree copies it: the source still has its single child,
            // and the copy appears in this tree's XML with its name, type and id attributes.
            IBaseNodeTreeUtils.FindFirstChildByObjectType("ComparisonInfo", writer.RootNode).AppendChild(source.ChildNodes.First());

            Assert.NotNull(IBaseNodeTreeUtils.FindFirstChildByObjectType("Role", writer.RootNode));
            Assert.Single(source.ChildNodes);
            Assert.Contains("<Object name=\"Role\" type=\"Role\" id=\"r1\">", writer.GetXmlDocument().OuterXml);
        }
    
        [Fact]
        public void PrintTargetAndReaderShowWrittenObjects()
        {
            // The print target builds a parent-linked object tree whose root has no parent. Each
            // property records a name, a display name and a value; WriteYesNo stores Yes and uses
            // the label as its name.
            var print = new CmFormattedSerializationPrintTarget("Startup");
            var device = print.AddSubObject("Pump", "SmartXDeviceNode");
            device.WriteYesNo("Enabled", true);
            device.WriteProperty("Flow", "1.0", "Value");

            var pump = print.Children.Single();
            Assert.Null(print.Parent);
            Assert.Equal("Startup", pump.Parent.DisplayName);
            Assert.Equal(new[] { "Enabled:Enabled=Yes", "Value:Flow=1.0" }, pump.Properties.Select(p => p.Name + ":" + p.DisplayName + "=" + p.Value).ToArray());

            var writer = new CmUnifiedDataWriter();
            // Written without an id this time. When the XML is read back, the Role is the only
            // sub-source, its second property is the yes/no flag, and its own single sub-source is
            // the privileges list.
            writer.Target.WriteObject("Role", new Role(), "Role");
            var source = CmFormattedDataReader.CreateReaderFromStream(new System.IO.StringReader(writer.GetXmlDocument().OuterXml), true).Source;
            var role = source.SubSources.Single();
            Assert.Equal("Role", role.DisplayName);
            Assert.Equal("IsLogonRole=Yes", role.Properties.Select(p => p.DisplayName + "=" + p.Value).ElementAt(1));
            Assert.Equal("Sign=No", role.SubSources.Single().Properties.Select(p => p.DisplayName + "=" + p.Value).Single());
        }
    }
}
