using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 获取合同信息时的请求类
    /// </summary>
    public class ContractInputDto : RequestQueryBaseDto
    {
        /// <summary>
        /// 合同编号
        /// </summary>
        public string ConNo { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        public string ConName { get; set; }

        /// <summary>
        /// 商品名称或编码
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 供方单位Id
        /// </summary>
        public string SuppDeptId { get; set; }

        /// <summary>
        /// 供方单位客户Id
        /// </summary>
        public string SuppCustomerId { get; set; }

        /// <summary>
        /// 需方单位Id
        /// </summary>
        public string DemanderDeptId { get; set; }

        /// <summary>
        /// 需方单位客户Id
        /// </summary>
        public string DemanderCustomerId { get; set; }

        /// <summary>
        /// 合同状态
        /// </summary>
        public short? State { get; set; }
        /// <summary>
        /// 是否分配
        /// </summary>
        public bool? AssignedState { get; set; }

        /// <summary>
        /// 分配的用户Id
        /// </summary>
        public long AssignedUserId { get; set; }

		/// <summary>
		///签订日期.
		/// </summary>
		public virtual DateTime? SigningDate { get; set; }

		/// <summary>
		///生效日期.
		/// </summary>
		public virtual DateTime? EffectiveDate { get; set; }
        /// <summary>
        /// 客户类型
        /// </summary>
        public virtual int Type { get; set; }
        /// <summary>
        /// 数据来源方
        /// </summary>
        public virtual string DataProviderId { get; set; }
    }
}
