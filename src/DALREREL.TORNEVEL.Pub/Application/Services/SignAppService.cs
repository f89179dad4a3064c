/*
 * Stores and queries sign-in records as an ABP CRUD application service over the Sign entity,
 * scoped to the current user, a given user, or the current user's organization. Creating a record
 * stamps it with the caller's organization and stores uploaded attachments under "Pub_Sign" keyed
 * by the new record's Id, and GetAsync reads them back with the same pair. The caller's UserId and
 * OrgId come from the injected _userService, and organization membership comes from joining users
 * with UserOrganizationUnit rows for that OrgId. Day and week windows are built from the server's
 * local DateTime.Now, with weeks running Monday to Sunday. Most results are mapped to SignDto
 * through ObjectMapper, but the organization summary returns anonymous objects.
 */
using Microsoft.EntityFrameworkCore;
using Abp.Application.Services.Dto;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using System.Linq.Expressions;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Authorization.Users;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// Update, delete and list come unchanged from AsyncCrudAppService; only CreateAsync and
    /// GetAsync are overridden here.
    /// </summary>
    public class SignAppService : AsyncCrudAppService<Sign, SignDto, Guid>
    {
        /// <summary>
        /// These two repositories are used only to find which users belong to the caller's
        /// organization.
        /// </summary>
        private readonly IRepository<SysUser, long> _sysUserRepository;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepository;
        /// <summary>
        /// Set from outside as a public property rather than through the constructor; CreateAsync
        /// writes attachments through it and GetAsync reads them.
        /// </summary>
        public AttachmentManage attachmentManage { get; set; }

        /// <summary>
        /// Supplies the UserId and OrgId that every query scoped to the current user or
        /// organization filters on.
        /// </summary>
        public UserService _userService { get; set; }

        public SignAppService(IRepository<Sign, Guid> respository, IRepository<SysUser, long> UserRepository, IRepository<UserOrganizationUnit, Guid> UserOrgRepository) : base(respository)
        {
            _sysUserRepository = UserRepository;
            _userOrgRepository = UserOrgRepository;
        }


        /// <summary>
        /// 签到
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async override Task<SignDto> CreateAsync(SignDto input) 
        {
            var entity = MapToEntity(input);

            // OrgId is nullable, so .Value throws InvalidOperationException when the caller has no
            // organization, before anything is inserted.
            entity.OrgId = _userService.OrgId.Value;
            // The attachments below are linked by entity.Id, so they are written only after the
            // insert returns the entity.
            entity = await Repository.InsertAsync(entity);

            // A null or empty AttFiles skips attachment storage entirely.
            if (input.AttFiles != null && input.AttFiles.Count > 0)
            {
                var attachmentList = ObjectMapper.Map<List< Attachments>>(input.AttFiles);
                // "Pub_Sign" together with the Id string is the key GetAsync reads these back by,
                // so both places must use the same values.
                attachmentManage.BatchInsert(attachmentList, "Pub_Sign", entity.Id.ToString());
            }

            return ObjectMapper.Map<SignDto>(entity);

        }

        /// <summary>
        /// 当前用户今日签到记录
        /// </summary>
        /// <returns></returns>
        public IList<SignDto> GetSignsByLoginUser()
        {
            DateTime dt = DateTime.Now;
            // Compares the year, month and day of CreationTime with the server's local date, so a
            // record from 23:59 yesterday is left out and any time today is included.
            var list = Repository.GetAll().Where(x => x.CreatorUserId == _userService.UserId  && x.CreationTime.Year == dt.Year && x.CreationTime.Month == dt.Month && x.CreationTime.Day == dt.Day).ToList();
            return ObjectMapper.Map<IList<SignDto>>(list);
        }

        /// <summary>
        /// 今日签到次数
        /// </summary>
        /// <returns></returns>
        public int GetSignCount()
        {
            DateTime dt = DateTime.Now;
            // Uses the same filter as GetSignsByLoginUser, but the count runs in the database and
            // no rows are loaded.
            var data = Repository.GetAll().Where(x => x.CreatorUserId == _userService.UserId && x.CreationTime.Year == dt.Year && x.CreationTime.Month == dt.Month && x.CreationTime.Day == dt.Day).Count();
            return data;
        }

        /// <summary>
        /// 查询人员签到记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<object> GetOrgUserAllSignLogs(SignDtoGetAllInput input)
        {

            // The chosen date is turned into inclusive bounds from 00:00:00 to 23:59:59 of that
            // day.
            string date;
            if (!input.SignDateTime.HasValue)
            {
                date = DateTime.Now.ToString("yyyy-MM-dd");
            }
            else
            {
                date = input.SignDateTime.Value.ToString("yyyy-MM-dd");
            }

            DateTime begin = DateTime.Parse($"{date} 00:00:00");
            DateTime end = DateTime.Parse($"{date} 23:59:59");


            // Enabled users are joined to the caller's organization membership rows, and only
            // name, portrait and Id are loaded into memory.
            var userlist = _sysUserRepository.GetAll().AsNoTracking().Where(x =>x.IsEnabled).Join(_userOrgRepository.GetAll().AsNoTracking().Where(x => x.OrgId == _userService.OrgId), sl => sl.Id, sc=> sc.UserId, (sl, sc) =>new {  sl.UserName,sl.HeadPortrait,Id=sl.Id}).ToList();

            var userids = userlist.Select(x=>x.Id);

            var signQuery = Repository.GetAll().AsNoTracking().Where(x => userids.Contains(x.CreatorUserId.Value));
            // Only an explicit SignDateTime narrows the query to one day. Without it, every record
            // of these users is loaded and counted, even though begin and end were computed for
            // today.
            if (input.SignDateTime.HasValue)
            {
                signQuery = signQuery.Where(sign => sign.CreationTime >= begin && sign.CreationTime <= end);
            }

            var signlog = signQuery.ToList();

            //按用户分组，统计签到次数及最后一次签到时间
            var groups = signlog.GroupBy(x => x.CreatorUserId).Select(g => new { key = g.Key, count = g.Count(), max = g.Key.ToString() + "_" + g.Max(d => d.CreationTime).ToString() });

            var groupKey = groups.Select(x => x.max);

            var lastSigns = signlog.Where(sign => groupKey.Contains(sign.CreatorUserId.ToString() + "_" + sign.CreationTime.ToString()));

            var list = new List<object>();
            foreach (var user in userlist)
            {
                // A user with no records gets Count 0 and a null Sign, so every user in userlist
                // still appears in the result.
                var group = groups.Where(x => x.key == user.Id).FirstOrDefault();
                list.Add(new
                {
                    user.Id,
                    user.HeadPortrait,
                    user.UserName,
                    Count = group != null ? group.count : 0,
                    Sign = lastSigns.Where(x => x.CreatorUserId == user.Id).FirstOrDefault()
                });
            }

            return list;
        }

        /// <summary>
        /// 查询组织人员最新签到记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public IList<SignDto> GetOrgUserAllSignLogsByMap(SignDtoGetAllInput input)
        {
            // Keeps users that are not deleted and are enabled, with their Orgs loaded eagerly.
            var users = _sysUserRepository.GetAllIncluding(x => x.Orgs).Where(x => x.IsDeleted == false && x.IsEnabled == true);
            var users1 = (from sl in users join sc in _userOrgRepository.GetAll().Where(x => x.OrgId == _userService.OrgId) on sl.Id equals sc.UserId select sl).ToList();
            var userids = users1.Select(x => x.Id);

            var signQuery = Repository.GetAll().Where(x => userids.Contains(x.CreatorUserId.Value));

            if (input.SignDateTime.HasValue)
            {

                // Uses a half-open window from midnight of the given date to the next midnight.
                // Without a date, all of these users' records are considered.
                signQuery = signQuery.Where(x => x.CreationTime >= input.SignDateTime.Value.Date && x.CreationTime < (input.SignDateTime.Value.AddDays(1).Date));
            }


            //按照用户ID分组，然后展示出最大值
            var getResult = signQuery.GroupBy(x => x.CreatorUserId).OrderByDescending(x => x.Key).Select(group => group.OrderByDescending(x => x.CreationTime).FirstOrDefault()).ToList();

            // Gives at most one SignDto per user, the newest, ordered by user Id descending. Users
            // without records are absent.
            return ObjectMapper.Map<IList<SignDto>>(getResult);
        }

        /// <summary>
        /// 最近一周内的签到记录
        /// </summary>
        /// <returns></returns>
        public IList<SignDto> GetSignsWeekLogs()
        {
            //周几
            int dayOfWeek = (int)DateTime.Now.DayOfWeek;
            // Sunday (0) becomes 7 so the week runs Monday to Sunday. On a Wednesday dayOfWeek is
            // 3, so the start is two days back and the end is four days ahead.
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            //本周第一天：开始时间
            var startDateTime = DateTime.Now.AddDays(-(dayOfWeek - 1));

            //本周最后一天：结束时间
            var endDateTime = DateTime.Now.AddDays(7 - dayOfWeek);
            // Runs from Monday at midnight up to, but not including, midnight after Sunday, so the
            // whole current week is covered whatever the time of day.
            var list = Repository.GetAll().Where(x => x.CreatorUserId == _userService.UserId && x.CreationTime >= startDateTime.Date && x.CreationTime < (endDateTime.AddDays(1).Date)).ToList();

            //按照日期分组，然后展示出最大值
            var releatList = list.GroupBy(x => x.CreationTime.Date).OrderByDescending(x => x.Key).Select(group => group.OrderByDescending(x => x.CreationTime).FirstOrDefault()).ToList();

            // Gives one record per calendar day, the latest of that day, with the newest day
            // first.
            return ObjectMapper.Map<IList<SignDto>>(releatList);
        }

        /// <summary>
        /// 人员某一天的签到记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public IList<SignDto> GetSignListByUserId(SignDtoGetAllInput input)
        {
            // Unlike GetOrgUserAllSignLogs, the day window is always applied here, and it is today
            // when no date is given.
            string date;
            if (!input.SignDateTime.HasValue)
            {
                date = DateTime.Now.ToString("yyyy-MM-dd");
            }
            else
            {
                date = input.SignDateTime.Value.ToString("yyyy-MM-dd");
            }
            DateTime begin = DateTime.Parse($"{date} 00:00:00");
            DateTime end = DateTime.Parse($"{date} 23:59:59");


            var signArr = Repository.GetAll().AsNoTracking().Where(x => x.CreatorUserId == input.UserId && x.CreationTime >= begin && x.CreationTime <= end);

            // Sorting follows the input through the base class's ApplySorting. No paging is
            // applied, so the whole day is returned.
            signArr = ApplySorting(signArr, input);

            var list = signArr .ToList();

            return ObjectMapper.Map<IList<SignDto>>(list);
        }

        /// <summary>
        /// 人员最近一周的签到记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<SignDto>> GetSignsWeekAllLogs(SignDtoGetAllInput input)
        {
            //周几
            int dayOfWeek = (int)DateTime.Now.DayOfWeek;
            // Uses the same Monday-to-Sunday window as GetSignsWeekLogs, but for input.UserId and
            // without grouping by day.
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            //本周第一天：开始时间
            var startDateTime = DateTime.Now.AddDays(-(dayOfWeek - 1));

            //本周最后一天：结束时间
            var endDateTime = DateTime.Now.AddDays(7 - dayOfWeek);
            var query = Repository.GetAll().Where(x => x.CreatorUserId == input.UserId && x.CreationTime >= startDateTime.Date && x.CreationTime < (endDateTime.AddDays(1).Date));

            query = ApplySorting(query, input);

            // ApplyPaging is not called here, so TotalCount equals the number of items returned.
            var completedTaskCount = await query.CountAsync();
            var signArr = await query.ToListAsync();

            return new PagedResultDto<SignDto>(completedTaskCount, ObjectMapper.Map<List<SignDto>>(signArr));
          

        }

        /// <summary>
        /// 按日期分组查询某人的签到记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<SignDto>> GetSignsLogListByUserId(SignDtoGetAllInput input)
        {
            var query = Repository.GetAll().AsNoTracking().Where(x => x.CreatorUserId == input.UserId);

            query = ApplySorting(query, input);
   
            // The count is taken before ApplyPaging, so TotalCount is the full number of the
            // user's records while the list holds only one page.
            var completedTaskCount =await query.CountAsync();
            query = ApplyPaging(query, input);
            var signArr =await query.ToListAsync();

             return new PagedResultDto<SignDto>(completedTaskCount, ObjectMapper.Map<List<SignDto>>(signArr));
        }

        /// <summary>
        /// 获取附件（后期可优化）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override Task<SignDto> GetAsync(EntityDto<Guid> input)
        {
            // .Result waits synchronously for the base lookup so AttFiles can be set on its DTO.
            // The already completed task is then returned.
            var entity = base.GetAsync(input);
            // Reads attachments by "Pub_Sign" and the record Id, the same key CreateAsync wrote
            // them under.
            entity.Result.AttFiles = ObjectMapper.Map<IList<AttachmentsDto>>(attachmentManage.GetList("Pub_Sign", input.Id.ToString()));
            return entity;
        }
    }


}
