/*
 * Query and filter input for assay lists. It extends RequestQueryBaseDto with contract, plan, node
 * and handover ids, assay mode, state and org filters.
 * AssaySubAppService.GetPageByAssaySampleAsync reads OptType, WithReportInfo, AssayMode, conId,
 * orgId, PlanId, PlanNodeSubId, ConNo, HandoverId, HandoverNodeId and CreationPlatform to choose
 * its path and filters.
 */
using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// AssayMainDto的DTO
    /// </summary>
    public class AssayInputDto : RequestQueryBaseDto
    {
        public string ConNo { get; set; }
        public Guid? PlanId { get; set; }
        public Guid? PlanNodeSubId { get; set; }
        public Guid? TransNodeId { get; set; }
        /// <summary>
        /// The sample query skips its HandoverId and HandoverNodeId filters only when a value
        /// equals Guid.Empty; a null value still adds the filter.
        /// </summary>
        public Guid? HandoverId { get; set; }
        public Guid? HandoverNodeId { get; set; }

        public string AssayNo { get; set; }
        /// <summary>
        /// Compared with AssayModeEnum: Inside adds an AssayOrgId check in the ReportWriter path,
        /// and any mode but Third turns on the WithReportInfo filter.
        /// </summary>
        public short AssayMode { get; set; }
        public virtual Guid? AssayCustomerId { get; set; }
        public virtual string AssayCustomerName { get; set; }
        /// <summary>
        /// 第二委托方 机构ID
        /// </summary>
        public Guid? EntrustCustomerId { get; set; }
        public short? State { get; set; }

        /// <summary>
        /// 值为0表示参数parentId对应数据归属于任一生产厂商
        /// </summary>
        public virtual int orgType { get; set; }

        /// <summary>
        /// 数据操作类型   表格录入类型OptType=InputGrid  抽屉录入类型 OptType=Drawer
        /// </summary>
        public virtual string OptType { get; set; }

        /// <summary>
        /// 仅取含不合格检测报告的化验单
        /// </summary>
        public virtual bool WithReportInfo { get; set; }
        /// <summary>
        /// 委托合同id
        /// </summary>
        public virtual Guid conId { get; set; }
        /// <summary>
        /// 检测(确认)单位id
        /// </summary>
        public virtual Guid orgId { get; set; }
        /// <summary>
        /// 创建来源(1、web 2、小程序)
        /// </summary>
        public virtual int CreationPlatform { get; set; }
        /// <summary>
        /// 委托模式(AssayMain.AssayMode)
        /// </summary>
        public virtual string AssayType { get; set; }
    }
}
