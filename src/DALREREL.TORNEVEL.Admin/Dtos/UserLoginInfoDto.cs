/*
 * Carries a user's id, user name, login name and email address as a small summary.
 */
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    public class UserLoginInfoDto : EntityDto<long>
    {
        public string UserName { get; set; }

        public string LoginName { get; set; }

        public string EmailAddress { get; set; }
    }
}
