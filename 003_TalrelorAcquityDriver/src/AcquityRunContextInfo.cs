using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.DDK.Implementation;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
   /// <summary>
   /// Represents the IRunContext information on a general basis.
   /// </summary>
   internal class AcquityRunContextInfo
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="rc">Pass the current RunContext to this class.</param>
      internal AcquityRunContextInfo(IRunContext rc)
      {
         m_RunC = rc;
         // The capacity is only a starting size; the list grows beyond 15 entries.
         ChannelInfos = new List<ChannelInfo>(15);
      }

      /// <summary>
      /// Cache the method XML content in this class.
      /// </summary>
      /// <param name="id">The BlobData Key for the method.</param>
      /// <param name="errMsg">Return by reference an error message if a problem occurred.</param>
      /// <returns>The converted XmlNode of the method. Null if failed.</returns>
      internal XmlNode GetMethodFromBlobData(string id, out string errMsg)
      {
         XmlNode methodDoc;
         if ((null != m_RunC) && (null != m_RunC.BlobData))
         {
            errMsg = string.Empty;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities referenced
            // by the method text.
            doc.XmlResolver = null;

            foreach (BlobFE blob in m_RunC.BlobData)
            {
               // Only the first blob with a matching key is used; later duplicates are ignored.
               if (blob.Key() == id) // e.g. ID_METHOD
               {
                  string xml = ConvertMethod(blob.Data());

                  try
                  {
                     doc.LoadXml(xml);
                  }
                  catch (XmlException xmlException)
                  {
                     errMsg = xmlException.Message + Environment.NewLine + xmlException.StackTrace;
                     return null;
                  }

                  // The cached document is replaced only after a successful parse, so a failed
                  // load leaves any earlier document in place.
                  m_MethodDoc = doc;
                  return doc;
               }
            }

            // The run context has blob data but no entry with this key.
            errMsg = Resources.ERR_LoadingPgmScript;
            return null;
         }

         // not enough information to get the method
         errMsg = Resources.ERR_GetMethodFromPgm;
         return null;

      }

      /// <summary>
      /// Convert the method into Xml.
      /// </summary>
      /// <param name="method">The read and converted string array from the pgm.</param>
      /// <returns>The method in string format.</returns>
      private string ConvertMethod(byte[] method)
      {
         var builder = new StringBuilder(512);
         for (int i = 0; i < method.Length; i++)
         {
            // Each byte becomes one char with the same code, so only single-byte text survives
            // intact; multi-byte UTF-8 sequences are split into separate chars. An empty array
            // gives an empty string, which LoadXml then rejects.
            builder.Append((char)method[i]);
         }

         // The raw text is cached before parsing, so ConvertedMethodXml holds it even when LoadXml
         // later fails.
         m_TalrelorMethodXml = builder.ToString();
         return ConvertedMethodXml;
      }

      /// <summary>
      /// Retrieve all program entries for the given program between startTime and endTime within the passed run context.
      /// </summary>
      /// <typeparam name="T">Specify for which type the entries shall be returned.</typeparam>
      /// <returns>The pgm steps of given type in chronological order.</returns>
      [SuppressMessage("COMMON.Talrelor.Chromeleon", "AgileProgrammingRules.MethodAllowedRowsCountPolicy", Justification = "Yield around statement has only 8 rows.")]
      internal IEnumerable<T> GetProgramStepsOfType<T>() where T : class
      {
         if ((null != m_RunC) && (null != m_RunC.ProgramSteps) && (0 < m_RunC.ProgramSteps.Count))
         {
            foreach (object step in m_RunC.ProgramSteps)
            {
               if (step is T)
               {
                  yield return step as T;
               }
            }
         }
         else
         {
            // With no steps the sequence is not empty: it yields exactly one null item, so callers
            // must skip nulls. Nothing runs until the result is enumerated.
            yield return default(T);
         }
      }

      /// <summary>
      /// Iterates through the program steps and returns all values for the given instrument property value.
      /// </summary>
      /// <typeparam name="T">The type of property (must implement IProperty).</typeparam>
      /// <param name="prop">The property object to search for.</param>
      /// <param name="results">Returns the values found in the pgm steps.</param>
      /// <returns>True if successful. </returns>
      internal bool GetNumericParametersFromPgm<T>(T prop, out double?[] results) where T : class, IProperty
      {
         results = null;
         if ((null == m_RunC) || (null == prop))
         {
            return false;
         }

         var resultsList = new List<double?>(4);
         if ((null != m_RunC.ProgramSteps) && (0 < m_RunC.ProgramSteps.Count))
         {
            foreach (IProgramStep step in m_RunC.ProgramSteps)
            {
               var propStep = step as IPropertyAssignmentStep;
               if ((null != propStep) && (null != propStep.Property) && (null != propStep.Value))
               {
                  T registeredProperty = propStep.Property as T;
                  // Matches by reference, so only the same property instance counts, not an equal
                  // one.
                  if (registeredProperty == prop)
                  {
                     if (propStep.Value is IDoublePropertyValue)
                     {
                        IDoublePropertyValue dpv = propStep.Value as IDoublePropertyValue;
                        if (null != dpv)
                        {
                           resultsList.Add(dpv.Value);
                        }
                     }
                     else if (propStep.Value is IIntPropertyValue)
                     {
                        IIntPropertyValue ipv = propStep.Value as IIntPropertyValue;
                        if (null != ipv)
                        {
                           // Int values are widened to double so both kinds end up in one result
                           // list.
                           resultsList.Add(ipv.Value);
                        }
                     }
                  }
               }
            }

            // Results stays null when there are no program steps; it becomes an empty array when
            // steps exist but none match.
            results = resultsList.ToArray();
         }

         // False both when no steps exist and when steps exist without a numeric assignment to
         // this property.
         return (0 < resultsList.Count);
      }

      /// <summary>
      /// Iterates through the program steps and returns position and volume from the inject command.
      /// </summary>
      /// <param name="injectCmd">The inject command to search for.</param>
      /// <param name="position">Tray position to which to move to.</param>
      /// <param name="volume">Volume to inject</param>
      /// <returns>True if successful. </returns>
      internal bool GetInjectParameters(ICommand injectCmd, out int? position, out double? volume)
      {
         // -1 marks "not found"; null means the parameter exists but holds no value of the
         // expected type.
         position = -1;
         volume = -1;
         if ((null == injectCmd) || (null == m_RunC) || (null == m_RunC.ProgramSteps))
         {
            return false;
         }

         foreach (object o in m_RunC.ProgramSteps)
         {
            ICommandStep step = o as ICommandStep;
            // Only the first step using this exact command instance is read.
            if ((null != step) && (step.Command == injectCmd))
            {
               IParameter p = step.Command.FindParameter("Position");
               if (null != p)
               {
                  var value = step.ParameterValue(p) as IIntParameterValue;
                  position = value == null ? null : value.Value;
               }

               p = step.Command.FindParameter("Volume");
               if (null != p)
               {
                  var value = step.ParameterValue(p) as IDoubleParameterValue;
                  volume = value == null ? null : value.Value;
               }

               // True even when neither Position nor Volume was found on the command.
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Determine if the current run is ready check or an independent pre exec check.
      /// </summary>
      internal bool IsReadyCheck
      {
         get
         {
            // A pre exec check also reports IsReadyCheck, so it is excluded here to keep the two
            // flags exclusive.
            return (null == m_RunC) ? false : m_RunC.IsReadyCheck && !m_RunC.IsPreExecCheck;
         }
      }

      /// <summary>
      /// Determine if the current run is a pre exec check.
      /// </summary>
      internal bool IsPreExecCheck
      {
         get
         {
            return (null == m_RunC) ? false : m_RunC.IsPreExecCheck;
         }
      }

      /// <summary>
      /// Determines whether the current situation is abnormal e.g. power failure or driver emegency.
      /// </summary>
      internal bool IsErrorSzenario
      {
         // Either an emergency or a power failure counts.
         get { return (null == m_RunC) ? false : (m_RunC.IsEmergency || m_RunC.IsPowerFailure); }
      }

      /// <summary>
      /// Determines whether there is a blank inject entry in the program.
      /// </summary>
      internal bool HasPgmBlankInject { get; set; }

      /// <summary>
      /// Determines whether there is a real inject broadcast.
      /// </summary>
      internal bool HasRealInjectBroadcast { get; set; }

      /// <summary>
      /// Determines whether there is a blank inject event.
      /// </summary>
      internal bool HasInjectBlankBroadcast { get; set; }

      /// <summary>
      /// Determines whether there is a inject entry in the program.
      /// </summary>
      internal bool HasPgmInjectCmd { get; set; }

      /// <summary>
      /// Gets or sets the full loop option of the Sample Manager.
      /// </summary>
      /// <remarks>True = Partial Loop Off.</remarks>
      internal bool? IsFullLoopOptionSelected { get; set; }

      /// <summary>
      /// Gets or sets the skip injection option of the Sample Manager.
      /// </summary>
      /// <remarks>True = Skip Injection Enabled.</remarks>
      internal bool? IsSkipInjectionSelected { get; set; }

      /// <summary>
      /// Gets or sets the inject command step the sample manager is executing.
      /// </summary>
      internal ICommandStep SamplerInjectCmdStep { get; set; }

      /// <summary>
      /// Determines whether we use FLR scan mode.
      /// </summary>
      internal bool IsScanModeActiveForFlr { get; set; }

      /// <summary>
      /// Gets or sets the ActiveChannelsXml string and as side effect constructs the corresponding 
      /// XmlNode from it for easy access to its content. 
      /// </summary>
      internal string ActiveChannelsXml
      {
         get
         {
            return m_ActiveChannelsXml;
         }
         set
         {
            m_ActiveChannelsXml = value;
            // Null or empty clears the parsed document but still stores the value.
            if (string.IsNullOrEmpty(value))
            {
               m_ActiveChannelsDoc = null;
               return;
            }

            try
            {
               XmlDocument doc = new XmlDocument();
               // Prevents resolution of external DTDs or entities from the channel XML.
               doc.XmlResolver = null;
               doc.LoadXml(value);
               m_ActiveChannelsDoc = doc;
            }
            catch (XmlException)
            {
               // Invalid XML leaves the raw string stored while the document is null, so the two
               // can disagree.
               m_ActiveChannelsDoc = null;
            }
         }
      }

      /// <summary>
      /// Gets the XmlNode representation of the method stored in m_ActiveChannelsXml.
      /// </summary>
      internal XmlNode ActiveChannelsDoc
      {
         get { return m_ActiveChannelsDoc; }
      }

      /// <summary>
      /// Gets the method xml cached in this class.
      /// </summary>
      internal string ConvertedMethodXml
      {
         get { return m_TalrelorMethodXml; }
      }

      /// <summary>
      /// Gets or sets the list of channel info items.
      /// </summary>
      internal IList<ChannelInfo> ChannelInfos { get; set; }

      /// <summary>
      /// Gets or sets whether the method xml to use contains and overlapped channel (idle channel) or not.
      /// </summary>
      internal bool IsOverlappedActivatedInMethod { get; set; }

      /// <summary>
      /// Gets the method xml converted into an XmlNode object.
      /// </summary>
      internal XmlNode TalrelorMethodDoc { get { return m_MethodDoc; } }

      /// <summary>
      /// Adds the given IAcquityChannel to the list of selected channels if not already present.
      /// </summary>
      /// <param name="chan">The IAcquityChannel.</param>
      internal void AddActiveChannel(IAcquityChannel chan)
      {
         if (null == chan)
         {
            return;
         }

         if (null == m_ChannelsSelectedForDataAcq)
         {
            // Created on first use; until then every channel counts as not selected.
            m_ChannelsSelectedForDataAcq = new Dictionary<IAcquityChannel, bool>();
         }
         if (m_ChannelsSelectedForDataAcq.ContainsKey(chan))
         {
            // The value is always true, so adding a channel twice changes nothing.
            m_ChannelsSelectedForDataAcq[chan] = true;
            return;
         }

         m_ChannelsSelectedForDataAcq.Add(chan, true);
      }

      /// <summary>
      /// Checks, if the given IAcquityChannel is present in the selected channels list.
      /// </summary>
      /// <param name="chan">The IAcquityChannel.</param>
      /// <returns>True, if the channel is selected.</returns>
      internal bool IsChannelSelectedForDataAcq(IAcquityChannel chan)
      {
         if ((null == chan) || (null == m_ChannelsSelectedForDataAcq))
         {
            return false;
         }

         if (false == m_ChannelsSelectedForDataAcq.ContainsKey(chan))
         {
            return false;
         }

         // Only true entries are ever written, so a present key always yields true.
         return m_ChannelsSelectedForDataAcq[chan];
      }

      #region Private members
      private readonly IRunContext m_RunC   = null;
      private string               m_TalrelorMethodXml   = null;
      private XmlNode              m_MethodDoc         = null;
      private string               m_ActiveChannelsXml = null;
      private XmlNode              m_ActiveChannelsDoc = null;

      private Dictionary<IAcquityChannel, bool> m_ChannelsSelectedForDataAcq = null;
      #endregion Private members
   }
}
