/*
 * Exception holding the source URI and target URIs of a copy task whose creation failed. No
 * message is passed to the base Exception.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Exceptions
{
  public class CreateCopyTaskFailedException : Exception
  {
    private readonly Uri m_SourceUri;
    private readonly Uri[] m_TargetUris;

    /// <summary>
    /// Wraps the single target in a one-element array.
    /// </summary>
    public CreateCopyTaskFailedException(Uri sourceUri, Uri targetUri)
      :this(sourceUri, new [] { targetUri })
    {
    }

    public CreateCopyTaskFailedException(Uri sourceUri, Uri[] targetUris)
    {
      m_SourceUri = sourceUri;
      m_TargetUris = targetUris;
    }

    public Uri SourceUri
    {
      get { return m_SourceUri; }
    }

    public Uri[] TargetUris
    {
      get { return m_TargetUris; }
    }
  }
}
