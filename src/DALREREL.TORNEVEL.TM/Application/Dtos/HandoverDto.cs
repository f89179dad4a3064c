using Abp.AutoMapper;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Runtime;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Entities.Dto;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 交割
    /// </summary>
    
    public class HandoverDto : DALRERELFullAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 计划id
        /// </summary>
        public Guid? PlanId { get; set; }
        /// <summary>
        /// 计划节点Id
        /// </summary>
        public Guid? PlanNodeId { get; set; }
        /// <summary>
        /// 交割单号
        /// </summary>
        public string HandoverCode { get; set; }
        /// <summary>
        /// 购销合同Id
        /// </summary>
        public Guid? ContractId { get; set; }


        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractName { get; set; }

        /// <summary>
        /// 购销合同
        /// </summary>
        public string ContractNo { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public int BusinessType { get; set; }

        /// <summary>
        /// 供方机构Id
        /// </summary>
        public Guid? SuppDeptId { get; set; }
        /// <summary>
        /// 供方客户Id
        /// </summary>
        public Guid? SuppCustomerId { get; set; }

        /// <summary>
        /// 供方机构名称
        /// </summary>
        public string SuppDeptName { get; set; }

        /// <summary>
        /// 需方机构Id
        /// </summary>
        public Guid? DemanderDeptId { get; set; }
        /// <summary>
        /// 需方客户Id
        /// </summary>
        public Guid? DemanderCustomerId { get; set; }
        /// <summary>
        /// 需方机构名称
        /// </summary>
        public string DemanderDeptName { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public Guid ProductId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal PlanAmount { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 交割类型
        /// </summary>
        public string HandoverType { get; set; }

        /// <summary>
        /// 交割地Id
        /// </summary>
        public Guid? HandoverPlaceId { get; set; }

        /// <summary>
        /// 交割地名称
        /// </summary>
        public string HandoverPlaceName { get; set; }

        /// <summary>
        /// 交割地地址
        /// </summary>
        public string HandoverPlaceAddr { get; set; }

        /// <summary>
        /// 交割状态
        /// </summary>
        public int HandoverState { get; set; }

        /// <summary>
        /// 交割状态说明
        /// </summary>
        public string StateExplain { get; set; }

        /// <summary>
        /// 收发类别 
        /// </summary>
        public int? RecOrSend { get; set; } = null;

        /// <summary>
        /// 创建人机构Id
        /// </summary>
        public Guid? CreateOrgId { get; set; }

        /// <summary>
        /// 库场Id
        /// </summary>
        public Guid? WHId { get; set; }

        /// <summary>
        /// 装卸站台名称
        /// </summary>
        public string SubName { get; set; }

        /// <summary>
        /// 发货地址
        /// </summary>
        public string SendAddress { get; set; }

        /// <summary>
        /// 是否申请
        /// </summary>
        public bool IsApply { get; set; } = false;

        /// <summary>
        /// 计划发饭数量
        /// </summary>
        public decimal? PlanSendAmount { get; set; } = null;

        // 发货相关数据---当申请时，由计划带入，提交时，由用户输入，修改发货
        /// <summary>
        /// 发货时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime? SendTime { get; set; }
        /// <summary>
        /// 发货人
        /// </summary>
        public string SendPerson { get; set; }

        /// <summary>
        /// 发货人电话
        /// </summary>
        public string SendPersonTel { get; set; }

        /// <summary>
        /// 发货单位
        /// </summary>
        public string SendUnit { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public virtual string BusinessTypeStr { get; set; }
        /// <summary>
        /// 对方单位
        /// </summary>
        public virtual string RelaUnit { get; set; }
        /// <summary>
        /// This is a plain settable string; this class never derives it from the audited creation
        /// time, so whoever builds the DTO has to fill it.
        /// </summary>
        public virtual string CreationTimeStr { get; set; }
        #region 导航属性

        /// <summary>
        /// 交割单节点明细集合
        /// </summary>
        public List<HandoverNodesDto> HandoverNodes { get; set; }
        #endregion
    }
}
