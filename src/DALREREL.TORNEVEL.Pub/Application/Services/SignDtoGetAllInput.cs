/*
 * Request object that adds a user id, an optional date and a seven-day flag to the inherited
 * paging and sorting fields.
 */
using System;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class SignDtoGetAllInput : PagedAndSortedResultRequestDto
    {
        public long UserId { get; set; }
        /// <summary>
        /// Nullable, so callers can leave the date unset.
        /// </summary>
        public DateTime? SignDateTime { get; set; }
        public bool SevenDayLog { get; set; }
    }
}
