using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Provides the properties of the amount interpretation.
  /// </summary>
  public interface IAmountInterpretation: INotifyPropertyChanged
  {
      /// <summary>
      /// Specifies which value is reference for amount calculation.
      /// (1) Specifies that the injection volume is used for the amount calculation. 
      /// (2) Specifies that the loop volume is used for the amount calculation.
      /// (3) Specifies that the reference volume is calculated by injection volume minus loop volume and used for amount calculation.
      /// </summary>
      ReferenceInjectVolumeType ReferenceInjectVolumeType
      {
          // Selects whether the injection volume, the loop volume, or their difference is the
          // reference for the amount calculation.
          get;
          set;
      }

      /// <summary>
      /// The value of the reference injection volume.
      /// </summary>
      double InjectVolume
      {
          // Holds the reference injection volume used for the amount calculation.
          get;
          set;
      }
  }
}
