#region Namespaces

using System.Linq;
using System.Reflection;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

using Brimerel.DataImport.CsDataReader;
using Brimerel.DataImport.CsDataReader.StaticMethods;
using Brimerel.DataImport.Utilities;

#endregion

namespace Brimerel.DataImport.ChemStationImportPlugin
{
  /// <summary>
  /// Extension methods to handle custom field creation / population
  /// </summary>
  internal static class CustomFieldUtilities
  {
    /// <summary>
    /// The flags ignore case so that mapping names need not match the case of the property names.
    /// </summary>
    private const BindingFlags PropertyBindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;
    
    /// <summary>
    /// Populate a custom field collection of values with instance of an object with the <see cref="CustomFieldAttribute"/> associated with its properties
    /// </summary>
    /// <typeparam name="T">type of object containing <see cref="CustomFieldAttribute"/></typeparam>
    /// <param name="valueCollection">field collection to populate</param>
    /// <param name="data">object containing custom fields as properties with <see cref="CustomFieldAttribute"/> associated</param>
    internal static void PopulateCustomFields<T>(ICustomFieldValueCollection valueCollection, T data)
    {
      var dataType = typeof (T);
      
      // Only fields already defined in the collection are filled. Properties without a matching
      // field are ignored.
      foreach (var customFieldValue in valueCollection)
      {
        try
        {
          var shortName = customFieldValue.CustomField.ShortName;
          var propertyName = customFieldValue.CustomField.MappingName;

          // Properties are looked up on the static type T, not on the runtime type of the data, so
          // properties that exist only on a derived type are not found.
          var propertyValue = dataType
            .GetProperty(
              propertyName,
              BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
          if (propertyValue != null)
          {
            var value = propertyValue.GetValue(data, null);
            CustomFieldManager.TryPopulateCustomField(valueCollection, shortName, value);
          }
        }
        catch
        {
          // Failing to populate a custom field value should not halt the entire process
        }
      }
    }
    
    /// <summary>
    /// Add custom field definitions to a collection that match the <see cref="CustomFieldAttribute"/> attribute on properties
    /// </summary>
    /// <typeparam name="T">type of object containing <see cref="CustomFieldAttribute"/></typeparam>
    /// <param name="fieldCollection">custom field collection being populated</param>
    internal static void CreateCustomFields<T>(ICustomFieldCollection fieldCollection)
    {
      foreach (var property in typeof(T).GetProperties())
      {
        var customAttributes = property.GetCustomAttributes(true);
        // Each CustomFieldAttribute on a property is processed. The property name becomes the
        // mapping name, and the display name is used for both the short name and the display name.
        foreach (var attribute in customAttributes.Where(x => x is CustomFieldAttribute))
        {
          var propertyType = property.PropertyType;
          var propertyName = property.Name;
          var customFieldAttribute = attribute as CustomFieldAttribute;
          
          var displayName = customFieldAttribute.DisplayName;
          
          ICustomField customField;
          // An existing field is reused when present, so calling this again for the same type does
          // not duplicate definitions.
          CustomFieldManager.TryGetOrCreateCustomFieldFromType(fieldCollection, propertyName, displayName, displayName, propertyType, out customField);
          
          // Numeric fields that come from double properties get 6 digits of display precision.
          if (customField.TypeDefinition is TypeNumeric && propertyType == typeof (double))
          {
            (customField.TypeDefinition as TypeNumeric).Digits = 6;
          }
        }
      }
    }
  }
}
