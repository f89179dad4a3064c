/*
 * One assay sub item, the per-sample record under an AssayMain. It holds batch and assay numbers,
 * the assay and entrusting parties with their contacts, sample details, sampling and inspection
 * dates, state and confirming org. It nests its parent AssayMain, attachments, lab reports and
 * sample ranges. GetPageByAssaySampleAsync fills only a few of these fields, and its grouped path
 * stores in BatchNo the number of rows merged into an item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// 自动增加的Dto类，用于测试AssaySub自动增加类
    /// </summary>
    public class AssaySubDto : EntityDto<Guid>
    {
        /// <summary>
        /// 检验主表ID
        /// </summary>
        public virtual Guid AssayMainId { get; set; }
        /// <summary>
        /// Left null in the keyword results, which fill only the one column asked for.
        /// </summary>
        public virtual string AssayNo { get; set; }
        /// <summary>
        /// 检测编号
        /// </summary>
        public virtual int BatchNo { get; set; }

        /// <summary>
        /// DisplayFormat shows the date as year-month-day wherever data-annotation display
        /// formatting is applied; the DateTime value itself keeps its time part.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? EntrustDatetime { get; set; }
        public virtual Guid? AssayOrgId { get; set; }
        /// <summary>
        /// 检测单位ID
        /// </summary>
        public virtual Guid? AssayCustomerId { get; set; }
        /// <summary>
        /// 检测单位名称
        /// </summary>
        public virtual string AssayCustomerName { get; set; }
        /// <summary>
        /// 检测单位联系人ID
        /// </summary>
        public virtual Guid? AssayOrgContactId { get; set; }
        /// <summary>
        /// 检测单位联系人名称
        /// </summary>
        public virtual string AssayOrgContactName { get; set; }
        /// <summary>
        /// 检测单位联系人电话
        /// </summary>
        public virtual string AssayOrgContactTel { get; set; }
        /// <summary>
        /// 委托方
        /// </summary>
        public virtual Guid? EntrustOrgId { get; set; }
        /// <summary>
        /// 委托方ID
        /// </summary>
        public virtual Guid? EntrustCustomerId { get; set; }
        /// <summary>
        /// 委托方名称
        /// </summary>
        public virtual string EntrustCustomerName { get; set; }
        /// <summary>
        /// 委托方联系人ID
        /// </summary>
        public virtual Guid? EntrustOrgContactId { get; set; }
        /// <summary>
        /// 委托方联系人名称
        /// </summary>
        public virtual string EntrustOrgContactName { get; set; }
        /// <summary>
        /// 委托方联系人电话
        /// </summary>
        public virtual string EntrustOrgContactTel { get; set; }



        /// <summary>
        /// The fields ending in 2 repeat the entrusting org, customer and contact set for a second
        /// entrusting party.
        /// </summary>
        public virtual Guid? EntrustOrgId2 { get; set; }
        /// <summary>
        /// 委托方ID
        /// </summary>
        public virtual Guid? EntrustCustomerId2 { get; set; }
        /// <summary>
        /// 委托方名称
        /// </summary>
        public virtual string EntrustCustomerName2 { get; set; }
        /// <summary>
        /// 委托方联系人ID
        /// </summary>
        public virtual Guid? EntrustOrgContactId2 { get; set; }
        /// <summary>
        /// 委托方联系人名称
        /// </summary>
        public virtual string EntrustOrgContactName2 { get; set; }
        /// <summary>
        /// 委托方联系人电话
        /// </summary>
        public virtual string EntrustOrgContactTel2 { get; set; }



        /// <summary>
        /// SampleNo and SampleName, together with AssayCustomerId and AssayCustomerName, form the
        /// grouping key of the grouped sample query.
        /// </summary>
        public virtual string SampleNo { get; set; }
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? TestDatetime { get; set; }
        public virtual string SampleName { get; set; }
        /// <summary>
        /// The type is float?, so a missing count stays null instead of zero.
        /// </summary>
        public virtual float? SampleCount { get; set; }
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? TakeSampleDatetime { get; set; }
        /// <summary>
        /// The Sampler keyword of the sample query returns the distinct values of this field.
        /// </summary>
        public virtual string TakeSampleHeadName { get; set; }
        public virtual string TakeSampleHeadTel { get; set; }
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? SubInspDatetime { get; set; }
        public virtual string SubInspHeadName { get; set; }
        public virtual string SubInspHeadTel { get; set; }
        /// <summary>
        /// Compared with AssaySubStateEnum values in the sample query; its grouped path always
        /// writes Tested here.
        /// </summary>
        public virtual short State { get; set; }
        /// <summary>
        /// 不合格结论确认单位
        /// </summary>
        public virtual Guid? ConfirmOrgId { get; set; }
        public virtual string Remark { get; set; }

        public virtual string CreationOrgName { get; set; }

        /// <summary>
        /// These audit fields stay null in the sample query's results, because it copies none of
        /// them.
        /// </summary>
        public DateTime? CreationTime { get; set; }

        public long? CreatorUserId { get; set; }

        public DateTime? LastModificationTime { get; set; }

        /// <summary>
        /// 数据操作类型   表格录入类型OptType=InputGrid  抽屉录入类型 OptType=Drawer
        /// </summary>
        public virtual string OptType { get; set; }

        public virtual string StateName { get; set; }

        public virtual bool CanEdit { get; set; }

        public virtual bool IsSecTest { get; set; }

        /// <summary>
        /// 检测主表
        /// </summary>
        public virtual AssayMainDto AssayMain { get; set; }
        /// <summary>
        /// 附件文件
        /// </summary>
        public virtual IList<AttachmentsDto> AttFiles { get; set; }
        /// <summary>
        /// Lab reports and sample ranges stay null in every result of the sample query, which sets
        /// neither.
        /// </summary>
        public virtual IList<AssayLabReportDto> AssayLabReports { get; set; }
        public virtual IList<AssaySampleRangeDto> AssaySampleRanges { get; set; }

    }
}
