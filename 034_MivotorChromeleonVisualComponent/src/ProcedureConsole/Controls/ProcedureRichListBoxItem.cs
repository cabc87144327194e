/*
 * List rows for single procedures, built from a discovery record and later refreshed from a loaded
 * IProcedure. Text and tooltip depend on the grouping: by data vault the plain name is shown;
 * otherwise the plain name is shown only when unique, else a name qualified by host and vault.
 * GetProcedure loads the live procedure through the item cache and the vault status manager, and
 * its outcome sets ProcedureInaccessible, which picks the row icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsole.Controls
{
	public class ProcedureRichListBoxItem : OutlookStyleRichListBoxItem
	{
		/// <summary>
		/// Milliseconds allowed between the two clicks that start an edit. m_EditFirstClickTick
		/// holds the first click's tick count, with 0 meaning none is pending.
		/// </summary>
		private static readonly int m_EditClickTimeout = 2000;
		private int m_EditFirstClickTick;
		
		private bool m_ProcedureInaccessible;

		public bool ProcedureInaccessible
		{
			get { return (m_ProcedureInaccessible); }
			set
			{
				// Repaints only on a real change, so Image swaps between the normal and
				// not-available icons.
				if (value != m_ProcedureInaccessible)
				{
					m_ProcedureInaccessible = value;
					Invalidate();
				}
			}
		}

		public ProcedureRichListBoxItem(DiscoveryProcedureInfo procedure, Mivotor.Common.Controls.FilterBarViewOption viewOption, ProcedureListControl.EWorkflowGroupingOption grouping, bool nameIsUnique, ProcedureRichListBoxCaptionItem captionItem)
		{
			if (procedure == null)
				throw new ArgumentNullException("procedure");

			ProcedureUri = procedure.ProcedureUri;
			ProcedureName = ProcedureUri.ItemName();
			CaptionItem = captionItem;

			string datavaultName = ProcedureUri.DataVaultName().Replace("/", "").Replace("\\", "");
			// Example: name P1, host lab and vault name /Vault1/ give P1, then the EWorkFlowOn
			// resource text, then LAB\Vault1 on Windows.
			UniqueName = ProcedureName + Resources.EWorkFlowOn + ProcedureUri.Host.ToUpper() + Path.DirectorySeparatorChar + datavaultName;

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
			// The record holds the state as a string, so it is mapped to the enum before it is
			// converted to display text.
			string stateDescription = converter.ConvertTo(GetProcedureState(procedure.State), typeof(string)) as string;

			Dictionary<string, string> locProcedureTypes = ProcedureHelper.GetLocalizedProcedureTypes();
			string localizedType = string.Empty;
			// A type missing from the localized table shows as empty in the tooltip.
			if (locProcedureTypes.ContainsKey(procedure.Type))
				localizedType = locProcedureTypes[procedure.Type];
			
			
			// Grouping by data vault stops here and ignores nameIsUnique.
			if (grouping == ProcedureListControl.EWorkflowGroupingOption.ByDataVault)
			{
				Text = ProcedureName;
				ToolTip = Text + "\n" + Resources.StateText + ": " + stateDescription + "\n" + Resources.TypeText + ": " + localizedType;
				return;
			}

			// See if the name is unique within our grouping
			if (nameIsUnique)
				Text = ProcedureName;
			else
				Text = UniqueName;

			// Outside vault grouping the tooltip starts with the qualified name, even when Text
			// shows the short one.
			ToolTip = UniqueName + "\n" + Resources.StateText + ": " + stateDescription + "\n" + Resources.TypeText + ": " + localizedType;
		}

		/// <summary>
		/// Unlike the constructor, this always shows the plain name whatever the grouping. It reads
		/// the state as an enum directly and leaves CaptionItem unchanged.
		/// </summary>
		public void Update(IProcedure procedure)
		{
			ProcedureUri = procedure.Url;
			ProcedureName = procedure.Url.ItemName();

			string datavaultName = ProcedureUri.DataVaultName().Replace("/", "").Replace("\\", "");
			UniqueName = ProcedureName + Resources.EWorkFlowOn + ProcedureUri.Host.ToUpper() + Path.DirectorySeparatorChar + datavaultName;

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
			string stateDescription = converter.ConvertTo(procedure.State, typeof(string)) as string;

			Dictionary<string, string> locProcedureTypes = ProcedureHelper.GetLocalizedProcedureTypes();
			string localizedType = string.Empty;
			if (locProcedureTypes.ContainsKey(procedure.Type.ToString()))
				localizedType = locProcedureTypes[procedure.Type.ToString()];
			
			
			Text = ProcedureName;
			ToolTip = Text + "\n" + Resources.StateText + ": " + stateDescription + "\n" + Resources.TypeText + ": " + localizedType;
		}

		public Uri ProcedureUri { get; private set; }
		public string ProcedureName { get; private set; }
		public string UniqueName { get; private set; }
		public ProcedureRichListBoxCaptionItem CaptionItem { get; private set; }
		public override Image Image
		{
			get
			{
				return ProcedureInaccessible ? Resources.ProcedureNotAvailable_16x16 : Resources.Procedure;
			}
			set
			{
			}
		}

		/// <summary>
		/// Returns the live procedure or null. The vault status is checked when the vault was never
		/// accessed, or on retry while it is inaccessible. Loading happens only when the vault is
		/// accessible and either retry is set or the row is not already marked inaccessible, so
		/// without retry a marked row stays unloaded. Any exception yields null, and the finally
		/// block sets ProcedureInaccessible from the result on every call.
		/// </summary>
		public IProcedure GetProcedure(bool retry)
		{
			IProcedure procedure = null;

			try
			{
				Uri dataVaultUri = ContainedObjectsHelper.GetDataVaultUri(ProcedureUri);
				if (dataVaultUri != null)
				{
					IDataSource dataSource = ItemCache.GetItem(dataVaultUri) as IDataSource;
					IDataVaultStatusManager statusManager = DataVaultStatusManagerHelper.GetDataVaultStatusManager(dataSource);
					if (!statusManager.IsVaultAccessed || (retry && !statusManager.IsVaultAccessible))
						statusManager.CheckStatus();

					if (statusManager.IsVaultAccessible && (retry || !ProcedureInaccessible))
					{
						// The data source is reloaded before the item cache is searched; a URI
						// absent from the cache leaves the result null.
						dataSource.Reload(ItemReloadOptions.None);
						IDataItem dataItem;

						if (ItemCache.TryGetItem(ProcedureUri, out dataItem))
						{
							procedure = dataItem as IProcedure;
							procedure.Reload();

							if (!statusManager.IsVaultAccessible)
								statusManager.SetStatus(null);
						}
					}
				}
			}
			catch (Exception)
			{
				procedure = null;
			}
			finally
			{
				ProcedureInaccessible = (procedure == null);
			}

			return procedure;
		}

		/// <summary>
		/// Ordinal, case-sensitive match against four enum names; any other text, null included,
		/// gives UnknownEnumValue.
		/// </summary>
		public static ProcedureState GetProcedureState(string stateString)
		{
			if (String.Compare(ProcedureState.Pending.ToString(), stateString, StringComparison.Ordinal) == 0)
				return ProcedureState.Pending;

			if (String.Compare(ProcedureState.Completed.ToString(), stateString, StringComparison.Ordinal) == 0)
				return ProcedureState.Completed;

			if (String.Compare(ProcedureState.Executing.ToString(), stateString, StringComparison.Ordinal) == 0)
				return ProcedureState.Executing;

			if (String.Compare(ProcedureState.Suspended.ToString(), stateString, StringComparison.Ordinal) == 0)
				return ProcedureState.Suspended;

			return ProcedureState.UnknownEnumValue;
		}

		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			base.OnItemClicked(e);

			// Two-click edit: the first Click stores the tick count. A second Click within
			// m_EditClickTimeout edits if this row is the selected one. A later second click only
			// clears the pending tick, so the next click starts over.
			if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
			{
				if (m_EditFirstClickTick > 0)
				{
					if (Environment.TickCount - m_EditFirstClickTick < m_EditClickTimeout)
					{
						ProcedureRichListBox listBox = Owner as ProcedureRichListBox;
						if (this == listBox.SelectedItem)
							listBox.EditSelectedItem();

						m_EditFirstClickTick = 0;
					}
					else
						m_EditFirstClickTick = 0;
				}
				else
					m_EditFirstClickTick = Environment.TickCount;
			}
		}
	}
}
