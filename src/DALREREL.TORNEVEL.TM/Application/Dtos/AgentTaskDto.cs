using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// One agent task row for a plan sub-node; Id comes from EntityDto&lt;Guid&gt;. BeginSubId and
    /// EndSubId are nullable, so either neighbour may be absent. ContractId may be null while
    /// ContractNo is still set. AgentState is a plain int here, although the search filter uses
    /// int?. The DisplayFormat on CreationTime affects only how the value is rendered: yyyy-MM-dd
    /// drops the time part, and the stored DateTime keeps it. TransType stays null when no section
    /// type is set, which differs from the 0 default listed for it.
    /// </summary>
    public class AgentTaskDto : EntityDto<Guid>
    {

        /// <summary>
        /// 计划Id
        /// </summary>
        public Guid PlanId { get; set; }

        /// <summary>
        /// 计划单号
        /// </summary>
        public String PlanCode { get; set; }

        /// <summary>
        /// 计划节点Id
        /// </summary>
        public Guid NodeId { get; set; }

        /// <summary>
        /// 计划节点的子节点Id
        /// </summary>
        public Guid NodeSubId { get; set; }


        /// <summary>
        /// 站台
        /// 上一个的子节点Id
        /// </summary>
        public Guid? BeginSubId { get; set; }

        /// <summary>
        /// 仓库
        /// 下一个的子节点Id
        /// </summary>
        public Guid? EndSubId { get; set; }


        /// <summary>
        /// 合同编号
        /// </summary>
        public String ContractNo { get; set; }

        /// <summary>
        /// 购销合同Id
        /// </summary>
        public Guid? ContractId { get; set; }

        /// <summary>
        /// 交割类型
        /// </summary>
        public String HandoverType { get; set; }

        /// <summary>
        /// 计划节点的子节点名称
        /// </summary>
        public String NodeName { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String ProductName { get; set; }

        /// <summary>
        /// 计划数量
        /// </summary>
        public Decimal PlanAmount { get; set; }

        /// <summary>
        /// 线路类型
        /// </summary>
        public int routeType { get; set; }

        /// <summary>
        /// 子节点名称
        /// </summary>
        public string StartName { get; set; }
        /// <summary>
        /// 子节点名称
        /// </summary>
        public string EndName { get; set; }

        /// <summary>
        /// 节点类型
        /// </summary>
        public int NodeType { get; set; }
        /// <summary>
        /// 运输代理类型
        /// </summary>
        public int AgentType { get; set; }
        /// <summary>
        /// 对方单位
        /// </summary>
        public String RelaUnit { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public String BusinessTypes { get; set; }
        /// <summary>
        ///费用项细分
        /// </summary>
        public String BusinessContent { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// 运输代理状态
        /// </summary>
        public int AgentState { get; set; }

        /// <summary>
        /// 是否编组任务
        /// </summary>
        public bool IsMarkingTask { get; set; }

        /// <summary>
        ///是否为目的地节点
        ///List中最后一个为true
        /// </summary>
        public bool IsDestination { get; set; }

        /// <summary>
        ///是否为交割子节点
        /// </summary>
        public bool IsHandover { get; set; }
        /// <summary>
        /// 编组Id
        /// </summary>
        public Guid? MarkingId { get; set; }

        /// <summary>
        /// 区段类型
        /// 在库 1001003 0 默认
        /// 区间 1001002 1
        /// </summary>
        public int? TransType { get; set; }
    }
}
