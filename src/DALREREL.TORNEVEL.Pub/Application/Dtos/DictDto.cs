/*
 * Describes a dictionary header with a code, a name and an IsSys flag; DictDataDto entries refer
 * back to it by DictId, and DisplayHtml sets each column's label, centring and 200px width.
 */
using Abp.Application.Services.Dto;
using System;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class DictDto : EntityDto<Guid>
    {
        [DisplayHtml(Name = "编码", MaxLength = 20, Align = "center", Width = "200px")]
        public virtual string DictCode { get; set; }
        [DisplayHtml(Name = "名称", MaxLength = 20, Align = "center", Width = "200px")]
        public virtual string DictName { get; set; }
        [DisplayHtml(Name = "是否系统", Align = "center", Width = "200px")]
        public virtual bool IsSys { get; set; }
    }
}
