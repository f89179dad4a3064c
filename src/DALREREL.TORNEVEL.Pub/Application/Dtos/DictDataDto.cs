/*
 * Describes one entry of a dictionary, tied to its parent through the Guid in DictId. The
 * DisplayHtml attributes give each listed column its label, alignment, width and length limit.
 */
using Abp.Application.Services.Dto;
using System;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class DictDataDto : EntityDto<Guid>
    {
        [DisplayHtml(Name = "编码", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string DataCode { get; set; }

        [DisplayHtml(Name = "名称", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string DataName { get; set; }

        /// <summary>
        /// Spell carries a label but is marked Ignore, so it is flagged to be left out wherever
        /// DisplayHtml is read.
        /// </summary>
        [DisplayHtml(Name = "简拼", MaxLength = 20, Ignore = true)]
        public virtual string Spell { get; set; }

        [DisplayHtml(Name = "是否启用", Align = "center")]
        public virtual bool Enabled { get; set; }

        [DisplayHtml(Name = "备注")]
        public virtual string Remark { get; set; }
        /// <summary>
        /// 字典Id
        /// </summary>
        public virtual Guid DictId { get; set; }
    }
}
