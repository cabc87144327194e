/*
 * Creates peak filters for processing methods and turns the XML written by
 * Cm6CustomSpectraFilterBuilder back into a SpectraMatchQueryDataModel.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using log4net;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Spectrum;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
  public class SpectraMatchHelper : ISpectraMatchHelper
  {
    private const string QueryModelId = "SpectraMatchQueryDataModel";
    private static readonly ILog s_Logger = LogManager.GetLogger( typeof( SpectraMatchHelper ) );

    #region ISpectraMatchHelper

    public ISpectraMatchPeakFilter CreatePeakFilter( IProcessingMethod method )
    {
      return new PeakSpectraMatchFilter( method );
    }
    #endregion

    internal static SpectraMatchQueryDataModel Deserialize( string blob )
    {
      try
      {
        if( string.IsNullOrEmpty( blob ) )
        {
          return null;
        }
        var document = new XmlDocument();
        document.LoadXml( blob );
        // The reader is given SpectraMatchQueryDataModel as a known type, and the model is read
        // from the QueryModelId element.
        var reader = new CmDataReader( document, new[] { typeof( SpectraMatchQueryDataModel ) } );
        SpectraMatchQueryDataModel result = reader.Source.ReadKnownObject<SpectraMatchQueryDataModel>( QueryModelId, true );
        return result;
      }
      catch( Exception ex )
      {
        // Any failure, such as malformed XML, is logged and returned as null, which
        // PeakSpectraMatchFilter treats as no filter.
        s_Logger.Error( "Failed to deserialize spectra match query model", ex );
        return null;
      }
    }
  }
}
