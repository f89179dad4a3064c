/*
 * Adds one LINQ extension that builds a data-range filter as an expression tree, so the query
 * provider can translate it. The filter compares the session's organization, department, managed
 * departments, user and data range with properties named CreateOrgId, CreateDeptId and
 * CreatorUserId on T.
 */
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.Core.Extension;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DALREREL.TORNEVEL.Extension
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// 按当前用户的数据范围过滤本机构创建的单据（CreateOrgId、CreateDeptId、CreatorUserId）。
        /// 数据范围：2 负责的部门，3 本部门且本人创建，其他为整个机构。
        /// prefix 为空时只取本机构的单据；否则其他机构的单据（如合同对方创建的）不受数据范围限制。
        /// </summary>
        public static IQueryable<T> AddQueryWhere<T>(this IQueryable<T> query, IAbpSession abpSession, string prefix)
        {
            // The cast needs the registered session to be AbpSessionExtension, which the core
            // module sets up. Any other implementation throws InvalidCastException.
            var session = (AbpSessionExtension)abpSession;
            var x = Expression.Parameter(typeof(T), "x");
            var orgId = Expression.Property(x, "CreateOrgId");
            var deptId = Expression.Property(x, "CreateDeptId");
            Expression ownOrg = Expression.Equal(orgId, Expression.Constant(session.OrgId, typeof(Guid?)));
            Expression range = Expression.Constant(true);
            if (session.DataRange == 2)
            {
                range = Expression.Call(Expression.Constant(session.MangerDeptIds.Select(id => (Guid?)id).ToList()),
                    "Contains", null, deptId);
            }
            else if (session.DataRange == 3)
            {
                range = Expression.AndAlso(Expression.Equal(deptId, Expression.Constant(session.DeptId, typeof(Guid?))),
                    Expression.Equal(Expression.Property(x, "CreatorUserId"), Expression.Constant(session.UserId, typeof(long?))));
            }
            // Example with DataRange 3: if the prefix is empty, a row passes only when org, dept
            // and creator all match. If a prefix is given, a row from another org always passes.
            // For any other DataRange with a prefix, range is true, so every row passes.
            var body = string.IsNullOrEmpty(prefix)
                ? Expression.AndAlso(ownOrg, range)
                : Expression.OrElse(Expression.Not(ownOrg), range);
            return query.Where(Expression.Lambda<Func<T, bool>>(body, x));
        }
    }
}
