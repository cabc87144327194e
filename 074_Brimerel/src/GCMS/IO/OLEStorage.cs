using System;
using Brimerel.GCMS.Win32;
using System.Runtime.InteropServices;

namespace Brimerel.GCMS.IO
{
  /// <summary>
  /// An object that represents a OLEStorage
  /// </summary>
  public class OLEStorage : IDisposable
  {
    /// <summary>
    /// The COM object used for storage.
    /// </summary>
    private IStorage m_storage;

    /// <summary>
    /// Creates an instance of the OLEStorage object using an existing IStorage COM object.
    /// </summary>
    /// <param name="storage">The COM object to base the instance on.</param>
    public OLEStorage(IStorage storage)
    {
      // Takes ownership of the COM object: Dispose releases it.
      m_storage = storage;
    }

    /// <summary>
    /// Creates an instance of a OLEStorage object using an OLE file. OLE files
    /// usually have an extension of .dat.
    /// </summary>
    /// <param name="fileName">The name of the OLE storage file</param>
    /// <param name="mode">The mode used to open the OLE Storage file</param>
    public OLEStorage(string fileName, StgMode mode)
    {
      m_storage = OLE32.StgOpenStorage(fileName, IntPtr.Zero, mode, IntPtr.Zero, 0);
    }

    /// <summary>
    /// Gets the COM Object representing the storage.
    /// </summary>
    public IStorage Storage
    {
      get { return m_storage; }
    }

    /// <summary>
    /// Opens the storage of an existing storage.
    /// </summary>
    /// <param name="storageName">The name of the storage to open.</param>
    /// <param name="mode">A 32 bit flag indicating how the storage is to be accessed,
    /// permission, sharing and elements of the name.</param>
    /// <returns></returns>
    public OLEStorage OpenStorage(string storageName, StgMode mode)
    {
      // The child wrapper owns the returned sub-storage and must be disposed separately from this
      // one.
      IStorage storage = m_storage.OpenStorage(storageName, null, mode, IntPtr.Zero, 0);
      return new OLEStorage(storage);
    }

    /// <summary>
    /// Disposes of the storage and associated COM object
    /// </summary>
    public void Dispose()
    {
      if (m_storage != null)
      {
        // ReleaseComObject drops the runtime wrapper's reference. Other OLEStorage objects sharing
        // the same IStorage become unusable.
        Marshal.ReleaseComObject(m_storage);
        m_storage = null;
      }
    }
  }
}
