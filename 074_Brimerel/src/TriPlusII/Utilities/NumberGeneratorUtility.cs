/*
 * Builds ascending lists of formatted number strings for pick lists; in the volume and pull-up
 * speed lists the step grows as values get larger. After each step the value is formatted and
 * parsed back, rounding it to the shown precision. This keeps floating-point drift from piling up
 * or skipping the end value.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.TriPlusII.Utilities
{
    public class NumberGeneratorUtility
    {
        /// <summary>
        /// ##0.0 gives one decimal (0.1 shows as "0.1"); ##0 rounds to a whole number.
        /// </summary>
        public static string SmallNumberFormat = "{0:##0.0}";
        public static string BigNumberFormat = "{0:##0}";
        public static string DoubleFormat = "{0:##0.0}";

        public static List<string> VolumeNumbers(double maxVolume)
        {
            return VolumeNumbers(maxVolume, true );
        }

        public static List<string> VolumeNumbers(double maxVolume,bool AddZero)
        {
            List<string> items = new List<string>();
            string format;
            // Up to 100, the list steps by 0.1 below 3 and by 0.5 from 3: max 5 gives 0.0…3.0,
            // 3.5, 4.0, 4.5, 5.0. Above 100, it steps by 1 below 20, 5 below 50 and 10 from 50:
            // max 250 gives 0…20, 25…50, 60…250.
            if (maxVolume <= 100)
                format = SmallNumberFormat;
            else
                format = BigNumberFormat;

            double step;
            double stop = maxVolume;
            double start = 0;
            while (start <= stop)
            {
                // AddZero false leaves out only the leading 0 entry.
                if ( AddZero || start != 0.0 )
                    items.Add(String.Format(format, start) );

                if (maxVolume <= 100)
                {
                    if (start >= 3)
                        step = 0.5;
                    else
                        step = 0.1;
                }
                else
                {
                    if (start >= 50)
                        step = 10;
                    else if (start >= 20)
                        step = 5;
                    else
                        step = 1;
                }
                start = start + step;
                // E.g. 0.2 + 0.1 gives 0.30000000000000004, which formats to "0.3" and parses back
                // to 0.3.
                start = Double.Parse(String.Format(format, start));
            }
            return items;
        }

        public static string VolumeNumberFormat(double maxVolume)
        {
            if (maxVolume <= 100)
                return SmallNumberFormat;
            else
                return BigNumberFormat;
        }

        public static List<string> SamplePullupSpeedNumbers(double start, double stop)
        {
            List<string> items = new List<string>();
            string format = "";
            while (start <= stop)
            {
                // Values below 1 step by 0.1 with one decimal. From 1 on, they step by 1, by 5
                // from 20 and by 10 from 50, shown as whole numbers. The rounding uses the format
                // of the value before the step.
                format = SamplePullupSpeedFormat(start);
                if (start < 1)
                {
                    items.Add( String.Format(format, start) );
                    start = start + .1;
                }
                else
                {
                    items.Add(String.Format(format, start));
                    double step;
                    if (start >= 50)
                        step = 10;
                    else if (start >= 20)
                        step = 5;
                    else
                        step = 1;
                    start = start + step;
                }
                start = Double.Parse(String.Format(format, start));
            }
            return items;
        }

        public static string SamplePullupSpeedFormat(double value)
        {
            if (value < 1)
                return SmallNumberFormat;
            else
                return BigNumberFormat;
        }

        public static List<string> IntNumbers(int from, int to, int step)
        {
            List<string> items = new List<string>();

            // Both ends are inclusive; step must be positive or the loop never ends.
            for (int count = from; count <= to; count += step)
            {
                items.Add(count.ToString());
            }
            return items;
        }

        public static List<string> DoubleNumbers(double from, double to, double step, string format)
        {
            List<string> items = new List<string>();
            for (double vol = from; vol <= to; vol += step, vol = Double.Parse(String.Format(format, vol)))
            {
                items.Add(String.Format(format, vol));
            }

            return items;
        }

    }
}
