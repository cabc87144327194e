/*
 * Drives the fraction collection settings page of the instrument method editor: collect mode,
 * movement mode, six rack slots and a rinse option, each bound to a symbol path by the designer
 * half of the class. Initialize has to run before any page event, because it stores the page and
 * method and hooks the page-enter, validation and wizard-finish events that the rest of the class
 * reads through m_Page. Rack slots are checked in order from 1 to 6. Each slot is compared with
 * the slot before it, and a bad slot gets a constraint error and locks every later slot. When a
 * new method is entered with any rack blank, checking is held off until all six slots have a
 * value. Finishing the wizard may add a valve step at the start of the run stage.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Chromeleon.Help;
using Mivotor.DDK.V2.ASX280FC.EditorPlugIn.Properties;
using Mivotor.DDK.V2.FractionCollection.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.ASX280FC.EditorPlugIn
{
    public partial class FractionCollectionGeneralPage : UserControl, IInitPage
    {
        #region Private Members

        /// <summary>
        /// Rack type values are compared with the rack combo boxes' Text, so each must match the
        /// displayed item text exactly.
        /// </summary>
        private const string RackNotUsed = "NotUsed";
        private const string RackBottle = "Bottle";
        private const string Rack10PosWps = "10Pos_WPS";
        private const string Rack21Pos = "21Pos";
        private const string Rack22PosWps = "22Pos_WPS";
        private const string Rack24Pos = "24Pos";
        private const string Rack36PosFoxy = "36Pos_Foxy";
        private const string Rack40Pos = "40Pos";
        private const string Rack40PosWps = "40Pos_WPS";
        private const string Rack54Pos = "54Pos";
        private const string Rack60Pos = "60Pos";
        private const string Rack60PosFoxy = "60Pos_Foxy";
        private const string Rack72PosFoxy = "72Pos_Foxy";
        private const string Rack90Pos = "90Pos";
        private const string Rack96Pos = "96Pos";
        private const string Rack96PosFoxy = "96Pos_Foxy";

        /// <summary>
        /// Collect and movement mode values whose combination Component_PageValidationEvent
        /// rejects.
        /// </summary>
        private const string SawVerticalCollectMode = "SawVertical";
        private const string ContinueMovementMode = "Continue";

        /// <summary>
        /// Tooltip timings in milliseconds; the auto-pop delay is also used as the display time of
        /// the balloon shown on page entry.
        /// </summary>
        private const int ToolTipAutoPopDelayMilliSec = 5000;
        private const int ToolTipInitialDelayMilliSec = 500;
        private const int ToolTipReshowDelayMilliSec = 500;

        /// <summary>
        /// Both stay null until Initialize runs.
        /// </summary>
        private IPage m_Page;
        private IEditMethod m_EditMethod;
        /// <summary>
        /// When false, rack changes skip the compatibility rules and only watch for every slot to
        /// get a value; page entry and CheckForEmptyRacksWhenValidationModeOff switch it.
        /// </summary>
        private bool m_ValidationModeOn;
        private readonly ToolTip m_ToolTip;
        /// <summary>
        /// May be null, in which case the page is always enabled and no mode-change event is
        /// hooked.
        /// </summary>
        private readonly GeneralPage m_FractionCollectionMainPage;

        #endregion Private Members

        public FractionCollectionGeneralPage(GeneralPage fractionCollectionMainPage)
        {
            // Starts on, so rack changes are validated unless page entry turns checking off.
            m_ValidationModeOn = true;

            InitializeComponent();

            // One balloon tooltip with a warning icon is shared by all six rack combo boxes and
            // shows the undefined-rack title.
            m_ToolTip = new ToolTip();
            m_ToolTip.ToolTipTitle = Resources.Rack_undefined_title;
            m_ToolTip.ToolTipIcon = ToolTipIcon.Warning;
            m_ToolTip.IsBalloon = true;
            m_ToolTip.AutoPopDelay = ToolTipAutoPopDelayMilliSec;
            m_ToolTip.InitialDelay = ToolTipInitialDelayMilliSec;
            m_ToolTip.ReshowDelay = ToolTipReshowDelayMilliSec;

            // make sure the tool-tip of the combo-box disappears when the
            // mouse pointer leaves the combobox.
            comboboxRack1.MouseLeave += comboboxRack_MouseLeave;
            comboboxRack2.MouseLeave += comboboxRack_MouseLeave;
            comboboxRack3.MouseLeave += comboboxRack_MouseLeave;
            comboboxRack4.MouseLeave += comboboxRack_MouseLeave;
            comboboxRack5.MouseLeave += comboboxRack_MouseLeave;
            comboboxRack6.MouseLeave += comboboxRack_MouseLeave;

            m_FractionCollectionMainPage = fractionCollectionMainPage;
        }

        #region IInitPage Members

        /// <summary>
        /// Stores the page and method, then subscribes to the page and main-page events. Every
        /// handler below dereferences m_Page, so none of them may run before this.
        /// </summary>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_EditMethod = editMethod;
            m_Page = page;
            (page as IPageHelpSupport).TopicId = (HelpTopicId)1784;

            m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
            m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
            m_Page.Component.WizardFinishEvent += Component_OnWizardFinished;

            if (m_FractionCollectionMainPage != null)
            {
                m_FractionCollectionMainPage.FractionCollectionModeChanged += FractionCollectionMainPage_FractionCollectionModeChanged;
            }
        }

        #endregion IInitPage Members

        #region Rack checking

        /// <summary>
        /// Racks in this group may follow one another in consecutive slots; RacksAreCompatible uses
        /// it for the 21/24/40/60/90-position case.
        /// </summary>
        private static bool RackIsFrom21Pos24Pos40Pos60Pos90PosGroup(string rack)
        {
            return rack == Rack21Pos || rack == Rack24Pos || rack == Rack40Pos || rack == Rack60Pos || rack == Rack90Pos;
        }

        /// <summary>
        /// The group of WPS racks that may follow one another.
        /// </summary>
        private static bool RackIsFrom10PosWps22PosWps40PosWpsGroup(string rack)
        {
            return rack == Rack10PosWps || rack == Rack22PosWps || rack == Rack40PosWps;
        }

        /// <summary>
        /// The 54- and 96-position racks may follow each other.
        /// </summary>
        private static bool RackIsFrom54Pos96PosGroup(string rack)
        {
            return rack == Rack54Pos || rack == Rack96Pos;
        }

        /// <summary>
        /// Tells whether the slot after currentPosition (1-based) may still hold a rack, given the
        /// rack type in the current slot. Each type allows a maximum slot count, and the next slot
        /// opens only while currentPosition is below that count.
        /// </summary>
        private static bool CompatibleRackCanBeSpecifiedInNextPosition(string currentRackType, int currentPosition)
        {
            // A type not listed in the switch, such as a blank text, keeps this value of 2.
            var NumberOfPositionsToCheck = 2;

            switch (currentRackType)
            {
                // racks which do not need any further position
                case RackNotUsed:
                case Rack36PosFoxy:
                case Rack60PosFoxy:
                case Rack72PosFoxy:
                    NumberOfPositionsToCheck = 1;
                    break;

                case Rack96PosFoxy:
                case Rack21Pos:
                case Rack24Pos:
                case Rack40Pos:
                case Rack60Pos:
                case Rack90Pos:
                    NumberOfPositionsToCheck = 2;
                    break;

                case Rack54Pos:
                case Rack96Pos:
                case Rack10PosWps:
                case Rack22PosWps:
                case Rack40PosWps:
                    NumberOfPositionsToCheck = 4;
                    break;

                case RackBottle:
                    NumberOfPositionsToCheck = 6;
                    break;
            }

            // Example: a 54Pos rack has a limit of 4. At slot 3, 3 < 4 is true, so slot 4 opens.
            // At slot 4, 4 < 4 is false, so slot 5 is disabled.
            return currentPosition < NumberOfPositionsToCheck;
        }

        /// <summary>
        /// Checks whether rackB may directly follow rackA. It returns true for any rackA not
        /// handled below. On failure the message comes from resources, except for the 36/60/72 Foxy
        /// racks, where it stays empty.
        /// </summary>
        private static bool RacksAreCompatible(string rackA, string rackB, out string errorMessage)
        {
            var result = true;
            errorMessage = string.Empty;

            switch (rackA)
            {
                case RackNotUsed:
                case Rack36PosFoxy:
                case Rack60PosFoxy:
                case Rack72PosFoxy:
                case Rack96PosFoxy:
                    // NotUsed may be followed by anything except Bottle. A 96Pos Foxy rack may be
                    // followed only by NotUsed or another 96Pos Foxy. The other Foxy racks may be
                    // followed only by NotUsed.
                    if (rackA == RackNotUsed)
                    {
                        if (rackB == RackBottle)
                        {
                            result = false;
                            errorMessage = Resources.Rack_combination_error_bottle;
                        }
                    }
                    else if (rackA == Rack96PosFoxy)
                    {
                        if (rackB != RackNotUsed && rackB != Rack96PosFoxy)
                        {
                            result = false;
                            errorMessage = Resources.Rack_combination_error_96PosFoxy;
                        }
                    }
                    else
                    {
                        if (rackB != RackNotUsed)
                        {
                            result = false;
                        }
                    }
                    break;

                // Each multi-position group accepts NotUsed or any member of its own group as the
                // next rack.
                case Rack54Pos:
                case Rack96Pos:
                    if (rackB != RackNotUsed && !RackIsFrom54Pos96PosGroup(rackB))
                    {
                        result = false;
                        errorMessage = Resources.Rack_combination_error_54Pos_96Pos;
                    }
                    break;

                case Rack21Pos:
                case Rack24Pos:
                case Rack40Pos:
                case Rack60Pos:
                case Rack90Pos:
                    if (rackB != RackNotUsed && !RackIsFrom21Pos24Pos40Pos60Pos90PosGroup(rackB))
                    {
                        result = false;
                        errorMessage = Resources.Rack_combination_error_21Pos_24Pos_40Pos_60Pos_90PosGroup;
                    }
                    break;

                case Rack10PosWps:
                case Rack22PosWps:
                case Rack40PosWps:
                    if (rackB != RackNotUsed && !RackIsFrom10PosWps22PosWps40PosWpsGroup(rackB))
                    {
                        result = false;
                        errorMessage = Resources.Rack_combination_error_10PosWPS_22PosWPS_40PosWPSGroup;
                    }
                    break;

                // A bottle must be followed by another bottle, so once slot n holds Bottle, every
                // later slot has to as well.
                case RackBottle:
                    if (rackB != RackBottle)
                    {
                        result = false;
                        errorMessage = Resources.Rack_combination_error_bottle;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// currentPosition is 1-based, but it is used as a 0-based start index. This disables only
        /// the boxes after it, so position 3 disables slots 4 to 6 and position 6 disables none.
        /// </summary>
        private void DisableComboBoxesAfterCurrentPosition(int currentPosition)
        {
            var comboBoxes = new[] { comboboxRack1, comboboxRack2, comboboxRack3, comboboxRack4, comboboxRack5, comboboxRack6 };

            for (int i = currentPosition; i < comboBoxes.Length; i++)
            {
                comboBoxes[i].Enabled = false;
            }
        }

        /// <summary>
        /// Maps a 1-based slot to its neighbours. Position 1 gives no previous box and position 6
        /// gives no next box. Values outside 1..6 would index past the array, so callers keep to
        /// that range.
        /// </summary>
        private void GetPrevCurrentNextComboBoxes(int currentPosition,
            out PropertyStepComboBox previousComboBox,
            out PropertyStepComboBox currentComboBox,
            out PropertyStepComboBox nextComboBox)
        {
            var comboBoxes = new[] { comboboxRack1, comboboxRack2, comboboxRack3, comboboxRack4, comboboxRack5, comboboxRack6 };

            previousComboBox = currentPosition > 1 ? comboBoxes[currentPosition - 2] : null;
            currentComboBox = comboBoxes[currentPosition - 1];
            nextComboBox = currentPosition < 6 ? comboBoxes[currentPosition] : null;
        }

        /// <summary>
        /// Validates slot currentPosition against the slot before it, adjusts the next slot, then
        /// recurses to currentPosition + 1 while the chain stays valid. The range check ends the
        /// recursion at 7 and also ignores the 0 returned by GetComboBoxIndex for an unknown box.
        /// When changeInvalidNextCombo is false, existing valid choices in the next slot are not
        /// rewritten.
        /// </summary>
        private void CheckComboBoxRack(int currentPosition, bool changeInvalidNextCombo = true)
        {
            if (m_ValidationModeOn && currentPosition >= 1 && currentPosition <= 6)
            {
                PropertyStepComboBox previousComboBox;
                PropertyStepComboBox currentComboBox;
                PropertyStepComboBox nextComboBox;
                ISupportConstraintError currentPSValue;
                bool isInvalidComboBox;
                string forbiddenRackCombinationErrorMessage;

                // Each recursive call opens its own nested scope inside the outer one.
                using (new RedrawSuspend(this))
                {
                    GetPrevCurrentNextComboBoxes(currentPosition, out previousComboBox, out currentComboBox, out nextComboBox);

                    // The symbol value may be null; both error paths check this before use.
                    currentPSValue = currentComboBox.Controller.SymbolValue;
                    isInvalidComboBox = false;
                    forbiddenRackCombinationErrorMessage = string.Empty;

                    // The Bottle case opens the next slot and, if allowed, forces it to Bottle.
                    // Through recursion, that fills every later slot with Bottle.
                    if (currentComboBox.Text == RackBottle)
                    {
                        if (previousComboBox != null && !RacksAreCompatible(previousComboBox.Text, currentComboBox.Text, out forbiddenRackCombinationErrorMessage))
                        {
                            // the previous RackToCheck is incompatible
                            isInvalidComboBox = true;
                        }
                        else if (nextComboBox != null)
                        {
                            nextComboBox.Enabled = true;

                            if (changeInvalidNextCombo)
                            {
                                // Setting NotUsed first ensures the Bottle assignment is a change
                                // of selection, even when the next box already showed Bottle.
                                nextComboBox.Text = RackNotUsed;
                                nextComboBox.Text = RackBottle;
                            }
                        }
                    }
                    else
                    {
                        // Slot 1 may never be NotUsed.
                        if (currentPosition == 1 && currentComboBox.Text == RackNotUsed)
                        {
                            isInvalidComboBox = true;
                            forbiddenRackCombinationErrorMessage = Resources.Rack_combination_error_1st_not_used;
                        }
                        else if (previousComboBox != null && !RacksAreCompatible(previousComboBox.Text, currentComboBox.Text, out forbiddenRackCombinationErrorMessage))
                        {
                            // the previous RackToCheck is incompatible
                            isInvalidComboBox = true;
                        }
                        else if (nextComboBox != null)
                        {
                            // A blank current slot closes the next slot and resets it to NotUsed,
                            // whatever changeInvalidNextCombo says.
                            if (currentComboBox.Text.Equals(""))
                            {
                                nextComboBox.Enabled = false;
                                nextComboBox.Text = RackNotUsed;
                            }
                            else if (CompatibleRackCanBeSpecifiedInNextPosition(currentComboBox.Text, currentPosition))
                            {
                                nextComboBox.Enabled = true;

                                // In this call the next slot's rack is passed as rackA and the
                                // current slot's rack as rackB. A failing pair resets the next
                                // slot to NotUsed.
                                if (changeInvalidNextCombo && !RacksAreCompatible(nextComboBox.Text, currentComboBox.Text, out forbiddenRackCombinationErrorMessage))
                                {
                                    nextComboBox.Text = RackNotUsed;
                                }
                            }
                            else
                            {
                                // The current rack type allows no further slot at this position,
                                // so the next slot is locked and reset.
                                nextComboBox.Enabled = false;
                                nextComboBox.Text = RackNotUsed;
                            }
                        }
                    }

                    if (isInvalidComboBox)
                    {
                        if (currentPSValue != null)
                        {
                            currentPSValue.ConstraintError.SetError(forbiddenRackCombinationErrorMessage);
                        }

                        // Later slots are locked without being checked, and the recursion stops
                        // here.
                        DisableComboBoxesAfterCurrentPosition(currentPosition);
                    }
                    else
                    {
                        if (currentPSValue != null)
                        {
                            currentPSValue.ConstraintError.ResetError();
                        }

                        // Continues down the chain; the next slot's Text may already have been
                        // changed above.
                        CheckComboBoxRack(currentPosition + 1, changeInvalidNextCombo);
                    }
                }
            }
        }

        #endregion Rack checking

        #region GUI events

        /// <summary>
        /// Hides the balloon that page entry may have shown on this box.
        /// </summary>
        private void comboboxRack_MouseLeave(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo != null)
            {
                m_ToolTip.Hide(combo);
            }
        }

        /// <summary>
        /// Runs only in validation-off mode. It clears the changed box's tooltip. Once no slot is
        /// blank, it turns checking back on and validates from slot 1 without rewriting valid
        /// choices.
        /// </summary>
        private void CheckForEmptyRacksWhenValidationModeOff(PropertyStepComboBox currentComboBox)
        {
            m_ToolTip.SetToolTip(currentComboBox, string.Empty);

            var firstEmptyRackComboBox = GetFirstEmptyRackComboBox();
            if (firstEmptyRackComboBox == null)
            {
                // no more combo-box is empty (so, all the racks are defined)
                // turn the validation mode on and check the racks
                m_ValidationModeOn = true;
                CheckComboBoxRack(1, false);
            }
        }

        /// <summary>
        /// Returns the 1-based slot of a rack box, or 0 for any other control.
        /// </summary>
        private int GetComboBoxIndex(PropertyStepComboBox combo)
        {
            var index = 0;
            if (combo == comboboxRack1)
            {
                index = 1;
            }
            else if (combo == comboboxRack2)
            {
                index = 2;
            }
            else if (combo == comboboxRack3)
            {
                index = 3;
            }
            else if (combo == comboboxRack4)
            {
                index = 4;
            }
            else if (combo == comboboxRack5)
            {
                index = 5;
            }
            else if (combo == comboboxRack6)
            {
                index = 6;
            }
            return index;
        }

        /// <summary>
        /// Shared handler for all six rack boxes.
        /// </summary>
        private void comboboxRack_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = sender as PropertyStepComboBox;
            if (combo != null)
            {
                if (!m_ValidationModeOn)
                {
                    CheckForEmptyRacksWhenValidationModeOff(combo);
                    return;
                }

                CheckComboBoxRack(GetComboBoxIndex(combo));
            }
        }

        /// <summary>
        /// Scans slots 1 to 6 in order and returns the first whose Text is null or empty, or null
        /// when every slot is filled.
        /// </summary>
        private PropertyStepComboBox GetFirstEmptyRackComboBox()
        {
            PropertyStepComboBox firstEmptyRackComboBox = null;

            if (string.IsNullOrEmpty(comboboxRack1.Text))
            {
                firstEmptyRackComboBox = comboboxRack1;
            }
            else if (string.IsNullOrEmpty(comboboxRack2.Text))
            {
                firstEmptyRackComboBox = comboboxRack2;
            }
            else if (string.IsNullOrEmpty(comboboxRack3.Text))
            {
                firstEmptyRackComboBox = comboboxRack3;
            }
            else if (string.IsNullOrEmpty(comboboxRack4.Text))
            {
                firstEmptyRackComboBox = comboboxRack4;
            }
            else if (string.IsNullOrEmpty(comboboxRack5.Text))
            {
                firstEmptyRackComboBox = comboboxRack5;
            }
            else if (string.IsNullOrEmpty(comboboxRack6.Text))
            {
                firstEmptyRackComboBox = comboboxRack6;
            }

            return firstEmptyRackComboBox;
        }

        /// <summary>
        /// Enables the box and clears both its constraint error and its tooltip, undoing any lock
        /// or error left by an earlier check.
        /// </summary>
        private void EnableComboBoxAndResetErrorAndToolTip(PropertyStepComboBox comboBox)
        {
            comboBox.Enabled = true;
            var supportConstraint = comboBox.Controller.SymbolValue;
            if (supportConstraint != null)
            {
                supportConstraint.ConstraintError.ResetError();
            }
            m_ToolTip.SetToolTip(comboBox, string.Empty);
        }

        /// <summary>
        /// Only blank boxes get the undefined-rack tooltip, built from two resource lines separated
        /// by a blank line.
        /// </summary>
        private void SetToolTipIfUndefinedRackComboBox(PropertyStepComboBox comboBox)
        {
            if (string.IsNullOrEmpty(comboBox.Text))
            {
                m_ToolTip.SetToolTip(comboBox, string.Format(CultureInfo.CurrentCulture,
                                                                     "{0}\n\n{1}",
                                                                     Resources.Rack_undefined_message1,
                                                                     Resources.Rack_undefined_message2));
            }
        }

        private void SetToolTipForAllUndefinedRackComboBoxes()
        {
            SetToolTipIfUndefinedRackComboBox(comboboxRack1);
            SetToolTipIfUndefinedRackComboBox(comboboxRack2);
            SetToolTipIfUndefinedRackComboBox(comboboxRack3);
            SetToolTipIfUndefinedRackComboBox(comboboxRack4);
            SetToolTipIfUndefinedRackComboBox(comboboxRack5);
            SetToolTipIfUndefinedRackComboBox(comboboxRack6);
        }

        /// <summary>
        /// Only the create-method mode is handled; in other edit modes page entry changes nothing
        /// here.
        /// </summary>
        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            // do when page is entered
            if (m_Page.Component.EditMethod.Mode == EditMode.CreateMethod)
            {
                // validation mode OFF -- means "do not check RACKS compatibility on each
                // RACK's SelectedIndexChanged event !!!"
                //
                // user CAN choose all RACKS which are "not used" BUT IF he chooses ANY RACK,
                // he must choose ALL another compatible RACKS to pass validation
                //
                var firstEmptyRackComboBox = GetFirstEmptyRackComboBox();
                if (firstEmptyRackComboBox != null)
                {
                    // there is at least one RACK which is not selected
                    //
                    // so enable all combo-boxes
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack1);
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack2);
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack3);
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack4);
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack5);
                    EnableComboBoxAndResetErrorAndToolTip(comboboxRack6);

                    SetToolTipForAllUndefinedRackComboBoxes();

                    // Shows the balloon at once on the first blank box, 5 pixels in from its left
                    // edge and 5 pixels above its bottom.
                    m_ToolTip.Show(string.Format(CultureInfo.CurrentCulture,
                                                 "{0}\n\n{1}",
                                                 Resources.Rack_undefined_message1,
                                                 Resources.Rack_undefined_message2),
                                   firstEmptyRackComboBox,
                                   5,
                                   firstEmptyRackComboBox.Height - 5,
                                   ToolTipAutoPopDelayMilliSec);

                    m_ValidationModeOn = false;
                }
                else
                {
                    // there is no RACK which is not selected
                    // so strart validating combo-box selections
                    // -- so turn the validation mode on
                    // and check the racks
                    m_ValidationModeOn = true;
                    CheckComboBoxRack(1, false);
                }
            }
        }

        /// <summary>
        /// Fails the page when the saw-vertical collect mode is combined with the continue movement
        /// mode. The movement mode box is passed along with the failure message.
        /// </summary>
        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            // page validation - fail if validation must fail
            if (comboboxCollectMode.Text == SawVerticalCollectMode && comboboxMovementMode.Text == ContinueMovementMode)
            {
                e.Fail(Resources.Collect_mode_movement_mode_incompatible, comboboxMovementMode);
            }
        }

        private void Component_OnWizardFinished(object sender, EventArgs e)
        {
            // The valve step is added under the page component's own symbol.
            CreateValveCommand(m_Page.Component.Symbol);
        }

        private void FractionCollectionMainPage_FractionCollectionModeChanged(object sender, EventArgs e)
        {
            UpdatePageEnabled(updateScript: true);
        }

        /// <summary>
        /// The page is disabled only when a main page exists and its fraction collection mode is
        /// Off. With updateScript set, the page component's enabled state follows it.
        /// </summary>
        private void UpdatePageEnabled(bool updateScript)
        {
            m_Page.Enabled = m_FractionCollectionMainPage == null || m_FractionCollectionMainPage.FractionCollectionMode != FractionCollectionMode.Off;
            if (updateScript)
            {
                m_Page.Component.Enabled = m_Page.Enabled;
            }
        }
        #endregion GUI events

        #region ValveCommand

        /// <summary>
        /// Does nothing unless a device view session is open and the symbol has a child named Valve
        /// that is a numeric property.
        /// </summary>
        private void CreateValveCommand(ISymbol parentSymbol)
        {
            // Check if DV is open
            if (m_EditMethod.IsDeviceViewSessionOpen)
            {
                // Get the valve symbol
                var vsymbol = parentSymbol.Child("Valve") as INumericProperty;
                if (vsymbol != null)
                {
                    // Creates a step for the valve symbol bound to the value "Drain".
                    var vstep = m_EditMethod.CreateStep(vsymbol, m_Page.Component) as IPropertyStep;
                    vstep.SymbolValue.BindingValue = "Drain";

                    // The step goes into the first time step of the run stage.
                    var runStage = m_EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.Run, true);

                    // The step is inserted at the front of that time step only if no step there
                    // already targets the valve path, so finishing the wizard again does not add a
                    // duplicate.
                    if (FindStepInTimeStep(vsymbol.Path, runStage) == null)
                    {
                        runStage.SymbolSteps.Insert(0, vstep);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first step in the time step whose symbol path equals path. It returns null
        /// for an empty path, a null time step, or no match.
        /// </summary>
        private static ISymbolStep FindStepInTimeStep(string path, ITimeStep stage)
        {
            if (string.IsNullOrEmpty(path) || stage == null)
            {
                return null;
            }

            foreach (var step in stage.SymbolSteps)
            {
                if (step.Symbol.Path == path)
                {
                    return step;
                }
            }

            return null;
        }

        #endregion ValveCommand
    }
}
