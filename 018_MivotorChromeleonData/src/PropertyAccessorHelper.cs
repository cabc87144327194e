/*
 * Turns a lambda such as x => x.A.B into a property accessor by extracting its member expression
 * and collecting the PropertyInfo of each step. A single property becomes a SingleProperty, and a
 * longer path becomes a PropertyChain ordered from the root to the leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Mivotor.Chromeleon.Data
{
    internal static class PropertyAccessorHelper {
        public static IPropertyAccessor GetAccessor<TModel>(Expression<Func<TModel, object>> prop) {
            var memberExpression = GetMemberExpression<TModel, object>(prop);
            return GetAccessor(memberExpression);
        }

        private static MemberExpression GetMemberExpression<TModel, T>(Expression<Func<TModel, T>> expression) {
            MemberExpression memberExpression = null;
            // When a value-type property is returned as object, the lambda body is a Convert node
            // that wraps the member access.
            switch (expression.Body.NodeType) {
                case ExpressionType.Convert: {
                        var unaryExpressio = (UnaryExpression)expression.Body;
                        memberExpression = unaryExpressio.Operand as MemberExpression;
                        break;
                    }
                case ExpressionType.MemberAccess: {
                        memberExpression = expression.Body as MemberExpression;
                        break;
                    }
            }
            // Any other body, such as a method call or a constant, is rejected.
            if (memberExpression == null) {
                throw new ArgumentException("Not a member access", "expression");
            }
            return memberExpression;
        }

        private static IPropertyAccessor GetAccessor(MemberExpression memberExpression)
        {
            var properties = new List<PropertyInfo>();
            // Walks from the outermost member toward the lambda parameter, where the loop stops
            // because the parameter is not a MemberExpression. A field access fails the cast to
            // PropertyInfo.
            while (memberExpression != null)
            {
                properties.Add((PropertyInfo)memberExpression.Member);
                memberExpression = memberExpression.Expression as MemberExpression;
            }
            if (properties.Count == 1)
            {
                return new SingleProperty(properties[0]);
            }
            // For x.A.B the members are collected as B, A and reversed to A, B.
            properties.Reverse();
            return new PropertyChain(properties.ToArray());
        }
    }

    public class PropertyChain : IPropertyAccessor
    {
        readonly PropertyInfo[] m_PropertyChain;
        readonly SingleProperty m_InnerProperty;

        internal PropertyChain(PropertyInfo[] properties)
        {
            // All but the last property are stored, and the last becomes the inner SingleProperty,
            // so at least two properties are expected, as GetAccessor guarantees.
            m_PropertyChain = new PropertyInfo[properties.Length - 1];
            for (int i = 0; i < m_PropertyChain.Length; i++)
            {
                m_PropertyChain[i] = properties[i];
            }
            m_InnerProperty = new SingleProperty(properties[properties.Length - 1]);
        }

        public string Name
        {
            get
            {
                var name = String.Empty;
                foreach (var property in m_PropertyChain)
                {
                    // Joins the names with dots, so properties A and B give "A.B".
                    name += name.Length > 0 ? "." + property.Name : property.Name;
                }
                name += name.Length > 0 ? "." + m_InnerProperty.Name : m_InnerProperty.Name;
                return name;
            }
        }

        public object GetValue(object obj)
        {
            var value = obj;
            foreach (var property in m_PropertyChain)
            {
                // A null value partway along the chain makes the whole chain yield null.
                value = property.GetValue(value, null);
                if (value == null)
                {
                    return null;
                }
            }
            // The final step is delegated to the inner property once every intermediate value is
            // non-null.
            return m_InnerProperty.GetValue(value);
        }
    }
}
