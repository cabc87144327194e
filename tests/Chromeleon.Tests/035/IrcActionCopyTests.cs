/*
 * Checks that cloning suitability-test recalculation actions copies their entry collections
 * deeply. Edits and additions on a clone never reach the original's filter entries, column sizes
 * or injection property values. It also checks that updating an action list from a list whose
 * action has a different type takes over a copy of that action, not the other list's instance.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// Copies of the recalculation actions of a suitability test (the action editors edit a copy,
    /// a copied method copies its actions): a change to the copy leaves the original as it was.
    /// </summary>
    public class IrcActionCopyTests
    {
        [Fact]
        public void AClonedActionKeepsItsOwnEntries()
        {
            var action = new ExtractMSChannelAction(
                new FilterPropertiesInfoCollection { new FilterPropertiesInfoEntry { Trace = "TIC", ChannelName = "MS_1" } },
                new List<int> { 100 });
            // Clone must copy the entries themselves, not just the list, or renaming the copy's
            // first entry would rename the original's too.
            var copy = (ExtractMSChannelAction)action.Clone();
            copy.FilterProperties[0].ChannelName = "Renamed";
            copy.FilterProperties.Add(new FilterPropertiesInfoEntry { Trace = "TIC", ChannelName = "MS_2" });
            copy.ColumnSizes.Add(50);

            Assert.Equal("MS_1", action.FilterProperties.Single().ChannelName);
            Assert.Equal(new[] { 100 }, action.ColumnSizes);

            var dilution = new AutoDilutionAction(new InjectionPropertiesInfoCollection
                {
                    new InjectionPropertiesInfoEntry(InjectionPropertiesInfoEntry.RecordType.StandardProperty, "DilutionFactor",
                        new StringValue(new TypeString(255)) { Value = "2" }),
                }, 1, true, AutoDilutionAction.DilutionTechnique.VialToVial);
            var dilutionCopy = (AutoDilutionAction)dilution.Clone();
            // The string value inside the entry is changed, so the clone must hold its own value
            // object as well as its own entry.
            dilutionCopy.InjectionProperties[0].FieldStringValue.Value = "4";
            dilutionCopy.InjectionProperties.Add(new InjectionPropertiesInfoEntry());

            Assert.Equal("2", dilution.InjectionProperties.Single().FieldStringValue.Value);
        }

        [Fact]
        public void AnActionOfAnotherTypeIsTakenOverAsACopy()
        {
            var list = new IRCActionList { new PauseAction() };
            var other = new IRCActionList { new ExtractMSChannelAction() };

            // The list's PauseAction differs in type from the other list's ExtractMSChannelAction,
            // so the list ends with one action of the other's type.
            list.Update(other);

            var taken = Assert.IsType<ExtractMSChannelAction>(list.Single());
            taken.FilterProperties.Add(new FilterPropertiesInfoEntry { Trace = "TIC", ChannelName = "MS_1" });
            Assert.Empty(((ExtractMSChannelAction)other.Single()).FilterProperties);
        }
    }
}
