/*
 * EF Core context for the admin module; every mapping it has comes from the generic
 * TORNEVELCommonContext base typed to this class, and the constructor only forwards the options.
 */
using DALREREL.TORNEVEL.Core;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.Admin
{
    /// <summary>
    /// 管理模块数据库上下文：用户、角色、组织、客户、部门等 Sys_ 表由核心库 TORNEVELDbContext 映射
    /// </summary>
    public class AdminDbContext : TORNEVELCommonContext<AdminDbContext>
    {
        public AdminDbContext(DbContextOptions<AdminDbContext> options)
            : base(options)
        {
        }
    }
}
