using Mono.Addins;
using Brimerel.Chromeleon.Sdk.Addins;
using Brimerel.Chromeleon.Sdk.Addins.Workflow;

namespace Mivotor.Chromeleon.Common.Addins
{
  /// <summary>
  /// Wraps an add-in command that runs when a workflow starts.
  /// </summary>
  internal class WorkflowStartCommandInfo : CommandInfo<IWorkflowStartCommand>
  {
    private IWorkflowStartCommand m_Instance;
    private bool                  m_InstanceInitialized;

    /// <summary>
    /// Initializes the <see cref="WorkflowStartCommandInfo"/> class.
    /// </summary>
    /// <param name="manager">The third party manager.</param>
    /// <param name="node">The extension node.</param>
    /// <param name="state">The signature state.</param>
    public WorkflowStartCommandInfo(ThirdPartyManager manager, ExtensionNode node, SignatureState state)
      : base(manager, node, state)
    {
    }

    /// <summary>
    /// Gets the command instance, created on first access.
    /// </summary>
    public override IWorkflowStartCommand Instance
    {
      get
      {
        // The flag, not a null check, marks the first access, so a node that is not a
        // TypeExtensionNode or a failed cast yields null once and is never retried.
        if (!m_InstanceInitialized)
        {
          TypeExtensionNode typeNode = Node as TypeExtensionNode;
          if (typeNode != null)
          {
            m_Instance = typeNode.CreateInstance() as IWorkflowStartCommand;
          }
          // Set even when no instance was created, so a null result is cached for the life of this
          // object.
          m_InstanceInitialized = true;
        }
        return m_Instance;
      }
    }

    /// <summary>
    /// Determines whether the command is enabled.
    /// </summary>
    /// <param name="message">The reason if the command cannot run.</param>
    /// <returns>True if enabled.</returns>
    public override bool IsEnabled(out string message)
    {
      // Cleared first so the out value is defined on the disabled-addin path, where
      // CanRunInProcess is never asked.
      message = string.Empty;
      // A disabled add-in is reported as not enabled with an empty message.
      if (!IsAddinEnabled())
        return false;

      return CanRunInProcess(out message);
    }

    /// <summary>
    /// Determines whether the command is enabled.
    /// </summary>
    /// <returns>True if enabled.</returns>
    public override bool IsEnabled()
    {
      string message;
      return IsEnabled(out message);
    }
  }
}
