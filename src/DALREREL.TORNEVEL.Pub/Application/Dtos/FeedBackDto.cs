/*
 * Carries one feedback submission: user name, event, content and an Imgs string, plus the creation
 * time and creator id inherited from CreationAuditedEntityDto.
 */
using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class FeedBackDto : CreationAuditedEntityDto<Guid>
    {
        public virtual string UserName { get; set; }


        public virtual string Event { get; set; }


        public virtual string Content { get; set; }


        public virtual string Imgs { get; set; }

    }
}
