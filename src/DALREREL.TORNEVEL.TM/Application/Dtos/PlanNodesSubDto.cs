/*
 * Holds one sub-node of a plan node, with its plan and parent node ids and the carrier and
 * consignor parties. It records planned and actual send and receive quantities together with the
 * unit and loss rate, plus rail wagon count and load. It also keeps the send and receive addresses
 * with coordinate, radius, city code and contacts, a warehousing choice, and several state fields.
 * Two lists hang beneath it: VVList of vehicle or vessel records and WAreaList of warehouse-area
 * records, each of which carries its own PlanId and NodeSubId. PlanNodesDto nests these objects in
 * PlanNodesSubs. Nothing here computes or validates a value, so the relation between planned
 * amount, actual amount and LossRate is left to the code that uses them.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// AutoMapTo registers a map from this DTO to the PlanNodesSub entity, matching members by
    /// name; that map is what the PlanNodesSubs list of PlanNodesDto relies on for its items. The
    /// ABP base CreationAuditedEntityDto&lt;Guid&gt; adds Id, CreationTime and CreatorUserId. Most
    /// numeric and id fields here are nullable, but IsApply, NodeState and ConfirmState are not,
    /// and they read as false or 0 when unset. SendTime and RecTime are formatted date-only as
    /// yyyy-MM-dd, so the time of day is dropped wherever that format is applied.
    /// </summary>
    [AutoMapTo(typeof(PlanNodesSub))]
    public class PlanNodesSubDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 子节点编号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "子节点编号", Align = "center", Width = "80px")]
        public virtual string SubCode { get; set; }

        /// <summary>
        /// 子节点名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "子节点名称", Align = "center", Width = "80px")]
        public virtual string SubName { get; set; }

        /// <summary>
        /// 子节点名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "子节点名称", Align = "center", Width = "80px")]
        public virtual int? SubIndex { get; set; }

        /// <summary>
        /// 计划Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// j节点Id冗余字段：PlanNodes.ID
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "j节点Id", Align = "center", Width = "80px")]
        public virtual Guid NodeId { get; set; }

        /// <summary>
        /// 运输合同Id冗余字段：业务系统运输合同标识
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "运输合同Id", Align = "center", Width = "80px", Ignore = true)]
        public virtual Guid? TContractId { get; set; }

        /// <summary>
        /// 运输方式
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "运输方式", Align = "center", Width = "80px")]
        public virtual int? TransType { get; set; }

        /// <summary>
        /// 承运方机构Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "承运方机构Id", Align = "center", Width = "80px")]
        public virtual Guid? CarrierOrgId { get; set; }

        /// <summary>
        /// 承运方
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "承运方", Align = "center", Width = "80px")]
        public virtual string Carrier { get; set; }

        /// <summary>
        /// 托运方机构Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "托运方机构Id", Align = "center", Width = "80px")]
        public virtual Guid? ConsignorOrgId { get; set; }

        /// <summary>
        /// 托运方
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "托运方", Align = "center", Width = "80px")]
        public virtual string Consignor { get; set; }

        /// <summary>
        /// 计划发货数量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划发货数量", Align = "center", Width = "80px")]
        public virtual decimal? PlanSendAmount { get; set; }

        /// <summary>
        /// 计划收货数量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划收货数量", Align = "center", Width = "80px")]
        public virtual decimal? PlanRecAmount { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计量单位", Align = "center", Width = "80px")]
        public virtual string Unit { get; set; }

        /// <summary>
        /// 合理损耗率
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "合理损耗率", Align = "center", Width = "80px")]
        public virtual decimal? LossRate { get; set; }

        /// <summary>
        /// 铁运车皮数
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "铁运车皮数", Align = "center", Width = "80px")]
        public virtual int? TrainCarriageCount { get; set; }

        /// <summary>
        /// 铁运承载量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "铁运承载量", Align = "center", Width = "80px")]
        public virtual decimal? TrainLoadWeight { get; set; }

        /// <summary>
        /// 发货地址
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货地址", Align = "center", Width = "80px")]
        public virtual string SendAddress { get; set; }

        /// <summary>
        /// 发货地址坐标
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货地址坐标", Align = "center", Width = "80px")]
        public virtual string SendCoordinate { get; set; }
        /// <summary>
        /// 发货地址半径（单位：米）
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货地址半径", Align = "center", Width = "80px")]
        public virtual int? SendRadius { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? SendTime { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货地址", Align = "center", Width = "80px")]
        public virtual string RecAddress { get; set; }

        /// <summary>
        /// 收货地址坐标
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货地址坐标", Align = "center", Width = "80px")]
        public virtual string RecCoordinate { get; set; }
        /// <summary>
        /// 收货地址半径（单位：米）
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货地址半径", Align = "center", Width = "80px")]
        public virtual int? RecRadius { get; set; }

        /// <summary>
        /// 收货地址地区码
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货地址地区码", Align = "center", Width = "80px")]
        public virtual string RecCityCode { get; set; }

        /// <summary>
        /// 计划收货时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划收货时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? RecTime { get; set; }

        /// <summary>
        /// 发货人
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货人", Align = "center", Width = "80px")]
        public virtual string SendPerson { get; set; }

        /// <summary>
        /// 发货人电话
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货人电话", Align = "center", Width = "80px")]
        public virtual string SendPersonTel { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货人", Align = "center", Width = "80px")]
        public virtual string RecPerson { get; set; }

        /// <summary>
        /// 收货入电话
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货入电话", Align = "center", Width = "80px")]
        public virtual string RecPersonTel { get; set; }

        /// <summary>
        /// 实际发货数量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "实际发货数量", Align = "center", Width = "80px", Ignore = true)]
        public virtual decimal? RealSendAmount { get; set; }

        /// <summary>
        /// 仓储方式
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "仓储方式", Align = "center", Width = "80px")]
        public virtual int? WHType { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "仓库Id", Align = "center", Width = "80px")]
        public virtual Guid? WHId { get; set; }

        /// <summary>
        /// 是否申请
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "是否申请", Align = "center", Width = "80px")]
        public virtual bool IsApply { get; set; }

        /// <summary>
        /// 实际收货数量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "实际收货数量", Align = "center", Width = "80px")]
        public virtual decimal? RealRecAmount { get; set; }

        /// <summary>
        /// 发货状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货状态", Align = "center", Width = "80px")]
        public virtual int? SendState { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货状态", Align = "center", Width = "80px")]
        public virtual int? RecState { get; set; }

        /// <summary>
        /// 子节点状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "子节点状态", Align = "center", Width = "80px")]
        public virtual int NodeState { get; set; }

        /// <summary>
        /// 交割确认状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "交割确认状态", Align = "center", Width = "80px")]
        public virtual int ConfirmState { get; set; }

        /// <summary>
        /// 状态变更说明：包括取消、暂停、恢复、暂缓、
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "状态说明", Align = "center", Width = "80px")]
        public virtual string StateExplain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }


        /// <summary>
        /// Unlike the properties above, these four are not virtual and carry no DisplayHtml
        /// attribute. BusinessTypes and BusinessContent share names and types with the two matching
        /// string properties of PlanNodesAgentDto, and nothing in this class fills them from any
        /// other field.
        /// </summary>
        public string BusinessTypes { get; set; }

        /// <summary>
        /// Free text paired with BusinessTypes. It is stored exactly as given and stays null when
        /// not set, because no default, length rule or content rule is declared for it.
        /// </summary>
        public string BusinessContent { get; set; }

        /// <summary>
        /// Plain flag that defaults to false and is true only when a caller sets it.
        /// PlanNodesTransDataDto declares an IsAgent of its own, and PlanNodesAgentDto carries
        /// agency details for a sub-node through its NodeSubId. No code in these classes derives
        /// this flag from either of them, so agency data and this flag can disagree unless the
        /// writer keeps them aligned.
        /// </summary>
        public bool IsAgent { get; set; }

        /// <summary>
        /// Also defaults to false, and PlanNodesTransDataDto has a property of the same name. It is
        /// a standalone flag: writing StateExplain, NodeState, SendState or RecState does not set
        /// it, so it reflects only what the caller assigned.
        /// </summary>
        public bool IsChange { get; set; }

        /// <summary>
        /// 车船信息
        /// </summary>
        public IList<PlanNodesVVInfoDto> VVList { get; set; }

        /// <summary>
        /// 仓储信息
        /// </summary>
        public IList<PlanNodesWHAreasDto> WAreaList { get; set; }
    }
}
