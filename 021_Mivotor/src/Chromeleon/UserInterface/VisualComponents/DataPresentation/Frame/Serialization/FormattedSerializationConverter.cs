/*
 * Turns a legacy layout into formatted serialized output, and does the work lazily. The
 * constructor only stores the layout. The first WriteTo builds a private environment, creates one
 * object for each registered type id, and loads the layout's converted XML into the environment's
 * visualization data. It then has every category and object write its formatted visualization,
 * followed by custom formulas if the layout supplies them.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization
{
	using System;
	using System.Xml;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Utilities;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// Contains everything to convert a legacy presentation layout into a formatted DataPresentation.
	/// </summary>
	public class FormattedSerializationConverter : ICmFormattedSerializable
	{
		private FormattedSerializationConverterEnvironment m_Environment;
		private DataPresentationContextHelper m_ContextHelper;
		private IDataPresentationLayout m_Layout;

		/// <summary>
		/// Initializes an instance of FormattedSerializationConverter.
		/// </summary>
		/// <param name="layout">The layout to convert</param>
		/// <exception cref="ArgumentNullException">thrown if layout is null</exception>
		public FormattedSerializationConverter(IDataPresentationLayout layout)
		{
			if (layout == null)
			{
				throw new ArgumentNullException("layout");
			}
			m_Layout = layout;
		}

		#region ICmFormattedSerializable Members

		/// <summary>
		/// The environment used for the conversion; null until it has been set up.
		/// </summary>
		public IDataPresentationEnvironment Environment
		{
			// Stays null until the first WriteTo call.
			get { return m_Environment; }
		}

		private void SetupEnvironment()
		{
			m_Environment = new FormattedSerializationConverterEnvironment();

			foreach (string typeName in DataPresentationObjectFactory.AllObjectTypeIds)
			{
				// The returned object is not kept here; WriteTo reaches objects only through
				// m_Environment.Objects.
				DataPresentationObjectFactory.CreateObject(m_Environment, typeName);
			}
			m_ContextHelper = new DataPresentationContextHelper(m_Environment.Context);
			m_ContextHelper.CurrentDataPresentationLayout = m_Layout;

			// The layout XML is converted first, then wrapped in a reader whose Source is loaded
			// as visualization data.
			XmlDocument doc = SerializationDataDistributor.ConvertToCm7Data(m_Layout.XmlData);
			CmDataReader reader = new CmDataReader(doc, null);
			m_Environment.VisualizationData.LoadVisualization(reader.Source);

		}

		void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			// Setup runs once, so later writes reuse the same environment.
			if (m_Environment == null)
			{
				SetupEnvironment();
			}
			// Categories are written before objects, and formulas last.
			foreach (IDataPresentationCategory category in m_Environment.Categories)
			{
				category.AddFormattedVisualizationTo(target);
			}
			foreach (IDataPresentationObject obj in m_Environment.Objects)
			{
				obj.AddFormattedVisualizationTo(target);
			}

			ICustomFormulaSource formulaSource = m_Layout as ICustomFormulaSource;
			if (formulaSource != null)
			{
				CustomFormulaSourceHelper.WriteCustomFormulas(target, formulaSource);
			}
		}

		#endregion
	}
}
