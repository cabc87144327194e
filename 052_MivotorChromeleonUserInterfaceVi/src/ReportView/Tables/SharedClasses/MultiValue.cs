/*
 * Wraps one or more values of T for a field that can show several values at once. DisplayValue
 * shows the first value, and the implicit conversions let a single T and a MultiValue be used in
 * each other's place. The static MultiValue class picks a text colour: normal window text when
 * there is a single value, or a grey halfway between the window and text colours when there are
 * several.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SystemColors = System.Drawing.SystemColors;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class MultiValue<T> : IEnumerable<T>
    {
        public MultiValue(T value)
        {
            m_Values = new List<T>(1);
            m_Values.Add(value);
        }

        public MultiValue(IEnumerable<T> values)
        {
            // Takes a snapshot of values with ToList, so later changes to the source sequence
            // don't affect this instance.
            m_Values = values.ToList();
        }

        public T DisplayValue
        {
            get
            {
                // Returns default(T) when there are no values.
                return m_Values.FirstOrDefault();
            }
        }

        public bool IsSingle
        {
            get
            {
                return m_Values.Count == 1;
            }
        }

        public bool HasSingleDistinctValue
        {
            get
            {
                // Uses the default equality comparer. The values 1, 1 give true even though
                // IsSingle is false, and an empty list gives false.
                return m_Values.Distinct().Count() == 1;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return m_Values.Count == 0;
            }
        }

        /// <summary>
        /// Converting a null MultiValue throws, because DisplayValue is read on it.
        /// </summary>
        public static implicit operator T(MultiValue<T> value)
        {
            return value.DisplayValue;
        }

        public static implicit operator MultiValue<T>(T value)
        {
            return new MultiValue<T>(value);
        }

        public override string ToString()
        {
            return string.Format("MultiValue({0})", string.Join(";", m_Values.Select(s => AsString(s)).ToArray()));
        }

        private static string AsString(object value)
        {
            if (value != null)
            {
                return value.ToString();
            }

            return "null";
        }

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }

        #endregion

        private List<T> m_Values;
    }

    public static class MultiValue
    {
        /// <summary>
        /// Passing true returns the plain text colour. Passing false returns the blend of the
        /// window and window-text colours at 0.5.
        /// </summary>
        public static Color GetTextBoxColor(bool notMultipleValues)
        {
            if (!notMultipleValues)
            {
                return Interpolate(SystemColors.Window, SystemColors.WindowText, 0.5);
            }
            else
            {
                return SystemColors.WindowText;
            }
        }

        public static Color GetRibbonColor(bool notMultipleValues)
        {
            return GetTextBoxColor(notMultipleValues);
        }

        /// <summary>
        /// Clamps blend to the range 0 to 1 and truncates each channel. Blending 255 and 0 at 0.5
        /// gives 127. The resulting colour always has full alpha.
        /// </summary>
        private static Color Interpolate(Color c1, Color c2, double blend)
        {
            double clampedBlend = System.Math.Max(0.0, System.Math.Min(1.0, blend));
            double inverseBlend = 1.0 - clampedBlend;
            int r = (int) (c1.R * inverseBlend + c2.R * clampedBlend);
            int g = (int) (c1.G * inverseBlend + c2.G * clampedBlend);
            int b = (int) (c1.B * inverseBlend + c2.B * clampedBlend);
            return Color.FromArgb(r, g, b);
        }
    }
}
