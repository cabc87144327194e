/*
 * Supplies audit trail localization for objects of type "Multi-User Data Vault Configuration", the
 * same type string the audit writer uses for load balancer change details. The object name is
 * always the resource ObjectTypeDataVaultConfiguration, whatever name is passed. Only the "Load
 * Balancers" property has a localized name, and any other property yields null. Property values
 * pass through unchanged.
 */
using Mivotor.Chromeleon.Data.Common.Properties;
using System;

namespace Mivotor.Chromeleon.Data.Configuration.AuditTrail
{
    internal class MultiUserDataVaultConfigurationLocalization : AuditTrailObjectLocalization
    {
        public static class PropertyName
        {
            public const string LoadBalancers = "Load Balancers";
        }

        public MultiUserDataVaultConfigurationLocalization() : base("Multi-User Data Vault Configuration")
        {
        }

        public override string GetLocalizedObjectName(string objectName)
        {
            return DataVaultManagementResources.ObjectTypeDataVaultConfiguration;
        }

        public override string GetLocalizedPropertyName(string propertyName)
        {
            switch (propertyName)
            {
                case PropertyName.LoadBalancers:
                    return DataVaultManagementResources.LoadBalancers;
            }
            return null;
        }

        public override Func<string, string> GetPropertyValueLocalizer(string propertyName)
        {
            return (value => value);
        }
    }
}
