/*
 * Runs the sequence wizard modally on the vault's root folder and an instrument whose symbol table
 * comes from inline XML. Timers fill in and finish the wizard, then the test reads the created
 * sequence back in a new cache session. ShowDialog blocks the test, so a Windows Forms timer,
 * ticking on the same thread inside the dialog's message loop, drives the wizard once it is
 * visible. A second timer, started just before Finish, answers the object picker that Finish
 * opens. A failure inside the timer is stored and asserted after the dialog returns, and the
 * wizard is cancelled if still open so that ShowDialog returns.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Xunit;

namespace Mivotor.Chromeleon.VisualComponents.Tests
{
    /// <summary>The sequence wizard as the console starts it on a folder and an instrument (run under xvfb-run).</summary>
    public class SequenceWizardTests
    {
        [Fact]
        public void TheWizardCreatesASequenceOfTheInjectionsItWasGiven()
        {
            using (var vault = new DataVault())   // the administrator logged on
            {
                InstrumentStandIn instrument = InstrumentStandIn.Of("labhost", "LC039");
                var symbols = new XmlDocument();
                symbols.LoadXml("<Symbols><Device Name=\"Pump\"><Property Name=\"Flow\" Value=\"1.5\"/></Device></Symbols>");
                instrument.SymbolTable = XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
                Uri sequenceUrl;
                using (vault.OpenCache())
                using (var wizard = new SequenceWizard(ItemCache.GetItem<IFolder>(vault.Url), instrument))
                {
                    // The user fills the injections page (two vials from position 3, two injections
                    // each, 5 µl, a name template), goes on to the last page, gives a title and
                    // finishes; the picker that asks for the sequence's place gets its name.
                    var pickerTimer = new Timer { Interval = 200 };
                    // Polls for a visible object picker and stops first, so the name is entered
                    // only once. It then sets the picker's private name box and presses its pick
                    // button through reflection.
                    pickerTimer.Tick += (sender, e) =>
                    {
                        ObjectPickerDialog picker = Application.OpenForms.OfType<ObjectPickerDialog>().FirstOrDefault(form => form.Visible);
                        if (picker != null)
                        {
                            pickerTimer.Stop();
                            ((TextBox)Field(picker, "m_Name")).Text = "Run 1";
                            ((Button)Field(picker, "m_PickButton")).PerformClick();
                        }
                    };
                    Exception failure = null;
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (sender, e) =>
                    {
                        // Waits until the dialog is actually shown before touching its controls.
                        if (!wizard.Visible)
                            return;
                        // Stops at once, because pressing Finish opens the modal picker, whose
                        // message loop would otherwise deliver further ticks into this handler.
                        timer.Stop();
                        try
                        {
                            Find(wizard, "m_SampleNameCtrl").Text = "Vial #p-#r";
                            Find(wizard, "m_NumberOfVialsCtrl").Text = "2";
                            Find(wizard, "m_InjectionsPerVialCtrl").Text = "2";
                            Find(wizard, "m_InjectVolumeCtrl").Text = "5";
                            // Only one of the two start position controls is visible, and the text
                            // goes to whichever one is.
                            Control position = Find(wizard, "m_StartPositionCtrl");
                            (position.Visible ? position : Find(wizard, "m_StartPositionCtrlNumeric")).Text = "3";
                            ((Button)Find(wizard, "nextButton")).PerformClick();
                            ((Button)Find(wizard, "nextButton")).PerformClick();
                            Find(wizard, "m_SequenceTitleCtrl").Text = "Made by the wizard";
                            // Started before Finish is pressed, so it is already polling when the
                            // picker appears.
                            pickerTimer.Start();
                            ((Button)Find(wizard, "finishButton")).PerformClick();
                        }
                        catch (Exception ex)
                        {
                            // Kept and asserted once ShowDialog has returned.
                            failure = ex;
                        }
                        if (wizard.Visible)   // no sequence made: the wizard stays open
                            ((Button)Find(wizard, "cancelButton")).PerformClick();
                    };
                    timer.Start();
                    DialogResult result = wizard.ShowDialog();
                    Assert.Null(failure);
                    Assert.Equal(DialogResult.OK, result);
                    timer.Dispose();
                    pickerTimer.Dispose();
                    // SequenceUri is read before the wizard is disposed at the end of the using
                    // block.
                    sequenceUrl = wizard.SequenceUri;
                }

                using (vault.OpenCache())
                {
                    var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                    Assert.Equal("Run 1", sequence.Name);
                    Assert.Equal(vault.Url, sequence.Parent.Url);
                    Assert.Equal("Made by the wizard", sequence.Title);
                    Assert.Equal(instrument.ApplicationUri, sequence.InstrumentUri);
                    IInjection[] injections = sequence.Injections.Cast<IInjection>().ToArray();
                    // Two vials from position 3 with two injections each give four injections at
                    // positions 3, 3, 4 and 4. As the expected list shows, the template "Vial
                    // #p-#r" then yields names such as "Vial 4-2".
                    Assert.Equal(new[] { "Vial 3-1", "Vial 3-2", "Vial 4-1", "Vial 4-2" }, injections.Select(injection => injection.Name));
                    Assert.Equal(new[] { "3", "3", "4", "4" }, injections.Select(injection => (string)injection.Position.Value));
                    Assert.All(injections, injection => Assert.Equal(5.0, Convert.ToDouble(injection.InjectVolume.Value)));
                }
            }
        }

        /// <summary>
        /// Finds the one control of that name anywhere under owner; Single throws if there is none
        /// or more than one.
        /// </summary>
        private static Control Find(Control owner, string name)
        {
            return owner.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Reads a private instance field by reflection; GetField returns null for a wrong name, so
        /// the call then throws.
        /// </summary>
        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
