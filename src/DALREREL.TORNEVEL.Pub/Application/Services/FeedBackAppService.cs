/*
 * Provides standard asynchronous create, read, update, delete and paged listing of feedback
 * records through the framework's CRUD base, with FeedBackDto as both data and list input.
 */
using Abp.Application.Services;
using Abp.Domain.Repositories;
using System;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class FeedBackAppService : AsyncCrudAppService<FeedBack, FeedBackDto, Guid, FeedBackDto>
    {
        public FeedBackAppService(IRepository<FeedBack, Guid> respository) : base(respository)
        {
        }
    }
}
