/*
 * These tests open post-acquisition action controls on a stored action and read the action back
 * through BaseAction. Each check confirms that the values the control was built with come back
 * unchanged when the user does nothing or only tabs through fields. The tests cover a bandwidth of
 * 1000, two re-injection types and fractional factors under a culture that writes decimals with a
 * comma. Thread culture and user mode are set by the tests themselves.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.PostAcquisitionActions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Xunit;

namespace Chromeleon.Tests.CommonControls
{
    /// <summary>014's panels of post-acquisition steps, opened on a stored step and left as the user leaves them.</summary>
    public class ActionControlTests
    {
        [Fact]
        public void AStoredBandwidthOf1000OpensAndStays()
        {
            // The stored bandwidth of 1000 must come back through the control unchanged.
            var stored = new ExtractFrom3DAction(new StringValue(), new StringValue(), 254, 1000, false);
            using (var control = new ExtractFrom3DControl(stored))
                Assert.Equal(1000, ((ExtractFrom3DAction)control.BaseAction).Bandwidth);
        }

        [Fact]
        public void AStoredSingleInjectionOrEntireSequenceReInjectionOpensAndStays()
        {
            // The sample types' list names ask the user database's policies.
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            // Each re-injection type gets its own control, disposed before the next one is built.
            foreach (var type in new[] { IRCReinjectionType.RepeatCurrentInjection, IRCReinjectionType.RepeatCompletedInjections })
                using (var control = new ReInjectActionControl(new ReInjectAction(type, SampleType.Unknown, 1)))
                    Assert.Equal(type, ((ReInjectAction)control.BaseAction).ReinjectionType);
        }

        [Fact]
        public void AFractionalFactorLeftUnchangedKeepsItsValueUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the decimal separator is a comma, so the boxes show "1,5" and "0,25". The
            // original culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var stored = new ArithmeticProcessingAction { FactorA = 1.5, FactorB = 0.25 };
                using (var control = new ArithmeticCombinationActionControl(stored))
                {
                    foreach (string name in new[] { "m_tbFactorA", "m_tbFactorB" })
                    {
                        // The user tabs through the box: its Leave event runs.
                        TextBox box = control.Controls.Find(name, true).OfType<TextBox>().Single();
                        // OnLeave is protected, so reflection raises the Leave handling as tabbing
                        // out of the box would.
                        typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                    }
                    var action = (ArithmeticProcessingAction)control.BaseAction;
                    // Parsing the displayed text back must give the stored values, not values
                    // misread under the comma culture.
                    Assert.Equal(1.5, action.FactorA);
                    Assert.Equal(0.25, action.FactorB);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
