/*
 * Describes one route segment of a plan, running from a begin node to an end node, with a type,
 * state, sort order and remark. AutoMapper builds PlanRoute entities from it. Each DisplayHtml
 * attribute gives a column caption, centered alignment and an 80px width.
 */
using System;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;


namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
     /// <summary>
     /// The mapping runs one way only, from this DTO to PlanRoute.
     /// </summary>
     [AutoMapTo(typeof(PlanRoute))]

    public class PlanRouteDto
    {
         [DisplayHtml(Name= "计划Id" , Align="center" , Width = "80px")]
         public virtual System.Guid PlanId { get; set; }
         [DisplayHtml(Name= "线路类型" , Align="center" , Width = "80px")]
         public virtual int RouteType { get; set; }
         /// <summary>
         /// Ignore = true is set here and on every later property, so only PlanId and RouteType
         /// leave it unset.
         /// </summary>
         [DisplayHtml(Name= "排序号" , Align="center" , Width = "80px" , Ignore = true)]
         public virtual int OrderNum { get; set; }
         [DisplayHtml(Name= "开始结点Id" , Align="center" , Width = "80px" , Ignore = true)]
         public virtual System.Guid BeginNodeId { get; set; }
         [DisplayHtml(Name= "结束结点Id" , Align="center" , Width = "80px" , Ignore = true)]
         public virtual System.Guid EndNodeId { get; set; }
         [DisplayHtml(Name= "线路状态" , Align="center" , Width = "80px" , Ignore = true)]
         public virtual int RouteState { get; set; }
         [DisplayHtml(Name= "备注" , Align="center" , Width = "80px" , Ignore = true)]
         public virtual string Remark { get; set; }
    }
}
