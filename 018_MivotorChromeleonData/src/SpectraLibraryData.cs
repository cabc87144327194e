using System;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
  /// <summary>
  /// Stores the title of a spectra library item; the copy constructor carries the title over.
  /// </summary>
  public class SpectraLibraryData : ItemData {
    #region Constructor

    /// <summary>
    /// Constructor needed for deserialization.
    /// </summary>
    /// <param name="item">Attached data item.</param>
    public SpectraLibraryData(DataItem item)
      : base(item) { }

    /// <summary>
    /// Copy constructor for use when copying items with a new item attached.
    /// </summary>
    /// <param name="data">Data to copy.</param>
    /// <param name="item">Attached data item.</param>
    internal SpectraLibraryData(SpectraLibraryData data, DataItem item)
      : base(data, item) {
      m_Title = data.m_Title;
    }

    #endregion

    #region Fields
    /// <summary>
    /// Starts empty rather than null, so a new library always has a title string.
    /// </summary>
    private String m_Title = String.Empty;

    internal String Title {
      get { return m_Title; }
      set { m_Title = value; }
    }

    #endregion // Fields 

    #region Methods

    internal override ItemData Copy(DataItem newItem) {
      return new SpectraLibraryData(this, newItem);
    }

    #endregion // Methods
  }
}
