/*
 * Records one transport run of a vehicle or vessel for a plan. It holds the send, receive and
 * transport sub-node ids the run moves between, the vehicle with its owning unit and driver, and
 * the source and destination warehouse areas. It keeps tare, gross and net weights at both ends
 * plus a profit figure, along with the operators, times, addresses and coordinates of sending and
 * receiving, and state flags. It links back to a vehicle record through VVInfoId and to a handover
 * record through RefHandoverId and RefHandoverTransDataId, and it carries attachments and bill
 * lines. SendTime and RecTime are formatted to the minute (yyyy-MM-dd HH:mm), unlike the date-only
 * times on PlanNodesSubDto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// Derives from EntityDto&lt;Guid&gt;, so it has an Id but no creation audit fields, and it
    /// declares no AutoMapTo. SendNodeId is a non-nullable Guid that reads as Guid.Empty if never
    /// set, while RecNodeId and TransNodeId are nullable. Every weight field, LoadWeight and Profit
    /// is a non-nullable decimal defaulting to 0, so a side that has not been weighed reads 0, the
    /// same as a real zero reading. For example, a run with SendSuttle 30 and no receipt yet still
    /// shows RecSuttle 0. No property relates net, gross and tare: SendSuttle is kept as set, not
    /// worked out from SendGross and SendTare.
    /// </summary>
    public class PlanNodesTransDataDto : EntityDto<Guid>
    {
        /// <summary>
        /// 计划Id冗余字段：PlanRoutePlanRouteNodePlanNodesSubPlanId，PlanState仅限用于该路线中其他计划批次（针对大宗业务备货计划）的作为源头的计划的状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// 发货子节点Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货子节点Id", Align = "center", Width = "80px")]
        public virtual Guid SendNodeId { get; set; }

        /// <summary>
        /// 收货子节点Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货子节点Id", Align = "center", Width = "80px")]
        public virtual Guid? RecNodeId { get; set; }

        /// <summary>
        /// 运输子节点Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "运输子节点Id", Align = "center", Width = "80px")]
        public virtual Guid? TransNodeId { get; set; }

        /// <summary>
        /// 车船编号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船编号", Align = "center", Width = "80px")]
        public virtual string VVCode { get; set; }

        /// <summary>
        /// 车船类型
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船类型", Align = "center", Width = "80px")]
        public virtual int VVType { get; set; }

        /// <summary>
        /// 车船型号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船型号", Align = "center", Width = "80px")]
        public virtual string VVModel { get; set; }

        /// <summary>
        /// 所属运输公司/车队Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "所属运输公司/车队Id", Align = "center", Width = "80px")]
        public virtual Guid? UnitId { get; set; }

        /// <summary>
        /// 所属运输公司/车队名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "所属运输公司/车队名称", Align = "center", Width = "80px")]
        public virtual string UnitName { get; set; }

        /// <summary>
        /// 司机姓名
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "司机姓名", Align = "center", Width = "80px")]
        public virtual string Driver { get; set; }

        /// <summary>
        /// 司机电话
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "司机电话", Align = "center", Width = "80px")]
        public virtual string DriverTel { get; set; }

        /// <summary>
        /// 车船载重量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船载重量", Align = "center", Width = "80px")]
        public virtual decimal LoadWeight { get; set; }

        /// <summary>
        /// 货区Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货区Id", Align = "center", Width = "80px")]
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 货区货位
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货区货位", Align = "center", Width = "80px")]
        public virtual string WHAreaName { get; set; }

        /// <summary>
        /// 收货货区货位
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货货区货位", Align = "center", Width = "80px")]
        public virtual Guid? RecWHAreaId { get; set; }

        /// <summary>
        /// 收货货区货位
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货货区货位", Align = "center", Width = "80px")]
        public virtual string RecWHAreaName { get; set; }

        /// <summary>
        /// 发货皮重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货皮重", Align = "center", Width = "80px")]
        public virtual decimal SendTare { get; set; }

        /// <summary>
        /// 发货毛重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货毛重", Align = "center", Width = "80px")]
        public virtual decimal SendGross { get; set; }

        /// <summary>
        /// 发货净重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货净重", Align = "center", Width = "80px")]
        public virtual decimal SendSuttle { get; set; }

        /// <summary>
        /// 收货皮重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货皮重", Align = "center", Width = "80px")]
        public virtual decimal RecTare { get; set; }

        /// <summary>
        /// 收货毛重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货毛重", Align = "center", Width = "80px")]
        public virtual decimal RecGross { get; set; }

        /// <summary>
        /// 收货净重
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货净重", Align = "center", Width = "80px")]
        public virtual decimal RecSuttle { get; set; }

        /// <summary>
        /// 盈亏
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "盈亏", Align = "center", Width = "80px")]
        public virtual decimal Profit { get; set; }

        /// <summary>
        /// 发货操作员
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货操作员", Align = "center", Width = "80px")]
        public virtual string SendUserName { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm")]
        public virtual DateTime? SendTime { get; set; }

        /// <summary>
        /// 发货地址
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货地址", Align = "center", Width = "80px")]
        public virtual string SendAddress { get; set; }

        /// <summary>
        /// 发货坐标
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "发货坐标", Align = "center", Width = "80px")]
        public virtual string SendCoordinate { get; set; }

        /// <summary>
        /// 收货操作员
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货操作员", Align = "center", Width = "80px")]
        public virtual string ReceiveUserName { get; set; }

        /// <summary>
        /// 收货时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm")]
        public virtual DateTime? RecTime { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货地址", Align = "center", Width = "80px")]
        public virtual string RecAddress { get; set; }

        /// <summary>
        /// 收货坐标
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "收货坐标", Align = "center", Width = "80px")]
        public virtual string RecCoordinate { get; set; }

        /// <summary>
        /// 车船状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船状态", Align = "center", Width = "80px")]
        public virtual int DataState { get; set; }

        /// <summary>
        /// 确认状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "确认状态", Align = "center", Width = "80px")]
        public virtual int ConfirmState { get; set; }

        /// <summary>
        /// 是否变更
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "是否变更", Align = "center", Width = "80px")]
        public virtual bool IsChange { get; set; }

        /// <summary>
        /// 车船信息Id用于根据车船确认相应候补车船
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船信息Id", Align = "center", Width = "80px")]
        public virtual Guid? VVInfoId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 引用ID
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "引用ID", Align = "center", Width = "80px")]
        public virtual Guid? RefHandoverId { get; set; }

        /// <summary>
        /// 引用数据ID
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "引用数据ID", Align = "center", Width = "80px")]
        public virtual Guid? RefHandoverTransDataId { get; set; }

        /// <summary>
        /// Attachments use AttachmentsDto from the Pub application namespace and, like the flags
        /// and ids below, carry no DisplayHtml attribute. The list stays null until it is assigned.
        /// BillList at the end, by contrast, holds Domain.Entities.PlanNodesTransBill objects
        /// directly rather than DTOs, so whatever fills it passes entity instances through this DTO
        /// as they are.
        /// </summary>
        public IList<AttachmentsDto> Attachments { get; set; }

        /// <summary>
        /// 是否是最后一段(收货地)
        /// </summary>
        public virtual bool IsDestination { get; set; }

        /// <summary>
        /// 是否交割结点
        /// </summary>
        public virtual bool IsHandover { get; set; }

        /// <summary>
        /// 路段名称自用
        /// </summary>
        public virtual string SectionName { get; set; }

        /// <summary>
        /// Flag with no doc comment that defaults to false and shares its name with
        /// PlanNodesSubDto.IsAgent; nothing here sets it from other fields. SendUserId and
        /// ReceiveUserId below are nullable long ids paired with the SendUserName and
        /// ReceiveUserName strings above. The class keeps no link between an id and its name, so
        /// each pair holds whatever the caller wrote, and either half may be null while the other
        /// is set.
        /// </summary>
        public virtual bool IsAgent { get; set; }

        /// <summary>
        /// 发货人ID
        /// </summary>
        public virtual long? SendUserId { get; set; }

        /// <summary>
        /// 收货人ID
        /// </summary>
        public virtual long? ReceiveUserId { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public IList<Domain.Entities.PlanNodesTransBill> BillList { get; set; }
    }
}
