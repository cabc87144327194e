using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
	/// <summary>
	/// Provides an access to specified user's profile.
	/// </summary>
	public class UserProfileConfigurator : ICmConfigurator
	{
		public UserProfileConfigurator()
		{
		}


		/// <summary>
		/// Serialization adapter for values of settings.
		/// </summary>
		[CmDataContract]
		private class SettingSerializationAdapter : ICmSerializable
		{
			/// <summary>
			/// Serialization name of the setting value object.
			/// </summary>
			private static readonly string s_SerializationName = "X";


			/// <summary>
			/// Creates an instance with no components.
			/// </summary>
			protected SettingSerializationAdapter()
			{
			}


			/// <summary>
			/// Creates an instance for a setting value.
			/// </summary>
			/// <param name="value">Value of the setting to be serialized.</param>
			public SettingSerializationAdapter(object value)
			{
				Value = value;
			}


			/// <summary>
			/// Creates an instance that will deserialize into a specific type without actually serializing any values.
			/// </summary>
			/// <param name="settingType">Setting value type.</param>
			/// <param name="knownTypes">Collection of known types to consider for deserialization, or null.</param>
			public SettingSerializationAdapter(Type settingType, IEnumerable<Type> knownTypes)
			{
				SettingType = settingType;
				KnownTypes = knownTypes;
			}


			/// <summary>
			/// Gets the value that has either been deserialized or is intended for serialization.
			/// </summary>
			public object Value { get; private set; }


			/// <summary>
			/// Gets the type of the value for deserialization.
			/// </summary>
			public Type SettingType { get; private set; }


			/// <summary>
			/// These types are registered with the source before reading, so polymorphic values can
			/// be resolved.
			/// </summary>
			public IEnumerable<Type> KnownTypes { get; private set; }


			#region ICmSerializable Members


			public void ReadFrom(ICmSerializationSource source)
			{
				// Adapters built for writing have no SettingType, so ReadFrom leaves Value
				// unchanged for them.
				if (SettingType != null)
				{
					if (KnownTypes != null)
					{
						foreach (Type knownType in KnownTypes)
						{
							source.RegisterKnownObject(knownType);
						}
					}

					// deserialize value
					object value = null;

					// Contract types are registered and read untyped. Other types are read using
					// the explicit target type.
					if (SettingType.IsDefined(typeof(CmDataContractAttribute), false))
					{
						source.RegisterKnownObject(SettingType);
						source.ReadKnownObject(s_SerializationName, ref value, false);
					}
					else
					{
						source.ReadKnownObject(s_SerializationName, ref value, SettingType, false);
					}

					// if value has changed then write new value
					if (value != Value)
					{
						Value = value;
					}

				}
			}


			public void WriteTo(ICmSerializationTarget target)
			{
				// serialize value
				if (Value != null)
				{
                    // A null value writes nothing, so reading it back later finds no "X" member
                    // and Value ends up null.
                    target.WriteObject(s_SerializationName, Value);
				}
			}


			#endregion
		}


		/// <summary>
		/// Section names must not contain '/'. Setting names may, but only the text after the last
		/// '/' survives the round trip.
		/// </summary>
		private static readonly char s_SettingNameSeparator = '/';

		/// <summary>
		/// Converts configuration section name and setting name to a profile setting name.
		/// </summary>
		private static string ToProfileSettingName(string sectionName, string settingName)
		{
			return sectionName + s_SettingNameSeparator + settingName;
		}


		/// <summary>
		/// Converts a profile setting name back to configuration section name and setting name.
		/// </summary>
		private static void FromProfileSettingName(string profileSettingName, out string sectionName, out string settingName)
		{
			// Example: "A/B/C" gives section "A" and setting "C", dropping "B". "C" alone gives an
			// empty section and setting "C".
			string[] parts = profileSettingName.Split(s_SettingNameSeparator);
			sectionName = parts.Length > 1 ? parts[0] : String.Empty;
			settingName = parts[parts.Length - 1];
		}


		/// <summary>
		/// Only members marked with CmConfigurationSettingAttribute are read. The attribute's
		/// section and name override the class section and the member name.
		/// </summary>
		private bool ReadSettingByAttribute(string defaultSectionName, MemberInfo member, Type settingType, out object settingValue)
		{
			settingValue = null;
			bool ret = false;

			var attribute = Attribute.GetCustomAttribute(member, typeof(CmConfigurationSettingAttribute), false) as CmConfigurationSettingAttribute;
			if (attribute != null)
			{
				// profile setting name = section name + '/' + setting name separated
				string actualSectionName = !String.IsNullOrEmpty(attribute.SectionName) ? attribute.SectionName : defaultSectionName;
				string profileSettingName = ToProfileSettingName(
				   actualSectionName,
				   !String.IsNullOrEmpty(attribute.Name) ? attribute.Name : member.Name);

				var serialisationAdapter = new SettingSerializationAdapter(settingType, null);
				// Known types are not passed here, so polymorphic field values may fail to
				// deserialize when read this way.
				ret = LogonData.ReadUserProfileSetting(profileSettingName, serialisationAdapter);
				if (ret)
				{
					settingValue = serialisationAdapter.Value;
				}
			}

			return ret;
		}


		private void WriteSettingByAttribute(string defaultSectionName, MemberInfo member, object settingValue)
		{
			var attribute = Attribute.GetCustomAttribute(member, typeof(CmConfigurationSettingAttribute), false) as CmConfigurationSettingAttribute;
			if (attribute != null)
			{
				// profile setting name = section name + '/' + setting name separated
				string actualSectionName = !String.IsNullOrEmpty(attribute.SectionName) ? attribute.SectionName : defaultSectionName;
				string profileSettingName = ToProfileSettingName(
				   actualSectionName,
				   !String.IsNullOrEmpty(attribute.Name) ? attribute.Name : member.Name);

				LogonData.WriteUserProfileSetting(profileSettingName, new SettingSerializationAdapter(settingValue));
			}
		}


		/// <summary>
		/// Loads activated settings or all settings of the configuration type again from source and applies them to specific object.
		/// </summary>
		/// <param name="configurationType">Configuration type.</param>
		/// <param name="settingObject">Settings object instance.</param>
		/// <returns>True if successful false otherwise.</returns>
		public bool LoadSettings(CmConfigurationType configurationType, object settingObject)
		{
			bool ret = false;

			if (settingObject != null)
			{
				Type type = settingObject.GetType();
				var sectionAttribute = Attribute.GetCustomAttribute(type, typeof(CmConfigurationSectionAttribute), false) as CmConfigurationSectionAttribute;
				// If the class has no section attribute or the attribute has no name, the type
				// name becomes the section, so renaming the class orphans its stored settings.
				string sectionName = sectionAttribute != null && !String.IsNullOrEmpty(sectionAttribute.Name) ? sectionAttribute.Name : type.Name;

				// Process all fields.

				FieldInfo[] accessibleFields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				foreach (FieldInfo accessibleField in accessibleFields)
				{
					object settingValue;
					if (ReadSettingByAttribute(sectionName, accessibleField, accessibleField.FieldType, out settingValue))
					{
						// A stored null value overwrites the field's current value. A missing
						// setting leaves the field unchanged.
						accessibleField.SetValue(settingObject, settingValue);
					}
				}

				// Process all properties.

				PropertyInfo[] accessibleProperties = type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				foreach (PropertyInfo accessibleProperty in accessibleProperties)
				{
					object settingValue;
					if (ReadSettingByAttribute(sectionName, accessibleProperty, accessibleProperty.PropertyType, out settingValue))
					{
						accessibleProperty.SetValue(settingObject, settingValue, null);
					}
				}

				// Returns true even when no member had a stored setting; false only for a null
				// object.
				ret = true;
			}


			return ret;
		}


		/// <summary>
		/// Loads again a specific setting of the configuration type from source.
		/// </summary>
		/// <param name="configurationType">Configuration type (ignored).</param>
		/// <param name="sectionName">Configuration section name.</param>
		/// <param name="settingName">Setting name.</param>
		/// <param name="defaultValue">Default value in case setting could not be read.</param>
		/// <param name="knownTypes">Collection of known types to consider for deserialization, or null.</param>
		/// <param name="settingValue">Returns the value of the specific setting.</param>
		/// <returns>True if successful false otherwise.</returns>
		public bool ReadSetting<T>(CmConfigurationType configurationType, string sectionName, string settingName, T defaultValue, IEnumerable<Type> knownTypes, out T settingValue)
		{
			var serialisationAdapter = new SettingSerializationAdapter(typeof(T), knownTypes);
			if (LogonData.ReadUserProfileSetting(ToProfileSettingName(sectionName, settingName), serialisationAdapter))
			{
				// A stored value of a different type throws InvalidCastException here, and a null
				// stored for a value type T also throws.
				settingValue = (T)serialisationAdapter.Value;
				return true;
			}

			settingValue = defaultValue;
			return false;
		}


		/// <summary>
		/// Saves activated settings or all settings of the configuration type permanent from a specific object to configuration scope.
		/// </summary>
		/// <param name="configurationType">Configuration type.</param>
		/// <param name="settingObject">Settings object instance.</param>
		/// <returns>True if successful false otherwise.</returns>
		public bool SaveSettings(CmConfigurationType configurationType, object settingObject)
		{
			// Every attributed member is written, including null values, which are then stored as
			// having no value.
			bool ret = false;

			if (settingObject != null)
			{
				Type type = settingObject.GetType();
				var sectionAttribute = Attribute.GetCustomAttribute(type, typeof(CmConfigurationSectionAttribute), false) as CmConfigurationSectionAttribute;
				string sectionName = sectionAttribute != null && !String.IsNullOrEmpty(sectionAttribute.Name) ? sectionAttribute.Name : type.Name;

				// Process all fields.

				FieldInfo[] accessibleFields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				foreach (FieldInfo accessibleField in accessibleFields)
				{
					WriteSettingByAttribute(sectionName, accessibleField, accessibleField.GetValue(settingObject));
				}

				// Process all properties.

				PropertyInfo[] accessibleProperties = type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				foreach (PropertyInfo accessibleProperty in accessibleProperties)
				{
					WriteSettingByAttribute(sectionName, accessibleProperty, accessibleProperty.GetValue(settingObject, null));
				}

				ret = true;
			}


			return ret;
		}


		/// <summary>
		/// Saves a specific setting of the configuration type permanent to configuration scope.
		/// </summary>
		/// <param name="configurationType">Configuration type (ignored).</param>
		/// <param name="sectionName">Configuration section name.</param>
		/// <param name="settingName">Setting name.</param>
		/// <param name="settingValue">Value of the specific setting.</param>
		/// <returns>True if successful false otherwise.</returns>
		public bool WriteSetting(CmConfigurationType configurationType, string sectionName, string settingName, object settingValue)
		{
			// Any write failure is swallowed and reported only through the false return.
			try
			{
				LogonData.WriteUserProfileSetting(
					ToProfileSettingName(sectionName, settingName),
					new SettingSerializationAdapter(settingValue));

				return true;
			}
			catch
			{
				return false;
			}
		}

    }
}
