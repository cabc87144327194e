/*
 * Delegates that run one call against a service proxy: one returns a result, the other is for
 * one-way calls.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Mivotor.Chromeleon.Common.LicenseManagement.Utilities
{
    delegate TResult UseServiceDelegate<in T, out TResult>(T proxy);
    delegate void UseOneWayServiceDelegate<in T>(T proxy);

}
