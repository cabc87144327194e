/*
 * Tests the sampler module, wash and general panels, the template list and the syringe and wash
 * station checks of MethodConfigurationUtility. A shared headspace method with one injector, one
 * gas syringe and one agitator serves as input. Panels are filled with SetData, then GetData
 * writes into a fresh or cloned method whose values are changed first, so that matching values
 * prove the panel wrote them.
 */
using System.Linq;
using Brimerel.GCMS.Controls;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using Xunit;

namespace Brimerel.TriPlusII.Controls.Tests
{
    public class MethodPanelTests
    {
        /// <summary>
        /// Each module is added to the instrument objects and then chosen as the method's module.
        /// The method objects hold the same instances, not copies.
        /// </summary>
        static TriPlusIIMethodData HeadspaceMethod()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            method.InstrumentObjects.Injectors.Add(new InjectorModule { ID = "GC Inj1", Address = "pal://system/GC%20Inj1" });
            method.InstrumentObjects.Syringes.Add(new SyringeModule { ID = "HS1", Type = eSyringeType.Gas, Volume = 2500, Length = 65 });
            method.InstrumentObjects.Agitators.Add(new AgitatorModule { ID = "Agitator1" });
            method.MethodObjects.InjectorPortA_Module = method.InstrumentObjects.Injectors[0];
            method.MethodObjects.Syringe_Module = method.InstrumentObjects.Syringes[0];
            method.MethodObjects.Agitator_Module = method.InstrumentObjects.Agitators[0];
            return method;
        }

        [Fact]
        public void HeadspaceModulePanelShowsTheMethodsModulesAndWritesTheChoiceBack()
        {
            var method = HeadspaceMethod();
            var panel = new EditSamplerModuleCtrl();
            panel.SetData(method);
            Assert.False(panel.IsModified(method));

            // The target has no modules chosen, so the ids read back come only from the panel.
            var target = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            panel.GetData(ref target);

            Assert.Equal("GC Inj1", target.MethodObjects.InjectorPortA_Module.ID);
            Assert.Equal("HS1", target.MethodObjects.Syringe_Module.ID);
            Assert.Equal("Agitator1", target.MethodObjects.Agitator_Module.ID);
            // Against a method with no modules, the panel's choices count as changes.
            Assert.True(panel.IsModified(new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace }));
        }

        [Fact]
        public void ASyringeOfAnotherKindThanTheModeIsRefusedWithTheModesMessage()
        {
            var method = HeadspaceMethod();
            string errMsg = "";

            // A liquid syringe is refused in headspace mode, and errMsg gets the headspace syringe
            // message.
            Assert.False(MethodConfigurationUtility.ValidateSyringe(method, new SyringeModule { Type = eSyringeType.Liquid }, ref errMsg));
            Assert.Equal(ResourceUtility.GetString("ConfigurationMatchCtrl_ErrorMessage_SyringType_HS"), errMsg);
            Assert.True(MethodConfigurationUtility.ValidateSyringe(method, new SyringeModule { Type = eSyringeType.Gas }, ref errMsg));
            // A syringe of unknown type passes, like a gas syringe.
            Assert.True(MethodConfigurationUtility.ValidateSyringe(method, new SyringeModule { Type = eSyringeType.Unknown }, ref errMsg));
        }

        [Fact]
        public void AWashStationOfAnotherTypeThanTheMethodsIsRefused()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids };
            var combo = new ColoredComboBox();
            // The combo is set up from two empty wash stations and a list with one large volume
            // station named "Wash1".
            MethodConfigurationUtility.SetupCombobox(ref combo, new WashStationModule(), new WashStationModule(),
                new Module[] { new WashStationModule { ID = "Wash1", Type = eModuleWashStationType.Large_Volume } });
            // Index 1 is chosen.
            combo.SelectedIndex = 1;
            eWashStationType type = eWashStationType.Standard;
            string errMsg = "";

            // The Standard type does not match the chosen large volume station, so the check fails
            // and its message names the wash passed in, "Pre-wash".
            Assert.False(MethodConfigurationUtility.ValidateWashStation(method, ref combo, ref type, "Pre-wash", false, ref errMsg));
            Assert.Contains("Pre-wash", errMsg);

            type = eWashStationType.Large_Volume;
            // With the type set to Large_Volume the same selection passes.
            Assert.True(MethodConfigurationUtility.ValidateWashStation(method, ref combo, ref type, "Pre-wash", false, ref errMsg));
        }

        [Fact]
        public void WashesPanelKeepsTheStationAndUsesOnlySolventAWithOneSolvent()
        {
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids, NumberOfSolvents = eSolventNumber.Single };
            method.PreWashData.WashStation = eWashStationType.Large_Volume;
            method.PreWashData.InjectionSolventB = eSolventSeqNumber.B;
            var panel = new WashesCtrl();
            panel.SetData(method);

            // SetData itself changes the method passed in: with one solvent, solvent B is reset to
            // None.
            Assert.Equal(eSolventSeqNumber.None, method.PreWashData.InjectionSolventB);
            var target = (TriPlusIIMethodData)method.Clone();
            // Standard differs from the stored Large_Volume, so the result shows that the panel
            // wrote the station.
            target.PreWashData.WashStation = eWashStationType.Standard;
            panel.GetData(ref target);
            Assert.Equal(eWashStationType.Large_Volume, target.PreWashData.WashStation);
            Assert.Equal(eSolventNumber.Single, target.NumberOfSolvents);
        }

        [Fact]
        public void DoubleProIncubationRefusesATimeBetweenInjectionsLongerThanTheIncubation()
        {
            var method = HeadspaceMethod();
            // An incubation time of 1 with 120 between injections breaks the Double_Pro rule that
            // this time may not be longer than the incubation.
            method.IncubationMode = eIncubationMode.Double_Pro;
            method.IncubationTime = 1;
            method.TimeBetweenInjections = 120;
            var panel = new HSMethodGeneralCtrl();
            panel.SetData(method);
            var target = (TriPlusIIMethodData)method.Clone();
            // Constant is set on the target, so getting Double_Pro back shows that the panel wrote
            // the mode.
            target.IncubationMode = eIncubationMode.Constant;
            panel.GetData(ref target);
            string errMsg = "";

            Assert.Equal(eIncubationMode.Double_Pro, target.IncubationMode);
            // The rule is checked by ValidateData, not by GetData, which writes the values without
            // refusing them.
            Assert.False(panel.ValidateData(false, ref errMsg));
            Assert.Equal(ResourceUtility.GetString("HSMethodGeneralCtrl_ErrorMessage_TimeBetweenInjections_IncubationTime"), errMsg);
        }

        [Fact]
        public void StandardTemplateListDependsOnTheSamplerType()
        {
            // The list shows standard templates only.
            var list = new TemplateCtrl { IsStandardTemplateOnly = true };
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.Unknown };
            method.Configuration.TriPlusType = eTriPlusType.RSH;
            list.SetData(method);
            // The RSH sampler type offers five standard templates.
            Assert.Equal(5, list.ListTemplate.Items.Count);

            method.Configuration.TriPlusType = eTriPlusType.TriPlus100;
            // Filling the same list again replaces its items: the TriPlus100 type offers one
            // template, whose second column reads as the General_Liquid resource text.
            list.SetData(method);
            Assert.Equal(ResourceUtility.GetString("General_Liquid"), list.ListTemplate.Items.Cast<System.Windows.Forms.ListViewItem>().Single().SubItems[1].Text);
        }
    }
}
