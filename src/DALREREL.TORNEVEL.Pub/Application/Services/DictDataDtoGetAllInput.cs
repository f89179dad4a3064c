/*
 * Paged, sorted request for dictionary data; GetAllAsync parses DictId as a Guid.
 */
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class DictDataDtoGetAllInput : PagedAndSortedResultRequestDto
    {
        public string KeyWord { get; set; }
        public string DictId { get; set; }
    }
}
