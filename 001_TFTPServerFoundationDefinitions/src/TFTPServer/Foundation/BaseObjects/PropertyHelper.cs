using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace TFTPServer.Foundation.BaseObjects
{
    public static class PropertyHelper
    {
        public static PropertyChangedEventArgs CreateArgs<T>(Expression<Func<T, object>> property)
        {
            return new PropertyChangedEventArgs(GetPropertyName(property));
        }

        /// <summary>
        /// The name of the member that the lambda reads, e.g. "Status" for x => x.Status.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            var body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
