/*
 * Defines the warehouse shapes used at the application boundary: WarehouseDto for reading,
 * WarehouseInputDto for input, and WarehouseSearchDto for paged, sorted queries. The first two are
 * mapped both ways to the Warehouse entity through AutoMap, and their DisplayHtml attributes carry
 * labels, widths and maximum lengths for display. The read shape adds the owner's name, a
 * coordinate and the IsSys flag, while the input shape carries province, city and county ids and
 * an area name; both carry attachments. WHType is text in WarehouseDto but an int in
 * WarehouseInputDto, so the two types cannot share a value for that field without conversion.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 系统对象：仓库
    /// </summary>
    [AutoMap(typeof(Warehouse))]
    public class WarehouseDto : EntityDto<Guid>
    {
        /// <summary>
        /// 编码
        /// </summary>
        [DisplayHtml(Name = "编码", MaxLength = 20, Align = "center", Width = "200px")]
        public string WHCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DisplayHtml(Name = "名称", MaxLength = 20, Align = "center", Width = "200px")]
        public string WHName { get; set; }

        /// <summary>
        /// 名称简拼
        /// </summary>
        [DisplayHtml(Name = "名称简拼", MaxLength = 20, Ignore = true)]
        public string Spell { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DisplayHtml(Name = "类型", Align = "center", Width = "100px")]
        public string WHType { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        [DisplayHtml(Name = "详细地址")]
        public virtual string WHAddress { get; set; }

        /// <summary>
        /// 坐标
        /// </summary>
        public string Coordinate { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [DisplayHtml(Name = "是否启用", Align = "center", Width = "80px")]
        public bool Enabled { get; set; }

        /// <summary>
        /// 是否分区
        /// </summary>
        [DisplayHtml(Name = "是否分区", Align = "center", Width = "80px")]
        public bool IsPartition { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DisplayHtml(Name = "备注", MaxLength = 200, Align = "center", Width = "100px")]
        public string Remark { get; set; }

        /// <summary>
        /// 是否系统配置
        /// </summary>
        public bool IsSys { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        [DisplayHtml(Name = "所属客户", Align = "center", Width = "100px")]
        public Guid? OrgId { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [DisplayHtml(Name = "所属客户", Align = "center", Width = "100px")]
        public string OrgName { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public IList<AttachmentsDto> Attachments { get; set; }
    }

    /// <summary>
    /// 输入时的DTO
    /// </summary>
    [AutoMap(typeof(Warehouse))]
    public class WarehouseInputDto : EntityDto<Guid>
    {
        /// <summary>
        /// 编码
        /// </summary>
        [DisplayHtml(Name = "编码", MaxLength = 20, Align = "center", Width = "200px")]
        public string WHCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DisplayHtml(Name = "名称", MaxLength = 20, Align = "center", Width = "200px")]
        public string WHName { get; set; }

        /// <summary>
        /// 名称简拼
        /// </summary>
        [DisplayHtml(Name = "名称简拼", MaxLength = 20, Ignore = true)]
        public string Spell { get; set; }

        #region 地区信息

        /// <summary>
        /// 所属省份
        /// </summary>
        [DisplayHtml(Name = "所属省份", Align = "center", Width = "100px")]
        public string ProvinceId { get; set; }

        /// <summary>
        /// 所属市
        /// </summary>
        [DisplayHtml(Name = "所属市", Align = "center", Width = "100px")]
        public string CityId { get; set; }

        /// <summary>
        /// 所属区县
        /// </summary>
        [DisplayHtml(Name = "所属区县", Align = "center", Width = "100px")]
        public string CountryId { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        [DisplayHtml(Name = "详细地址")]
        public string FullAddress { get; }

        /// <summary>
        /// 地区名称
        /// </summary>
        [DisplayHtml(Name = "地区名称")]
        public string AreaName { get; set; }

        #endregion 地区信息

        /// <summary>
        /// 详细地址
        /// </summary>
        [DisplayHtml(Name = "详细地址", MaxLength = 200, Ignore = false)]
        public string WHAddress { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [DisplayHtml(Name = "是否启用", Align = "center", Width = "80px")]
        public bool Enabled { get; set; }

        /// <summary>
        /// 是否分区
        /// </summary>
        [DisplayHtml(Name = "是否分区", Align = "center", Width = "80px")]
        public bool IsPartition { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DisplayHtml(Name = "备注", MaxLength = 200, Align = "center", Width = "100px")]
        public string Remark { get; set; }

        /// <summary>
        /// 仓库类型
        /// </summary>
        [DisplayHtml(Name = "类型", Align = "center", Width = "100px")]
        public int WHType { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        [DisplayHtml(Name = "所属客户", Align = "center", Width = "100px")]
        public Guid? OrgId { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public IList<AttachmentsDto> Attachments { get; set; }
    }

    /// <summary>
    /// 仓库查询对象
    /// </summary>
    public class WarehouseSearchDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// Warehouse type held as a string, matching the string WHType of WarehouseDto rather than
        /// the int WHType of WarehouseInputDto, so a caller holding that int must convert it to
        /// text first.
        /// </summary>
        public String WHType { get; set; }
        /// <summary>
        /// Warehouse id kept as a string rather than a Guid, so it may be null or any text, and
        /// turning it into a Guid is left to whatever code reads this request.
        /// </summary>
        public String WHId { get; set; }
        /// <summary>
        /// Free-text search term, like the KeyWord of the other search DTOs; as a string it stays
        /// null when the caller does not set it.
        /// </summary>
        public String KeyWord { get; set; }
        /// <summary>
        /// Non-nullable flag that pairs with WarehouseDto.IsSys; it defaults to false, so a request
        /// cannot express "no preference" and an unset value reads the same as an explicit false.
        /// </summary>
        public Boolean IsSys { get; set; }
        /// <summary>
        /// Also a plain bool defaulting to false, so, as with IsSys, there is no third state and
        /// omitting it is the same as sending false.
        /// </summary>
        public Boolean IsAll { get; set; }
        /// <summary>
        /// Title text criterion; it stays null unless the caller sets it.
        /// </summary>
        public String Title { get; set; }
        /// <summary>
        /// Declared as Guid rather than Guid?, so it always holds a value even when the caller
        /// leaves it out, and code reading it cannot use null to detect an omitted id.
        /// </summary>
        public Guid Id { get; set; }
    }
}
