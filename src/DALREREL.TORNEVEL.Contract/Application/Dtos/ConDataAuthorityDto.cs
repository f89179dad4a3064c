using System;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
/// <summary>
/// Grants one user in one unit a set of rights on the contract in ConId, and every flag starts as
/// false. ContractMainDto lists these in ConDataAuthorities while each can point back through
/// ContractMainInfo, so filling both directions makes a cycle that a serializer following
/// references would loop on.
/// </summary>
public class ConDataAuthorityDto : EntityDto<Guid>
{
		/// <summary>
///合同Id.
///</summary>
		public virtual Guid ConId { get; set; }

		/// <summary>
		/// 合同信息
		/// </summary>
		public virtual ContractMainDto ContractMainInfo { get; set; }

		/// <summary>
///人员.
///</summary>
		public virtual long UserId { get; set; }

		/// <summary>
///单位Id.
///</summary>
		public virtual Guid OrgId { get; set; }

		/// <summary>
///调运权限.
///</summary>
		public virtual bool HasTMAuth { get; set; }

		/// <summary>
///化验权限.
///</summary>
		public virtual bool HasAssayAuth { get; set; }

		/// <summary>
///财务权限.
///</summary>
		public virtual bool HasACAuth { get; set; }

		/// <summary>
///字段1.
///</summary>
		public virtual bool HasAuth1 { get; set; }

		/// <summary>
///字段2.
///</summary>
		public virtual bool HasAuth2 { get; set; }

		/// <summary>
///字段3.
///</summary>
		public virtual bool HasAuth3 { get; set; }

		/// <summary>
///字段4.
///</summary>
		public virtual bool HasAuth4 { get; set; }

		/// <summary>
///超级管理员.
///</summary>
		public virtual bool IsAdmin { get; set; }
        /// <summary>
        /// 默认
        /// </summary>
        public virtual bool IsDefault { get; set; }

    }
}
