using System;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Contract.Domain.Entities;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    [AutoMap(typeof(ConChange))]
    public class ConChangeDto : EntityDto<Guid>
    {
        /// <summary>
        /// 合同主表Id
        /// </summary>
        public Guid ConSubId { get; set; }
        /// <summary>
        /// 本次变更后合同Id
        /// </summary>
        public Guid ConId { get; set; }
        /// <summary>
        /// 合同变更编号
        /// </summary>
        public string ConNo { get; set; }
        /// <summary>
        /// 生效日期
        /// </summary>
        public DateTime EffectiveDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// 签订日期
        /// </summary>
        public DateTime SigningDate { get; set; }
        /// <summary>
        /// 签订地点
        /// </summary>
        public string SigningStation { get; set; }
        /// <summary>
        /// 验收单价变更方式(0:减;1:增)
        /// </summary>
        public Boolean AcceptanceChangeMode { get; set; }
        /// <summary>
        /// 验收合同变更单价
        /// </summary>
        public decimal AcceptanceChangePrice { get; set; }
        /// <summary>
        /// 现货单价变更方式(0:减;1:增)
        /// </summary>
        public Boolean SpotChangeMode { get; set; }
        /// <summary>
        /// 现货合同变更单价
        /// </summary>
        public decimal SpotChangePrice { get; set; }
        /// <summary>
        /// 变更合同状态(0:未提交;1:已提交;2:已生效)
        /// </summary>
        public int ConState { get; set; }
        /// <summary>
        /// 已确认合同的公司Id
        /// </summary>
        public Guid? ConfirmedDeptId { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorUserName { get; set; }
    }
}
