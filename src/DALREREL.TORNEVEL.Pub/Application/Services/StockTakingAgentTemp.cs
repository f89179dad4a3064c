using System;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// 盘点代理
    /// </summary>
    public class StockTakingAgentTemp
    {
        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; set; }
		/// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
		/// <summary>
        /// 关键词
        /// </summary>
        public string KeyWord { get; set; }
    }
}
