using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// Every filter here is nullable, so null means that filter is not set; the other query fields
    /// come from RequestQueryBaseDto.
    /// </summary>
    public class StockFlowSearchDto : RequestQueryBaseDto
    {
        /// <summary>
        /// 出入库仓库
        /// </summary>
        public  virtual Guid? InOutWHId { get; set; }
       /// <summary>
       /// 类型
       /// </summary>
        public virtual int? Type { get; set; }
        /// <summary>
        /// 出入库时间
        /// </summary>
        public virtual DateTime? InOutTime { get; set; }
        /// <summary>
        /// 库存流水id
        /// </summary>
        public virtual Guid? StockFlowId { get; set; }
        /// <summary>
        /// 品种
        /// </summary>
        public virtual Guid? ProductId { get; set; }
    }
}
