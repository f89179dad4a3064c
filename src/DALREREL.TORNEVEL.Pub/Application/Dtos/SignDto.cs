/*
 * Carries a location sign-in: longitude and latitude as strings, an address, a remark, the
 * creator's name and a preformatted CreationTime string, plus its attached files as
 * AttachmentsDto.
 */
using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class SignDto : EntityDto<Guid>
    {
		public virtual string Longitude { get; set; }

		public virtual string Latitude { get; set; }

		public virtual string Adress { get; set; }

		public virtual string Remark { get; set; }
        public virtual string CreationUserName { get; set; }
        /// <summary>
        /// Declares a year-month-day, 24-hour time-with-seconds layout, ending in a trailing space,
        /// for showing CreationTime.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm:ss ")]
        public virtual string CreationTime { get; set; }

        public virtual IList<AttachmentsDto> AttFiles { get; set; }
    }
}
