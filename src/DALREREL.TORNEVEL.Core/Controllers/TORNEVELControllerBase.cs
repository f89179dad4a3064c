/*
 * Common abstract base for the project's controllers, adding nothing to AbpController.
 */
using Abp.AspNetCore.Mvc.Controllers;

namespace DALREREL.TORNEVEL.Controllers
{
    public abstract class TORNEVELControllerBase : AbpController
    {
    }
}
