/*
 * Keeps a pattern, its description and a Regex compiled from it, so RegularExpression follows each
 * Pattern change.
 */
using System.Text.RegularExpressions;

namespace Mivotor.Common.Utilities
{
    public class Wildcard : IWildcard
    {
        string m_Description;
        string m_Pattern;
        Regex m_Regex;

        public Wildcard(string pattern, string description)
        {
            m_Pattern = pattern;
            // The pattern is compiled as regular-expression syntax, unchanged, so "*.txt" is not
            // treated as a glob, and an invalid pattern throws here.
            m_Regex = new Regex(pattern);
            m_Description = description;
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        public string Pattern
        {
            get
            {
                return m_Pattern;
            }
            set
            {
                m_Pattern = value;
                // Recompiling on every set keeps RegularExpression in step with the new Pattern.
                m_Regex = new Regex(m_Pattern);
            }
        }

        public Regex RegularExpression
        {
            get
            {
                return m_Regex;
            }
        }
    }
}
