using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
/// <summary>
/// One product line of the contract, tied back through ConId. The product is held both as loose
/// ProductId, ProductCode and ProductName and as the ProductInfo object, and nothing here keeps
/// them alike. Count, CountExt and TaxRate are float while prices and the received, sent and
/// assayed quantities are decimal. C# has no implicit conversion between the two, so mixed
/// arithmetic needs a cast and inherits float rounding.
/// </summary>
public class ContractSubDto : EntityDto<Guid>
{
		/// <summary>
///合同Guid.
///</summary>
		public virtual Guid ConId { get; set; }

		/// <summary>
///产地.
///</summary>
		public virtual string OriginPlace { get; set; }

		/// <summary>
///品种Id.
///</summary>
		public virtual Guid? ProductId { get; set; }

		/// <summary>
        ///品种编号.
        /// </summary>
        public virtual string ProductCode { get; set; }
  /// <summary>
        ///品种名称.
        /// </summary>
         public virtual string ProductName { get; set; }
   
        /// <summary>
        /// 品种对象
        /// </summary>
        public virtual PubProductDto ProductInfo { get; set; }

    /// <summary>
///现汇价.
///</summary>
		public virtual decimal? SpotPrice { get; set; }

		/// <summary>
///承兑价.
///</summary>
		public virtual decimal? AcceptancePrice { get; set; }

		/// <summary>
///采购数量.
///</summary>
		public virtual float? Count { get; set; }

		/// <summary>
///增加采购数量.
///</summary>
		public virtual float? CountExt { get; set; }

		/// <summary>
///税率.
///</summary>
		public virtual float? TaxRate { get; set; }

		/// <summary>
///对方已收数量.
///</summary>
		public virtual decimal? RecipientCount { get; set; }

		/// <summary>
///对方已发数量.
///</summary>
		public virtual decimal? SendCount { get; set; }

		/// <summary>
///化验状态.
///</summary>
		public virtual short? AssayState { get; set; }

		/// <summary>
///已化验数量.
///</summary>
		public virtual decimal? AssayCount { get; set; }

		/// <summary>
        /// 商品检测标准
        /// </summary>
        public virtual IList<ConProductStandardDto> ProductStandards { get; set; }

        /// <summary>
///变更单状态.
///</summary>
		public virtual short? ConChangesState { get; set; }

		/// <summary>
		/// 合同变更单
		/// </summary>
		public virtual IList<ConChangeDto> ConChanges { get; set; }
	}
}
