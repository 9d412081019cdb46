using System;
using System.Linq.Expressions;

namespace TorneVik.Common.Client
{
    /// <summary>
    /// Property names for change notifications, taken from a lambda so they follow renames.
    /// </summary>
    public static class Property
    {
        /// <summary>
        /// The name that tells listeners every property changed.
        /// </summary>
        public static string None => string.Empty;

        /// <summary>
        /// The name of the member the lambda reads: For(() => Title) gives "Title".
        /// </summary>
        public static string For<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("Expected a property or field access", nameof(property));
            }
            return member.Member.Name;
        }
    }
}
