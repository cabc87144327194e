/*
 * Edits a PeakParameters container with two inputs: a channel, and a choice between the closest
 * peak and the greatest peak by a chosen measure. The constructor fills the fixed measure list,
 * while the channel list waits for OnContextChanged because channel names come from the context.
 * FillControls pushes the container's values into the controls. GetValues only keeps a reference
 * to the container, and the Validated and CheckChanged handlers write the user's choices into it
 * directly. A null Channel stands for the placeholder "selected channel" entry, and a null
 * Selection stands for closest peak.
 */
using Mivotor.Common.ReportFormula.Categories;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
	public partial class PeakSelectionControl : Mivotor.Common.ReportFormula.Editor.BaseParameterEditorControl
	{
		/// <summary>
		/// Key of the placeholder channel entry. It is never stored in the parameters, because the
		/// channel handler turns it into null.
		/// </summary>
		private const string SelectedChannel = "selectedChannel";
		
		/// <summary>
		/// Only the measure list is filled here, since it needs no context. The channel list stays
		/// empty until a context is supplied.
		/// </summary>
		public PeakSelectionControl() : base()
		{
			InitializeComponent();

			// fill comboboxes

			FillGreatestComboBox();
		}

		/// <summary>
		/// Container captured by GetValues and shared with the event handlers. The channel and
		/// radio handlers write nothing while it is null.
		/// </summary>
		private PeakParameters Parameters
		{
			get;
			set;
		}

		/// <summary>
		/// The placeholder is added first so that it sits at index 0, which FillControls selects
		/// for an empty channel. Context channels follow it, each using its name as both text and
		/// key.
		/// </summary>
		private void FillChannelComboBox()
		{
			var selectedChannelItem = new ChannelComboBoxitem(FractionVariableResources.SELECTED_CHANNEL_LIST_ENTRY, SelectedChannel); 
			m_ChannelComboBox.Items.Add(selectedChannelItem);

			var channels = ParameterEditorControlUtilities.GetChannelNames(this.Context);
			foreach (var channel in channels)
			{
				var channelItem = new ChannelComboBoxitem(channel, channel);
				m_ChannelComboBox.Items.Add(channelItem);
			}
		}

		/// <summary>
		/// Width is added first, so it is the index 0 entry that FillControls selects as a fallback
		/// before it searches for the stored measure.
		/// </summary>
		private void FillGreatestComboBox()
		{
			var item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_WIDTH;
			item.Value = PeakParameters.PeakSelection.Width;
			m_GreatestComboBox.Items.Add(item);

			item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_WIDTH5;
			item.Value = PeakParameters.PeakSelection.Width5;
			m_GreatestComboBox.Items.Add(item);

			item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_WIDTH10;
			item.Value = PeakParameters.PeakSelection.Width10;
			m_GreatestComboBox.Items.Add(item);

			item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_WIDTH50;
			item.Value = PeakParameters.PeakSelection.Width50;
			m_GreatestComboBox.Items.Add(item);

			item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_HEIGHT;
			item.Value = PeakParameters.PeakSelection.Height;
			m_GreatestComboBox.Items.Add(item);

			item = new GreatestComboBoxItem();
			item.DisplayValue = FractionVariableResources.PEAKSELECTIONOPTION_AREA;
			item.Value = PeakParameters.PeakSelection.Area;
			m_GreatestComboBox.Items.Add(item);

		}

		/// <summary>
		/// Case-insensitive linear search over the channel entries. Returns null when no entry
		/// matches, so the caller falls back to showing the raw text.
		/// </summary>
		private ChannelComboBoxitem FindChannelItemByValue(string value)
		{
			foreach (var obj in m_ChannelComboBox.Items)
			{
				var item = obj as ChannelComboBoxitem;
				if (item != null)
				{
					if (String.Equals(item.Value, value, StringComparison.InvariantCultureIgnoreCase))
					{
						return item;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Stores the reference instead of copying values out of the controls. Any other container
		/// type gives null, which keeps the channel and radio handlers from writing.
		/// </summary>
		protected override void GetValues(IParameterContainer parameters)
		{
			base.GetValues(parameters);

			this.Parameters = parameters as PeakParameters;
		}

		/// <summary>
		/// Maps the stored values onto the controls. An empty channel selects the placeholder, a
		/// known channel selects its entry, and an unknown one is shown as text. A non-null
		/// Selection checks Greatest and selects the matching measure, while null checks Closest
		/// and disables the measure list.
		/// </summary>
		protected override void FillControls(IParameterContainer parameters)
		{
			base.FillControls(parameters);

			PeakParameters peakParameter = parameters as PeakParameters;
			if (peakParameter != null)
			{
				// channel
				
				if (String.IsNullOrEmpty(peakParameter.Channel))
				{
					// Null or empty both mean the placeholder entry at index 0.
					this.m_ChannelComboBox.SelectedIndex = 0;
				}
				else
				{
					ChannelComboBoxitem foundChannelItem = this.FindChannelItemByValue(peakParameter.Channel);
					if (foundChannelItem != null)
					{
						this.m_ChannelComboBox.SelectedItem = foundChannelItem;
					}
					else
					{
						// should never happen :-)

						m_ChannelComboBox.Text = peakParameter.Channel;
					}
				}
				
				// selection

				// set default, so combobox will at least show something if initial value not found below
				m_GreatestComboBox.SelectedIndex = 0;

				if (peakParameter.Selection != null)
				{
					m_GreatestRadioButton.Checked = true;
					m_GreatestComboBox.Enabled = true;

					foreach (var obj in m_GreatestComboBox.Items)
					{
						var item = obj as GreatestComboBoxItem;
						if (item != null)
						{
							// Compares the enum values. If nothing matches, the index 0 entry
							// chosen above stays selected.
							if (item.Value == peakParameter.Selection.Value)
							{
								m_GreatestComboBox.SelectedItem = obj;
								break;
							}
						}
					}
				}
				else
				{
					m_ClosestRadioButton.Checked = true;
					m_GreatestComboBox.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Refills the channel entries here because GetChannelNames reads from the context, which
		/// is only available at this point.
		/// </summary>
		protected override void OnContextChanged()
		{
			base.OnContextChanged();

			FillChannelComboBox();
		}

		#region Event Handling
		/// <summary>
		/// Pairs localized text with a PeakSelection value. The designer sets DisplayMember to
		/// "DisplayValue", so only the text is shown.
		/// </summary>
		private class GreatestComboBoxItem
		{
			public String DisplayValue { get; set; }
			public PeakParameters.PeakSelection Value { get; set; }
		}

		/// <summary>
		/// Keeps the display text and the key apart, so the placeholder can show localized text
		/// while holding the fixed SelectedChannel key.
		/// </summary>
		private class ChannelComboBoxitem
		{
			public String DisplayValue { get; private set; }
			public String Value { get; private set; }

			public ChannelComboBoxitem(String displayValue, String value)
			{
				this.DisplayValue = displayValue;
				this.Value = value;
			}
		}

		/// <summary>
		/// Writes the channel once the combo box is validated, not on every selection change.
		/// Choosing the placeholder stores null, which FillControls maps back to index 0.
		/// </summary>
		private void OnChannelComboBoxValidated(object sender, System.EventArgs e)
		{
			if (this.Parameters != null)
			{
				ChannelComboBoxitem item = this.m_ChannelComboBox.SelectedItem as ChannelComboBoxitem;
				if (item != null)
				{
					if (String.Equals(item.Value, SelectedChannel, StringComparison.InvariantCultureIgnoreCase))
					{
						this.Parameters.Channel = null;
					}
					else
					{
						this.Parameters.Channel = item.Value;
					}
				}
			}
		}

		private void OnGreatestComboBoxValidated(object sender, System.EventArgs e)
		{
			GreatestComboBoxItem item = this.m_GreatestComboBox.SelectedItem as GreatestComboBoxItem;
			if (item != null)
			{
				this.Parameters.Selection = item.Value;
			}
		}

		/// <summary>
		/// Both radio buttons share this handler. It acts only for the button that became checked,
		/// so the button losing its check writes nothing. Closest clears Selection, and Greatest
		/// copies the measure currently selected in the list.
		/// </summary>
		private void OnPeakRadioButtonCheckChanged(object sender, System.EventArgs e)
		{
			Syncfusion.Windows.Forms.Tools.RadioButtonAdv radio = sender as Syncfusion.Windows.Forms.Tools.RadioButtonAdv;
			if ((radio != null) && (radio.Checked) && (this.Parameters != null))
			{
				if (sender == m_ClosestRadioButton)
				{
					this.Parameters.Selection = null;
					m_GreatestComboBox.Enabled = false;
				}
				else if (sender == m_GreatestRadioButton)
				{
					GreatestComboBoxItem item = m_GreatestComboBox.SelectedItem as GreatestComboBoxItem;
					if (item != null)
					{
						this.Parameters.Selection = item.Value;
					}
					m_GreatestComboBox.Enabled = true;
				}
			}
		}
		#endregion

	}
}
