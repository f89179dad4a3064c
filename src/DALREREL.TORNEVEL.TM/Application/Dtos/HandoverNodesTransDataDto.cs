using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 运输信息表
    /// </summary>
    
    public class HandoverNodesTransDataDto : FullAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 交割表Id
        /// </summary>
        public Guid HandoverId { get; set; }

        /// <summary>
        /// 交割对象导航属性
        /// </summary>
        public HandoverDto Handover { get; set; }


        /// <summary>
        /// 交割节点表Id
        /// </summary>
        public Guid HandoverNodesId { get; set; }

        /// <summary>
        /// 交割节点导航属性
        /// </summary>
        public HandoverNodesDto HandoverNodes { get; set; }

        /// <summary>
        /// 运输工具编号
        /// 车号/船号
        /// </summary>
        public string VVCode { get; set; }

        /// <summary>
        /// 运输工具类型
        /// </summary>
        public int VVType { get; set; }

        /// <summary>
        /// 车/船型号
        /// </summary>
        public string VVModel { get; set; }

        /// <summary>
        /// 承运人Id
        /// </summary>
        public Guid? UnitId { get; set; }

        /// <summary>
        /// 承运人
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 司机
        /// 船长
        /// </summary>
        public string Driver { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string DriverTel { get; set; }

        /// <summary>
        /// 载重量
        /// </summary>
        public decimal LoadWeight { get; set; }

        /// <summary>
        /// 库场Id
        /// </summary>
        public Guid? WHAreaId { get; set; }
        /// <summary>
        /// 库场名称
        /// </summary>
        public string WHAreaName { get; set; }
        /// <summary>
        /// 发货皮重
        /// </summary>
        public decimal SendTare { get; set; }

        /// <summary>
        /// 发货毛重
        /// </summary>
        public decimal SendGross { get; set; }

        /// <summary>
        /// 发货净重
        /// </summary>
        public decimal SendSuttle { get; set; }

        /// <summary>
        /// 发货时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime SendTime { get; set; }

        /// <summary>
        /// 数据修改状态
        /// </summary>
        public int DataState { get; set; }
        
        /// <summary>
        /// 确定状态
        /// </summary>
        public int ConfirmState { get; set; }
        
        /// <summary>
        /// 是否修改
        /// </summary>
        public bool IsChange { get; set; }

        /// <summary>
        /// 运输计划实体Id
        /// </summary>
        public Guid? VVInfoId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 发货人
        /// </summary>
        public string SendUserName { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        public IList<AttachmentsDto> Attachments { get; set; }

        /// <summary>
        /// 原交割单计划Id
        /// </summary>
        public Guid? RefPlanId { get; set; }

        /// <summary>
        /// 原交割单明细Id
        /// </summary>
        public Guid? RefPlanTransDataId { get; set; }

        /// <summary>
        /// 计划数量(需方填写)
        /// </summary>
        public decimal PlanSendAmount { get; set; }

        /// <summary>
        /// 车次计费信息导航属性
        /// </summary>
        public IList<HandoverNodesTransBill> HandoverNodesTransBills { get; set; }

    }
}
