using System;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>A text that was set as a value is none the value may take; the result tells why.</summary>
    [Serializable]
    public class ParseException : ArgumentException
    {
        public ParseException(ParseResult result)
            : base(result == null ? null : result.Message)
        {
            Result = result;
        }

        [NonSerialized]
        private ParseResult m_Result;

        public ParseResult Result
        {
            get { return m_Result; }
            private set { m_Result = value; }
        }
    }
}
