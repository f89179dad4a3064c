using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 库存盘点
    /// </summary>
    [AutoMap(typeof(StockTaking))]
    public class StockTakingDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public virtual Guid OrgId { get; set; }
        #region 仓库
        /// <summary>
        /// 仓库Id
        /// </summary>
        public virtual Guid WHId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public virtual string WHName { get; set; }
        #endregion
        /// <summary>
        /// 盘点编码
        /// </summary>
        public virtual string TakingCode { get; set; }
        /// <summary>
        /// 盘点人
        /// </summary>
        public virtual string TakingUser { get; set; }
        /// <summary>
        /// 盘点日期
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime TakingTime { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int DataState { get; set; }
        #region 盘点主管审核
        /// <summary>
        /// 主盘人Id
        /// </summary>
        public virtual long? CheckFirstUserId { get; set; }
        /// <summary>
        /// 主盘人姓名
        /// </summary>
        public virtual string CheckFirstUserName { get; set; }
        /// <summary>
        /// 主盘审核时间
        /// </summary>
        public virtual DateTime? CheckFirstTime { get; set; }
        #endregion
        #region 盘点经理审核
        /// <summary>
        /// 副盘人Id
        /// </summary>
        public virtual long? CheckSecondUserId { get; set; }
        /// <summary>
        /// 副盘人姓名
        /// </summary>
        public virtual string CheckSecondUserName { get; set; }
        /// <summary>
        /// 副盘审核时间
        /// </summary>
        public virtual DateTime? CheckSecondTime { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public virtual int? CheckState { get; set; }
        #endregion
        #region 代盘来源
        /// <summary>
        /// 代盘Id
        /// </summary>
        public virtual Guid? AgentId { get; set; }
        #endregion
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        #region 相关明细
        /// <summary>
        /// 盘点明细列表
        /// </summary>
        public virtual IList<StockTakingSubDto> SubList { get; set; }
        #endregion
    }

    /// <summary>
    /// 库存盘点管理查询条件
    /// </summary>
    public class StockTakingSearchDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 仓库Id
        /// </summary>
        public virtual Guid WHId { get; set; }
        /// <summary>
        /// 盘点人ID
        /// </summary>
        public virtual long? TakingUserId { get; set; }
        /// <summary>
        /// 转库单号
        /// </summary>
        public virtual string TransferCode { get; set; }
        /// <summary>
        /// 盘点日期
        /// </summary>
        public virtual DateTime? TakingTime { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int DataState { get; set; }
        /// <summary>
        /// 模糊搜索
        /// </summary>
        public virtual string KeyWord { get; set; }
    }
}
