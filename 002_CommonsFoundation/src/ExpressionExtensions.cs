/*
 * Pulls member and method names out of lambda expression trees, so callers can name properties and
 * methods without string literals. Property lookups accept a bare member access or one wrapped in
 * a unary node, such as the Convert added when a value-type property is boxed to object. Method
 * lookups expect the lambda body to be a call.
 */
using System.Linq.Expressions;
using System;

namespace Commons.Foundation
{
    public static class ExpressionExtensions
    {
        public static bool IsMemberExpression<T, TKey>(this Expression<Func<T, TKey>> expr)
        {
            return expr.Body is MemberExpression || ((expr.Body is UnaryExpression) && ((UnaryExpression)expr.Body).Operand is MemberExpression);
        }
        public static string GetPropertyName<T, TProp>(this Expression<Func<T, TProp>> getProperty)
        {
            MemberExpression memberExpression = GetMemberExpression(getProperty.Body);
            return memberExpression.Member.Name;
        }
        /// <summary>
        /// A unary node whose operand is not a member access fails here with InvalidCastException,
        /// not with the ArgumentException thrown for other shapes.
        /// </summary>
        public static MemberExpression GetMemberExpression(this Expression expression)
        {
            if (expression is MemberExpression)
                return (MemberExpression)expression;
            else if (expression is UnaryExpression)
                return (MemberExpression)((UnaryExpression)expression).Operand;
            else
                throw new ArgumentException("Invalid Expression: Expression should return Property");
        }
        public static string GetMethodName<T>(this Expression<Action<T>> getMethod)
        {
            MethodCallExpression methodCallExpression = GetMethodCallExpression(getMethod);
            return methodCallExpression.Method.Name;
        }
        public static MethodCallExpression GetMethodCallExpression<T>(this Expression<Action<T>> action)
        {
            return GetMethodCallExpression((Expression)action);
        }
        /// <summary>
        /// For a lambda whose body is not a method call, the 'as' cast returns null instead of
        /// throwing.
        /// </summary>
        public static MethodCallExpression GetMethodCallExpression(this Expression expression)
        {
            if (expression is MethodCallExpression)
                return expression as MethodCallExpression;
            else if (expression is LambdaExpression)
                return (expression as LambdaExpression).Body as MethodCallExpression;
            else
                throw new ArgumentException("Invalid Expression: Expression should contain Method call");
        }
        /// <summary>
        /// Expects a binary body such as x =&gt; x.A == x.B and returns "A,B"; any other body fails
        /// the cast.
        /// </summary>
        public static string GetPropertiesName<T, TProp>(this Expression<Func<T, TProp>> getProperties)
        {
            BinaryExpression binaryExpression = ((BinaryExpression)getProperties.Body);
            MemberExpression leftMemberExpression = GetMemberExpression(binaryExpression.Left);
            MemberExpression rightMemberExpression = GetMemberExpression(binaryExpression.Right);
            return leftMemberExpression.Member.Name + "," + rightMemberExpression.Member.Name;
        }
    }
}
