/*
 * Creates MS detection settings report tables for a data presentation environment and identifies
 * its kind by the type id "ms_detection_settings". CreateTable does no more than call
 * CreateDefaultTable, so every table it returns is a new one holding only the environment and guid
 * passed in.
 */
#region using -----------------------------------------------------------------

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

#endregion
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
   public class MsDetSettingsReportTableCreator : IReportTableCreator, IObjectWithTypeId
   {
      public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
      {
         return CreateDefaultTable(environment, guid);
      }

      public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
      {
         return new MsDetectionSettingsReportTable
         {
            Environment = environment,
            TableGuid = guid
         };
      }

      public string ObjectTypeID { get { return "ms_detection_settings"; } }
   }
}
