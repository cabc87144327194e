/*
 * Checks values of a processing method as editors handle them. Subscriptions changed between
 * BeginEdit and EndEdit stay in force after the edit. A retention time standard entry does not
 * resolve its absolute time from itself. A reinjection action without a source shows empty text.
 * Library references that compare equal also hash equally, so a HashSet keeps only one of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// Values of a processing method as the editors use them: change handlers of a value in edit,
    /// the shown name of a reinjection action, and equal screening library references.
    /// </summary>
    [Collection(AssaySequence.Collection)]
    public class ProcessingMethodValuesTests
    {
        [Fact]
        public void HandlersAddedOrRemovedDuringAnEditStayWithTheValue()
        {
            var integration = new Integration();
            var removed = new List<string>();
            var added = new List<string>();
            PropertyChangedEventHandler removedHandler = (sender, e) => removed.Add(e.PropertyName);
            PropertyChangedEventHandler addedHandler = (sender, e) => added.Add(e.PropertyName);
            integration.PropertyChanged += removedHandler;

            integration.BeginEdit();
            integration.PropertyChanged -= removedHandler;
            integration.PropertyChanged += addedHandler;
            // After EndEdit both the removal and the addition hold: the Type change reaches only
            // addedHandler, with Integration.PropertyType as the property name.
            integration.EndEdit();
            integration.Type = IntegrationType.Height;

            Assert.Empty(removed);
            Assert.Contains(Integration.PropertyType, added);
        }

        [Fact]
        public void APreviousEntryDoesNotTakeItsRetentionTimeFromItself()
        {
            var assay = new AssaySequence("SU");
            // A new GUID as name keeps the entry distinct from any other entry in the table.
            var entry = assay.Method.Components.CreateComponent(Guid.NewGuid().ToString());
            entry.Retention.Interpretation = RetentionInterpretation.RetentionTimeStandard;
            entry.Retention.Time.Value = 2.0;

            // No other entry of the table has that time.
            Assert.Null(entry.Retention.AbsoluteRetentionTime);
        }

        [Fact]
        public void AReinjectionWithoutSourceInjectionIsShownWithAnEmptyName()
        {
            var action = new InsertInjectionAction(null, 1);

            Assert.Equal(string.Empty, action.SourceInjectionShortName);
            // The first display property shows the same empty text as the source name.
            Assert.Equal(string.Empty, action.DisplayProperties[0].ToString());
        }

        [Fact]
        public void EqualLibraryReferencesHaveEqualHashCodes()
        {
            var a = new ScreeningLibraryReference(new Uri("libs/A.db", UriKind.Relative), true);
            // The two references differ in folder, case of the name and extension, yet the
            // assertions require them to be equal.
            var b = new ScreeningLibraryReference(new Uri("other/a.xml", UriKind.Relative), true);

            Assert.Equal(a, b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.Single(new HashSet<ScreeningLibraryReference> { a, b });
        }
    }
}
