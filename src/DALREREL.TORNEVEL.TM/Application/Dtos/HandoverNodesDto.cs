using Abp.Application.Services.Dto;
using Abp.Domain.Entities.Auditing;
using Abp.Runtime;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 交割节点
    /// </summary>
    
    public  class HandoverNodesDto : FullAuditedEntityDto<Guid>
    {

        /// <summary>
        /// 交割表Id
        /// </summary>
        public virtual Guid HandoverId { get; set; }

        /// <summary>
        /// 交割对象导航属性
        /// </summary>
        public virtual HandoverDto Handover { get; set; }
      
        /// <summary>
        /// 计划子节点Id
        /// </summary>
        public virtual Guid? PlanNodeSubId { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        public virtual string NodesName { get; set; }

        /// <summary>
        /// 节点顺序
        /// </summary>
        public virtual int NodeIndex { get; set; }

        /// <summary>
        /// 区段类型
        /// </summary>
        public virtual int? TransType { get; set; }
        /// <summary>
        /// 节点状态
        /// </summary>
        public virtual int NodeState { get; set; }

        /// <summary>
        /// 节点状态说明
        /// </summary>
        public virtual string StateExplain { get; set; }


        #region 导航属性

        /// <summary>
        /// 交割明细
        /// 运输任务明细
        /// 当前状态集合
        /// </summary>
        public virtual IList<HandoverNodesTransDataDto> HandoverNodesTransDatas { get; set; }
        #endregion

    }
}
