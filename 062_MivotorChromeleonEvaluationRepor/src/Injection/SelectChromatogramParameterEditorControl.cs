/*
 * Edits SelectChromatogramParameters. A channel is chosen from the context's channel names plus
 * two special entries: a default entry keyed by the empty string and an MS quantitation entry. A
 * component is chosen only when the MS quantitation channel is used. The component list holds the
 * processing method's components that have a quantification mass trace, and a non-empty list
 * forces the MS quantitation entry to appear. When that entry is absent, the component row is
 * hidden by shrinking the control. FillControls sets the controls and GetValues reads them back,
 * turning the MS quantitation display name into the "MS_Quantitation" key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

using global::System.Linq;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Injection
{
	internal partial class SelectChromatogramParameterEditorControl : BaseParameterEditorControl
	{
		/// <summary>
		/// Height that ends at the component separator, used while the component row is hidden.
		/// </summary>
		private readonly int m_ChannelOnlyHeight;
		private readonly int m_FullHeight;
		private bool m_HasMsQuantitationChannel;

		public SelectChromatogramParameterEditorControl()
			: base()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// Add any initialization after the InitializeComponent() call

			m_ChannelOnlyHeight = m_ComponentSeparatorLine.Top;
			// Both heights are read after InitializeComponent, so they come from the designer
			// layout. This must happen before any visibility change alters Height.
			m_FullHeight = Height;

			// Both combo boxes report only changes the user commits to the same handler.
			m_ChannelComboBox.ValueChangeCommitted += OnParameterChanged;
			m_ComponentComboBox.SelectionChangeCommitted += OnParameterChanged;
		}

		protected override void OnContextChanged()
		{
			// Insert calls to populate comboboxes, that use the context, here.

			// The context changes after this constructor is called. This is to ensure that
			// calls to the database can be made when the context has been supplied.

			PopulateComponentComboBox();
			// Components are filled first because their count decides whether the MS quantitation
			// entry is forced.
			PopulateChannelComboBox(m_ComponentComboBox.Items.Count > 0);
		}

		private void PopulateComponentComboBox()
		{
			// Rebuilt on every context change. The case-insensitive set drops repeated names, so
			// "Caffeine" and "caffeine" give one entry with the first spelling kept.
			m_ComponentComboBox.Items.Clear();

			IProcessingMethod method = ParameterEditorControlUtilities.TryGetProcessingMethod(Context);
			HashSet<string> addedComponents = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
			if (method != null)
			{
				foreach (IComponent component in method.Components)
				{
					if (ComponentTraces.HasQuantificationMassTraceSpecified(component))
					{
						string name = component.Name.Value;
						if (addedComponents.Add(name))
						{
							m_ComponentComboBox.Items.Add(name);
						}
					}
				}
			}
			SelectFirstItemIfPossible(m_ComponentComboBox);
		}

		/// <summary>
		/// An empty combo box is left with no selection.
		/// </summary>
		private static void SelectFirstItemIfPossible(Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBox)
		{
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedIndex = 0;
			}
		}

		private void PopulateChannelComboBox(bool forceAddMsQuantitation)
		{
			string[] allChannels = ParameterEditorControlUtilities.GetChannelNames(this.Context).ToArray();
			List<SpecialCaseComboBox.SpecialCase> specialCases = new List<SpecialCaseComboBox.SpecialCase>();
			specialCases.Add(new SpecialCaseComboBox.SpecialCase(
				InjectionVariableResources.SELECT_CHROMATOGRAM_DEFAULT_CHANNEL, string.Empty));

			// The MS quantitation entry is added if the caller forces it or any context channel
			// name passes IsMsQuantitationChannelName.
			var containsMsQuantitationChannel = forceAddMsQuantitation || allChannels.Any(SelectChromatogramParameters.IsMsQuantitationChannelName);
			if (containsMsQuantitationChannel)
			{
				specialCases.Add(new SpecialCaseComboBox.SpecialCase(
					Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName, "MS_Quantitation"));
			}
			// Remembered so FillControls can rebuild the list when stored parameters name the MS
			// quantitation channel but the context did not offer it.
			this.m_HasMsQuantitationChannel = containsMsQuantitationChannel;

			// Names that pass IsMsQuantitationChannelName are left out of the plain list, so only
			// the special entry represents them.
			m_ChannelComboBox.Populate(specialCases, allChannels.Where(n => !SelectChromatogramParameters.IsMsQuantitationChannelName(n)));
			SetMSComponentSelectionVisibility(this.m_HasMsQuantitationChannel);
		}

		/// <summary>
		/// The cast throws for any other container type. The component is set before the channel,
		/// and a stored component missing from the list is still shown as text.
		/// </summary>
		protected override void FillControls(IParameterContainer iParameters)
		{
			SelectChromatogramParameters parameters = (SelectChromatogramParameters)iParameters;
			if (parameters.IsMsQuantitationChannel)
			{
				if (!this.m_HasMsQuantitationChannel)
				{
					PopulateChannelComboBox(true);
				}
				if (String.IsNullOrEmpty(parameters.Component))
				{
					SelectFirstItemIfPossible(m_ComponentComboBox);
				}
				else
				{
					m_ComponentComboBox.Text = parameters.Component;
				}

				m_ComponentComboBox.Enabled = true;
			}
			else
			{
				m_ComponentComboBox.Enabled = false;
			}

			m_ChannelComboBox.TextValue = parameters.Channel;
		}

		protected override void GetValues(IParameterContainer iParameters)
		{
			SelectChromatogramParameters parameters = (SelectChromatogramParameters)iParameters;
			parameters.Channel = m_ChannelComboBox.TextValue;
			
			// The localized display name, compared ignoring case, is replaced by the key that
			// IsMsQuantitationChannelName recognizes.
			if (string.Equals(parameters.Channel, Mivotor.Chromeleon.Data.ProcessingMethod.MsQuanChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
			{
				parameters.Channel = "MS_Quantitation";
			}

			// The component is kept only for the MS quantitation channel and is otherwise stored
			// as an empty string.
			parameters.Component = SelectChromatogramParameters.IsMsQuantitationChannelName(parameters.Channel) ?
				m_ComponentComboBox.Text : string.Empty;
		}

		/// <summary>
		/// Switches between the two heights captured in the constructor, so the hidden row takes no
		/// space.
		/// </summary>
		private void SetMSComponentSelectionVisibility(bool visible)
		{
			m_ComponentComboBox.Visible = visible;
			m_ComponentSeparatorLine.Visible = visible;
			Height = visible ? m_FullHeight : m_ChannelOnlyHeight;
		}
	}
}
