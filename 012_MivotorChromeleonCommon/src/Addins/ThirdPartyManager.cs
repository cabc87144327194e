/*
 * Decides a signature state for every registered add-in once, when the object is built, and hands
 * that state to the command info objects made for each menu or workflow extension point. The
 * constructor walks the add-in registry. For each add-in it hashes the main module assemblies and
 * checks the combined hash against an RSA signature stored as an add-in property, first with an
 * internal public key and then with an external one, both read from embedded XML resources. The
 * results live in a dictionary that the enumerating methods read lazily as callers iterate, so
 * nothing is verified again after construction.
 */
#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;
using log4net;
using Mono.Addins;
using Brimerel.Chromeleon.Sdk.Addins;
#endregion


namespace Mivotor.Chromeleon.Common.Addins
{
  public class ThirdPartyManager : IThirdPartyManager
  {
    /// <summary>
    /// Extension point paths read by the typed command enumerators below; menu paths are passed
    /// inline to GetMenuCommands instead.
    /// </summary>
    private const string SequenceReadyCommandPath = "/Sequence/Ready";
    private const string WorkflowStartCommandPath = "/eWorkflow/Wizard/Start";
    private const string WorkflowEndCommandPath = "/eWorkflow/Wizard/End";


    private const string ReadyCheckCommandPath = "/Instruments/ReadyCheck";


    // The resource ID of the internal certificate
    private const string InternalPublicKeyResource
      = "Mivotor.Chromeleon.Common.Addins.InternalAddinsPublicKey.xml";

    // The resource ID of the external certificate
    private const string ExternalPublicKeyResource
      = "Mivotor.Chromeleon.Common.Addins.ExternalAddinsPublicKey.xml";

    /// <summary>
    /// Loaded on first access through InternalPublicKey and ExternalPublicKey, so an add-in set
    /// with no usable signatures never reads the resources.
    /// </summary>
    private XmlDocument m_InternalPublicKey;
    private XmlDocument m_ExternalPublicKey;

    /// <summary>
    /// Filled only by the constructor, keyed by addin.Id; GetSignatureState reads it and treats any
    /// missing key as UnSigned.
    /// </summary>
    private readonly Dictionary<string, SignatureState> m_CachedAddinState
      = new Dictionary<string, SignatureState>();

    public ThirdPartyManager()
    {
      // Runs before any command can be enumerated, so every lookup sees a finished cache; the
      // static logger is ready because static fields are set before the first instance constructor
      // runs.
      CheckSignature();
    }

    private static readonly ILog s_Logger =
      LogManager.GetLogger(typeof(ThirdPartyManager));

    /// <summary>
    /// Get the public key of a certificate from an embedded resource
    /// </summary>
    /// <param name="resourceIdentifier">The id of the embedded resource</param>
    /// <returns>A Xml document of the embedded resource</returns>
    private static XmlDocument GetPublicKey(string resourceIdentifier)
    {
      // A null stream means no embedded resource has this name, which surfaces as
      // InvalidOperationException from the key property and then from CheckSignature.
      var stream = Assembly.GetExecutingAssembly()
        .GetManifestResourceStream(resourceIdentifier);
      if (stream == null)
      {
        throw new InvalidOperationException();
      }

      var document = new XmlDocument();
      document.Load(stream);
      return document;
    }

    [CLSCompliant(false)]
    public SignatureState CheckSignature(Addin addin)
    {
      s_Logger.InfoFormat("Signature check for: {0}; Name: {1}",
        addin.LocalId, addin.Name);
      // The Signature property holds a base64 RSA signature; if it is empty or missing, the add-in
      // is reported UnSigned without hashing anything.
      var signature = addin.Description.Properties.GetPropertyValue("Signature");

      if (!string.IsNullOrEmpty(signature))
      {
        var sha1 = new SHA1CryptoServiceProvider();
        BitArray all = null;
        // Each main module assembly that exists is hashed with SHA1 and folded into one value by
        // XOR, so the order of the assemblies does not change the result; files that are missing
        // are skipped without a log entry.
        foreach (string main in addin.Description.MainModule.Assemblies)
        {
          var assemblyPath = Path.Combine(addin.Description.BasePath, main);
          if (File.Exists(assemblyPath))
          {
            s_Logger.InfoFormat("Main module assembly: {0}", assemblyPath);
            using (var fileStream = new FileStream(assemblyPath,
              FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
              byte[] newhash = sha1.ComputeHash(fileStream);
              // Worked example: with one assembly the combined value is its own 20-byte hash; with
              // two assemblies, hashes A and B give A xor B. BitArray.Xor changes all in place and
              // returns it.
              all = all == null ? new BitArray(newhash) : all.Xor(new BitArray(newhash));
            }
          }
        }

        // If none of the listed assemblies exists on disk, all stays null and even a present
        // signature yields UnSigned.
        if (all != null)
        {
          // A SHA1 hash is 160 bits, so this allocates 20 bytes and copies the bits back in the
          // order they were read from the hashes.
          var calculated = new byte[all.Length / 8];
          all.CopyTo(calculated, 0);
          // The internal key is tried first, so a signature that matched both keys would be
          // reported Valid rather than ExternalCertificate.
          if (VerifyHash(InternalPublicKey, signature, calculated))
          {
            s_Logger.InfoFormat("Addin: {0} is signed with an internal certificate", addin.Id);
            return SignatureState.Valid;
          }

          if (VerifyHash(ExternalPublicKey, signature, calculated))
          {
            s_Logger.InfoFormat("Addin: {0} is signed with an external certificate", addin.Id);
            return SignatureState.ExternalCertificate;
          }

          // A signature that matches neither key, such as one made over different assembly bytes,
          // ends here.
          return SignatureState.InvalidCertificate;
        }
      }

      return SignatureState.UnSigned;
    }

    /// <summary>
    /// Verifies the hash.
    /// </summary>
    /// <param name="publicKey">the public key.</param>
    /// <param name="signature">The signature.</param>
    /// <param name="calculated">The calculated.</param>
    private static bool VerifyHash(XmlDocument publicKey, string signature,
      byte[] calculated)
    {
      var rsa = new RSACryptoServiceProvider();
      rsa.FromXmlString(publicKey.InnerXml);
      // A signature string that is not valid base64 throws FormatException here, which propagates
      // out of CheckSignature to its caller.
      byte[] signedData = Convert.FromBase64String(signature);
      // The calculated value is checked as a SHA1 digest, named by its OID, against the signed
      // data using only the public part of the key.
      return rsa.VerifyHash(calculated, CryptoConfig.MapNameToOID("SHA1"),
        signedData);
    }

    private void CheckSignature()
    {
      try
      {
        // Any exception, such as a duplicate add-in id in Add, a bad signature string or a missing
        // key resource, is caught once outside the loop; the add-ins not yet processed then stay
        // out of the cache and later report UnSigned.
        foreach (Addin addin in AddinManager.Registry.GetAddins())
        {
          SignatureState state = CheckSignature(addin);
          m_CachedAddinState.Add(addin.Id, state);
        }
      }
      catch (Exception ex)
      {
        s_Logger.Error("Failed to validate the add-in signatures", ex);
      }

    }

    /// <summary>
    ///   Gets the menu commands.
    /// </summary>
    /// <param name="path">The path.</param>
    private IEnumerable<IMenuCommandInfo> GetMenuCommands(string path)
    {
      // Lazy iterator: nodes are fetched and states are looked up only when the caller enumerates,
      // and this happens again on every enumeration.
      foreach (ExtensionNode node in AddinManager.GetExtensionNodes(path))
      {
        var state = GetSignatureState(node);
        yield return new MenuCommandInfo(this, node, state);
      }
    }

    private SignatureState GetSignatureState(ExtensionNode node)
    {
      SignatureState state;
      // The lookup key joins id and version with a comma; for example, Id Foo with Version 1.0
      // looks up "Foo,1.0". Any key absent from the cache yields UnSigned.
      string name = String.Format("{0},{1}", node.Addin.Id, node.Addin.Version);
      if (!m_CachedAddinState.TryGetValue(name, out state))
      {
        state = SignatureState.UnSigned;
      }
      return state;
    }

    /// <summary>
    /// Gets the internal public key.
    /// </summary>
    /// <value>The internal public key.</value>
    private XmlDocument InternalPublicKey
    {
      get
      {
        // Loaded only once; if the load throws, the field stays null and the next access tries the
        // load again.
        if (m_InternalPublicKey == null)
        {
          m_InternalPublicKey = GetPublicKey(InternalPublicKeyResource);
        }
        return m_InternalPublicKey;
      }
    }

    /// <summary>
    /// Gets the external public key.
    /// </summary>
    /// <value>The external public key.</value>
    private XmlDocument ExternalPublicKey
    {
      get
      {
        if (m_ExternalPublicKey == null)
        {
          m_ExternalPublicKey = GetPublicKey(ExternalPublicKeyResource);
        }
        return m_ExternalPublicKey;
      }
    }

    #region IThirdPartyManager Members

    /// <summary>
    /// Each public menu method only picks the extension path; the signature states come from the
    /// shared cache through GetMenuCommands.
    /// </summary>
    public IEnumerable<IMenuCommandInfo> GetDataBrowserContextMenuCommands()
    {
      return GetMenuCommands("/DataBrowser/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo> GetInjectionListContextMenuCommands()
    {
      return GetMenuCommands("/InjectionList/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo> GetConsoleToolsCommands()
    {
      return GetMenuCommands("/Console/Menu/Tools");
    }

    /// <summary>
    /// Gets the console data browser context menu commands.
    /// </summary>
    public IEnumerable<IMenuCommandInfo>
      GetConsoleDataContextMenuCommands()
    {
      return GetMenuCommands("/Console/Navigator/Data/ContextMenus");
    }

    /// <summary>
    /// Gets the console instrument context menu commands.
    /// </summary>
    public IEnumerable<IMenuCommandInfo>
      GetConsoleInstrumentsContextMenuCommands()
    {
      return GetMenuCommands("/Console/Navigator/Instruments/ContextMenus");
    }

    /// <summary>
    /// Gets the console procedure context menu commands.
    /// </summary>
    public IEnumerable<IMenuCommandInfo>
      GetConsoleProcedureContextMenuCommands()
    {
      return GetMenuCommands("/Console/Navigator/eWorkflow/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo> GetStudioToolsCommands()
    {
      return GetMenuCommands("/Studio/ApplicationMenu/Tools");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioDataProcessingContextMenuCommands()
    {
      return GetMenuCommands("/Studio/Navigator/DataProcessing/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioReportDesignerContextMenuCommands()
    {
      return GetMenuCommands("/Studio/Navigator/ReportDesigner/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioSpectralLibraryContextMenuCommands()
    {
      return GetMenuCommands("/Studio/Navigator/SpectralLibrary/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioElectronicReportContextMenuCommands()
    {
      return GetMenuCommands(
        "/Studio/Navigator/ElectronicReport/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioInstrumentMethodContextMenuCommands()
    {
      return GetMenuCommands(
        "/Studio/Navigator/InstrumentMethod/ContextMenus");
    }

    public IEnumerable<IMenuCommandInfo>
      GetStudioInjectionListContextMenuCommands()
    {
      return GetMenuCommands("/Studio/Navigator/InjectionList/ContextMenus");
    }

    public IEnumerable<ICommandInfo<Brimerel.Chromeleon.Sdk.Addins.Instruments.IReadyCheckCommand>>
      GetReadyCheckCommands()
    {
      // Uses the same lazy pattern as GetMenuCommands but is typed to ready-check commands, and
      // the nodes come from AddinManager.AddinEngine.
      foreach (ExtensionNode node
        in AddinManager.AddinEngine.GetExtensionNodes(ReadyCheckCommandPath))
      {
        var state = GetSignatureState(node);
        yield return new Common.Addins.ReadyCheckCommandInfo(this, node, state);
      }
     
    }

    public IEnumerable<ICommandInfo<Brimerel.Chromeleon.Sdk.Addins.Sequence.ISequenceReadyCommand>>
      GetSequenceReadyCommands()
    {
      foreach (ExtensionNode node in AddinManager.AddinEngine.GetExtensionNodes(
        SequenceReadyCommandPath))
      {
        var state = GetSignatureState(node);
        yield return new Common.Addins.SequenceReadyCommandInfo(this,
          node, state);
      }
    }

    /// <summary>
    /// Workflow start commands follow the same pattern, each wrapped with the cached signature
    /// state of its owning add-in.
    /// </summary>
    public IEnumerable<ICommandInfo<Brimerel.Chromeleon.Sdk.Addins.Workflow.IWorkflowStartCommand>>
      GetWorkflowStartCommands()
    {
      foreach (ExtensionNode node in AddinManager.AddinEngine.GetExtensionNodes(
        WorkflowStartCommandPath))
      {
        var state = GetSignatureState(node);
        yield return new Common.Addins.WorkflowStartCommandInfo(this, node,
          state);
      }
    }

    /// <summary>
    /// Workflow end commands follow the same pattern as the start commands, read from their own
    /// extension path.
    /// </summary>
    public IEnumerable<ICommandInfo<Brimerel.Chromeleon.Sdk.Addins.Workflow.IWorkflowEndCommand>>
      GetWorkflowEndCommands()
    {
      foreach (ExtensionNode node in AddinManager.AddinEngine.GetExtensionNodes(
        WorkflowEndCommandPath))
      {
        var state = GetSignatureState(node);
        yield return new Common.Addins.WorkflowEndCommandInfo(this, node,
          state);
      }
    }

    #endregion
  }
}
