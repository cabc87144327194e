/*
 * Localizes one object type for audit trails: object and property names, plus a per-property
 * function that translates values.
 */
namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    using System;

    internal interface IAuditTrailObjectLocalization
    {
        string TypeName { get; }
        string GetLocalizedObjectName(string objectName);
        string GetLocalizedPropertyName(string propertyName);
        Func<string, string> GetPropertyValueLocalizer(string propertyName);
    }
}
