/*
 * Assay main record as exchanged with clients, keyed by Guid through EntityDto. It ties an assay
 * to its contract, optional contract sub package, delivery plan and node, and handover. It holds
 * its sub items and sample ranges as AssaySubs and AssayRanges, and IAssayAppService uses it as
 * the CRUD DTO with AssayInputDto as list input.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.TM.Application.Dtos;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// 自动增加的Dto类，用于测试AssayMain自动增加类
    /// </summary>
    public class AssayMainDto : EntityDto<Guid>
    {
        /// <summary>
        /// The sample query's ReportWriter path matches the entity's ConId against
        /// AssayInputDto.conId.
        /// </summary>
        public virtual Guid ConId { get; set; }
        public virtual string ConNo { get; set; }
        /// <summary>
        /// 合同分包ID
        /// </summary>
        public virtual Guid? ConSubId { get; set; }
        /// <summary>
        ///  计划ID
        /// </summary>
        public virtual Guid? PlanId { get; set; }
        /// <summary>
        /// 计划节点ID
        /// </summary>
        public virtual Guid? PlanNodeSubId { get; set; }
        /// <summary>
        /// 递送节点ID
        /// </summary>
        public virtual Guid? TransNodeId { get; set; }
        /// <summary>
        /// 交接ID
        /// </summary>
        public virtual Guid? HandoverId { get; set; }

        /// <summary>
        /// 递送计划编码
        /// </summary>
        public virtual string PlanCode { get; set; }
        /// <summary>
        /// 交接节点ID
        /// </summary>
        public virtual Guid? HandoverNodesId { get; set; }
        /// <summary>
        /// 递送节点名称
        /// </summary>
        public virtual string PlanNodeName { get; set; }
        /// <summary>
        /// 交接节点名称
        /// </summary>
        public virtual string TransNodeName { get; set; }
        /// <summary>
        /// 递送接收  委托等 类型
        /// </summary>
        public virtual short RecSendType { get; set; }
        /// <summary>
        /// 指标录入方式
        /// </summary>
        public virtual short AssayMode { get; set; }
        public virtual string Remark { get; set; }
        public virtual bool IsAgent { get; set; }

        /// <summary>
        /// Ef取出数据后用
        /// </summary>
        public virtual int CreationPlatform { get; set; }

        public virtual string CreationOrgName { get; set; }

        /// <summary>
        /// The audit fields are nullable, so a DTO built by hand, such as the empty ones made in
        /// the sample query, carries null audit values.
        /// </summary>
        public DateTime? CreationTime { get; set; }

        public long? CreatorUserId { get; set; }

        public DateTime? LastModificationTime { get; set; }

        /// <summary>
        /// Both collections start null unless a mapper or caller fills them.
        /// </summary>
        public virtual IList<AssaySubDto> AssaySubs { get; set; }
        public virtual IList<AssayRangeDto> AssayRanges { get; set; }
    }
}
