using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Entities.Dto
{
    /// <summary>
    /// 业务单据审计Dto基类
    /// </summary>
    public class DALRERELFullAuditedEntityDto<TKey> : FullAuditedEntityDto<TKey>
    {
    }
}
