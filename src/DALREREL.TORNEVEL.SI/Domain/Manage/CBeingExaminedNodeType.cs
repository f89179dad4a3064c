namespace DALREREL.TORNEVEL.SI.Domain.Manage
{
    /// <summary>
    /// 被检测的计划节点类型(计划节点 NodeType：1起始，2运输，3中转，4目的地)
    /// </summary>
    public enum CBeingExaminedNodeType
    {
        /// <summary>
        /// 工厂(起始节点，收货/发货)
        /// </summary>
        Factory = 1,
        /// <summary>
        /// 约车(运输节点，不检测)
        /// </summary>
        BookingCar = 2,
        /// <summary>
        /// 装船(中转节点，发货)
        /// </summary>
        Discharge = 3,
        /// <summary>
        /// 卸船出港(目的地，收货)
        /// </summary>
        WharfOutPort = 4
    }
}
