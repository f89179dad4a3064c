/*
 * Carries a warehouse area's name, enabled flag, remark, and owning warehouse id and name, each
 * labelled through DisplayHtml for display.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using AutoMapper;
using System;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// AutoMapTo sets up only the DTO-to-WarehouseArea map, so mapping an entity back into this DTO
    /// is not configured by this attribute.
    /// </summary>
    [AutoMapTo(typeof(WarehouseArea))]
    public class WarehouseAreaDto : EntityDto<Guid>
    {
        [DisplayHtml(Name = "名称", MaxLength = 30, Align = "center", Width = "100px")]
        public virtual string AreaName { get; set; }
       
        [DisplayHtml(Name = "是否启用")]
        public virtual bool Enabled { get; set; }

        [DisplayHtml(Name = "备注")]
        public virtual string Remark { get; set; }

        [DisplayHtml(Name = "仓库Id")]
        public virtual Guid WHId { get; set; }

        [DisplayHtml(Name = "仓库名称")]
        public virtual String WarehouseName { get; set; }
    }
}
