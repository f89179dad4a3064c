/*
 * Carries one stored file's metadata under a Guid Id from EntityDto; WarehouseAppService maps
 * lists of these to and from Attachments entities kept under a table name and owner id.
 */
using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class AttachmentsDto : EntityDto<Guid>
    {
		public virtual string OldName { get; set; }

		public virtual string NewName { get; set; }

		public virtual decimal Size { get; set; }

		public virtual string Suffix { get; set; }

		public virtual string Url { get; set; }
	}
}
