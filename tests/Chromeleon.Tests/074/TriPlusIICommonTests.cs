/*
 * Exercises the shared method, utility and service-proxy code. This covers deep cloning of method
 * data, binary blob and file round trips, audit lines comparing an edited method with its
 * original, resource and enum text lookup, definition tables, configuration text, XML value
 * objects, subnet matching, and WCF proxies aimed at a port where nothing listens. Expected audit
 * texts are either produced under a pinned thread culture or taken from the same enum text helper,
 * so they do not depend on the machine's locale. GetLines is the only shared helper; it runs the
 * audit comparison and returns the collected lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Xunit;

namespace Brimerel.TriPlusII.Common.Tests
{
    public class MethodDataTests
    {
        [Fact]
        public void CloneIsADeepCopy()
        {
            var method = new TriPlusIIMethodData();
            // The original's nested injector value stays 3 after the copy is changed to 5, which
            // only holds if FirstInjectorData was copied rather than shared.
            method.FirstInjectorData.SampleVolume = 3;

            var copy = (TriPlusIIMethodData)method.Clone();
            copy.FirstInjectorData.SampleVolume = 5;

            Assert.Equal(3, method.FirstInjectorData.SampleVolume);
            Assert.Equal(method.SampleDelta, copy.SampleDelta);
            // A different PostWashData instance shows nested objects are new, while the equal
            // SampleDelta shows plain values are carried over.
            Assert.NotSame(method.PostWashData, copy.PostWashData);
        }

        [Fact]
        public void MethodBlobRoundTripsThroughSerializeAndDeserialize()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace, AnalysisTime = 7.5 };
            method.PostWashData.NumberOfCycles = 4;

            // Serialize produces the byte blob stored for a method; Deserialize must rebuild enum,
            // double and nested values from it.
            byte[] blob = MethodUtility.Serialize<TriPlusIIMethodData>(method);
            var back = MethodUtility.Deserialize<TriPlusIIMethodData>(blob);

            Assert.Equal(eWorkingMode.GC_HeadSpace, back.WorkingMode);
            Assert.Equal(7.5, back.AnalysisTime);
            Assert.Equal(4, back.PostWashData.NumberOfCycles);
        }

        [Fact]
        public void DeserializeRejectsBytesThatAreNoMethodBlob()
        {
            // Four arbitrary bytes are not a method blob, so Deserialize must throw rather than
            // return an object; any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => MethodUtility.Deserialize<TriPlusIIMethodData>(new byte[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void HeadspaceAuditListsEachChangeAndFillingCountsTwice()
        {
            // The expected "3.000" uses a period as decimal separator, so the invariant culture is
            // set here and the saved culture is restored in finally so it does not carry over to
            // other tests.
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var original = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
                var edited = (TriPlusIIMethodData)original.Clone();
                edited.AnalysisTime = original.AnalysisTime + 1;
                edited.FirstInjectorData.HSFillingCounts = original.FirstInjectorData.HSFillingCounts + 1;

                var lines = new List<AuditDataInfo>();
                // GetAuditTotLines appends one line per change between edited and original and
                // returns the count. It is 3 here: one line for analysis time and two for the
                // headspace filling counts.
                int count = edited.GetAuditTotLines(original, null, ref lines);

                Assert.Equal(3, count);
                // The analysis time line ends in its unit "(min)" and shows three decimals; the
                // original's 2 raised by one gives old "2.000" and new "3.000".
                Assert.Contains(lines, l => l.Parameter.EndsWith("(min)") && l.NewValue == "3.000" && l.OldValue == "2.000");
                // Comparing a method with itself must produce no lines.
                Assert.Empty(GetLines(original, original));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ChangeFromDoubleToSingleInjectionIsAudited()
        {
            var original = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids, InjectorType = eInjectionType.Double };
            var edited = (TriPlusIIMethodData)original.Clone();
            edited.InjectorType = eInjectionType.Single;

            // Both expected texts come from EnumToStringUtility, so the check follows whatever
            // display text that mapping gives.
            Assert.Contains(GetLines(edited, original), l => l.NewValue == EnumToStringUtility.EnumToString(eInjectionType.Single)
                                                          && l.OldValue == EnumToStringUtility.EnumToString(eInjectionType.Double));
        }

        [Fact]
        public void SwitchToACustomMethodAuditsTheNewNameAsTheNewValue()
        {
            var original = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            var edited = (TriPlusIIMethodData)original.Clone();
            edited.WorkingMode = eWorkingMode.CustomMethod;

            // Switching to a custom method must yield exactly one line, whose new and old values
            // are method names rather than working-mode values.
            AuditDataInfo line = Assert.Single(GetLines(edited, original));
            Assert.Equal(edited.GetMethodName(), line.NewValue);
            Assert.Equal(original.GetMethodName(), line.OldValue);
        }

        [Fact]
        public void MethodSavedOverALongerFileLoadsBackAsSaved()
        {
            // A unique temp name keeps runs apart; finally deletes the file even when an assertion
            // fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tpm");
            try
            {
                var longer = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
                // Appending 200 GUIDs makes the first save far longer than the second, so the
                // final file length shows whether the older content was cut off.
                for (int i = 0; i < 200; i++) longer.MethodDescription += Guid.NewGuid();
                Assert.True(MethodUtility.Save(file, longer));
                var shorter = new TriPlusIIMethodData { WorkingMode = eWorkingMode.ITEX };
                Assert.True(MethodUtility.Save(file, shorter));

                bool loaded = false;
                // Load reports success through the ref flag and returns the method read from the
                // file.
                TriPlusIIMethodData back = MethodUtility.Load<TriPlusIIMethodData>(file, ref loaded);

                Assert.True(loaded);
                Assert.Equal(eWorkingMode.ITEX, back.WorkingMode);
                // The file length must equal the serialized size of the shorter method, so no tail
                // of the longer save remains.
                Assert.Equal(MethodUtility.Serialize<TriPlusIIMethodData>(shorter).Length, new FileInfo(file).Length);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs the audit comparison with a null third argument and returns only the collected
        /// lines, dropping the count.
        /// </summary>
        static List<AuditDataInfo> GetLines(TriPlusIIMethodData edited, TriPlusIIMethodData original)
        {
            var lines = new List<AuditDataInfo>();
            edited.GetAuditTotLines(original, null, ref lines);
            return lines;
        }

        [Fact]
        public void SecondInjectionVialOffsetAppliesOnlyToDoubleProductivity()
        {
            // GetDeltaVial2ndInj returns SampleDelta, here 25, only in Double_Pro confirmation
            // mode and 0 in Confirmation mode.
            var method = new TriPlusIIMethodData { InjectorType = eInjectionType.Double, SampleDelta = 25 };

            method.ConfirmationMode = eConfirmationMode.Double_Pro;
            Assert.Equal(25, method.GetDeltaVial2ndInj());

            method.ConfirmationMode = eConfirmationMode.Confirmation;
            Assert.Equal(0, method.GetDeltaVial2ndInj());
            // GetConfirmationMode is true once the mode is Confirmation.
            Assert.True(method.GetConfirmationMode());
        }
    }

    public class DefinitionsAndUtilitiesTests
    {
        [Fact]
        public void ResourceTextsAreFoundByKeyAndUnknownKeysGiveNull()
        {
            // A known key gives non-empty text, while an unknown key gives null rather than an
            // empty string or an exception.
            Assert.False(string.IsNullOrEmpty(ResourceUtility.GetString("Method_Parameter_AnalysisTime")));
            Assert.Null(ResourceUtility.GetString("No_Such_Key"));
            Assert.NotNull(ResourceUtility.GetImage("InjectionMode_Basic_Image"));
        }

        [Fact]
        public void EnumTextMapsBackToTheSameMember()
        {
            string text = EnumToStringUtility.EnumToString(eWashFrequency.WF_5);

            Assert.False(string.IsNullOrEmpty(text));
            // EnumToString and StringToEnum must be inverse, so display text can be parsed back to
            // the same member.
            Assert.Equal(eWashFrequency.WF_5, EnumToStringUtility.StringToEnum<eWashFrequency>(text));
        }

        [Fact]
        public void SyringeTableGivesNeedleLengthAndFlowRatesById()
        {
            // Syringe types form a definition tree: the table's children are found by ID, then
            // each value by name. GetData returns its third argument when the name is absent,
            // hence -1.0 for "Missing".
            ItemValue table = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Types");
            ItemValue syringe = DataDefinitionUtility.GetItem(table.Children, "10_85");

            Assert.Equal(73.0, DataDefinitionUtility.GetData(syringe.Children, "NeedleLength", 0.0));
            Assert.Equal(100.0, DataDefinitionUtility.GetData(syringe.Children, "MaxDispenseFlowRate", 0.0));
            Assert.Equal(-1.0, DataDefinitionUtility.GetData(syringe.Children, "Missing", -1.0));
        }

        [Fact]
        public void ConfigurationTextHasOneLinePerSetting()
        {
            var configuration = new TriPlusIIConfigurationData { IPAddressString = "127.0.0.1" };

            // GetText gives one line per setting, five in all, and one of them must contain the
            // address text.
            IList<string> text = configuration.GetText();

            Assert.Equal(5, text.Count);
            Assert.Contains(text, l => l.Contains("127.0.0.1"));
        }

        [Fact]
        public void ValueObjectXmlDropsEmptyElements()
        {
            var item = new ItemValue { ID = "A", Data = "" };

            // Serialize omits elements with empty values, so an empty Data writes no "<Data />",
            // while ID still survives deserialization.
            string xml = item.Serialize();
            var back = (ItemValue)ValueObjectBase.Deserialize(typeof(ItemValue), xml);

            Assert.DoesNotContain("<Data />", xml);
            Assert.Equal("A", back.ID);
        }

        [Fact]
        public void MissingSettingsFileGivesDefaults()
        {
            // The random path does not exist, and Load must still return a settings object instead
            // of null or an exception.
            AppEnvironment environment = AppEnvironment.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));

            Assert.NotNull(environment);
        }

        [Fact]
        public void SubnetMatchUsesTheMask()
        {
            var mask = IPAddress.Parse("255.255.255.0");

            // With this mask only the first three octets must match; the second comparison differs
            // in the third octet and so is outside the subnet.
            Assert.True(IPAddress.Parse("10.1.2.3").IsInSameSubnet(IPAddress.Parse("10.1.2.200"), mask));
            Assert.False(IPAddress.Parse("10.1.2.3").IsInSameSubnet(IPAddress.Parse("10.1.3.3"), mask));
        }

        [Fact]
        public void EnumParseRejectsUnknownNames()
        {
            Assert.Equal(eInstrumentMode.Virtual, GenericUtilities.EnumParse<eInstrumentMode>("Virtual"));
            // A string that names no member of the enum throws ArgumentException instead of
            // falling back to a value.
            Assert.Throws<ArgumentException>(() => GenericUtilities.EnumParse<eInstrumentMode>("Syringe"));
        }
    }

    public class ServiceProxyTests
    {
        [Fact]
        public void CallToAMissingServiceKeepsTheDefaultAndReportsACommunicationFailure()
        {
            // Binding to port 0 lets the system pick a free port; stopping the listener at once
            // leaves a port where nothing accepts connections, so every call fails at the
            // transport.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var factory = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>(
                "net.tcp://127.0.0.1:" + port + "/Brimerel.Services.TriPlusII/ITriPlusIIVirtualInstrument", null, TimeSpan.FromSeconds(5), false, false);
            var proxy = new VirtualInstrumentServiceProxy();

            // On a failed call GetStatus returns ServerFailed instead of throwing, and
            // IsCommunicationException then reports true for that factory; a null factory gives
            // false.
            Assert.Equal(VirInstStatus.ServerFailed, proxy.GetStatus(factory));
            Assert.True(proxy.IsCommunicationException(factory));
            Assert.False(proxy.IsCommunicationException(null));
        }

        [Fact]
        public void ValidationThatCannotReachTheServiceDoesNotPass()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var factory = ServiceUtility.CreateChannelFactory<ITriPlusIIVirtualInstrument>(
                "net.tcp://127.0.0.1:" + port + "/Brimerel.Services.TriPlusII/ITriPlusIIVirtualInstrument", null, TimeSpan.FromSeconds(5), false, false);
            var proxy = new VirtualInstrumentServiceProxy();

            // Both validation calls return error text when the service cannot be reached; an empty
            // string would mean the method passed.
            Assert.NotEqual(string.Empty, proxy.ValidateMethodForRun(factory, "Liquid_Injection", new Dictionary<string, DataValue>(), ""));
            Assert.NotEqual(string.Empty, proxy.ValidateMethod(factory, "method", "sequence", 1));
        }
    }
}
