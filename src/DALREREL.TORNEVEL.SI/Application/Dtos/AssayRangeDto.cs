using System;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.TM.Application.Dtos;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    ///<summary>
    ///抽样范围DTO
    ///</summary>
    public class AssayRangeDto : EntityDto<Guid>
    {
        ///<summary>
        ///检验ID
        ///</summary>
        public virtual Guid AssayMainId { get; set; }
        ///<summary>
        ///追溯码
        ///</summary>
        public virtual string VVCode { get; set; }
        ///<summary>
        ///递送节点数据ID
        ///</summary>
        public virtual Guid? TransDataId { get; set; }
        ///<summary>
        /// 交接ID
        ///</summary>
        public virtual Guid? HandoverTransDataId { get; set; }
        /// <summary>
        /// 递送
        /// </summary>
        public virtual TM.Application.Dtos.PlanNodesTransDataDto PlanNodesTransData { get; set; }
        /// <summary>
        /// 交接
        /// </summary>
        public virtual TM.Application.Dtos.HandoverNodesTransDataDto HandoverNodesTransData { get; set; }
    }
}
