using System;
using Mono.Addins;
using Brimerel.Chromeleon.Sdk.Addins;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.Properties;

namespace Mivotor.Chromeleon.Common.Addins
{
  /// <summary>
  /// An add-in command at an extension node. Only an add-in signed with the internal certificate
  /// runs as it is; one signed with an external certificate needs the SDK runtime licence, and an
  /// unsigned or wrongly signed one never runs.
  /// </summary>
  internal abstract class CommandInfo<T> : ICommandInfo<T>
  {
    protected CommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
    {
      Node = node;
      State = state;
    }

    protected ExtensionNode Node { get; private set; }

    protected SignatureState State { get; private set; }

    public abstract T Instance { get; }

    public abstract bool IsEnabled(out string message);

    public abstract bool IsEnabled();

    protected string AddinName
    {
      get { return Node.Addin != null && !string.IsNullOrEmpty(Node.Addin.Id) ? Node.Addin.Id : Resources.AddinNameNotAvailable; }
    }

    protected bool IsAddinEnabled()
    {
      return Node.Addin != null && AddinManager.Registry.IsAddinEnabled(Node.Addin.Id);
    }

    protected bool CanRunInProcess(out string message)
    {
      message = string.Empty;
      switch (State)
      {
        case SignatureState.Valid:
          return true;
        case SignatureState.ExternalCertificate:
          if (HasSdkRuntimeLicense())
            return true;
          message = string.Format(Resources.NoAddinRuntimeLicense, AddinName);
          return false;
        case SignatureState.InvalidCertificate:
          message = string.Format(Resources.InvalidSdkAddinSignature, AddinName);
          return false;
        default:
          message = string.Format(Resources.AddinSignatureMissing, AddinName);
          return false;
      }
    }

    /// <summary>
    /// Asks the licence service for the SDK runtime feature of this station; any failure counts
    /// as no licence.
    /// </summary>
    private static bool HasSdkRuntimeLicense()
    {
      try
      {
        var licenseClient = ServiceLocator.GetService<ILicenseClient>();
        if (licenseClient == null)
          return false;
        var id = new LicenseUserIdentification(LicenseUserIdentificationType.ChromeleonClientStation, Guid.Empty, Environment.MachineName);
        var license = licenseClient.GetLicense(id, new FeatureSet(new LicenseFlagAssignments(LicenseFeatures.SdkRuntime)));
        return license != null && license.LicenseError == LicenseError.None && !license.Expired
               && license.GrantedLicense != null && license.GrantedLicense[LicenseFeatures.SdkRuntime] > 0;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }

  /// <summary>
  /// A command whose node names the type to create; the instance is created on first use, and a
  /// node that gives none is not asked again.
  /// </summary>
  internal abstract class TypeCommandInfo<T> : CommandInfo<T> where T : class
  {
    private T m_Instance;
    private bool m_InstanceInitialized;

    protected TypeCommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
      : base(manager, node, state)
    {
    }

    public override T Instance
    {
      get
      {
        if (!m_InstanceInitialized)
        {
          var typeNode = Node as TypeExtensionNode;
          if (typeNode != null)
            m_Instance = typeNode.CreateInstance() as T;
          m_InstanceInitialized = true;
        }
        return m_Instance;
      }
    }

    public override bool IsEnabled(out string message)
    {
      message = string.Empty;
      if (!IsAddinEnabled())
        return false;
      return CanRunInProcess(out message);
    }

    public override bool IsEnabled()
    {
      string message;
      return IsEnabled(out message);
    }
  }

  /// <summary>
  /// A menu command of an add-in.
  /// </summary>
  internal class MenuCommandInfo : TypeCommandInfo<IMenuCommand>, IMenuCommandInfo
  {
    public MenuCommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
      : base(manager, node, state)
    {
    }

    private MenuCommandNode MenuNode
    {
      get { return Node as MenuCommandNode; }
    }

    /// <summary>The name the node gives (its id where it gives none).</summary>
    public string Name
    {
      get { return MenuNode != null && !string.IsNullOrEmpty(MenuNode.Name) ? MenuNode.Name : Node.Id; }
    }

    public string Description
    {
      get { return MenuNode != null ? MenuNode.Description ?? string.Empty : string.Empty; }
    }

    /// <summary>The image the node names among its add-in's resources (none where it names none).</summary>
    public System.Drawing.Image Image
    {
      get { return MenuNode != null ? MenuNode.GetImage() : null; }
    }

    /// <summary>Hands the command the context of the view whose menu shows it.</summary>
    public void AssignCommandContext(ICommandContext context)
    {
      if (Instance != null)
        Instance.CommandContext = context;
    }
  }

  /// <summary>
  /// An instrument ready check of an add-in.
  /// </summary>
  internal class ReadyCheckCommandInfo : TypeCommandInfo<Brimerel.Chromeleon.Sdk.Addins.Instruments.IReadyCheckCommand>
  {
    public ReadyCheckCommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
      : base(manager, node, state)
    {
    }
  }

  /// <summary>
  /// A sequence ready check of an add-in.
  /// </summary>
  internal class SequenceReadyCommandInfo : TypeCommandInfo<Brimerel.Chromeleon.Sdk.Addins.Sequence.ISequenceReadyCommand>
  {
    public SequenceReadyCommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
      : base(manager, node, state)
    {
    }
  }
}
