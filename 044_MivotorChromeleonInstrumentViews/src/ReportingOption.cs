/*
 * Reporting can happen after each injection, each sequence or the whole queue.
 */
namespace Mivotor.Chromeleon.InstrumentViews
{
   internal enum ReportingOption
   {
      EndOfInjection,
      EndOfSequence,
      EndOfQueue,
      UnknownEnumValue
   }
}
