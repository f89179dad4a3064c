/*
 * Pairs application info with the logged-in user's info in one response object.
 */
namespace DALREREL.TORNEVEL.Admin.Dtos
{
    public class GetCurrentLoginInformationsOutput
    {
        public ApplicationInfoDto Application { get; set; }

        public UserLoginInfoDto User { get; set; }
    }
}
