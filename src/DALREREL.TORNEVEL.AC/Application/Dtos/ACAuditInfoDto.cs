using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 业务控制登记实体
    /// </summary>
    /// <returns>DTO</returns>
    public class ACAuditInfoDto : EntityDto<Guid>
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        /// <returns>DTO</returns>
        public virtual Guid TableId { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        /// <returns></returns>
        public virtual string TableName { get; set; }

        /// <summary>
        /// 单据状态。[单据状态禁用]（0:新增 1:审批）
        /// </summary>
        /// <returns>DTO</returns>
        public virtual int BillState { get; set; }

        /// <summary>
        /// 核实结果
        /// </summary>
        /// <returns></returns>
        public virtual string CheckOpinion { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime CreationTime { get; set; }
    }
}
