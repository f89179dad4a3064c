namespace DALREREL.TORNEVEL.BaseArchives
{
    /// <summary>
    /// 基础档案编码
    /// </summary>
    public class ModelCode
    {
        /// <summary>
        /// 化验单确认状态(AssaySub.State)
        /// </summary>
        public enum EnumState
        {
            /// <summary>
            /// 待对方确认
            /// </summary>
            一级质量化验确认 = 3,
            /// <summary>
            /// 待货主确认
            /// </summary>
            二级质量化验确认 = 7
        }
    }
}
