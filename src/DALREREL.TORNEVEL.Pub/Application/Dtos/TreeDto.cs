using Abp.Application.Services.Dto;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 树形菜单数据传输对象
    /// </summary>
    public class TreeDto : EntityDto<string>
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public virtual List<TreeDto> Children { get; set; }
    }
}
