/*
 * Shows a single-select list of sample-method templates for the working mode in the supplied
 * method data, and reports the chosen template's file path. SetData stores the data and calls
 * SetupUI, which rebuilds the list either as fixed standard-mode names or as templates scanned
 * from system and user folders per mode. Scanning fills a name-to-folder map and a list of system
 * folders. GetData, IsTemplateCanBeDeleted and DeleteTemplate read those to resolve the selection
 * and to refuse deleting system templates. Header and separator rows have an empty first column,
 * which the click handlers and GetData use to ignore them.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Controls
{

	/// <summary>
	/// Rows carry a running number in column 0 and a template or mode name in column 1; only
	/// numbered rows stand for selectable templates.
	/// </summary>
	public class TemplateCtrl : MethodBaseCtrl
	{

		//UserControl overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			// Releases designer-created components only on an explicit dispose, then lets the base
			// control release the rest.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateCtrl));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ListTemplate = new System.Windows.Forms.ListView();
			this._ListTemplate_ColumnHeader_1 = new System.Windows.Forms.ColumnHeader();
			this._ListTemplate_ColumnHeader_2 = new System.Windows.Forms.ColumnHeader();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.ListTemplate, 0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// ListTemplate
			// 
			this.ListTemplate.BackColor = System.Drawing.SystemColors.Window;
			this.ListTemplate.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this._ListTemplate_ColumnHeader_1,
			this._ListTemplate_ColumnHeader_2});
			resources.ApplyResources(this.ListTemplate, "ListTemplate");
			this.ListTemplate.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ListTemplate.FullRowSelect = true;
			this.ListTemplate.HideSelection = false;
			this.ListTemplate.Name = "ListTemplate";
			this.ListTemplate.UseCompatibleStateImageBehavior = false;
			this.ListTemplate.View = System.Windows.Forms.View.Details;
			// 
			// _ListTemplate_ColumnHeader_1
			// 
			resources.ApplyResources(this._ListTemplate_ColumnHeader_1, "_ListTemplate_ColumnHeader_1");
			// 
			// _ListTemplate_ColumnHeader_2
			// 
			resources.ApplyResources(this._ListTemplate_ColumnHeader_2, "_ListTemplate_ColumnHeader_2");
			// 
			// TemplateCtrl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "TemplateCtrl";
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		/// <summary>
		/// Public so host forms can reach the list directly; Init replaces the designer columns at
		/// runtime.
		/// </summary>
		public System.Windows.Forms.ListView ListTemplate;
		public System.Windows.Forms.ColumnHeader _ListTemplate_ColumnHeader_1;
		public System.Windows.Forms.ColumnHeader _ListTemplate_ColumnHeader_2;
		
		#region  Constants

		#endregion

		#region  Events

		/// <summary>
		/// Hides an inherited member of the same name, so handlers attached through a base-typed
		/// reference do not receive this event.
		/// </summary>
		public new event EventHandler DoubleClickItem;
		public event EventHandler ClickItem;

		#endregion
		#region  Local Variables

		/// <summary>
		/// Scratch value holding the folder most recently scanned by AddTemplateForWorkingMode.
		/// </summary>
		private string m_templatePath = "";
		/// <summary>
		/// Maps template name (file name without extension) to the folder it was found in. A name
		/// appears once, so the first folder scanned wins.
		/// </summary>
		private Dictionary<string, string> m_templateToDirDic = new Dictionary<string, string>();
		/// <summary>
		/// System folders scanned in the current listing. A folder is recorded even when it held no
		/// templates.
		/// </summary>
		private List<string> m_systemTemplateDirList = new List<string>();
		/// <summary>
		/// When true, SetupUI lists fixed mode names instead of scanning folders, so the map stays
		/// empty.
		/// </summary>
		public bool IsStandardTemplateOnly = true;
		#endregion

		#region  Constructors

		public TemplateCtrl()
		{
			//This method call is required by the Windows Form Designer.
			InitializeComponent();

			//Add any initialization after the InitializeComponent() call
			Init();
		}
		#endregion

		#region  Methods

		/// <summary>
		/// Deletes the template.
		/// </summary>
		public void DeleteTemplate()
		{
			try {
				string templatePath = GetData();
				if (string.IsNullOrEmpty(templatePath))
					return;
				// The folder is compared exactly against the recorded system folders to decide
				// whether deletion is allowed.
				string directory = Path.GetDirectoryName(templatePath);
				if (m_systemTemplateDirList.Contains(directory)) {
					////system templates can not be deleted
					string strMsg = ResourceUtility.GetString("TemplateCtrl_ErrorMessage_CannotDeleteSystemTemplate");
					MessageBox.Show(this, strMsg, GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.OK, MessageBoxIcon.Error);
				} else {
					if (MessageBox.Show(this, string.Format(ResourceUtility.GetString("TemplateCtrl_ErrorMessage_ConfirmDeleteSystemTemplate"), Path.GetFileNameWithoutExtension(templatePath)), GenericUtilities.GetDeviceName(m_dataInfo.Configuration.TriPlusType), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
						FileUtility.DeleteFile(templatePath);
						// Rebuilds the list from the stored method data so the deleted file's row
						// and map entry disappear.
						SetupUI(m_dataInfo);
					}
				}
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}

		/// <summary>
		/// Determines whether [is template can be deleted].
		/// </summary>
		/// <returns><c>true</c> if [is template can be deleted]; otherwise, <c>false</c>.</returns>
		public bool IsTemplateCanBeDeleted()
		{
			try {
				string templatePath = GetData();
				if (string.IsNullOrEmpty(templatePath))
					return false;
				string directory = Path.GetDirectoryName(templatePath);
				if (m_systemTemplateDirList.Contains(directory))
					return false;
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
			// Reached whenever the path is not in a recorded system folder, and also after a
			// logged exception.
			return true;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns></returns>
		public string GetData()
		{
			string templatePath = string.Empty;
			try {
				if (ListTemplate.SelectedItems != null && ListTemplate.SelectedItems.Count > 0) {
					// An empty first column marks a header or blank separator row, which yields an
					// empty path.
					if (ListTemplate.SelectedItems[0].SubItems[0].Text != "") {
						templatePath = ListTemplate.SelectedItems[0].SubItems[1].Text;
						// Names found by folder scanning become full paths; e.g. "Std" mapped to
						// folder D gives D combined with "Std" plus TemplateExt. Standard-mode
						// names are not in the map and are returned as the displayed text.
						if (m_templateToDirDic.ContainsKey(templatePath))
							templatePath = Path.Combine(m_templateToDirDic[templatePath], templatePath + GenericUtilities.TemplateExt);
					}
				}
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
			return templatePath;
		}
		
		/// <summary>
		/// Set Data
		/// </summary>
		/// <param name="dataInfo"></param>
		public override void SetData(TriPlusIIMethodData dataInfo)
		{
			try {
				if (dataInfo != null) {
					// Marks the control as initialised and keeps the data so DeleteTemplate can
					// rebuild the list later.
					m_Init = true;
					m_dataInfo = dataInfo;
					SetupUI(dataInfo);
				}
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}

		/// <summary>
		/// Setups the UI.
		/// </summary>
		private void SetupUI(object data)
		{
			try {
				// All three collections are cleared together so the map and system-folder list
				// always describe only the rows shown.
				ListTemplate.Items.Clear();
				m_templateToDirDic.Clear();
				m_systemTemplateDirList.Clear();
				List<string> items = new List<string>();
				ListViewItem item = null;
				int nNumItems = 0;
				TriPlusIIMethodData dataInfo = data as TriPlusIIMethodData;
				// Any working mode not listed here leaves the list empty.
				switch (dataInfo.WorkingMode) {
					case eWorkingMode.GC_Liquids:
					case eWorkingMode.GC_HeadSpace:
					case eWorkingMode.SPME:
					case eWorkingMode.SPMEArrow:
					case eWorkingMode.ITEX:
					case eWorkingMode.Unknown:
						break;
					default:
						return;
				}
				if (IsStandardTemplateOnly) {
					// The RSH type gets all five mode names, and any other type gets only the
					// liquid one.
					if (dataInfo.Configuration.TriPlusType == eTriPlusType.RSH) {
						//eTriPlusType.RSH
						items.Add(ResourceUtility.GetString("General_Liquid"));
						items.Add(ResourceUtility.GetString("General_HS"));
						items.Add(ResourceUtility.GetString("General_SPME"));
						items.Add(ResourceUtility.GetString("General_SPMEArrow"));
						items.Add(ResourceUtility.GetString("General_ITEX"));
						nNumItems = items.Count;
						// Evaluates to 1 because nNumItems equals items.Count, so the rows are
						// numbered 1 to 5.
						int number = nNumItems - items.Count + 1;
						for (int i = 1; i <= items.Count; i++) {
							item = new ListViewItem(number++.ToString());
							item.SubItems.Add(items[i - 1]);
							ListTemplate.Items.Add(item);
							if (i == 1)
								ListTemplate.FocusedItem = item;
						}
					} else {
						//eTriPlusType.TriPlus100
						items.Add(ResourceUtility.GetString("General_Liquid"));
						nNumItems = 1;
						// Also evaluates to 1, since one item is listed.
						int number = nNumItems - items.Count + 1;
						for (int i = 1; i <= items.Count; i++) {
							item = new ListViewItem(number++.ToString());
							item.SubItems.Add(items[i - 1]);
							ListTemplate.Items.Add(item);
							if (i == 1)
								ListTemplate.FocusedItem = item;
						}
					}
				} else {
					// A specific mode lists only its own templates. The Unknown mode reaches the
					// else branch.
					if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids || dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace
						|| dataInfo.WorkingMode == eWorkingMode.SPME || dataInfo.WorkingMode == eWorkingMode.SPMEArrow || dataInfo.WorkingMode == eWorkingMode.ITEX) {
						nNumItems = 0;
						AddTemplateForWorkingMode(dataInfo.WorkingMode, ref nNumItems);
					} else {
						// In Unknown mode an autosampler lists all five modes, split by blank rows.
						if (dataInfo.Configuration.TriPlusType == eTriPlusType.RSH) {
							//eTriPlusType.RSH
							nNumItems = 0;
							// nNumItems carries across calls, so numbering continues through every
							// mode. For example, liquids A and B give 1 and 2, and the first
							// headspace template gets 3.
							AddTemplateForWorkingMode(eWorkingMode.GC_Liquids, ref nNumItems);

							// Blank separator row with empty text; the selection handlers and
							// GetData skip it.
							item = new ListViewItem("");
							item.SubItems.Add("");
							ListTemplate.Items.Add(item);

							AddTemplateForWorkingMode(eWorkingMode.GC_HeadSpace, ref nNumItems);

							item = new ListViewItem("");
							item.SubItems.Add("");
							ListTemplate.Items.Add(item);

							AddTemplateForWorkingMode(eWorkingMode.SPME, ref nNumItems);

							item = new ListViewItem("");
							item.SubItems.Add("");
							ListTemplate.Items.Add(item);

							AddTemplateForWorkingMode(eWorkingMode.SPMEArrow, ref nNumItems);

							item = new ListViewItem("");
							item.SubItems.Add("");
							ListTemplate.Items.Add(item);

							AddTemplateForWorkingMode(eWorkingMode.ITEX, ref nNumItems);
						} else {
							//eTriPlusType.TriPlus100
							nNumItems = 0;
							AddTemplateForWorkingMode(eWorkingMode.GC_Liquids, ref nNumItems);
						}
					}
					// Selects the first numbered row, skipping headers and separators. Selecting
					// it raises SelectedIndexChanged and thus ClickItem.
					if (ListTemplate.Items != null) {
						foreach (ListViewItem i in ListTemplate.Items) {
							if (i.Text != "") {
								i.Selected = true;
								break;
							}
						}
					}
				}
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}

		/// <summary>
		/// System folder is scanned before the user folder, so a user template sharing a system
		/// template's name is hidden from the list.
		/// </summary>
		private void AddTemplateForWorkingMode(eWorkingMode eWorkingMode, ref int numItems)
		{
			List<string> items = new List<string>();
			ListViewItem item = null;
			items.Clear();
			//Template path - System
			m_templatePath = GenericUtilities.GetSystemTemplatePath(eWorkingMode.ToString());
			GetTemplate(ref items, m_templatePath, ref m_templateToDirDic);
			if (items.Count > 0) {
				item = new ListViewItem("");
				// Header row with an empty number column, added only when the folder produced
				// templates.
				item.SubItems.Add("--- " + EnumToStringUtility.EnumToString(eWorkingMode) + " System Template ---");
				ListTemplate.Items.Add(item);
			}
			AddItemsToList(ListTemplate, items, ref numItems);
			// Recorded after the scan so the system folder is known even when it is empty.
			m_systemTemplateDirList.Add(m_templatePath);
			//Template path - User
			items.Clear();
			m_templatePath = GenericUtilities.GetUserTemplatePath(eWorkingMode.ToString());
			GetTemplate(ref items, m_templatePath, ref m_templateToDirDic);
			if (items.Count > 0) {
				item = new ListViewItem("");
				item.SubItems.Add("--- " + EnumToStringUtility.EnumToString(eWorkingMode) + " User Template ---");
				ListTemplate.Items.Add(item);
			}
			AddItemsToList(ListTemplate, items, ref numItems);
		}

		/// <summary>
		/// Only files whose extension matches TemplateExt, ignoring case, are taken. A missing
		/// folder adds nothing.
		/// </summary>
		private void GetTemplate(ref List<string> items, string templatePath, ref Dictionary<string, string> templateToDir)
		{
			if (Directory.Exists(templatePath)) {
				string[] files = Directory.GetFiles(templatePath);
				if (files != null) {
					foreach (string file in files) {
						if (string.Compare(Path.GetExtension(file), GenericUtilities.TemplateExt, true) == 0) {
							string templateName = Path.GetFileNameWithoutExtension(file);
							// Skips names already mapped from an earlier folder or mode, keeping
							// names unique across the whole list.
							if (!templateToDir.ContainsKey(templateName)) {
								items.Add(templateName);
								templateToDir.Add(templateName, templatePath);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sorts names alphabetically, then numbers each from numItems + 1, updating numItems for
		/// the next group. Rows go to the control's own list field.
		/// </summary>
		private void AddItemsToList(ListView ListTemplate, List<string> items, ref int numItems)
		{
			items.Sort();
			ListViewItem item = null;
			for (int i = 1; i <= items.Count; i++) {
				numItems += 1;
				item = new ListViewItem(numItems.ToString());
				item.SubItems.Add(items[i - 1]);
				this.ListTemplate.Items.Add(item);
			}
		}

		

		/// <summary>
		/// Init
		/// </summary>
		private void Init()
		{
			try {
				ListTemplate.DoubleClick += new EventHandler(ListTemplate_DoubleClick);
				ListTemplate.Click += new EventHandler(ListTemplate_Click);
				ListTemplate.SelectedIndexChanged += new EventHandler(ListTemplate_SelectedIndexChanged);
				// Single selection matches GetData, which reads only the first selected row.
				ListTemplate.MultiSelect = false;
				ListTemplate.HideSelection = false;
				// Drops the designer columns and adds a narrow number column and a wide name
				// column.
				ListTemplate.Columns.Clear();
				ColumnHeader header = ListTemplate.Columns.Add("#", -2, HorizontalAlignment.Left);
				header.Width = 50;
				header = ListTemplate.Columns.Add("Method template", -2, HorizontalAlignment.Left);
				header.Width = 500;
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}
		#endregion

		#region  EventHandlers

		private void ListTemplate_Click(object sender, EventArgs e)
		{
			try {
				// Raised on every click, including clicks on header or separator rows. Event args
				// are passed as null.
				if (ClickItem != null)
					ClickItem(this, null);
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}

		private void ListTemplate_SelectedIndexChanged(object sender, EventArgs e)
		{
			try {
				// Header and separator rows are ignored. An empty selection still raises
				// ClickItem, so listeners see deselection.
				if (ListTemplate.SelectedItems != null && ListTemplate.SelectedItems.Count > 0) {
					if (ListTemplate.SelectedItems[0].Text == "")
						return;
				}
				if (ClickItem != null)
					ClickItem(this, null);
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}

		private void ListTemplate_DoubleClick(object sender, EventArgs e)
		{
			try {
				if (ListTemplate.SelectedItems != null && ListTemplate.SelectedItems.Count > 0) {
					// Same row filter as selection changes, so double-clicking a header or
					// separator does nothing.
					if (ListTemplate.SelectedItems[0].Text == "")
						return;
				}
				if (DoubleClickItem != null)
					DoubleClickItem(this, null);
			} catch (Exception error) {
				LogUtility.LogError(error);
			}
		}
		#endregion
	}
}
