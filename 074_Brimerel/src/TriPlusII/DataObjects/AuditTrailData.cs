/*
 * Builds an audit trail as a list of tab-separated text lines. The typed Add overloads turn a
 * value into text and pass it, with the instance's UserName and Comment fields, to the
 * four-argument Add. That overload stamps the current local time and appends the line. Clone gives
 * the copy its own list holding the same strings, so entries added later to either object do not
 * appear in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    public class AuditTrailData : System.ICloneable
    {
        private List<string> m_DataList = new List<string>();
        public string UserName = "";
        public string Comment = "";

        public List<string> DataList
        {
            get { return this.m_DataList; }
            set { this.m_DataList = value; }
        }

        public void Add(string paramName, object value)
        {
            // A null value is recorded as an empty string rather than skipped.
            if (value == null)
            {
                this.Add(paramName, "");
                return;
            }

            // Dispatch is on the exact runtime type; a value of any other type, such as a long or
            // decimal, adds no entry.
            if (value.GetType() == typeof(string))
            {
                this.Add(paramName, (string)value);
            }
            else if (value.GetType() == typeof(bool))
            {
                this.Add(paramName, (bool)value);
            }
            else if (value.GetType() == typeof(int))
            {
                this.Add(paramName, (int)value);
            }
            else if (value.GetType() == typeof(double))
            {
                this.Add(paramName, (double)value);
            }
        }

        public void Add(string paramName, string value)
        {
            this.Add(UserName, paramName, value, Comment);
        }

        public void Add(string paramName, bool value)
        {
            // Booleans are written as the localized on and off resource strings, not as True or
            // False.
            this.Add(UserName, paramName, value ? ResourceUtility.GetString("Method_Parameter_On") : ResourceUtility.GetString("Method_Parameter_Off"), Comment);
        }

        public void Add(string paramName, int value)
        {
            this.Add(UserName, paramName, value.ToString(), Comment);
        }

        public void Add(string paramName, double value)
        {
            this.Add(UserName, paramName, value.ToString(), Comment);
        }

        public void Add(string userName, string paramName, string value, string comment)
        {
            DateTime dt = DateTime.Now;
            // Fields are not zero-padded and seconds are dropped: month 3, day 7, 9:05 gives a
            // stamp ending in -3-7 9:5.
            string timeStr = string.Format("{0}-{1}-{2} {3}:{4}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
            string data = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", timeStr, userName, paramName, value, comment);

            DataList.Add(data);
        }


        public string[] GetTrailData()
        {
            return DataList.ToArray();
        }

        public object Clone()
        {
            AuditTrailData item = new AuditTrailData();
            List<string> dataList = new List<string>();
            foreach (string s in this.DataList)
            {
                dataList.Add(s);
            }
            item.DataList = dataList;
            item.UserName = this.UserName;
            item.Comment = this.Comment;
            return item;
        }
    }

}
