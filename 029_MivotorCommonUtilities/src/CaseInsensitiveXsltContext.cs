/*
 * Provides an XPath function context whose one custom function, equals, compares two values
 * ignoring case under the current culture. A constructor maps the chosen prefix to the function's
 * namespace. Expression builds a query string that calls the function. When that query is
 * evaluated with this context, ResolveFunction returns an EqualsFunction whose Invoke does the
 * comparison. Variables are not resolved, and whitespace is reported as significant everywhere.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public class CaseInsensitiveXsltContext : XsltContext
    {
        private static readonly string m_DefaultPrefix = "dnx";
        /// <summary>
        /// Every constructor sets this; a null prefix falls back to the default when it is read.
        /// </summary>
        private string m_NamespacePrefix = null;

        public CaseInsensitiveXsltContext() : this(m_DefaultPrefix)
        {
            return;
        }

        public CaseInsensitiveXsltContext(string namespacePrefix) : base()
        {
            NamespacePrefix = namespacePrefix;

            Initialize();
        }

        public CaseInsensitiveXsltContext(NameTable table) : this(table, m_DefaultPrefix)
        {
            return;
        }

        public CaseInsensitiveXsltContext(NameTable table, string namespacePrefix) : base(table)
        {
            NamespacePrefix = namespacePrefix;

            Initialize();
        }

        /// <summary>
        /// Must run after NamespacePrefix is set, because it maps that prefix to the namespace URI
        /// that ResolveFunction checks.
        /// </summary>
        private void Initialize()
        {
            AddNamespace(NamespacePrefix, EqualsFunction.Namespace);
        }
        
        private string NamespacePrefix
        {
            get
            {
                if(m_NamespacePrefix == null)
                {
                    m_NamespacePrefix = m_DefaultPrefix;
                }
                return m_NamespacePrefix;
            }
            set
            {
                m_NamespacePrefix = value;
            }
        }

        public string Expression(string nodeExpression, string value)
        {
            return string.Format(CultureInfo.InvariantCulture,"{0}:{1}({2},{3})", NamespacePrefix, EqualsFunction.FunctionName, nodeExpression, ToXPathLiteral(value));
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape, so the quote kind is chosen by content. abc
        /// becomes 'abc', and it's becomes "it's". A'b"c, which holds both kinds, becomes
        /// concat('a',"'",'b"c'). A null value yields ''.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null || value.IndexOf('\'') < 0)
            {
                return "'" + value + "'";
            }
            if (value.IndexOf('"') < 0)
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public override bool Whitespace
        {
            get
            {
                return true;
            }
        }

        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            return 0;
        }

        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return true;
        }

        /// <summary>
        /// Matches by namespace URI, not by prefix text, so any prefix mapped to that URI works;
        /// every other function yields null.
        /// </summary>
        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            IXsltContextFunction returnValue = null;

            if (LookupNamespace(prefix) == EqualsFunction.Namespace && name == EqualsFunction.FunctionName)
            {
                returnValue = new EqualsFunction();
            }

            return returnValue;
        }

        /// <summary>
        /// No XPath variables are supported.
        /// </summary>
        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            return null;
        }

        /// <summary>
        /// Each argument may be a string or a node set; any other kind of argument makes Invoke
        /// throw.
        /// </summary>
        private class EqualsFunction : IXsltContextFunction
        {
            public static readonly string Namespace = "http://www.instrument-vendor.example/";
            public static readonly string FunctionName = "equals";
            private static readonly int m_ArgCount = 2;
            private XPathResultType[] m_ArgTypes = new XPathResultType[2]{XPathResultType.Any, XPathResultType.Any};

            public XPathResultType[] ArgTypes
            {
                get
                {
                    return m_ArgTypes;
                }
            }

            public int Maxargs
            {
                get
                {
                    return m_ArgCount;
                }
            }

            public int Minargs
            {
                get
                {
                    return m_ArgCount;
                }
            }

            public XPathResultType ReturnType
            {
                get
                {
                    return XPathResultType.Boolean;
                }
            }

            public object Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
            {
                if (args == null)
                {
                    throw new ArgumentNullException("args");
                }

                if (args.Length != m_ArgCount)
                {
                    throw new ArgumentException("equals() only takes two arguments");
                }

                string s1 = GetStringFromInvokeArgument(args[0]);
                string s2 = GetStringFromInvokeArgument(args[1]);

                return string.Equals(s1, s2, StringComparison.CurrentCultureIgnoreCase);
            }

            /// <summary>
            /// A string passes through unchanged. A node set gives the string form of its first
            /// node, or null when it is empty, so two empty node sets compare equal while an empty
            /// set and '' do not.
            /// </summary>
            private string GetStringFromInvokeArgument(object arg)
            {
                string returnValue = arg as string;
                if (returnValue == null)
                {
                    XPathNodeIterator iter = arg as XPathNodeIterator;
                    if (iter != null)
                    {
                        if (iter.MoveNext())
                        {
                            returnValue = iter.Current.ToString();
                        }
                    }
                    else
                    {
                        throw new ArgumentException("equals() only supports string or node parameters");
                    }
                }
                return returnValue;
            }
        }
    }
}
