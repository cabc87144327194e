using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Utilities;
using System.Drawing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
	/// <summary>
	/// The PrinterLayoutObjectControlsInformation class is used to store the creators for an object type
	/// </summary>
    class PrinterLayoutObjectControlsInformation
	{
        /// <summary>
        /// Lets ConvertToString return the resource description of a member, which GroupName uses
        /// as its fallback.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        internal enum ObjectCategory
		{
            /// <summary>
            /// Each argument is a resource key naming the display text of its category.
            /// </summary>
            [ResourceDescription("ReportTableTools", typeof(Resources))]
            ReportTable,
			[ResourceDescription("ReportFormulaTools", typeof(Resources))]
			ReportFormula,
			[ResourceDescription("PlotTools", typeof(Resources))]
			Plot,
			[ResourceDescription("GraphicTools", typeof(Resources))]
			Graphic
		}

        private IPrinterLayoutObjectControls m_PrinterLayoutObjectControls;
        private Color m_GroupColor;
        private ObjectCategory m_ObjectCategory;
        private string m_GroupName;

		#region Constructors

        /// <summary>
        /// Without a group name, GroupName falls back to the category's display text.
        /// </summary>
        public PrinterLayoutObjectControlsInformation(IPrinterLayoutObjectControls controls, Color groupColor, ObjectCategory objectCategory, bool activated)
			: this(controls, groupColor, objectCategory, null, activated)
        {
        }

        public PrinterLayoutObjectControlsInformation(IPrinterLayoutObjectControls controls, Color groupColor, ObjectCategory objectCategory, string groupName, bool activated)
        {
			m_PrinterLayoutObjectControls = controls;
			m_GroupColor = groupColor;
            m_ObjectCategory = objectCategory;
			// A null or empty name here selects the category text in GroupName.
			m_GroupName = groupName;
            this.IsActivated = activated;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the printer layout objects controls.
        /// </summary>
		public IPrinterLayoutObjectControls PrinterLayoutObjectControls
        {
			get { return m_PrinterLayoutObjectControls; }
        }

		/// <summary>
		/// Gets the group color.
		/// </summary>
		public Color GroupColor
		{
			get { return m_GroupColor; }
		}

        /// <summary>
        /// Gets the category name of this printer layout object controls info
        /// </summary>
        public ObjectCategory Category
        {
            get { return m_ObjectCategory; }
        }

		/// <summary>
		/// Gets the group name.
		/// </summary>
		public string GroupName
		{
			get
			{
				if (string.IsNullOrEmpty(m_GroupName))
				{
					// Conversion goes through EnumDescriptionConverter, so the result is the
					// localized description, not the enum member name.
					TypeConverter cvt = TypeDescriptor.GetConverter(typeof(ObjectCategory));
					return cvt.ConvertToString(this.Category);
				}
				else
				{
					return m_GroupName;
				}
			}
		}

        /// <summary>
        /// Gets or sets the IsActivated of this printer layout object controls info
        /// True is it shall be shown in the printer layout object toolbox
        /// </summary>
        public bool IsActivated
        {
            // The only member that can change after construction. It is set from the constructor
            // argument.
            get;
            set;
        }

        #endregion
    }
}
