/*
 * Gathers key-value pairs through Add, exposes them as KeyValues and builds an ICustomField, while
 * MappingName and Cm6Type describe the field.
 */
using System;
using System.Collections.Generic;
using CM6SDKLib;
using Mivotor.Common.Utilities;
using log4net;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal interface ICustomFieldBuilder
    {
        string MappingName { get; }
        CM6SDKLib.CmUserDefColType Cm6Type { get; }
        IEnumerable<Tuple<object, object>> KeyValues { get; }
        ICustomField CreateCustomField();
        void Add(object key, object value);
    }
}
