using System;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 确认内容（退回&拒绝）
    /// </summary>
    public class ConfrimedDto
    {
        /// <summary>
        ///合同Id.
        /// </summary>
        public Guid ConId { get; set; }

        /// <summary>
        ///需方单位确认状态.
        /// </summary>
        public string DemanderConfirmed { get; set; }

        /// <summary>
        ///供方单位确认状态.
        /// </summary>
        public string SuppDeptConfirmed { get; set; }


    }
}
