/*
 * Named integer and boolean constants for flag, silent and sorting arguments.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  public class SdkConst 
  {
    public const int False = 0;
    public const int True = 1;

    public const int Silent = 1;

    public const bool NoSorting = false;

    public const bool SortList = true;
  }
}
