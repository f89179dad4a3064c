using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 仓库转移
    /// </summary>
    [AutoMap(typeof(StockTransfer))]
    public class StockTransferDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public virtual Guid OrgId { get; set; }
        /// <summary>
        /// 转库单号
        /// </summary>
        public virtual string TransferCode { get; set; }
        /// <summary>
        /// 转库类型
        /// </summary>
        public virtual int TransferType { get; set; }

        #region 调入仓库
        /// <summary>
        /// 调入仓库Id
        /// </summary>
        public virtual Guid InWHId { get; set; }
        /// <summary>
        /// 调入仓库名称
        /// </summary>
        public virtual string InWHName { get; set; }
        /// <summary>
        /// 调入仓库地址
        /// </summary>
        public virtual string InWHAddr { get; set; }
        #endregion

        #region 调出仓库
        /// <summary>
        /// 调出仓库Id
        /// </summary>
        public virtual Guid OutWHId { get; set; }
        /// <summary>
        /// 调出仓库名称
        /// </summary>
        public virtual string OutWHName { get; set; }
        /// <summary>
        /// 调出仓库地址
        /// </summary>
        public virtual string OutWHAddr { get; set; }
        #endregion

        #region 库区
        /// <summary>
        /// 调入库区Id
        /// </summary>
        public virtual Guid? InWHAreaId { get; set; }
        /// <summary>
        /// 调入库区名称
        /// </summary>
        public virtual string InWHAreaName { get; set; }
        /// <summary>
        /// 调出库区Id
        /// </summary>
        public virtual Guid? OutWHAreaId { get; set; }
        /// <summary>
        /// 调出库区名称
        /// </summary>
        public virtual string OutWHAreaName { get; set; }
        #endregion

        /// <summary>
        /// 转入时间
        /// </summary>
        public virtual DateTime InTime { get; set; }
        /// <summary>
        /// 转出时间
        /// </summary>
        public virtual DateTime OutTime { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int DataState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }

        #region 相关明细
        /// <summary>
        /// 明细列表
        /// </summary>
        public virtual IList<StockTransferSubDto> SubList { get; set; }
        #endregion

        #region 物料
        /// <summary>
        /// 物料Id
        /// </summary>
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public virtual string ProductName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public virtual string ProductModel { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public virtual decimal Amount { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public virtual string Unit { get; set; }
        #endregion
    }

    /// <summary>
    /// 仓库转移管理分页查询条件
    /// </summary>
    public class StockTransferSearchDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 调入仓库Id
        /// </summary>
        public virtual Guid InWHId { get; set; }
        /// <summary>
        /// 调出仓库Id
        /// </summary>
        public virtual Guid OutWHId { get; set; }
        /// <summary>
        /// 转库单号
        /// </summary>
        public virtual string TransferCode { get; set; }
        /// <summary>
        /// 转库类型
        /// </summary>
        public virtual int TransferType { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int? DataState { get; set; }

        /// <summary>
        /// 模糊搜索
        /// </summary>
        public virtual string KeyWord { get; set; }
    }
}
