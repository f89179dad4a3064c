using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Core.Dto
{
    /// <summary>
    /// 分页查询基类
    /// </summary>
    public class RequestQueryBaseDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string KeyWord { get; set; }
    }
}
