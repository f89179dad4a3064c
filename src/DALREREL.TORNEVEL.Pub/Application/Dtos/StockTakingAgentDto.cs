using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 库存代盘
    /// </summary>
    [AutoMap(typeof(StockTakingAgent))]
    public class StockTakingAgentDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public virtual Guid OrgId { get; set; }
        #region 仓库信息
        /// <summary>
        /// 仓库Id
        /// </summary>
        public virtual Guid WHId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public virtual string WHName { get; set; }
        #endregion
        #region 代盘人
        /// <summary>
        /// 代盘人Id
        /// </summary>
        public virtual long AgentUserId { get; set; }
        /// <summary>
        /// 代盘人名称
        /// </summary>
        public virtual string AgentUserName { get; set; }
        /// <summary>
        /// 代盘人电话
        /// </summary>
        public virtual string AgentUserTel { get; set; }
        #endregion
        #region 盘点人
        /// <summary>
        /// 是否审核
        /// </summary>
        public virtual bool IsCheck { get; set; }
        #endregion
        #region 盘点人
        /// <summary>
        /// 主盘人Id
        /// </summary>
        public virtual long? CheckFirstUserId { get; set; }
        /// <summary>
        /// 主盘人姓名
        /// </summary>
        public virtual string CheckFirstUserName { get; set; }

        /// <summary>
        /// 副盘人Id
        /// </summary>
        public virtual long? CheckSecondUserId { get; set; }
        /// <summary>
        /// 副盘人姓名
        /// </summary>
        public virtual string CheckSecondUserName { get; set; }
        #endregion
        /// <summary>
        /// 抄送人Id
        /// </summary>
        public virtual string CopyUserIds { get; set; }
        /// <summary>
        /// 抄送人姓名
        /// </summary>
        public virtual string CopyUserNames { get; set; }
        /// <summary>
        /// 代盘时间
        /// </summary>
        public virtual DateTime AgentTime { get; set; }
        /// <summary>
        /// 截至时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? StopTime { get; set; }
        /// <summary>
        /// 代盘状态（1：未开始；5：进行中；10：盘点完成。）
        /// </summary>
        public virtual int AgentState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 盘点Id（盘点完成后，系统自动生成盘点记录）
        /// </summary>
        public virtual Guid? TakingId { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int? DataState { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public virtual int? CheckState { get; set; }
        #region 相关明细
        /// <summary>
        /// 代盘明细列表
        /// </summary>
        public virtual IList<StockTakingAgentSubDto> SubList { get; set; }
        #endregion
    }

    /// <summary>
    /// 库存代盘管理查询条件
    /// </summary>
    public class StockTakingAgentSearchDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 仓库Id
        /// </summary>
        public virtual Guid WHId { get; set; }
        /// <summary>
        /// 代盘状态（1：未开始；5：进行中；10：盘点完成。）
        /// </summary>
        public virtual int? AgentState { get; set; }
        /// <summary>
        /// 代盘人ID
        /// </summary>
        public virtual long? AgentUserId { get; set; }
        /// <summary>
        /// 模糊搜索
        /// </summary>
        public virtual string KeyWord { get; set; }
    }
}
