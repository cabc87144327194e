/*
 * Carries an integer result that an event handler may read and overwrite before the raiser reads
 * it back.
 */
using System;

// ReSharper disable MemberHidesStaticFromOuterClass
namespace Brimerel.Distribution.Helper
{
    public class ResultEventArgs : EventArgs
    {
        #region Properties

        public int Result { get; set; }

        #endregion

        public ResultEventArgs(int result)
        {
            Result = result;
        }
    }
}
