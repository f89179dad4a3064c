/*
 * Property-only attribute carrying display hints for a front-end table column; it holds values and
 * has no logic of its own.
 */
using System;

namespace DALREREL.TORNEVEL.DataAnnotations
{
    /// <summary>
    /// 前端表格列的显示信息
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayHtmlAttribute : Attribute
    {
        public string Name { get; set; }
        public string Align { get; set; }
        public string Width { get; set; }
        public int MaxLength { get; set; }
        public bool Ignore { get; set; }
    }
}
