using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Condition to include injections of selected types in the report.
  /// </summary>
  [CmDataContract]
  public class InjectionTypeCondition
  {
    /// <summary>
    /// Injection types separator for formatted string
    /// </summary>
    public const string FormattedEnumerationSeparator = ", ";

    /// <summary>
    /// Stored through an enum adapter so the flags value is serialized by name; a new instance
    /// starts with all types selected until a constructor or the deserializer replaces it.
    /// </summary>
    [CmDataMember(MemberName = "InjectionTypes")]
    private EnumSerializationAdapter<InjectionTypes> m_InjectionTypes =
      new EnumSerializationAdapter<InjectionTypes>(InjectionTypes.All);

    /// <summary>
    /// Creates a new instance of <see cref="InjectionTypeCondition"/>
    /// </summary>
    /// <param name="injectionTypes">
    /// Selected types of injections
    /// </param>
    public InjectionTypeCondition(InjectionTypes injectionTypes)
    {
      InjectionTypes = injectionTypes;
    }

    /// <summary>
    /// Creates a new instance of <see cref="InjectionTypeCondition"/> by existing settings.
    /// </summary>
    /// <param name="injectionCondition">
    /// The existing injection type condition.
    /// </param>
    public InjectionTypeCondition(InjectionTypeCondition injectionCondition)
      : this(injectionCondition.InjectionTypes)
    { }

    /// <summary>
    /// Creates a new instance of <see cref="InjectionTypeCondition"/>
    /// </summary>
    internal InjectionTypeCondition()
    { }

    /// <summary>
    /// Gets or sets the value with types of injections to be included in the report.
    /// </summary>
    public InjectionTypes InjectionTypes
    {
      // The public flags value is only a view of the adapter; every Include property reads and
      // writes through here, so the adapter stays the single store.
      get { return m_InjectionTypes.Value; }
      set { m_InjectionTypes.Value = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes blank run injections.
    /// </summary>
    public bool IncludeBlankRunInjections
    {
      get
      {
        // A flag counts as set only when all of its bits are present, so this stays correct even
        // if the mask has more than one bit.
        return (InjectionTypes & InjectionTypes.BlankInjection)
               == InjectionTypes.BlankInjection;
      }
      set
      {
        // Setting or clearing one flag leaves the other selected types untouched; for example,
        // clearing blank run on a Standard and Blank selection leaves only Standard.
        if (value)
          InjectionTypes |= InjectionTypes.BlankInjection;
        else
          InjectionTypes &= ~InjectionTypes.BlankInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes matrix blank injections.
    /// </summary>
    public bool IncludeMatrixBlankInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.MatrixInjection)
               == InjectionTypes.MatrixInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.MatrixInjection;
        else
          InjectionTypes &= ~InjectionTypes.MatrixInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes spiked injections.
    /// </summary>
    public bool IncludeSpikedInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.SpikedInjection)
               == InjectionTypes.SpikedInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.SpikedInjection;
        else
          InjectionTypes &= ~InjectionTypes.SpikedInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes unspiked injections.
    /// </summary>
    public bool IncludeUnspikedInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.UnspikedInjection)
               == InjectionTypes.UnspikedInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.UnspikedInjection;
        else
          InjectionTypes &= ~InjectionTypes.UnspikedInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes standard injections.
    /// </summary>
    public bool IncludeStandardInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.StandardInjection)
               == InjectionTypes.StandardInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.StandardInjection;
        else
          InjectionTypes &= ~InjectionTypes.StandardInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes validation injections.
    /// </summary>
    public bool IncludeValidationInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.ValidateInjection)
               == InjectionTypes.ValidateInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.ValidateInjection;
        else
          InjectionTypes &= ~InjectionTypes.ValidateInjection;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the condition includes unknown injections.
    /// </summary>
    public bool IncludeUnknownInjections
    {
      get
      {
        return (InjectionTypes & InjectionTypes.UnknownInjection)
               == InjectionTypes.UnknownInjection;
      }
      set
      {
        if (value)
          InjectionTypes |= InjectionTypes.UnknownInjection;
        else
          InjectionTypes &= ~InjectionTypes.UnknownInjection;
      }
    }

    /// <summary>
    /// Determines whether the specified data presentation environment corresponds to this injection types.
    /// </summary>
    /// <param name="environment">
    /// The data presentation environment that contains a sample normaly.
    /// </param>
    /// <returns>
    /// <b>true</b> when the environment has a sample and its type equals to current condition; otherwise <b>false</b>.
    /// </returns>
    public bool Evaluate(IDataPresentationEnvironment environment)
    {
      // sample from the envirinment;
      IInjection injection = environment.Context.SampleContextData.Sample;
      if (injection == null)
        return false;

      // evaluate the injection data
      return Evaluate(injection);
    }

    /// <summary>
    /// Determines whether the specified data presentation environment corresponds to this injection types.
    /// </summary>
    /// <param name="injection">Injection for comparision</param>
    /// <returns>
    /// <b>true</b> when the environment has a sample and its type equals to current condition; otherwise <b>false</b>.
    /// </returns>
    public bool Evaluate(IInjection injection)
    {
      // if injection is null return false
      if (injection == null)
        return false;

      // evaluate
      SampleType sampleType = (SampleType)injection.Type.Value.Value;
      // Each sample type is tested against its own flag, so an injection matches when its single
      // type is among the selected ones; the order of the checks does not change the result.
      if (sampleType == SampleType.Blank && IncludeBlankRunInjections)
        return true;

      if (sampleType == SampleType.MatrixBlank && IncludeMatrixBlankInjections)
        return true;

      if (sampleType == SampleType.Spiked && IncludeSpikedInjections)
        return true;

      if (sampleType == SampleType.Standard && IncludeStandardInjections)
        return true;

      if (sampleType == SampleType.Unknown && IncludeUnknownInjections)
        return true;

      if (sampleType == SampleType.Unspiked && IncludeUnspikedInjections)
        return true;

      if (sampleType == SampleType.Validation && IncludeValidationInjections)
        return true;

      // Reached for an unselected type and for any sample type not listed above.
      return false;
    }

    /// <summary>
    /// Writes the injection types in this <see cref="InjectionTypeCondition"/> as a string.
    /// </summary>
    /// <returns>
    /// A string containing all injection types, or <c>String.Empty</c> when no injection type is set.
    /// </returns>
    public string WriteInjectionTypes()
    {
      // initializing variables
      StringBuilder formattedString = new StringBuilder();
      // The type converter supplies the display name of each sample type, so the text follows
      // whatever names the enum's converter gives rather than the raw member names.
      TypeConverter converter = TypeDescriptor.GetConverter(typeof(SampleType));

      // writing injection type names
      if (IncludeBlankRunInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Blank));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeMatrixBlankInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.MatrixBlank));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeSpikedInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Spiked));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeUnspikedInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Unspiked));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeValidationInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Validation));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeUnknownInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Unknown));
        formattedString.Append(FormattedEnumerationSeparator);
      }
      if (IncludeStandardInjections)
      {
        formattedString.Append(converter.ConvertToString(SampleType.Standard));
        formattedString.Append(FormattedEnumerationSeparator);
      }

      // deleting the last separator from the result
      if (formattedString.ToString().EndsWith(FormattedEnumerationSeparator, StringComparison.Ordinal))
      {
        // Removes only the final separator. For example, "Blank, Standard, " (17 characters)
        // becomes "Blank, Standard". When no type is selected, the builder is empty and is
        // returned as is.
        formattedString.Remove(formattedString.Length - FormattedEnumerationSeparator.Length,
                               FormattedEnumerationSeparator.Length);
      }
      // return the result string value
      return formattedString.ToString();
    }
  }
}
