using System;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
  public enum FractionCollectionMode
  {
    Off,
    CollectByTime,
    CollectByPeak
  }

  /// <summary>
  /// The main page of a fraction collector's method: whether and how fractions are collected. The other
  /// pages of the collector follow its mode (they are off while collection is Off).
  /// </summary>
  public class GeneralPage : UserControl
  {
    private FractionCollectionMode m_FractionCollectionMode;

    public event EventHandler FractionCollectionModeChanged;

    public FractionCollectionMode FractionCollectionMode
    {
      get { return m_FractionCollectionMode; }
      set
      {
        if (m_FractionCollectionMode == value)
          return;
        m_FractionCollectionMode = value;
        FractionCollectionModeChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
