/*
 * Extension methods that build and search an XmlDocument tree one element at a time. Each typed
 * AddNode overload turns its value into text and passes it to the string overload. That overload
 * finds the owning document, creates the element, appends it and sets its text. The IfNotNull
 * variants return null and add nothing when the value is null. Attributes are created the same
 * way. FindNode and FindOrAddNode look only at direct children.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.Report
{
	public static class ReportHelper
	{
		public static XmlNode AddNode(this XmlNode node, string name, Guid value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			return node.AddNode(name, value.ToString());
		}

		public static XmlNode AddNode(this XmlNode node, string name, int value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			return node.AddNode(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public static XmlNode AddNode(this XmlNode node, string name, double value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			// Invariant culture keeps the decimal point fixed, so 1.5 is written "1.5" even where
			// the thread culture would give "1,5".
			return node.AddNode(name, value.ToString(CultureInfo.InvariantCulture));
		}

		public static XmlNode AddNode(this XmlNode node, string name, DateTime value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			// date and time exact like documented in http://www.w3.org/TR/xmlschema-2/#dateTime
			XmlNode newNode = node.AddNode(name, value.ToString("o"));
			// The element text uses the culture-independent "o" round-trip form, but these two
			// attributes use the current culture's short date and long time patterns, so their
			// text varies with the culture.
			newNode.AddAttribute("date", value.ToShortDateString());
			newNode.AddAttribute("time", value.ToLongTimeString());
			return newNode;
		}

		public static XmlNode AddNodeIfNotNull(this XmlNode node, string name, DateTime? value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			if (value == null)
			{
				// Nothing is added, so callers must check the result for null before using it.
				return null;
			}
			return node.AddNode(name, value.Value);
		}

		public static XmlNode AddNode(this XmlNode node, string name, Uri value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			string valueString = null;
			if (value != null)
			{
				valueString = value.ToString();
			}
			// A null Uri still adds the element, but leaves it empty.
			return node.AddNode(name, valueString);
		}

		public static XmlNode AddNode(this XmlNode node, string name, string subName, List<double> values)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			XmlNode newNode = node.AddNode(name);
			// Each value becomes a subName child through the double overload, so it is
			// invariant-formatted; for example [1.5, 2] gives children "1.5" and "2". An empty
			// list leaves an empty parent element, and a null list throws.
			foreach (double value in values)
			{
				newNode.AddNode(subName, value);
			}
			return newNode;
		}

		public static XmlNode AddNodeIfNotNull(this XmlNode node, string name, Uri value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			if (value == null)
			{
				return null;
			}
			return node.AddNode(name, value.ToString());
		}

		public static XmlNode AddNode(this XmlNode node, string name, TimeRange value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			string valueString = null;
			if (value != null)
			{
				valueString = value.ToString();
			}
			return node.AddNode(name, valueString);
		}

		public static XmlNode AddNodeIfNotNull(this XmlNode node, string name, TimeRange value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			if (value == null)
			{
				return null;
			}
			return node.AddNode(name, value.ToString());
		}

		public static XmlNode AddNode(this XmlNode node, string name, string value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			// OwnerDocument is null when the node is the XmlDocument itself, so the node then
			// serves as its own owner. This lets a caller add the root element straight onto the
			// document.
			XmlDocument owner = node.OwnerDocument;
			if (owner == null)
			{
				owner = node as XmlDocument;
			}
			if (owner == null)
			{
				throw new InvalidOperationException("The XmlNode ist not part of an XmlDocument.");
			}
			XmlElement newNode = owner.CreateElement(name);
			node.AppendChild(newNode);
			// A null value leaves the element without text; the name-only overload relies on this
			// to create empty container elements.
			if (value != null)
			{
				newNode.InnerText = value;
			}
			return newNode;
		}

		public static XmlNode AddNodeIfNotNull(this XmlNode node, string name, string value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			if (value == null)
			{
				return null;
			}
			return node.AddNode(name, value);
		}

		public static XmlNode AddNode(this XmlNode node, string name)
		{
			// The string-typed local picks the string overload; a bare null literal would not pick
			// one overload among the reference-type ones.
			string value = null;
			return node.AddNode(name, value);
		}

		public static XmlAttribute AddAttributeIfNotNull(this XmlNode node, string name, string value)
		{
			// There is no node check here; a null node fails later in AddAttribute.
			if (value == null)
			{
				return null;
			}
			return node.AddAttribute(name, value);
		}

		public static XmlAttribute AddAttribute(this XmlNode node, string name, string value)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			XmlDocument owner = node.OwnerDocument;
			if (owner == null)
			{
				owner = node as XmlDocument;
			}
			if (owner == null)
			{
				throw new InvalidOperationException("The XmlNode ist not part of an XmlDocument.");
			}
			XmlAttribute xmlAttr = owner.CreateAttribute(name);
			xmlAttr.InnerText = value;
			node.Attributes.Append(xmlAttr);
			return xmlAttr;
		}

		public static XmlNode AddYesNoNode(this XmlNode node, string name, bool value)
		{
			// Booleans are written as the literal words "Yes" and "No", not "true" and "false".
			return node.AddNode(name, value ? "Yes" : "No");
		}

		public static XmlAttribute AddYesNoAttribute(this XmlNode node, string name, bool value)
		{
			return node.AddAttribute(name, value ? "Yes" : "No");
		}

		public static XmlNode FindNode(this XmlNode node, string name)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			// Only direct children are searched, using an exact, case-sensitive Name match; the
			// first match wins.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == name)
				{
					return child;
				}
			}
			return null;
		}

		public static XmlNode FindOrAddNode(this XmlNode node, string name)
		{
			if (node == null)
			{
				throw new NullReferenceException();
			}
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == name)
				{
					return child;
				}
			}
			// When no child matches, a new empty child is appended, so later calls with the same
			// name return that child.
			return node.AddNode(name);
		}
	}
}
