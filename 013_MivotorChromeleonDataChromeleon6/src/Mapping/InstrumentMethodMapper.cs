/*
 * Builds a new method from a Chromeleon 6 program file. LoadData resolves the item's object
 * location, opens its program file, and sets creation and update times. It copies the script text
 * into the method, then converts each third-party data block of the file. Finally it assigns the
 * method and serializes it. The program file and location COM objects are released in the finally
 * block, whether reading succeeds or throws.
 */
using System.Text;
using CM6SDKLib;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.InstrumentMethod.Implementation.Import;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	/// Maps a Chromeleon 6 instrument-method to a CM7 instrument-method
	/// </summary>
	internal class InstrumentMethodMapper : BaseChromeleon6Mapper
	{
		public InstrumentMethodMapper(Chromeleon6ConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(IInstrumentMethod))
		{
		}

		public override void LoadData(IDataItem item)
		{
			var data = ((InstrumentMethod)item).Data;
			CmObjLocation location = GetObjLocation(item);
			// Starts as null so that it is defined in the finally block even when PgmFile() throws
			// before assigning it.
			CmPgmFile cm6PgmFile = null;
			try
			{
				InitializeCreationAndUpdateTime(data);
				cm6PgmFile = location.PgmFile();
				// The method is made anew from the program: its script and the data blocks of other programs.
				var method = new Method();
				ReadCm6Script(cm6PgmFile, method);
				Read3rdPartyData(cm6PgmFile, method);
				data.Method = method;
				// Called only after the method has been filled and assigned to the data.
				data.SerializeMethod();
			}
			finally
			{
				SafeReleaseComObject(cm6PgmFile);
				SafeReleaseComObject(location);
			}
		}

		private static void ReadCm6Script(CmPgmFile cm6PgmFile, Mivotor.Chromeleon.InstrumentMethod.Interfaces.IMethod method)
		{
			var scriptBuilder = new StringBuilder();
			// AppendLine adds Environment.NewLine after every line, so lines "A" and "B" give "A",
			// newline, "B", newline.
			foreach (string line in cm6PgmFile.PgmLines)
			{
				scriptBuilder.AppendLine(line);
			}

			{
				var scriptData = new LegacyMethodScriptData(scriptBuilder.ToString());
				scriptData.WriteTo(method.MethodData);
			}
		}

		private static void Read3rdPartyData(CmPgmFile cm6PgmFile, Mivotor.Chromeleon.InstrumentMethod.Interfaces.IMethod method)
		{
			// PGM file can contain any amount of 3rd party data blocks
			var dataCount = cm6PgmFile.Get3rdPartyDataCount();
			// Blocks are read by index from 0 to dataCount - 1, so a count of 0 adds no blocks.
			for (var cm6Index = 0; cm6Index < dataCount; cm6Index++)
			{
				var cm6DataId = cm6PgmFile.Get3rdPartyDataId(cm6Index);
				// A block with a null or empty id is logged as fatal and skipped, but the loop
				// goes on with the next block.
				if (string.IsNullOrEmpty(cm6DataId))
				{
					var msg = Resources.CM6_ERR_InvalidBlobDataId;
					ImportLog.Write(new LogEntry(ImportIssue.Unknown, Severity.Fatal) { Message = msg });
				}
				else if (cm6DataId == "com.mivotor.com.tandemsystem")
				{
					int nrOfHardwarePasses = 0;
					int nrOfPasses = 0;
					double massIsolationWdth = 0;
					double collisionEnergy = 0;
					string collisionGasUID = null;
					// The tandem-system block is read through its own call rather than by index;
					// the ref values start at zero and null.
					cm6PgmFile.GetX2TandemData(ref nrOfHardwarePasses, ref nrOfPasses, ref massIsolationWdth,
						ref collisionEnergy, ref collisionGasUID);

					IMethodDataBlock dataBlock = MethodDataBlockImport.CreateLegacyX2TandemDataBlock(nrOfHardwarePasses,
						nrOfPasses, massIsolationWdth, collisionEnergy, collisionGasUID);
					method.MethodData.SetData(dataBlock);

					const string msg = "Imported CM6 X2 Tandem data";
					ImportLog.Log4NetLog.InfoFormat(msg);
				}
				else
				{
					// Any other id is read as raw data by index and converted; the log shows its
					// id, byte length and resulting block id.
					var cm6Data = cm6PgmFile.Get3rdPartyData(cm6Index);
					IMethodDataBlock dataBlock = MethodDataBlockImport.CreateDataBlockFromCm6Data(cm6DataId, cm6Data);

					var msg = string.Format("Imported CM6 3rdParty PGM data with id = '{0}', size = {1} bytes, CM7 data id = {2}", cm6DataId,
						cm6Data.Length, dataBlock.ID);
					ImportLog.Log4NetLog.InfoFormat(msg);
					method.MethodData.SetData(dataBlock);
				}
			}
		}
	}
}
