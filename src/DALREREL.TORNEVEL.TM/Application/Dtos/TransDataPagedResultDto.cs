/*
 * Extends ABP's paged result so that a single response carries one page of items plus total and
 * daily weight and count figures. Both constructors only forward to the base class.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    public class TransDataPagedResultDto<T>: PagedResultDto<T>
    {
        public TransDataPagedResultDto()
            : base()
        {

        }
        /// <summary>
        /// totalCount is the size of the full result set, which can be larger than items.Count.
        /// </summary>
        public TransDataPagedResultDto(int totalCount, IReadOnlyList<T> items)
            : base(totalCount, items)
        {

        }
        /// <summary>
        /// 总实际重量
        /// </summary>
        public decimal CountSuttle { get; set; }
        /// <summary>
        /// 日累计实际重量
        /// </summary>
        public decimal DaySuttle { get; set; }
        /// <summary>
        /// 日累计实际进场数量
        /// </summary>
        public int DayCount { get; set; }
    }
}
