using System;
using System.ComponentModel;

using Mivotor.Chromeleon.Common.DataTypes;


namespace Mivotor.Chromeleon.Data
{
   /// <summary>
   /// Type class that wraps up a Value (T).  Once a new type is created, the helper,
   /// AllowNullValue, IsReadOnly and Value are all set and can no longer be
   /// modified.
   /// </summary>
   internal class GenericChromeleonType<T> : IType, ICloneable, INotifyPropertyChanged
      where T : IValue
   {
      #region Constructor

      /// <summary>
      /// All settings are fixed here; no member writes them again, so AllowNullValue and
      /// IsValueReadOnly stay as passed for the instance's lifetime.
      /// </summary>
      public GenericChromeleonType( T value, bool allowNullValue, bool isValueReadOnly )
      {
         m_AllowNullValue = allowNullValue;
         m_IsValueReadOnly = isValueReadOnly;

         // Each instance gets its own helper, and since the field is readonly every later
         // UserInterfaceHelper call returns this same object.
         m_Helper = new GenericChromeleonUserInterfaceHelper();

         m_Value = value;
      }

      /// <summary>
      /// Create an instance with AllowNullValue and IsReadOnly falsed
      /// </summary>
      /// <param name="value">The Value</param>
      public GenericChromeleonType( T value ) : this( value, false, false )
      {
      }
      #endregion // end of Constructor

      #region Properties

      #region IPropertyType implementation
      /// <summary>
      /// Gets a value indicating whether NULL can be passed to the Value.
      /// </summary>
      /// <remarks>
      /// There is only one NULL, regardless of the type
      /// </remarks>
      public bool AllowNullValue
      {
         get
         {
            return m_AllowNullValue;
         }
      }

      public bool IsValueReadOnly
      {
         get
         {
            return m_IsValueReadOnly;
         }
      } 
      #endregion
   
      #endregion // End of Properties

      #region Methods

      #region IPropertyType implementation
      ParseResult IType.Validate(string text, IFormatProvider formatInfo)
      {
         return Validate(text, FormatInfo.From(formatInfo));
      }

      public ParseResult Validate( string text, FormatInfo formatInfo )
      {
         // Forwards the flag fixed at construction, so callers of this overload always get the
         // instance's null setting.
         return Validate( text, formatInfo, AllowNullValue );
      } 

      public IUserInterfaceHelper UserInterfaceHelper
      {
         get  {  return m_Helper; } 
      }

      #endregion

      #region ITextType members
      public ParseResult Validate( string text, FormatInfo formatInfo, bool allowNullValue )
      {
         // Validation is left wholly to the wrapped value, so neither formatInfo nor the
         // allowNullValue argument changes the result; whether empty or null text passes depends
         // only on T.Validate.
         T value = m_Value;
         return value.Validate( text );
      }
   
      /// <summary>
      /// Text is returned unchanged because the value is edited as plain text; formatInfo does not
      /// alter the display.
      /// </summary>
      public string Format( string text, FormatInfo formatInfo )
      {
         return text;
      }
      
      #endregion

      #region ICloneable members
      /// <summary>
      /// Creates a new object that is a copy of the current instance.
      /// </summary>
      /// <returns>
      /// A new object that is a copy of this instance.
      /// </returns>
      public object Clone()
      {
         return null;
      }
      
      #endregion


      #endregion // End of Methods

      #region Fields
      private readonly T m_Value;
      private readonly GenericChromeleonUserInterfaceHelper m_Helper;

      private bool m_AllowNullValue;
      private bool m_IsValueReadOnly;
      #endregion // End of Fields

      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;
      #endregion

   }

   /// <summary>
   /// This class is used for anything in the Processing method that doesn't haven
   /// any special user interface editing - basically anything that uses text in the edit box and 
   /// does not have a choice box.
   /// </summary>
   internal class GenericChromeleonUserInterfaceHelper : IUserInterfaceHelper
   {
      #region IUserInterfaceHelper Members
      public IChoiceCollection GetChoiceList( FormatInfo formatInfo )
      {
         // A fresh empty collection on each call, since this helper never offers choices and
         // UseChoiceList is false.
         return new ChoiceCollection();
      }

      public bool UseChoiceList
      {
         get { return false; }
      }

      /// <summary>
      /// Input is always typed into the edit box rather than picked from a list.
      /// </summary>
      public bool UseTypeInEditor  {  get { return true; }  }
      #endregion

   }

   /// <summary>
   /// Pairs a changeable object with the name of one of its properties.
   /// </summary>
   public class NotifyPropertyHelper
   {
      public NotifyPropertyHelper( INotifyPropertyChanged property, string propertyName )
      {
         Property = property;
         PropertyName = propertyName;
      }

      public string PropertyName { get; set; }

      public INotifyPropertyChanged Property { get; set; }

      /// <summary>
      /// Shows only the property name, so lists and debug views display that name rather than the
      /// type.
      /// </summary>
      public override string ToString()
      {
         return PropertyName;
      }
   }
}
