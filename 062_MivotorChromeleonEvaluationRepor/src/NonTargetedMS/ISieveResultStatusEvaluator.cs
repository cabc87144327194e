using System.Xml;
using Mivotor.Chromeleon.Data;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS
{
   /// <summary>
   ///    Evaluates <see cref="IInjection">Injections</see> returning a corresponding <see cref="SieveResultStatus"/>.
   /// </summary>
   public interface ISieveResultStatusEvaluator
   {
      /// <summary>
      /// Returns the status of the given injection for non-targeted mass spectrometry results.
      /// </summary>
      SieveResultStatus Evaluate(IInjection injection);
      /// <summary>
      /// Works like Evaluate, except the result is evaluated by the frames of the data presentation layout.
      /// </summary>
      SieveResultStatus EvaluateByFrames(IInjection injection, XmlDocument layout);
   }
}
