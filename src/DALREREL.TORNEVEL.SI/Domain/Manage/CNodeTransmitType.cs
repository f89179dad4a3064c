namespace DALREREL.TORNEVEL.SI.Domain.Manage
{
    /// <summary>
    /// 节点递送类型(与 DeliveryTypeManage.RecOrSend 一致：1收货，2发货)
    /// </summary>
    public enum CNodeTransmitType
    {
        /// <summary>
        /// 收货
        /// </summary>
        Receive = 1,
        /// <summary>
        /// 发货
        /// </summary>
        Send = 2
    }
}
