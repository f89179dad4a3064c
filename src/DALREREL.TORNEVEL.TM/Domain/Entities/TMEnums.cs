/*
 * Integer codes for the TM module's plans, routes, nodes, transport, messages and handovers. Most
 * enums give one value several names, so members such as PlanNodeType.Node, Warehouse and Berthing
 * are equal and compare as the same value. ToString on such a value may return any of its names.
 */
namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 节点类型：1-始发地；2-运输；3-结点（仓库、靠泊）；4-目的地
    /// </summary>
    public enum PlanNodeType
    {
        Start = 1, BeginNode = 1,
        Transport = 2, Trans = 2, TransNode = 2,
        /// <summary>
        /// All four names equal 3, so a switch can use only one of them as a case label. A second
        /// label with the same value does not compile.
        /// </summary>
        Node = 3, InvOut = 3, Warehouse = 3, Berthing = 3,
        End = 4, Destination = 4
    }

    /// <summary>
    /// 路径类型：1主线（去程），2支线（返程）
    /// </summary>
    public enum PlanRouteTypeEnum
    {
        Go = 1, Main = 1, mainRoute = 1, Physical = 1,
        Return = 2, Side = 2, sideRoute = 2
    }

    /// <summary>
    /// 路径状态：1未确认
    /// </summary>
    public enum PlanRouteState
    {
        UnConfirm = 1
    }

    /// <summary>
    /// 计划状态：0-未发布；1-执行中；2-执行完成
    /// </summary>
    public enum PlanState
    {
        UnConfirm = 0,
        /// <summary>
        /// Execute, Approved, Submitted and Approval are all 1, so a check against any of them
        /// matches every plan stored with 1.
        /// </summary>
        Execute = 1, Approved = 1, Submitted = 1, Approval = 1,
        Done = 2
    }

    /// <summary>
    /// 计划类型：1主计划（运输计划）
    /// </summary>
    public enum PlanType
    {
        MainPlan = 1, One = 1, TransPlan = 1
    }

    /// <summary>
    /// 转运类型：1汽运，2火运，3船运
    /// </summary>
    public enum PlanTransType
    {
        Vehicle = 1, Car = 1,
        FireWater = 2, Train = 2, IsRail = 2, Porter = 2,
        /// <summary>
        /// TransferOutWareHouse shares 3 with IsSea, so the two cannot be told apart once stored.
        /// </summary>
        IsSea = 3, TransferOutWareHouse = 3
    }

    /// <summary>
    /// 收发类型：1收货（中途），2发货（目的地）
    /// </summary>
    public enum RecOrSend
    {
        /// <summary>
        /// Recv is 1 and Send is 2, the same integers as CNodeTransmitType's Receive and Send.
        /// </summary>
        Recv = 1, 接收 = 1, ByLand = 1, Middle = 1,
        Send = 2, Out = 2, BySea = 2, Destination = 2
    }

    /// <summary>
    /// 消息发送类型（TMPublicService.SendMessage）
    /// </summary>
    public enum PlanNodeMessageState
    {
        /// <summary>
        /// Numbers between the listed values, such as 3, 5 or 8, have no member. Casting one still
        /// succeeds, and ToString then yields just the digits.
        /// </summary>
        Agent = 1, Create = 1, PlanApproved = 1,
        PlanChange = 2,
        ApplyChange = 4,
        AgentReceiveCheck = 6,
        AgentExamine = 7,
        BillConfirm = 14,
        PlanRouteDel = 15
    }

    /// <summary>
    /// 委托状态：0待接收，1已接收
    /// </summary>
    public enum AgentStateEnum
    {
        /// <summary>
        /// Await is 0, so a new or unset field of this type reads as Await.
        /// </summary>
        Await = 0, Received = 1
    }

    /// <summary>
    /// 合同业务方：1供方，2需方
    /// </summary>
    public enum BusinessAgent
    {
        Finish = 1, Trunk = 2
    }

    /// <summary>
    /// 过磅数据状态：1接收完成
    /// </summary>
    public enum DataStateType
    {
        ReceiveDone = 1
    }

    /// <summary>
    /// 交接状态：1未交接，2交接失败，3已交接
    /// </summary>
    public enum ConfirmStateType
    {
        UnConfirmed = 1
    }

    /// <summary>
    /// 车船状态：1已登记，2已完工
    /// </summary>
    public enum VVStateType
    {
        Dried = 2
    }

    /// <summary>
    /// 交接途经点状态：0未开始
    /// </summary>
    public enum HandoverNodeState
    {
        /// <summary>
        /// UnStart is 0, the default for a field of this type.
        /// </summary>
        UnStart = 0
    }
}
