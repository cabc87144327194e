/*
 * Gathers limits over a series of field values. Each UpdateLimits call widens Minimum and Maximum
 * for numeric values, raises MaxLength for text, and sets HasEmptyValue whenever a value is
 * missing. Date values only affect the empty flag, and other value kinds change nothing.
 */
#region References
using System;
using System.Windows.Forms;

using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;
#endregion

namespace Mivotor.Chromeleon.CustomVariableManager
{
    public class FieldLimits
    {
       public double Maximum {get; set;}   
       public double Minimum {get; set;}
       public int MaxLength {get; set;}
       public bool HasEmptyValue {get; set;}
       
       public FieldLimits()
       {
            MaxLength = 0;
            // The range starts inverted, so the first numeric value sets both bounds. For example,
            // 5 is below double.MaxValue and above double.MinValue, so Minimum and Maximum both
            // become 5.
            Minimum = double.MaxValue;
            Maximum = Double.MinValue;
       }

       public FieldLimits(int maxLength, double min, double max)
       {
            MaxLength = maxLength;
            Minimum = min;
            Maximum = max;
       }

       /// <summary>
       /// Checks run in the order numeric, text, date. The first interface that matches returns, so
       /// a value is counted only once.
       /// </summary>
       public void UpdateLimits(IValue fieldValue)
       {
           INumericValue numericValue = fieldValue as INumericValue;
           double? value;
        if(numericValue != null)
        {
            value = numericValue.Value;
            // A null number only sets the flag and leaves the range unchanged.
            if(value == null)
            {
                HasEmptyValue = true;
                return;
            }
            if(value < Minimum)
            {
                Minimum = (double)value;
            }
            if(value > Maximum)
            {
                 Maximum = (double)value;
            }
            return;
        }

        IStringValue textValue = fieldValue as IStringValue;
        string val;
        if(textValue != null)
        {
            val=textValue.Value;
            if(string.IsNullOrEmpty(val))
            {
                HasEmptyValue = true;
                return;
            }
            // Keeps the longest text seen so far: with MaxLength 3, "abcde" raises it to 5.
            if(val.Length > MaxLength)
            {
                MaxLength = val.Length;
            }
            return;
        }

        IDateTimeValue timeDateValue = fieldValue as IDateTimeValue;
        if(timeDateValue != null)
        {
            // Dates keep no range here, only whether any value was empty.
            if(timeDateValue.Value == null)
            {
                HasEmptyValue = true;
            }
        }
       }
    }
}
