/*
 * Shared integer codes for node subtype and bill direction, grouped as a nested enum and a nested
 * constant class.
 */
namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// 系统常量
    /// </summary>
    public static class TORNEVELConsts
    {
        /// <summary>
        /// 节点子类型：1托运接收（可看发接），其他只看发
        /// </summary>
        public enum NodeType
        {
            CONSIGNAMENT_RECEIPT = 1
        }

        /// <summary>
        /// 单据类型：1接收，2发出，3收发共用
        /// </summary>
        public static class BillType
        {
            public const int RECEIVE = 1;
            public const int SEND = 2;
            public const int BOTH = 3;
        }
    }
}
