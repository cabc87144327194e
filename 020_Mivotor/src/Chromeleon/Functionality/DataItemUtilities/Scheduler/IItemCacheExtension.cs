/*
 * Declares one operation, Check, taking a Uri and returning nothing.
 */
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal interface IItemCacheExtension
    {
        void Check(Uri uri);
    }
}
