/*
 * Enumerates peak-detection fix switches; None is 0 and the four fixes are 1 to 4.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
  internal enum ClassicFix
  {
    None = 0,
    CM7_11064_CorrectedCoordinates = 1,
    CM7_17991_PeakShoulder_FixPortingBugs = 2,
    CM7_19567_FindValley_HavingPeakGroups = 3,
    CM7_17357_ImprovedPeakTangents = 4,
  }
}
