/*
 * Builds the wizard page for choosing a sequence's instrument method, processing method, preferred
 * report, data presentation layout and preferred channel, and copies each choice into the shared
 * sequence wizard context. Each method field is a read-only text box: its Text holds the display
 * string and its Tag holds the Uri that every lookup uses, so the browse, clear and template
 * handlers always set both. Validating checks through ItemCache that the item behind the Tag
 * exists; Validated then loads that item and stores it in the context. ApplyChannelList rebuilds
 * the channel drop-down whenever the instrument method or the device channels change. Initialize
 * must run before any handler fires, because every handler reads m_Context.
 */
namespace Mivotor.Chromeleon.VisualComponents
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;

	using Syncfusion.Windows.Forms.Tools;

	using Mivotor.Chromeleon.Common;
	using Mivotor.Chromeleon.Common.Symbols.Helper;
	using Mivotor.Chromeleon.Common.Symbols.Interfaces;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Common;
	using Mivotor.Chromeleon.Help;
	using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
	using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;

	/// <summary>
	/// Provides a wizard control for the method setup
	/// </summary>
	public class MethodConfiguration : WizardControlBase, ISequenceWizardControl
	{
		// ----- member variables -----
		private readonly IList<string> m_InstrumentChannelList = new List<string>();
		/// <summary>
		/// Set only by Initialize; the event handlers, validators and ApplyChannelList all
		/// dereference it without a null check.
		/// </summary>
		private ISequenceWizardContext m_Context;
		/// <summary>
		/// Owns the context menu, error provider and tooltip, and is disposed in Dispose.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Text is the display form of the location and Tag the Uri used for lookups; a non-empty
		/// Text with a null Tag fails validation.
		/// </summary>
		private TextBox m_ProcessingMethodCtrl;
		private TextBox m_InstrumentMethodCtrl;
		private Label label15;
		private Label label14;
		private Label label10;
		private TextBox m_PreferredPresentationLayoutCtrl;
		/// <summary>
		/// Drop-down list whose items are replaced by ApplyChannelList, so its Text can only become
		/// one of those names or empty.
		/// </summary>
		private ComboBoxAdv m_PreferredChannelCtrl;
		private TextBox m_PreferredReportCtrl;
		private Label label17;
		private Label label16;
		/// <summary>
		/// Shows the per-field "not available" or "empty" message set by ValidateMethodUriControl;
		/// clearing or picking an item resets it.
		/// </summary>
		private ErrorProvider m_ErrorProvider;
		private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;
		private ContextMenuStripEx contextMenuStripEx1;
		private ToolStripMenuItem m_ClearToolStripMenuItem;
		private Mivotor.Common.Controls.SplitButton m_PresentationLayoutBrowse;
		private Mivotor.Common.Controls.SplitButton m_ReportBrowse;
		private Mivotor.Common.Controls.SplitButton m_InstMethodBrowse;
		private Mivotor.Common.Controls.SplitButton m_ProcMethodBrowse;
		private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
		private Mivotor.Common.Controls.CustomToolTip m_ToolTip;
		private Mivotor.Common.Controls.SeparatorLine separatorLine2;
		private Mivotor.Common.Controls.SeparatorLine separatorLine1;
		/// <summary>
		/// Enabled only while the matching report or layout field has a value; its Checked state is
		/// copied into the context on Validated.
		/// </summary>
		private CheckBoxAdv m_PreferredReportLinkCtrl;
		private CheckBoxAdv m_PreferredPresentationLayoutLinkCtrl;

		/// ----------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the MethodConfiguration class.
		/// </summary>
		public MethodConfiguration()
		{
			// Builds and wires the controls only; the context is attached later through
			// ISequenceWizardControl.Initialize.
			this.InitializeComponent();
		}

		// ----- IWizardControl implementation -----
		/// ----------------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Fired when the size of the form was changed due to a change in the scaling.
		/// </summary>
		/// <param name="factor">Specifies the height and width scaling factor.</param>
		/// <param name="specified">Specifies the bounds of the control to use when defining a control's scale.</param>
		/// <since>5.7.0</since>
		/// ----------------------------------------------------------------------------------------------------------------------
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			// Scale AutoScrollMinSize
			this.AutoScrollMinSize = new Size(
				(int)(this.AutoScrollMinSize.Width  * factor.Width),
				(int)(this.AutoScrollMinSize.Height * factor.Height));
			// AutoScrollMinSize is scaled by hand before the base call; for example, 400x300 at
			// factor 1.5x1.25 becomes 600x375, and fractions are truncated by the int cast.
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Gets the localized title
		/// </summary>
		public override string Title
		{
			get { return Mivotor.Chromeleon.VisualComponents.Properties.Resources.MethodConfigurationTitle; }
		}

		/// <summary>
		/// Gets the localized description. Should be a few sentences long.
		/// </summary>
		public override string Description
		{
			get { return Mivotor.Chromeleon.VisualComponents.Properties.Resources.MethodConfigurationDescription; }
		}

		/// <summary>
		/// Initializes the wizard control.
		/// </summary>
		/// <param name="context">The context.</param>
		void ISequenceWizardControl.Initialize(ISequenceWizardContext context)
		{
			// The context is stored before subscribing, because the handlers read it as soon as
			// the events are raised.
			this.m_Context = context;
			// This handler receives BeforeNext for every page and checks for itself whether this
			// page is the one being left.
			this.m_Context.WizardControl.BeforeNext += this.OnWizardControlBeforeNext;
			// Device changes refresh the fallback channel list that is used when no instrument
			// method supplies channels.
			this.m_Context.InjectDeviceChanged += this.OnContextInjectDeviceChanged;
			// Loading a template fills the fields from its stored locations.
			this.m_Context.ConfigurationTemplateChanged += this.OnContextConfigurationTemplateChanged;
		}

		/// <summary>
		/// Gets the help id for this control.
		/// </summary>
		HelpTopicId ISequenceWizardControl.HelpId
		{
			get { return HelpTopicId.BatchDialog2; }
		}

		// ----- event handler -----
		private void OnContextMenuStripOpening(object sender, CancelEventArgs e)
		{
			// One context menu is shared by all four browse buttons, so SourceControl tells which
			// field the Clear item acts on.
			var contextMenuStripEx = sender as ContextMenuStripEx;
			if (contextMenuStripEx != null)
			{
				// Enabled by default, then disabled only when the field behind the source button
				// is already empty.
				this.m_ClearToolStripMenuItem.Enabled = true;

				if (contextMenuStripEx.SourceControl == this.m_InstMethodBrowse)
				{
					if (string.IsNullOrEmpty(this.m_InstrumentMethodCtrl.Text))
					{
						this.m_ClearToolStripMenuItem.Enabled = false;
					}
				}
				else if (contextMenuStripEx.SourceControl == this.m_ProcMethodBrowse)
				{
					if (string.IsNullOrEmpty(this.m_ProcessingMethodCtrl.Text))
					{
						this.m_ClearToolStripMenuItem.Enabled = false;
					}
				}
				else if (contextMenuStripEx.SourceControl == this.m_ReportBrowse)
				{
					if (string.IsNullOrEmpty(this.m_PreferredReportCtrl.Text))
					{
						this.m_ClearToolStripMenuItem.Enabled = false;
					}
				}
				else if (contextMenuStripEx.SourceControl == this.m_PresentationLayoutBrowse)
				{
					if (string.IsNullOrEmpty(this.m_PreferredPresentationLayoutCtrl.Text))
					{
						this.m_ClearToolStripMenuItem.Enabled = false;
					}
				}
			}
		}

		private void OnToolStripMenuItemClearClick(object sender, EventArgs e)
		{
			// The clicked item's parent strip is the shared menu, and its SourceControl identifies
			// the browse button that opened it.
			var item = sender as ToolStripMenuItem;
			if (item != null)
			{
				var contextMenuStripEx = item.GetCurrentParent() as ContextMenuStripEx;

				if (contextMenuStripEx != null)
				{
					if (contextMenuStripEx.SourceControl == this.m_InstMethodBrowse)
					{
						// Error, text and Tag are cleared together, so the next validation sees an
						// empty field, which every validator here accepts.
						this.m_ErrorProvider.SetError(this.m_InstrumentMethodCtrl, string.Empty);
						this.m_InstrumentMethodCtrl.Text = string.Empty;
						this.m_InstrumentMethodCtrl.Tag = null;

						// With no instrument method left, the channel list falls back to the
						// device channels.
						this.ApplyChannelList();
					}
					else if (contextMenuStripEx.SourceControl == this.m_ProcMethodBrowse)
					{
						this.m_ErrorProvider.SetError(this.m_ProcessingMethodCtrl, string.Empty);
						this.m_ProcessingMethodCtrl.Text = string.Empty;
						this.m_ProcessingMethodCtrl.Tag = null;
					}
					else if (contextMenuStripEx.SourceControl == this.m_ReportBrowse)
					{
						this.m_ErrorProvider.SetError(this.m_PreferredReportCtrl, string.Empty);
						this.m_PreferredReportCtrl.Text = string.Empty;
						this.m_PreferredReportCtrl.Tag = null;
						// The link option is meaningless without a report, so it is disabled along
						// with the cleared field.
						this.m_PreferredReportLinkCtrl.Enabled = false;
					}
					else if (contextMenuStripEx.SourceControl == this.m_PresentationLayoutBrowse)
					{
						this.m_ErrorProvider.SetError(this.m_PreferredPresentationLayoutCtrl, string.Empty);
						this.m_PreferredPresentationLayoutCtrl.Text = string.Empty;
						this.m_PreferredPresentationLayoutCtrl.Tag = null;
						this.m_PreferredPresentationLayoutLinkCtrl.Enabled = false;
					}
				}
			}
		}

		private void OnContextInjectDeviceChanged(object sender, EventArgs e)
		{
			// Rebuilt from scratch; with no symbol table snapshot the list stays empty, and a
			// later ApplyChannelList fallback then leaves the combo empty.
			this.m_InstrumentChannelList.Clear();

			if (this.m_Context.SymbolTableSnapshot != null)
			{
				foreach (var device in DeviceHelper.GetAllChannels(this.m_Context.SymbolTableSnapshot))
				{
					this.m_InstrumentChannelList.Add(device.Name);
				}
			}

			// Rebuilds the combo at once in case it currently shows device channels.
			this.ApplyChannelList();
		}

		private void OnContextConfigurationTemplateChanged(object sender, EventArgs e)
		{
			// Only non-empty template values overwrite a field; a field the template leaves empty
			// keeps its current value.
			if (this.m_Context.ConfigurationTemplate != null)
			{
				try
				{
					if (!string.IsNullOrEmpty(this.m_Context.ConfigurationTemplate.InstrumentMethod))
					{
						// The template holds the escaped location: the box shows the unescaped
						// text (for example "%20" shown as a space), while the Tag is built from
						// the raw string.
						this.m_InstrumentMethodCtrl.Text = Uri.UnescapeDataString(this.m_Context.ConfigurationTemplate.InstrumentMethod);

						if (this.m_InstrumentMethodCtrl.Text.Length > 0)
						{
							// The Uri constructor throws for a relative or malformed string; the
							// shared try then skips every later field and only logs the failure.
							this.m_InstrumentMethodCtrl.Tag = new Uri(this.m_Context.ConfigurationTemplate.InstrumentMethod);
							this.m_ToolTip.SetToolTip(this.m_InstrumentMethodCtrl, this.m_InstrumentMethodCtrl.Text);
							// The channel items are rebuilt here, before the template's preferred
							// channel is matched against them further down.
							this.ApplyChannelList();
						}
					}

					if (!string.IsNullOrEmpty(this.m_Context.ConfigurationTemplate.ProcessingMethod))
					{
						this.m_ProcessingMethodCtrl.Text = Uri.UnescapeDataString(this.m_Context.ConfigurationTemplate.ProcessingMethod);

						if (this.m_ProcessingMethodCtrl.Text.Length > 0)
						{
							this.m_ProcessingMethodCtrl.Tag = new Uri(this.m_Context.ConfigurationTemplate.ProcessingMethod);
							this.m_ToolTip.SetToolTip(this.m_ProcessingMethodCtrl, this.m_ProcessingMethodCtrl.Text);
						}
					}

					if (!string.IsNullOrEmpty(this.m_Context.ConfigurationTemplate.PreferredReport))
					{
						this.m_PreferredReportCtrl.Text = Uri.UnescapeDataString(this.m_Context.ConfigurationTemplate.PreferredReport);

						if (this.m_PreferredReportCtrl.Text.Length > 0)
						{
							this.m_PreferredReportCtrl.Tag = new Uri(this.m_Context.ConfigurationTemplate.PreferredReport);
							this.m_ToolTip.SetToolTip(this.m_PreferredReportCtrl, this.m_PreferredReportCtrl.Text);
							this.m_PreferredReportLinkCtrl.Enabled = true;
						}
						else
						{
							this.m_PreferredReportLinkCtrl.Enabled = false;
						}
					}

					if (!string.IsNullOrEmpty(this.m_Context.ConfigurationTemplate.PresentationLayout))
					{
						this.m_PreferredPresentationLayoutCtrl.Text = Uri.UnescapeDataString(this.m_Context.ConfigurationTemplate.PresentationLayout);

						if (this.m_PreferredPresentationLayoutCtrl.Text.Length > 0)
						{
							this.m_PreferredPresentationLayoutCtrl.Tag = new Uri(this.m_Context.ConfigurationTemplate.PresentationLayout);
							this.m_ToolTip.SetToolTip(this.m_PreferredPresentationLayoutCtrl, this.m_PreferredPresentationLayoutCtrl.Text);
							this.m_PreferredPresentationLayoutLinkCtrl.Enabled = true;
						}
						else
						{
							this.m_PreferredPresentationLayoutLinkCtrl.Enabled = false;
						}
					}

					// The template channel is applied only if the current items contain it;
					// otherwise the selection made by ApplyChannelList stays.
					if (this.m_PreferredChannelCtrl.Items.Contains(this.m_Context.ConfigurationTemplate.PreferredChannel))
					{
						this.m_PreferredChannelCtrl.Text = this.m_Context.ConfigurationTemplate.PreferredChannel;
					}
				}
				catch (Exception exception)
				{
					// Template errors are logged rather than shown, so the page stays usable with
					// whatever fields were filled.
					this.m_Context.Log.Error("Failed to read method configuration from template", exception);
				}
			}
		}

		private void OnWizardControlBeforeNext(object sender, CancelEventArgs e)
		{
			// BeforeNext fires on every page change, and validation runs only when this page is
			// the one being left.
			if (this.m_Context.WizardControl.SelectedWizardPage == this.WizardPage)
			{
				try
				{
					this.UseWaitCursor = true;
					// ValidateChildren raises Validating and then Validated on the children; a
					// failed field cancels navigation, and the Validated handlers are what push
					// the loaded items into the context.
					e.Cancel = !this.ValidateChildren();
				}
				finally
				{
					// The finally block restores the cursor even if validation throws.
					this.UseWaitCursor = false;
				}
			}
		}

		private void OnReportBrowseClick(object sender, EventArgs e)
		{
			using (var objectPickerDialog = new ObjectPickerDialog())
			{
				// The picker opens at the field's current location, as converted by the context.
				objectPickerDialog.InitialUrl = this.m_Context.CreateValidUrlForObjectPicker(this.m_PreferredReportCtrl.Text);
				objectPickerDialog.Title = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.PickButtonText = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.AddFilter(ItemTypeId.ReportDefinition);
				objectPickerDialog.DefaultView = ObjectPickerView.List;
				objectPickerDialog.InstrumentUri = this.m_Context.InstrumentUri;

				// Only the first selected URL is used; a cancelled or empty pick leaves the field
				// and its error state unchanged.
				if (DialogResult.OK == objectPickerDialog.ShowDialog(this) && objectPickerDialog.SelectedUrls.Count > 0)
				{
					// Report and layout fields display the unescaped AbsoluteUri, while the method
					// fields below display Uri.ToString(); the Tag always keeps the Uri itself.
					this.m_PreferredReportCtrl.Text = Uri.UnescapeDataString(objectPickerDialog.SelectedUrls[0].AbsoluteUri);
					this.m_PreferredReportCtrl.Tag = objectPickerDialog.SelectedUrls[0];
					this.m_ToolTip.SetToolTip(this.m_PreferredReportCtrl, objectPickerDialog.SelectedUrls[0].ToString());
					this.m_ErrorProvider.SetError(this.m_PreferredReportCtrl, string.Empty);
					// A report is now set, so its link option becomes available.
					this.m_PreferredReportLinkCtrl.Enabled = true;
				}
			}
		}

		private void OnProcMethodBrowseClick(object sender, EventArgs e)
		{
			using (var objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.InitialUrl = this.m_Context.CreateValidUrlForObjectPicker(this.m_ProcessingMethodCtrl.Text);
				objectPickerDialog.Title = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.PickButtonText = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.AddFilter(ItemTypeId.ProcessingMethod);
				objectPickerDialog.DefaultView = ObjectPickerView.List;
				objectPickerDialog.InstrumentUri = this.m_Context.InstrumentUri;

				if (DialogResult.OK == objectPickerDialog.ShowDialog(this) && objectPickerDialog.SelectedUrls.Count > 0)
				{
					// The context is not updated here; that happens when the field is next
					// validated.
					this.m_ProcessingMethodCtrl.Text = objectPickerDialog.SelectedUrls[0].ToString();
					this.m_ProcessingMethodCtrl.Tag = objectPickerDialog.SelectedUrls[0];
					this.m_ToolTip.SetToolTip(this.m_ProcessingMethodCtrl, objectPickerDialog.SelectedUrls[0].ToString());
					this.m_ErrorProvider.SetError(this.m_ProcessingMethodCtrl, string.Empty);
				}
			}
		}

		private void OnPresentationLayoutBrowseClick(object sender, EventArgs e)
		{
			using (var objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.InitialUrl = this.m_Context.CreateValidUrlForObjectPicker(this.m_PreferredPresentationLayoutCtrl.Text);
				objectPickerDialog.Title = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.PickButtonText = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.AddFilter(ItemTypeId.DataPresentationLayout);
				objectPickerDialog.DefaultView = ObjectPickerView.List;
				objectPickerDialog.InstrumentUri = this.m_Context.InstrumentUri;

				if (DialogResult.OK == objectPickerDialog.ShowDialog(this) && objectPickerDialog.SelectedUrls.Count > 0)
				{
					this.m_PreferredPresentationLayoutCtrl.Text = Uri.UnescapeDataString(objectPickerDialog.SelectedUrls[0].AbsoluteUri);
					this.m_PreferredPresentationLayoutCtrl.Tag = objectPickerDialog.SelectedUrls[0];
					this.m_ToolTip.SetToolTip(this.m_PreferredPresentationLayoutCtrl, objectPickerDialog.SelectedUrls[0].ToString());
					this.m_ErrorProvider.SetError(this.m_PreferredPresentationLayoutCtrl, string.Empty);
					// A layout is now set, so its link option becomes available.
					this.m_PreferredPresentationLayoutLinkCtrl.Enabled = true;
				}
			}
		}

		private void OnInstMethodBrowseClick(object sender, EventArgs e)
		{
			using (var objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.InitialUrl = this.m_Context.CreateValidUrlForObjectPicker(this.m_InstrumentMethodCtrl.Text);
				objectPickerDialog.Title = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.PickButtonText = Mivotor.Chromeleon.VisualComponents.Properties.Resources.Open;
				objectPickerDialog.AddFilter(ItemTypeId.InstrumentMethod);
				objectPickerDialog.DefaultView = ObjectPickerView.List;
				objectPickerDialog.InstrumentUri = this.m_Context.InstrumentUri;

				if (DialogResult.OK == objectPickerDialog.ShowDialog(this) && objectPickerDialog.SelectedUrls.Count > 0)
				{
					// The display text comes from Uri.ToString(), unlike the unescaped AbsoluteUri
					// used for reports and layouts.
					this.m_InstrumentMethodCtrl.Text = objectPickerDialog.SelectedUrls[0].ToString();
					this.m_InstrumentMethodCtrl.Tag = objectPickerDialog.SelectedUrls[0];
					this.m_ToolTip.SetToolTip(this.m_InstrumentMethodCtrl, objectPickerDialog.SelectedUrls[0].ToString());
					this.m_ErrorProvider.SetError(this.m_InstrumentMethodCtrl, string.Empty);

					// Channels are re-read from the newly chosen instrument method.
					this.ApplyChannelList();
				}
			}
		}

		private void OnInstrumentMethodCtrlValidating(object sender, CancelEventArgs e)
		{
			// Every field passes true for emptyStringAllowed, so only a non-empty location whose
			// item is missing or unreadable blocks the page.
			e.Cancel = !this.ValidateMethodUriControl(this.m_InstrumentMethodCtrl, true);
		}

		private void OnProcessingMethodCtrlValidating(object sender, CancelEventArgs e)
		{
			e.Cancel = !this.ValidateMethodUriControl(this.m_ProcessingMethodCtrl, true);
		}

		private void OnPresentationLayoutCtrlValidating(object sender, CancelEventArgs e)
		{
			e.Cancel = !this.ValidateMethodUriControl(this.m_PreferredPresentationLayoutCtrl, true);
		}

		private void OnPreferredReportCtrlValidating(object sender, CancelEventArgs e)
		{
			e.Cancel = !this.ValidateMethodUriControl(this.m_PreferredReportCtrl, true);
		}

		/// <summary>
		/// Copies the chosen channel text, which is empty when the combo has no items.
		/// </summary>
		private void OnPreferredChannelCtrlValidated(object sender, EventArgs e)
		{
			// Stored as plain text; no existence check is made on the channel name.
			this.m_Context.PreferredChannel = this.m_PreferredChannelCtrl.Text;
		}

		private void OnPreferredPresentationLayoutCtrlValidated(object sender, EventArgs e)
		{
			if (this.m_PreferredPresentationLayoutCtrl.Text.Length > 0)
			{
				// Validated runs only after Validating succeeded, which for a non-empty field
				// means the Tag is a Uri of an existing item.
				var uri = this.m_PreferredPresentationLayoutCtrl.Tag as Uri;

				this.m_Context.DataPresentationLayout = ItemCache.GetItem(uri) as IDataPresentationLayout;
				// The link flag is written only when a layout is set; clearing the field sets only
				// the layout to null.
				this.m_Context.SaveDataPresentationLayoutLink = this.m_PreferredPresentationLayoutLinkCtrl.Checked;
			}
			else
			{
				this.m_Context.DataPresentationLayout = null;
			}
		}

		private void OnPreferredReportCtrlValidated(object sender, EventArgs e)
		{
			if (this.m_PreferredReportCtrl.Text.Length > 0)
			{
				var uri = this.m_PreferredReportCtrl.Tag as Uri;

				// The as-cast yields null when the item behind the Uri is not a report definition.
				this.m_Context.ReportDefinition = ItemCache.GetItem(uri) as IReportDefinition;
				this.m_Context.SaveReportDefinitionLink = this.m_PreferredReportLinkCtrl.Checked;
			}
			else
			{
				this.m_Context.ReportDefinition = null;
			}
		}

		private void OnProcessingMethodCtrlValidated(object sender, EventArgs e)
		{
			if (this.m_ProcessingMethodCtrl.Text.Length > 0)
			{
				var uri = this.m_ProcessingMethodCtrl.Tag as Uri;

				// Null when the item is not a processing method; ApplySpectralLibraryReferences
				// then adds nothing.
				var procMethod = (ItemCache.GetItem(uri) as IProcessingMethod);
				this.m_Context.ProcessingMethod = procMethod;

				// The library list is cleared first so that repeated validation does not stack old
				// references on top of new ones.
				this.m_Context.SpectralLibraries.Clear();
				this.ApplySpectralLibraryReferences(procMethod);
			}
			else
			{
				this.m_Context.SpectralLibraries.Clear();
				this.m_Context.ProcessingMethod = null;
			}
		}

		private void OnInstrumentMethodCtrlValidated(object sender, EventArgs e)
		{
			if (this.m_InstrumentMethodCtrl.Text.Length > 0)
			{
				var uri = this.m_InstrumentMethodCtrl.Tag as Uri;
				// Null when the cached item is not an instrument method.
				this.m_Context.InstrumentMethod = (ItemCache.GetItem(uri) as IInstrumentMethod);
			}
			else
			{
				this.m_Context.InstrumentMethod = null;
			}
		}

		private void ApplySpectralLibraryReferences(IProcessingMethod procMethod)
		{
			try
			{
				if (procMethod != null)
				{
					// Only relative library references are resolved, against the method's sibling
					// items; absolute references are skipped.
					var scrLibRefList = procMethod.SpectraLibraryScreening.LibraryReferences.Where(item => !item.Url.IsAbsoluteUri);
					foreach (var item in scrLibRefList)
					{
						if (procMethod.Parent != null)
						{
							var specLibList = procMethod.Parent.Children.SpectraLibraries;
							// Matches on the file name without extension: a reference
							// "Libs/Pesticides.lib" selects the sibling library whose Name equals
							// "Pesticides", compared case-sensitively.
							var specLib = specLibList.FirstOrDefault(lib =>
							                                         lib.Name.Equals(
							                                                         Path.GetFileNameWithoutExtension(item.Url.ToString())));
							if (specLib != null)
							{
								// Libraries are appended in reference order, and a reference with
								// no matching sibling is silently ignored.
								this.m_Context.SpectralLibraries.Add(specLib);
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Any failure while walking the references is logged, and the libraries added
				// before the failure stay in the context.
				this.m_Context.Log.Error("Failed to add the spectral libraries associated with the corresponding processing "
				                         + "method", exc);
			}
		}

		private void ApplyChannelList()
		{
			this.m_Context.Log.Info("Apply Channel List");
			// Stays null when the field is empty, has no Uri Tag, or the lookup throws, which
			// selects the device-channel fallback.
			IInstrumentMethod instMethod = null;

			if (!string.IsNullOrEmpty(this.m_InstrumentMethodCtrl.Text) &&
			    this.m_InstrumentMethodCtrl.Tag != null)
			{
				try
				{
					var uri = this.m_InstrumentMethodCtrl.Tag as Uri;
					if (null != uri)
					{
						instMethod = ItemCache.GetItem(uri) as IInstrumentMethod;
					}
				}
				catch (Exception exc)
				{
					this.m_Context.Log.Error("Failed to retrieve the instrument method", exc);
					instMethod = null;
				}
			}

			// Remembered so the user's selection survives the rebuild whenever the name is still
			// offered.
			var lastChannelName = this.m_PreferredChannelCtrl.Text;

			this.m_PreferredChannelCtrl.Items.Clear();
			// Clearing the text as well as the items ensures an unmatched old name cannot remain
			// shown.
			this.m_PreferredChannelCtrl.Text = string.Empty;

			// CM6 methods, and methods whose Method body is null, fall back to the channels
			// reported by the device.
			if (instMethod != null && !instMethod.IsCm6Method)
			{
				if (instMethod.Method != null)
				{
					this.m_Context.Log.Info("Read the channel list from the current instrument method");

					// Only the channels the method uses are offered, and 3D channels are excluded.
					var usedChannels = MethodQueries.GetUsedChannels(instMethod.Method).Where(channel => !channel.Is3DChannel);

					foreach (var channel in usedChannels)
					{
						this.m_PreferredChannelCtrl.Items.Add(channel.Name);
					}
				}
				else
				{
					this.m_Context.Log.Info("It is not possible to read the configured channels from the instrument method - perhaps "
					                        + "this is a CM6 instrument method?");

					foreach (var name in this.m_InstrumentChannelList)
					{
						this.m_PreferredChannelCtrl.Items.Add(name);
					}
				}
			}
			else
			{
				this.m_Context.Log.Info("As there is no instrument method available, we read the channels from the current "
				                        + "instrument (if available)");

				foreach (var name in this.m_InstrumentChannelList)
				{
					this.m_PreferredChannelCtrl.Items.Add(name);
				}
			}

			// For example, with "UV_1" selected before and still present, it is kept; if it
			// vanished, the first item is chosen; with no items the combo stays blank.
			if (this.m_PreferredChannelCtrl.Items.Contains(lastChannelName))
			{
				this.m_PreferredChannelCtrl.Text = lastChannelName;
			}
			else if (this.m_PreferredChannelCtrl.Items.Count > 0)
			{
				this.m_PreferredChannelCtrl.SelectedIndex = 0;
			}
		}

		private bool ValidateMethodUriControl(Control control, bool emptyStringAllowed)
		{
			// Callers pass the four method text boxes; a null control is a programming error.
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			// A non-empty field passes only when its Tag is a Uri and ItemCache reports the item
			// exists; a missing Tag, a missing item or a lookup exception each set
			// ItemNotAvailable and return false.
			if (control.Text.Length > 0)
			{
				var uri = control.Tag as Uri;
				if (uri != null)
				{
					try
					{
						if (!ItemCache.Exists(uri))
						{
							this.m_ErrorProvider.SetError(control, Mivotor.Chromeleon.VisualComponents.Properties.Resources.ItemNotAvailable);
						}
						else
						{
							this.m_ErrorProvider.SetError(control, string.Empty);
							return true;
						}
					}
					catch (Exception exception)
					{
						this.m_Context.Log.Error("Failed to retrieve the data item", exception);
						this.m_ErrorProvider.SetError(control, Mivotor.Chromeleon.VisualComponents.Properties.Resources.ItemNotAvailable);
					}
				}
				else
				{
					this.m_ErrorProvider.SetError(control, Mivotor.Chromeleon.VisualComponents.Properties.Resources.ItemNotAvailable);
				}
			}
			else
			{
				// An empty field passes when allowed; otherwise it gets EmptyLocationNotAllowed
				// and fails.
				if (emptyStringAllowed)
				{
					this.m_ErrorProvider.SetError(control, string.Empty);
					return true;
				}

				this.m_ErrorProvider.SetError(control, Mivotor.Chromeleon.VisualComponents.Properties.Resources.EmptyLocationNotAllowed);
			}

			return false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Only managed components are disposed, and only when disposing is true.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is a table grid addressed as (column, row); the four browse buttons share
		/// contextMenuStripEx1. AutoValidate is EnableAllowFocusChange, so focus can leave an
		/// invalid field, and page navigation is blocked only through BeforeNext.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MethodConfiguration));
			this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
			this.m_PresentationLayoutBrowse = new Mivotor.Common.Controls.SplitButton();
			this.contextMenuStripEx1 = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx(this.components);
			this.m_ClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_PreferredChannelCtrl = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
			this.m_PreferredPresentationLayoutCtrl = new System.Windows.Forms.TextBox();
			this.m_ProcMethodBrowse = new Mivotor.Common.Controls.SplitButton();
			this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
			this.m_ProcessingMethodCtrl = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
			this.label17 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.m_InstMethodBrowse = new Mivotor.Common.Controls.SplitButton();
			this.m_InstrumentMethodCtrl = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.m_PreferredPresentationLayoutLinkCtrl = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_PreferredReportLinkCtrl = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_PreferredReportCtrl = new System.Windows.Forms.TextBox();
			this.m_ReportBrowse = new Mivotor.Common.Controls.SplitButton();
			this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
			this.m_ToolTip = new Mivotor.Common.Controls.CustomToolTip(this.components);
			this.customTableLayoutPanel1.SuspendLayout();
			this.contextMenuStripEx1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredChannelCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredPresentationLayoutLinkCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredReportLinkCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.m_ErrorProvider)).BeginInit();
			this.formBackgroundPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// customTableLayoutPanel1
			// 
			resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
			this.customTableLayoutPanel1.Controls.Add(this.m_PresentationLayoutBrowse, 3, 9);
			this.customTableLayoutPanel1.Controls.Add(this.m_PreferredChannelCtrl, 2, 12);
			this.customTableLayoutPanel1.Controls.Add(this.m_PreferredPresentationLayoutCtrl, 2, 9);
			this.customTableLayoutPanel1.Controls.Add(this.m_ProcMethodBrowse, 3, 3);
			this.customTableLayoutPanel1.Controls.Add(this.separatorLine2, 1, 5);
			this.customTableLayoutPanel1.Controls.Add(this.m_ProcessingMethodCtrl, 2, 3);
			this.customTableLayoutPanel1.Controls.Add(this.label10, 1, 9);
			this.customTableLayoutPanel1.Controls.Add(this.separatorLine1, 1, 1);
			this.customTableLayoutPanel1.Controls.Add(this.label17, 1, 12);
			this.customTableLayoutPanel1.Controls.Add(this.label14, 1, 2);
			this.customTableLayoutPanel1.Controls.Add(this.label16, 1, 6);
			this.customTableLayoutPanel1.Controls.Add(this.m_InstMethodBrowse, 3, 2);
			this.customTableLayoutPanel1.Controls.Add(this.m_InstrumentMethodCtrl, 2, 2);
			this.customTableLayoutPanel1.Controls.Add(this.label15, 1, 3);
			this.customTableLayoutPanel1.Controls.Add(this.m_PreferredPresentationLayoutLinkCtrl, 2, 10);
			this.customTableLayoutPanel1.Controls.Add(this.m_PreferredReportLinkCtrl, 2, 7);
			this.customTableLayoutPanel1.Controls.Add(this.m_PreferredReportCtrl, 2, 6);
			this.customTableLayoutPanel1.Controls.Add(this.m_ReportBrowse, 3, 6);
			this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
			// 
			// m_PresentationLayoutBrowse
			// 
			resources.ApplyResources(this.m_PresentationLayoutBrowse, "m_PresentationLayoutBrowse");
			this.m_PresentationLayoutBrowse.ContextMenuStrip = this.contextMenuStripEx1;
			this.m_PresentationLayoutBrowse.Name = "m_PresentationLayoutBrowse";
			this.m_PresentationLayoutBrowse.Click += new System.EventHandler(this.OnPresentationLayoutBrowseClick);
			// 
			// contextMenuStripEx1
			// 
			this.contextMenuStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.m_ClearToolStripMenuItem});
			this.contextMenuStripEx1.MetroColor = System.Drawing.Color.FromArgb(((int) (((byte) (17)))), ((int) (((byte) (158)))), ((int) (((byte) (218)))));
			this.contextMenuStripEx1.Name = "contextMenuStripEx1";
			resources.ApplyResources(this.contextMenuStripEx1, "contextMenuStripEx1");
			this.contextMenuStripEx1.Style = Syncfusion.Windows.Forms.Tools.ContextMenuStripEx.ContextMenuStyle.Metro;
			this.contextMenuStripEx1.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuStripOpening);
			// 
			// m_ClearToolStripMenuItem
			// 
			this.m_ClearToolStripMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Properties.Resources.Clear;
			this.m_ClearToolStripMenuItem.Name = "m_ClearToolStripMenuItem";
			resources.ApplyResources(this.m_ClearToolStripMenuItem, "m_ClearToolStripMenuItem");
			this.m_ClearToolStripMenuItem.Click += new System.EventHandler(this.OnToolStripMenuItemClearClick);
			// 
			// m_PreferredChannelCtrl
			// 
			resources.ApplyResources(this.m_PreferredChannelCtrl, "m_PreferredChannelCtrl");
			this.m_PreferredChannelCtrl.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (232)))), ((int) (((byte) (234)))), ((int) (((byte) (236)))));
			this.m_PreferredChannelCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_PreferredChannelCtrl.Name = "m_PreferredChannelCtrl";
			this.m_PreferredChannelCtrl.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
			this.m_PreferredChannelCtrl.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_PreferredChannelCtrl.Validated += new System.EventHandler(this.OnPreferredChannelCtrlValidated);
			// 
			// m_PreferredPresentationLayoutCtrl
			// 
			resources.ApplyResources(this.m_PreferredPresentationLayoutCtrl, "m_PreferredPresentationLayoutCtrl");
			this.m_ErrorProvider.SetIconAlignment(this.m_PreferredPresentationLayoutCtrl, ((System.Windows.Forms.ErrorIconAlignment) (resources.GetObject("m_PreferredPresentationLayoutCtrl.IconAlignment"))));
			this.m_PreferredPresentationLayoutCtrl.Name = "m_PreferredPresentationLayoutCtrl";
			this.m_PreferredPresentationLayoutCtrl.ReadOnly = true;
			this.m_PreferredPresentationLayoutCtrl.TabStop = false;
			this.m_PreferredPresentationLayoutCtrl.Validating += new System.ComponentModel.CancelEventHandler(this.OnPresentationLayoutCtrlValidating);
			this.m_PreferredPresentationLayoutCtrl.Validated += new System.EventHandler(this.OnPreferredPresentationLayoutCtrlValidated);
			// 
			// m_ProcMethodBrowse
			// 
			resources.ApplyResources(this.m_ProcMethodBrowse, "m_ProcMethodBrowse");
			this.m_ProcMethodBrowse.ContextMenuStrip = this.contextMenuStripEx1;
			this.m_ProcMethodBrowse.Name = "m_ProcMethodBrowse";
			this.m_ProcMethodBrowse.Click += new System.EventHandler(this.OnProcMethodBrowseClick);
			// 
			// separatorLine2
			// 
			resources.ApplyResources(this.separatorLine2, "separatorLine2");
			this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
			this.customTableLayoutPanel1.SetColumnSpan(this.separatorLine2, 3);
			this.separatorLine2.Image = null;
			this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine2.Name = "separatorLine2";
			this.separatorLine2.TabStop = false;
			// 
			// m_ProcessingMethodCtrl
			// 
			resources.ApplyResources(this.m_ProcessingMethodCtrl, "m_ProcessingMethodCtrl");
			this.m_ErrorProvider.SetIconAlignment(this.m_ProcessingMethodCtrl, ((System.Windows.Forms.ErrorIconAlignment) (resources.GetObject("m_ProcessingMethodCtrl.IconAlignment"))));
			this.m_ProcessingMethodCtrl.Name = "m_ProcessingMethodCtrl";
			this.m_ProcessingMethodCtrl.ReadOnly = true;
			this.m_ProcessingMethodCtrl.TabStop = false;
			this.m_ProcessingMethodCtrl.Validating += new System.ComponentModel.CancelEventHandler(this.OnProcessingMethodCtrlValidating);
			this.m_ProcessingMethodCtrl.Validated += new System.EventHandler(this.OnProcessingMethodCtrlValidated);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// separatorLine1
			// 
			resources.ApplyResources(this.separatorLine1, "separatorLine1");
			this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
			this.customTableLayoutPanel1.SetColumnSpan(this.separatorLine1, 3);
			this.separatorLine1.Image = null;
			this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
			this.separatorLine1.Name = "separatorLine1";
			this.separatorLine1.TabStop = false;
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			// 
			// m_InstMethodBrowse
			// 
			resources.ApplyResources(this.m_InstMethodBrowse, "m_InstMethodBrowse");
			this.m_InstMethodBrowse.ContextMenuStrip = this.contextMenuStripEx1;
			this.m_InstMethodBrowse.Name = "m_InstMethodBrowse";
			this.m_InstMethodBrowse.Click += new System.EventHandler(this.OnInstMethodBrowseClick);
			// 
			// m_InstrumentMethodCtrl
			// 
			resources.ApplyResources(this.m_InstrumentMethodCtrl, "m_InstrumentMethodCtrl");
			this.m_ErrorProvider.SetIconAlignment(this.m_InstrumentMethodCtrl, ((System.Windows.Forms.ErrorIconAlignment) (resources.GetObject("m_InstrumentMethodCtrl.IconAlignment"))));
			this.m_InstrumentMethodCtrl.Name = "m_InstrumentMethodCtrl";
			this.m_InstrumentMethodCtrl.ReadOnly = true;
			this.m_InstrumentMethodCtrl.TabStop = false;
			this.m_InstrumentMethodCtrl.Validating += new System.ComponentModel.CancelEventHandler(this.OnInstrumentMethodCtrlValidating);
			this.m_InstrumentMethodCtrl.Validated += new System.EventHandler(this.OnInstrumentMethodCtrlValidated);
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			// 
			// m_PreferredPresentationLayoutLinkCtrl
			// 
			resources.ApplyResources(this.m_PreferredPresentationLayoutLinkCtrl, "m_PreferredPresentationLayoutLinkCtrl");
			this.m_PreferredPresentationLayoutLinkCtrl.MetroColor = System.Drawing.Color.Empty;
			this.m_PreferredPresentationLayoutLinkCtrl.Name = "m_PreferredPresentationLayoutLinkCtrl";
			this.m_PreferredPresentationLayoutLinkCtrl.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme) (-1));
			this.m_PreferredPresentationLayoutLinkCtrl.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
			this.m_PreferredPresentationLayoutLinkCtrl.ThemesEnabled = true;
			// 
			// m_PreferredReportLinkCtrl
			// 
			resources.ApplyResources(this.m_PreferredReportLinkCtrl, "m_PreferredReportLinkCtrl");
			this.m_PreferredReportLinkCtrl.MetroColor = System.Drawing.Color.Empty;
			this.m_PreferredReportLinkCtrl.Name = "m_PreferredReportLinkCtrl";
			this.m_PreferredReportLinkCtrl.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme) (-1));
			this.m_PreferredReportLinkCtrl.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
			this.m_PreferredReportLinkCtrl.ThemesEnabled = true;
			// 
			// m_PreferredReportCtrl
			// 
			resources.ApplyResources(this.m_PreferredReportCtrl, "m_PreferredReportCtrl");
			this.m_PreferredReportCtrl.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.m_ErrorProvider.SetIconAlignment(this.m_PreferredReportCtrl, ((System.Windows.Forms.ErrorIconAlignment) (resources.GetObject("m_PreferredReportCtrl.IconAlignment"))));
			this.m_PreferredReportCtrl.Name = "m_PreferredReportCtrl";
			this.m_PreferredReportCtrl.ReadOnly = true;
			this.m_PreferredReportCtrl.TabStop = false;
			this.m_PreferredReportCtrl.Validating += new System.ComponentModel.CancelEventHandler(this.OnPreferredReportCtrlValidating);
			this.m_PreferredReportCtrl.Validated += new System.EventHandler(this.OnPreferredReportCtrlValidated);
			// 
			// m_ReportBrowse
			// 
			this.m_ReportBrowse.ContextMenuStrip = this.contextMenuStripEx1;
			resources.ApplyResources(this.m_ReportBrowse, "m_ReportBrowse");
			this.m_ReportBrowse.Name = "m_ReportBrowse";
			this.m_ReportBrowse.Click += new System.EventHandler(this.OnReportBrowseClick);
			// 
			// m_ErrorProvider
			// 
			this.m_ErrorProvider.ContainerControl = this;
			// 
			// formBackgroundPanel1
			// 
			resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
			this.formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (231)))), ((int) (((byte) (243)))), ((int) (((byte) (255)))));
			this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.formBackgroundPanel1.Controls.Add(this.customTableLayoutPanel1);
			this.formBackgroundPanel1.Name = "formBackgroundPanel1";
			this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme) (-1));
			// 
			// MethodConfiguration
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.Controls.Add(this.formBackgroundPanel1);
			this.Name = "MethodConfiguration";
			this.customTableLayoutPanel1.ResumeLayout(false);
			this.customTableLayoutPanel1.PerformLayout();
			this.contextMenuStripEx1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredChannelCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredPresentationLayoutLinkCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.m_PreferredReportLinkCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.m_ErrorProvider)).EndInit();
			this.formBackgroundPanel1.ResumeLayout(false);
			this.formBackgroundPanel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
