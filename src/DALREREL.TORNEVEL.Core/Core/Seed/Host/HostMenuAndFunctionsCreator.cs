/*
 * Seeds a root function record with Id "Admin" and two child functions under it, but only if no
 * function with that Id exists yet. The children are attached through the parent's Children
 * collection, so one SaveChanges call writes all three rows.
 */
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.Authorization;

namespace DALREREL.TORNEVEL.Core.Seed.Host;
public class HostMenuAndFunctionsCreator
{
    private readonly TORNEVELDbContext _context;

    public HostMenuAndFunctionsCreator(TORNEVELDbContext context)
    {
        _context = context;
    }

    public void Create()
    {
        CreateMenuAndFunctions();
    }

    private void CreateMenuAndFunctions()
    {
        // IgnoreQueryFilters makes rows hidden by global query filters count as present, so a
        // rerun does not insert a second row with the "Admin" key.
        var baseFunction = _context.Functions.IgnoreQueryFilters().FirstOrDefault(r => r.Id == "Admin");
        if (baseFunction == null)
        {

            baseFunction = _context.Functions.Add(new SysFunction
            {
                Id = "Admin",
                FuncCode = "01",
                FuncName = "后台管理",

                Children = new List<SysFunction>()
                        {
                         new SysFunction{Id="Admin_UserManager",FuncCode="0101",FuncName="用户管理"},
                         new SysFunction{Id="Admin_RoleManager",FuncCode="0102",FuncName="角色管理",},
                        }

            }).Entity;
            _context.SaveChanges();
        }
    }


}
