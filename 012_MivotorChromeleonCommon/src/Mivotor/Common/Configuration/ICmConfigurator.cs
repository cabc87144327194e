using System;

namespace Mivotor.Common.Configuration
{
    /// <summary>
    /// Where a configuration is kept: for every computer, for the Windows user, or for the user who
    /// logged on.
    /// </summary>
    public enum CmConfigurationType
    {
        Global,
        User,
        LoginUser
    }

    /// <summary>
    /// Loads and saves settings objects whose members carry <see cref="CmConfigurationSettingAttribute"/>.
    /// </summary>
    public interface ICmConfigurator
    {
    }

    /// <summary>
    /// Names the section a settings class is stored under; without a name the type name is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class CmConfigurationSectionAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Marks a field or property as a stored setting; Name and SectionName default to the member's
    /// name and the class's section.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
    public sealed class CmConfigurationSettingAttribute : Attribute
    {
        public string Name { get; set; }

        public string SectionName { get; set; }
    }
}
