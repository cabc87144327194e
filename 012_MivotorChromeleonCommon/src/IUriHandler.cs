/*
 * Two single-method interfaces, each receiving a Uri to process or activate.
 */
using System;

namespace Mivotor.Chromeleon.Common
{
    public interface IUriHandler
    {
        void ProcessUri(Uri uri);
    }

    public interface IActivateObject
    {
        void ActivateObject(Uri uri);
    }
}
