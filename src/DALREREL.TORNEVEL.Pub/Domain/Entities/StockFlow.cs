using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Organizations;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 库存-流水主信息
    /// </summary>
    [Table("Pub_StockFlow")]
    public class StockFlow : FullAuditedEntity<Guid>, ISoftDelete
    {
        #region 公司
        /// <summary>
        /// 公司
        /// </summary>
        [Required]
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 公司
        /// </summary>
        public virtual OrganizationUnit OrgInfo { get; set; }
        #endregion

        #region 仓库

        /// <summary>
        /// 仓库
        /// </summary>
        [Required]
        public virtual Guid WHId { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public virtual Warehouse Warehouse { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string WHName { get; set; }

        #endregion

        #region 流水备注

        /// <summary>
        /// 流水类型 1=入库/-1=出库
        /// </summary>
        [Required]
        public virtual int Flag { get; set; }

        /// <summary>
        /// 流水来源
        /// 1=入库 2=出库 3=盘盈入库 4=盘亏出库 5=调拨入库 6=调拨出库 7=回退入库 8=采选调度出库 9=退货入库 10=生产领用入库 11=生产领用出库 12=生产转石入库 13=生产转石出库 14=生产损耗入库 15=生产损耗出库 16=售后服务出库
        /// 17=石绒洗矿入库 18=石绒洗矿出库 19=石绒返工入库 20=石绒返工出库 21=石绒转原石入库 22=石绒转原石出库 23=石绒转出入港 24=石绒转生产转入 25=石绒转生产转出
        /// 26=石绒转石入库 27=石绒转石出库 28=石绒转绒入库 29=石绒转绒出库 30=石绒转成品入库 31=石绒转成品出库 32=石绒报废入库 33=石绒报废出库 34=石绒挑拣出入 35=石绒车间挑拣出入
        /// 36=采矿挑拣出入 37=挑石车间挑拣出入 38=制绒车间挑拣出入 39=制绒车间挑绒出入 40=制绒车间挑绒转石入库 41=制绒车间挑绒转石出库 42=质量标准-石绒转石入库 43=质量标准-石绒转石出库
        /// 44=废石销售出库 45=废料拌销售出库 46=废绒包销售出库
        /// </summary>
        [Required]
        public virtual int SourceType { get; set; }

        /// <summary>
        /// 合同Id
        /// </summary>
        public virtual Guid? ContractId { get; set; }


        /// <summary>
        /// 来源ID 1对应出入库管理ID 2对应售后管理ID 3 12 13 4 5 6 对应库存盘点ID
        /// 7 对应出库ID，8对应原石采矿调度ID，9采矿退货管理ID，10对应生产领用管理ID,11对应生产领用管理ID,17对应石绒洗矿ID  18对应石绒洗矿ID，19对应石绒返工ID
        /// 20对应石绒返工ID，21对应石绒返工ID,22对应石绒返工ID,23对应石绒转出入库ID,24对应石绒返工ID,25对应石绒返工ID,26对应石绒返工ID,27对应石绒返工ID,28对应石绒返工ID
        /// 29对应石绒返工ID,30对应石绒返工ID,31对应石绒返工ID,32对应石绒返工ID,33对应石绒返工ID,34对应石绒吐界面ID传表头id 35对应石绒车间挑拣(主子)
        /// 36对应采矿区挑拣（传表头）37对应挑石车间挑拣（传表头）38 39 40 41 42 43 44 45 46  分别对应 制绒车间挑拣（传表头）
        /// 47对应废石销售单（传表头）48 对应废料拌销售单（传表头）49 对应废绒包销售单（传表头）
        /// </summary>
        public virtual Guid? SourceId { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [MaxLength(50),Column(TypeName = "varchar(50)")]
        public virtual string SourceNo { get; set; }

        /// <summary>
        /// 流水时间
        /// </summary>
        [Required]
        public virtual DateTime InOutTime{ get; set; }

        /// <summary>
        /// 1未出入库 2已入库 3 已出库
        /// </summary>
        [Required]
        public virtual int DataState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string Remark { get; set; }
        #endregion
        /// <summary>
        /// 流水子信息
        /// </summary>
        [ForeignKey("StockFlowId")]
        public virtual List<StockFlowSub> StockFlowSubs { get; set; }
    }
}
