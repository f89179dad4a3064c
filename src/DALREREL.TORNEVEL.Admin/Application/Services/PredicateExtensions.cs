/*
 * Builds boolean LINQ expression trees that can be joined step by step into one predicate, for
 * example when filters are added conditionally. True and False give starting points, and Or and
 * And merge two predicates into a single lambda over the first one's parameter.
 */
using System.Linq;
using System.Linq.Expressions;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    public static class PredicateExtensions
    {
        /// <summary>
        /// 扩展方法
        /// </summary>
        public static Expression<System.Func<T, bool>> True<T>() { return f => true; }
        /// <summary>
        /// False is the neutral start for an Or chain and True for an And chain:
        /// False&lt;T&gt;().Or(a).Or(b) behaves as a or b.
        /// </summary>
        public static Expression<System.Func<T, bool>> False<T>() { return f => false; }

        public static Expression<System.Func<T, bool>> Or<T>(this Expression<System.Func<T, bool>> expression1,
                                          Expression<System.Func<T, bool>> expression2)
        {
            // Invoke calls the second lambda with the first lambda's parameters, so the result
            // needs only one parameter.
            var invokedExpr = Expression.Invoke(expression2, expression1.Parameters.Cast<Expression>());
            // Expression.Or on bool values is the non-short-circuit or, so both sides are
            // evaluated.
            return Expression.Lambda<System.Func<T, bool>>(Expression.Or(expression1.Body, invokedExpr), expression1.Parameters);
        }

        public static Expression<System.Func<T, bool>> And<T>(this Expression<System.Func<T, bool>> expression1,
                                          Expression<System.Func<T, bool>> expression2)
        {
            var invokedExpr = Expression.Invoke(expression2, expression1.Parameters.Cast<Expression>());
            return Expression.Lambda<System.Func<T, bool>>(Expression.And(expression1.Body, invokedExpr), expression1.Parameters);
        }

    }
}
