/*
 * Assigns fixed codes 0 to 6; zero, the default of any unset field, is Invalid.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // InternalTypeCode
  //
  internal enum InternalTypeCode
  {
    Invalid     = 0,
    SByte       = 1,
    Int16       = 2,
    Int32       = 3,
    Single      = 4,
    Double      = 5,
    AnsiString  = 6
  }
}
