/*
 * Draws and edits a grid cell that holds a SetupCondition through a drop-down. The cell model
 * creates this renderer and hands it the injection list, which is passed on to the
 * SetupConditionDropDownControl once the drop-down container is built. Before the drop-down opens,
 * the control is sized to the cell and given a clone of the cell value. Edits raise ValueChanged,
 * which writes the new value into both the control value and the grid model. OnDraw shows text for
 * each-injection or query conditions, and otherwise a row of icons that are faded for excluded
 * injection types.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	internal class SetupConditionDropDownCellRenderer : GridDropDownCellRenderer
	{
		/// <summary>
		/// Null until InitializeDropDownContainer runs, so the InjectionList setter must check it
		/// before forwarding.
		/// </summary>
		private SetupConditionDropDownControl m_SheetConditionsControl;
		/// <summary>
		/// Kept here so that a list set before the drop-down control exists is applied when the
		/// control is created.
		/// </summary>
		private IList<IInjection> m_InjectionList;

		/// <summary>
		///  Constructor
		/// </summary>
		public SetupConditionDropDownCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : 
			base(grid, cellModel)
		{
			// Click in cell
			DropDownButton = new GridCellComboBoxButton(this);
			DropDownImp.InitFocusEditPart = true;

			// With the text box disabled, the value can only be changed through the drop-down
			// control.
			DisableTextBox = true;
		}

		#region GridDropDownCellRenderer overridings

		/// <summary>
		/// Gets the drop down container
		/// </summary>
		public new GridDropDownContainer DropDownContainer
		{
			get { return (base.DropDownContainer); }
		}

		/// <summary>
		/// Gets the cell model instance
		/// </summary>
		private SetupConditionDropDownCellModel CellModel
		{
			// Null when the model is of any other type.
			get { return (Model as SetupConditionDropDownCellModel); }
		}

		internal IList<IInjection> InjectionList
		{
			get { return (m_InjectionList); }

			set 
			{ 
				m_InjectionList = value;

				// When the control does not exist yet, the stored list is picked up in
				// InitializeDropDownContainer instead.
				if (m_SheetConditionsControl != null)
				{
					m_SheetConditionsControl.InjectionList = value;
				}
			}
		}


		/// <summary>
		/// Initialize DropdowncContainer 
		/// </summary>
		protected override void InitializeDropDownContainer()
		{
			// The base call comes first so that DropDownContainer exists before the control is
			// added to it.
			base.InitializeDropDownContainer();

			//Create a control
			m_SheetConditionsControl = new SetupConditionDropDownControl();
			// The value-changed handler is attached once here, because the container and its
			// control are built only once per renderer.
			m_SheetConditionsControl.InjectionList = m_InjectionList;
			m_SheetConditionsControl.ValueChanged += OnValueChanged;

			//Add the control
			DropDownContainer.Controls.Add(m_SheetConditionsControl);
		}

		/// <summary>
		/// Event handler for cell drow down showing
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void DropDownContainerShowingDropDown(object sender, CancelEventArgs e)
		{
			if (DropDownContainer == null)
				return;

			// Either the style flag or the model's own ReadOnly flag is enough to stop the
			// drop-down from opening.
			if (StyleInfo.ReadOnly || CellModel.ReadOnly)
			{
				e.Cancel = true;
				return;
			}
		
			GridCurrentCell cc = Grid.CurrentCell;
			// Drawing the region using boundaries
			Rectangle rectCell = GetCellClientRectangle(cc.RowIndex, cc.ColIndex, StyleInfo, false);

			// The width covers the cell plus its button, and the height stays the control's own.
			// For example, a 120 px cell with a 17 px button gives a width of 137.
			m_SheetConditionsControl.Size = new Size(rectCell.Width + DropDownButton.Bounds.Width, m_SheetConditionsControl.Size.Height);
			// The control gets the result of Clone rather than the cell's own object. A cell value
			// that is not a SetupCondition gives null.
			m_SheetConditionsControl.Value = (ControlValue is SetupCondition) ? (ControlValue as SetupCondition).Clone() as SetupCondition : null;
			Size requestSize =  m_SheetConditionsControl.Size;
			GridCurrentCellShowingDropDownEventArgs showingDropDownArgs = new GridCurrentCellShowingDropDownEventArgs(requestSize);
			// Grid-level handlers can still cancel the drop-down; only when they do not is the
			// container resized.
			Grid.RaiseCurrentCellShowingDropDown(showingDropDownArgs);
			if (showingDropDownArgs.Cancel)
			{
				e.Cancel = true;
				return;
			}
			DropDownContainer.Size = requestSize;
		}

		/// <summary>
		/// Called when the drop down closes
		/// </summary>
		/// <param name="e">event arguments</param>
		public override void DropDownContainerCloseDropDown(object sender, PopupClosedEventArgs e)
		{
			base.DropDownContainerCloseDropDown(sender, e);
		}

		/// <summary>
		/// Called when the child UI(generally user editable dropdown controls like date time picker) is about to close
		/// </summary>
		/// <param name="childUI">The child UI which is used for editing cell value </param>
		/// <param name="popupCloseType">type of closing operation</param>
		public override void ChildClosing(IPopupChild childUI, PopupCloseType popupCloseType)
		{
			// When the user confirms on an editable cell but the grid refuses the change, the
			// method returns early and the base closing logic is skipped.
			if ((popupCloseType == PopupCloseType.Done && !IsReadOnly() && !NotifyCurrentCellChanging()))
			{	
				return;
			}
			base.ChildClosing(childUI, popupCloseType);
		}

		/// <summary>
		/// Method that is called when value changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnValueChanged(object sender, EventArgs e)
		{
			// The value is written to the control value and the grid model only if the grid allows
			// the change. The cell is redrawn in either case.
			if (NotifyCurrentCellChanging())
			{
				ControlValue = m_SheetConditionsControl.Value;
				Grid.Model[RowIndex, ColIndex].CellValue = m_SheetConditionsControl.Value;
				this.NotifyCurrentCellChanged();
			}
			Grid.InvalidateRange(GridRangeInfo.Cell(RowIndex, ColIndex), GridRangeOptions.None);
		}

		/// <summary>
		/// Save control value to cell model
		/// </summary>
		/// <returns></returns>
		protected override bool OnSaveChanges()
		{
			// The base result is ignored and success is always reported.
			base.OnSaveChanges();		
			return true;
		}

		#endregion  // End of GridDropDownCellRenderer overridings

		#region helper methods

		/// <summary>
		/// A default ColorMatrix is the identity, so setting only Matrix33, the alpha scale, to
		/// 0.25 draws the image at a quarter of its opacity.
		/// </summary>
		private static void DrawImage(Graphics g, Rectangle rectangle, Image image, bool drawSemiTransparent)
		{
			if (!drawSemiTransparent)
			{
				g.DrawImage(image, rectangle);
			}
			else
			{
                System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
				// Set to semi-transparency
				cm.Matrix33 = 0.25f;
				//Create image attributes
                System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
				ia.SetColorMatrix(cm);
				g.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
			}
		}

	    /// <summary>
	    /// A null condition counts as "each injection", so an empty cell shows the each-injection
	    /// text.
	    /// </summary>
	    private static bool ExecuteForEachInjection(SetupCondition value)
		{
			if (value == null)
			{
				return true;
			}
			
			return value.EachInjection;
		}

		#endregion   // End of helper methods

		/// <summary>
		/// Overridden Draw method. Draws cell with with current Setup Conditions settings
		/// </summary>
		/// <param name="g"></param>
		/// <param name="clientRectangle"></param>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="style"></param>
		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
			// Disabled cells get only the base drawing.
			if (Grid.Model[rowIndex, colIndex].Enabled)
			{
				SetupCondition setupCondition = Grid.Model[rowIndex, colIndex].CellValue as SetupCondition;
				//Draw icons only if Sequence is targeted
				if (((Grid.Model[rowIndex, 2].Enabled && (bool)Grid.Model[rowIndex, 2].CellValue) || !Grid.Model[rowIndex, 2].Enabled))
				{
					if (ExecuteForEachInjection(setupCondition))
					{
                        GridStaticCellRenderer.DrawText(g, Resources.SetupCondition_EachInjection, style.GdipFont, clientRectangle, style, style.TextColor, false);       
					}
					else
					{
						if (setupCondition != null)
						{
                            // An enabled query condition that has a query is shown as its report
                            // formula text instead of icons.
                            if (setupCondition.InjectionQueryCondition.Enabled && setupCondition.InjectionQueryCondition.InjectionQuery != null)
                            {
                                InjectionQuery query = new InjectionQuery();
                                string rf = query.GetReportFormula(setupCondition.InjectionQueryCondition.InjectionQuery);
                                GridStaticCellRenderer.DrawText(g, rf, style.GdipFont, clientRectangle, style, style.TextColor, false);
                            }
                            else
                            {
                                // Seven 16 px type icons are drawn left to right at offsets 0 to
                                // 96. Each one is faded when its injection type is not included.
                                DrawImage(g, new Rectangle(clientRectangle.Left, clientRectangle.Top, 16, 16), Resources.InjectionBlank_16x16, !setupCondition.InjectionTypeCondition.IncludeBlankRunInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 16, clientRectangle.Top, 16, 16), Resources.InjectionMatrix_16x16, !setupCondition.InjectionTypeCondition.IncludeMatrixBlankInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 32, clientRectangle.Top, 16, 16), Resources.InjectionSpiked_16x16, !setupCondition.InjectionTypeCondition.IncludeSpikedInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 48, clientRectangle.Top, 16, 16), Resources.InjectionUnspiked_16x16, !setupCondition.InjectionTypeCondition.IncludeUnspikedInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 64, clientRectangle.Top, 16, 16), Resources.InjectionStandard_16x16, !setupCondition.InjectionTypeCondition.IncludeStandardInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 80, clientRectangle.Top, 16, 16), Resources.InjectionValidation_16x16, !setupCondition.InjectionTypeCondition.IncludeValidationInjections);
                                DrawImage(g, new Rectangle(clientRectangle.Left + 96, clientRectangle.Top, 16, 16), Resources.InjectionUnknown_16x16, !setupCondition.InjectionTypeCondition.IncludeUnknownInjections);
                                // An 8 px gap separates the extended-condition icons, which sit at
                                // offsets 120, 136 and 152.
                                int interval = 8;
                                DrawImage(g, new Rectangle(clientRectangle.Left + 112 + interval, clientRectangle.Top, 16, 16), Resources.FirstInjection_16x16, !setupCondition.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.FirstInjection));
                                DrawImage(g, new Rectangle(clientRectangle.Left + 128 + interval, clientRectangle.Top, 16, 16), Resources.LastInjection_16x16, !setupCondition.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.LastInjection));
                                DrawImage(g, new Rectangle(clientRectangle.Left + 144 + interval, clientRectangle.Top, 16, 16), Resources.LastStandardInjection_16x16, !setupCondition.ExtendedInjectionTypeCondition.ExtendedCondition.HasFlag(ExtendedCondition.LastStandardInjection));
                                // Two gaps put this icon at offset 176, and it is faded while the
                                // query condition is disabled.
                                DrawImage(g, new Rectangle(clientRectangle.Left + 160 + 2 * interval, clientRectangle.Top, 16, 16), Resources.MoreConditions_16x16, !setupCondition.InjectionQueryCondition.Enabled);
                            }
						}						
					}
				}
			}
		}
	}
}
