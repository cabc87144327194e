/*
 * Exposes a SaveRequested event that subscribers handle when the object asks to be saved.
 */
using System;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Utilities
{
    interface IConfigurationRelevant
    {
        event EventHandler SaveRequested;
    }
}
