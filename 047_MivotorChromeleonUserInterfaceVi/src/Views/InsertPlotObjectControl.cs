using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Chromeleon.Help;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class InsertPlotObjectControl : Office2007Form
    {
        public InsertPlotObjectControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates insertSheetObjectControl.
            InitializeObjectList();
            // Escape clicks the embedded control's cancel button, so it closes the dialog with
            // Cancel. The cast fails if that button is not an IButtonControl.
            CancelButton = (IButtonControl)insertSheetObjectControl.CancelButton;
            insertSheetObjectControl.OkButtonClicked += insertSheetObjectControl_OkButtonClicked;
            insertSheetObjectControl.CancelButtonClicked += insertSheetObjectControl_CancelButtonClicked;
            insertSheetObjectControl.AddButtonText = Properties.Resources.AddPlotButtonText;
        }

        protected void InitializeObjectList()
        {
            // This group is for types of plots.
            var plotType = new ListViewGroup(Properties.Resources.InsertPlotDialog_PlotsGroup);
            insertSheetObjectControl.Groups.Add(plotType);

            // Add an icon to the image list for each type of plot
            foreach (var plotTypeForImage in Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PlotTypes.GetAllTypes())
            {
                // These names must match the strings from GetAllTypes exactly, or the trend plots
                // will appear in the list.
                if (plotTypeForImage != "Data Trending (Injections)"
                    && plotTypeForImage != "Data Trending (Peaks)")
                {
                    var iconImage = PrinterLayoutPlotFactory.GetImage(plotTypeForImage);
                    // Some of the plots do not have valid images. In those cases, we use the generic
                    // images call "More Plots".
                    if (iconImage == null)
                    {
                        // Falling back keeps an image under every key the items use.
                        iconImage = Properties.Resources.MorePlots_32x32;
                    }

                    this.insertSheetObjectControl.Images.Add(plotTypeForImage, iconImage);

                    // Add list items for each type of plot and couple each icon with its respective item
                    var plotSelectButton = new ListViewItem(PrinterLayoutPlotFactory.GetLocalizedName(plotTypeForImage), plotTypeForImage);
                    plotSelectButton.Tag = plotTypeForImage;
                    plotSelectButton.Group = plotType;
                    this.insertSheetObjectControl.Items.Add(plotSelectButton);
                }
            }
        }

        /// <summary>
        /// This method returns the selected sheet object.
        /// </summary>
        public String SelectedPlot
        {
            get { return this.insertSheetObjectControl.SelectedSheetObject; }
        }

        private void insertSheetObjectControl_CancelButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void insertSheetObjectControl_OkButtonClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the form from entering its built-in context help mode, so the click
            // only opens the help topic.
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, HelpTopicId.DioICPeviewAdd);
        }
    }
}
