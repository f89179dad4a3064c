using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划装运单：【物资调度】-【基础数据维护】-【装运单表】
    /// </summary>
    [Table("TM_PlanNodesTransData")]
    public class PlanNodesTransData : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// Soft-deletable through FullAuditedEntity: deleted shipping rows stay in the table and
        /// drop out of default queries. The decimal weights have no precision set here, so the
        /// provider's default scale applies.
        /// </summary>
        public virtual Plan Plan { get; set; }
        /// <summary>
        /// 发送分段标识值
        /// </summary>
        [Required]
        public virtual Guid SendNodeId { get; set; }
        /// <summary>
        /// Only the sending segment is required. RecNodeId and TransNodeId may stay null, so
        /// PlanRecNode and PlanTransNode must be null-checked. SendSuttle and RecSuttle are stored
        /// values: nothing here derives net weight from gross and tare, so writers must keep the
        /// three in line.
        /// </summary>
        public virtual PlanNodesSub PlanSendNode { get; set; }

        /// <summary>
        /// 接收分段标识值
        /// </summary>
        public virtual Guid? RecNodeId { get; set; }
        /// <summary>
        /// DataState and ConfirmState are non-nullable ints, so a row saved without setting them
        /// holds 0. VVInfoId, RefHandoverId and RefHandoverTransDataId are bare Guids without
        /// navigations, and this mapping does not constrain them.
        /// </summary>
        public virtual PlanNodesSub PlanRecNode { get; set; }

        /// <summary>
        /// 中转分段标识值
        /// </summary>
        public virtual Guid? TransNodeId { get; set; }
        /// <summary>
        /// SendUserName and ReceiveUserName are stored copies next to their ids. They keep the text
        /// written at the time and do not follow later changes to the user unless rewritten.
        /// </summary>
        public virtual PlanNodesSub PlanTransNode { get; set; }
        
        /// <summary>
        /// 车船代码(车牌号、火车车次号)
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string VVCode { get; set; }

        /// <summary>
        /// 车船类型(1-车，2-船)
        /// </summary>
        [Required]
        public virtual int VVType { get; set; }

        /// <summary>
        /// 车船器具型号
        /// </summary>
        public virtual string VVModel { get; set; }

        /// <summary>
        /// 单位标识值
        /// </summary>
        public virtual Guid? UnitId { get; set; }

        /// <summary>
        /// 单位名称(语音输入)
        /// </summary>
        [Required]
        [MaxLength(30)]
        public virtual string UnitName { get; set; }

        /// <summary>
        /// 驾驶员姓名(语音输入20180823车船表写入,车船表无此内容，则装运单填输入)
        /// </summary>
        [MaxLength(10)]
        public virtual string Driver { get; set; }

        /// <summary>
        /// 驾驶员联系方式
        /// </summary>
        [Column(TypeName="varchar(20)")]
        public virtual string DriverTel { get; set; }

        /// <summary>
        /// 核定载重
        /// </summary>
        public virtual decimal LoadWeight { get; set; }

        /// <summary>
        /// 发送方所属仓库标识值
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 发送方所属仓库名称
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string WHAreaName { get; set; }

        /// <summary>
        /// 接收方所属仓库标识值
        /// </summary>
        public virtual Guid? RecWHAreaId { get; set; }

        /// <summary>
        /// 接收方所属仓库名称
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string RecWHAreaName { get; set; }

        /// <summary>
        /// 发送方皮重
        /// </summary>
        [Required]
        public virtual decimal SendTare { get; set; }

        /// <summary>
        /// 发送方毛重
        /// </summary>
        [Required]
        public virtual decimal SendGross { get; set; }

        /// <summary>
        /// 发送方净重
        /// </summary>
        [Required]
        public virtual decimal SendSuttle { get; set; }

        /// <summary>
        /// 接收方皮重
        /// </summary>
        [Required]
        public virtual decimal RecTare { get; set; }

        /// <summary>
        /// 接收方毛重
        /// </summary>
        [Required]
        public virtual decimal RecGross { get; set; }

        /// <summary>
        /// 接收方净重
        /// </summary>
        [Required]
        public virtual decimal RecSuttle { get; set; }

        /// <summary>
        /// 合理盈亏
        /// </summary>
        [Required]
        public virtual decimal Profit { get; set; }

        /// <summary>
        ///  发站时间(语音输入)
        /// </summary>
        public virtual DateTime? SendTime { get; set; }

        /// <summary>
        /// 发站
        /// </summary>
        [Column(TypeName = "nvarchar(200)")]
        public virtual string SendAddress { get; set; }

        /// <summary>
        /// 发送方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string SendCoordinate { get; set; }

        /// <summary>
        /// 接收时间(语音输入)
        /// </summary>
        public virtual DateTime? RecTime { get; set; }

        /// <summary>
        /// 到站
        /// </summary>
        [Column(TypeName = "nvarchar(200)")]
        public virtual string RecAddress { get; set; }

        /// <summary>
        /// 接收方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string RecCoordinate { get; set; }
        /// <summary>
        /// 数据状态[1减申报地点，减计划量]
        /// 2承运回退
        /// </summary>
        [Required]
        public virtual int DataState { get; set; }

        /// <summary>
        /// 交接状态1未交接2交接失败3已交接
        /// </summary>
        [Required]
        public virtual int ConfirmState { get; set; }


        /// <summary>
        /// 是否变更数据(1、false;2、true)
        /// </summary>
        [Required]
        public virtual Boolean IsChange { get; set; }
        /// <summary>
        /// 车船表标识
        /// </summary>
        public virtual Guid? VVInfoId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 发送方代称标识
        /// </summary>
        public virtual long? SendUserId { get; set; }

        /// <summary>
        /// 发送方代称姓名
        /// </summary>
        [Column(TypeName = "nvarchar(64)")]
        public virtual string SendUserName { get; set; }

        /// <summary>
        /// 接收方代称标识
        /// </summary>
        public virtual long? ReceiveUserId { get; set; }

        /// <summary>
        /// 接收方代称
        /// </summary>
        [Column(TypeName = "nvarchar(64)")]
        public virtual string ReceiveUserName { get; set; }
        /// <summary>
        /// 交派单表标识
        /// </summary>
        public virtual Guid? RefHandoverId { get; set; }

        /// <summary>
        /// 交派单装运单表标识
        /// </summary>
        public virtual Guid? RefHandoverTransDataId { get; set; }
    }
}
