/*
 * Query input naming one plan sub-node and whether sending or receiving records are searched.
 */
using DALREREL.TORNEVEL.Core.Dto;
using System;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    public class NodeSubSearchDto : RequestQueryBaseDto
    {
        public System.Guid NodeSubId { get; set; }
        /// <summary>
        /// 收发货的类型 1发货 2收货
        /// </summary>
        public int SendOrReceive { get; set; }
    }
}
