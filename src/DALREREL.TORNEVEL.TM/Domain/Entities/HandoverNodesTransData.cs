using System;
using System.Collections.Generic;
using Abp.AutoMapper;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 节点交派单装运信息列表
    /// </summary>
    [Table("TM_HandoverNodesTransData")]
    public class HandoverNodesTransData : FullAuditedEntity<Guid>
    {
        /// <summary>
        ///交派单标识
        /// </summary>
        [Required]
        public virtual Guid HandoverId { get; set; }
        /// <summary>
        /// Navigation for HandoverId, matched by the Handover plus Id naming convention.
        /// HandoverNodes also carries its own HandoverId. The two are separate columns and this
        /// class does not set one from the other.
        /// </summary>
        public virtual Handover Handover { get; set; }
        /// <summary>
        ///交派单节点
        /// </summary>
        [Required]
        public virtual Guid HandoverNodesId { get; set; }
        /// <summary>
        /// Navigation for HandoverNodesId. It is the inverse of
        /// HandoverNodes.HandoverNodesTransDatas. Both are virtual so lazy-loading proxies can fill
        /// them on first access.
        /// </summary>
        public virtual HandoverNodes HandoverNodes { get; set; }
        /// <summary>
        ///车船代码
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string VVCode { get; set; }
        /// <summary>
        ///车船类型(1-车，2-船)
        /// </summary>
        [Required]
        public virtual int VVType { get; set; }

        /// <summary>
        ///车船型号
        /// </summary>
        public virtual string VVModel { get; set; }
        /// <summary>
        ///单位标识值
        /// </summary>
        public virtual Guid? UnitId { get; set; }
        /// <summary>
        ///车牌号
        /// </summary>
        [Required]
        [MaxLength(30)]
        public virtual string UnitName { get; set; }

        /// <summary>
        ///驾驶员
        /// </summary>
        [MaxLength(10)]
        public virtual string Driver { get; set; }

        /// <summary>
        ///手机号码
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string DriverTel { get; set; }

        /// <summary>
        ///额定吨位
        /// </summary>
        public virtual decimal LoadWeight { get; set; }

        /// <summary>
        /// 调入仓库
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 移入仓库
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string WHAreaName { get; set; }


        /// <summary>
        ///皮重
        /// </summary>
        [Required]
        public virtual decimal SendTare { get; set; }

        /// <summary>
        ///毛重
        /// </summary>
        [Required]
        public virtual decimal SendGross { get; set; }

        /// <summary>
        ///净重
        /// </summary>
        [Required]
        public virtual decimal SendSuttle { get; set; }

        /// <summary>
        ///发站时间
        /// </summary>
        public virtual DateTime SendTime { get; set; }
        /// <summary>
        ///数据状态
        /// </summary>
        [Required]
        public virtual int DataState { get; set; }
        /// <summary>
        ///交接状态
        /// 1、未交接；2、交接失败；3、已交接                
        /// </summary>
        [Required]
        public virtual int ConfirmState { get; set; }
        /// <summary>
        ///是否认定变更数据
        /// 1、false;2、true
        /// </summary>
        [Required]
        public virtual Boolean IsChange { get; set; }

        /// <summary>
        ///车船表标识
        /// </summary>
        public virtual Guid? VVInfoId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 代称标识
        /// </summary>
        public virtual long? SendUserId { get; set; }

        /// <summary>
        /// 代称
        /// </summary>
        [Column(TypeName = "nvarchar(64)")]
        public virtual string SendUserName { get; set; }
        /// <summary>
        /// 计划标识
        /// </summary>
        public virtual Guid? RefPlanId { get; set; }

        /// <summary>
        /// 计划基础表标识
        /// </summary>
        public virtual Guid? RefPlanTransDataId { get; set; }
        /// <summary>
        /// Bills of this load record. HandoverNodesTransBill refers back only through TransDataId.
        /// EF naming conventions would look for HandoverNodesTransDataId, so linking this
        /// collection to TransDataId depends on model configuration.
        /// </summary>
        public virtual IList<HandoverNodesTransBill> HandoverNodesTransBills { get; set; }
    }
}
