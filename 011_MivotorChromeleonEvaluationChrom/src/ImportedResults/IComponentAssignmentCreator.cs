/*
 * Turns one imported peak into a component assignment.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults
{
  interface IComponentAssignmentCreator
  {
    ComponentAssignment CreateComponentAssignment(IImportedPeak peak);
  }
}
