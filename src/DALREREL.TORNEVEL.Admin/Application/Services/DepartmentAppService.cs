/*
 * Manages departments and the links between users and departments for the organisation held in
 * userService.OrgId, on top of the generic CRUD service. Most queries and writes are filtered by
 * that OrgId, and Create and Update overwrite OrgId from it, so a caller only sees and changes its
 * own organisation's data. userService is a settable property and must be assigned before any
 * method runs, because every method reads OrgId. The link rows (UserDepartment) carry the IsLeader
 * and IsMain flags that the toggle methods flip, and MainAssociated keeps at most the newly chosen
 * link as a user's main department.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.UI;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Departments;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    /// <summary>
    /// 部门服务
    /// </summary>
    public class DepartmentAppService
        : CrudAppService<Department, DepartmentDto, Guid, AdminQueryDto>,
            IDepartmentAppService
    {
        
        /// <summary>
        /// 注入 <see cref="UserService"/>
        /// </summary>
        public UserService userService { get; set; }
       
        /// <summary>
        /// 注入用户资源库
        /// </summary>
        private IRepository<SysUser, long> _userRepository;

        /// <summary>
        /// 注入用户部门资源库
        /// </summary>
        private IRepository<UserDepartment, Guid> _userDepartmentRepository;

        /// <summary>
        ///构造方法
        /// </summary>
        /// <param name="repoistory"></param>
        ///  <param name="userRepository"></param>
        ///   <param name="userDepartmentRepository"></param>
        public DepartmentAppService(IRepository<Department, Guid> repoistory, IRepository<SysUser, long> userRepository, IRepository<UserDepartment, Guid> userDepartmentRepository)
            : base(repoistory)
        {
            _userRepository = userRepository;
            // The link repository is what the membership methods below read and change; each link
            // row ties one UserId to one DepartmentId inside an OrgId.
            _userDepartmentRepository = userDepartmentRepository;
        }
        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <returns></returns>
        public ListResultDto<DepartmentDto> GetDepartmentList(Guid? id)
        {
            // id names a department to leave out of the list; when id is null no department is
            // excluded and the whole organisation's list is returned.
            var list = Repository.GetAll().Where(x => x.OrgId == userService.OrgId && x.Id != id).ToList();
            return new ListResultDto<DepartmentDto>(ObjectMapper.Map<List<DepartmentDto>>(list));
        }
        /// <summary>
        /// 获取部门下用户列表
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<dynamic> GetUserList(Guid deptId)
        {
            // GetAllIncluding loads the User navigation so UserName and Sex can be read, and the
            // rows are sorted by user name.
            var list = _userDepartmentRepository.GetAllIncluding(x => x.User).Where(x => x.DepartmentId == deptId && x.OrgId == userService.OrgId).OrderBy(x => x.User.UserName);
            // ToList runs the query first, so the projection into an anonymous object with six
            // fields happens in memory.
            var result = list.ToList().Select(x => new { x.IsLeader, x.IsMain, x.User.UserName, x.User.Sex, x.UserId, x.Id });
            return new ListResultDto<dynamic>(ObjectMapper.Map<List<dynamic>>(result));
        }
        /// <summary>
        /// 启用停用
        /// </summary>
        /// <returns></returns>
        public async Task EnabledAssociated(EntityDto<Guid> input)
        {
            // SingleOrDefault yields null when the id is absent or belongs to another
            // organisation, and then nothing happens.
            var associated = Repository.GetAll().Where(x => x.Id == input.Id && x.OrgId == userService.OrgId).SingleOrDefault();
            if (associated != null)
            {
                // The flag is flipped rather than set, so two calls restore the original state.
                associated.Enabled = !associated.Enabled;
                await Repository.UpdateAsync(associated);
            }
        }
        /// <summary>
        ///  删除
        /// </summary>
        /// <param name="input"></param>
        public override void Delete(EntityDto<Guid> input)
        {
            // A department that is missing or belongs to another organisation is ignored silently,
            // unlike Update, which throws.
            if (!Repository.GetAll().Any(x => x.Id == input.Id && x.OrgId == userService.OrgId))
            {
                return;
            }
            // Link rows go first and match only on DepartmentId; the check above has already
            // confirmed the department is in this organisation.
            _userDepartmentRepository.Delete(x => x.DepartmentId == input.Id);
            Repository.Delete(x => x.Id == input.Id && x.OrgId == userService.OrgId);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="input"></param>
        public override DepartmentDto Create(DepartmentDto input)
        {
            var model = ObjectMapper.Map<Department>(input);
            // Any OrgId sent in the input is replaced, so new departments always land in the
            // caller's organisation.
            model.OrgId = userService.OrgId;
            Repository.InsertAsync(model);
            return MapToEntityDto(model);

        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="input"></param>
        public override DepartmentDto Update(DepartmentDto input)
        {
            // Only a department in the caller's organisation is found; otherwise
            // EntityNotFoundException is thrown.
            var model = Repository.FirstOrDefaultAsync(x => x.Id == input.Id && x.OrgId == userService.OrgId).Result;
            if (model == null)
            {
                throw new EntityNotFoundException(typeof(Department), input.Id);
            }
            // The input is copied onto the loaded entity, then OrgId is reset so the input cannot
            // move the department elsewhere.
            ObjectMapper.Map(input, model);
            model.OrgId = userService.OrgId;
            Repository.UpdateAsync(model);
            return MapToEntityDto(model);
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="input"></param>
        public override DepartmentDto Get(EntityDto<Guid> input)
        {
            var model = Repository.FirstOrDefaultAsync(x => x.Id == input.Id && x.OrgId == userService.OrgId).Result;
            return MapToEntityDto(model);
        }
        /// <summary>
        /// 添加用户到部门
        /// </summary>
        /// <returns></returns>
        public void addUser(DepartmentDto input)
        {
            // Users can only be added to a department of the caller's organisation; otherwise this
            // throws.
            if (!Repository.GetAll().Any(d => d.Id == input.Id && d.OrgId == userService.OrgId))
            {
                throw new EntityNotFoundException(typeof(Department), input.Id);
            }
            // Each id in UserIds becomes a new link row; existing links are not looked up, so a
            // repeated id gives another row. OrgId.Value throws InvalidOperationException when
            // OrgId is null.
            foreach (var x in input.UserIds)
            {
                _userDepartmentRepository.InsertAsync(new UserDepartment()
                {
                    UserId = x,
                    DepartmentId = input.Id,
                    OrgId=userService.OrgId.Value
                });
            }
        }
        /// <summary>
        /// 删除部门下的用户
        /// </summary>
        /// <returns></returns>
        public void DeleteUserDepartment(UserDepartmentDto input)
        {
            // HardDelete removes matching rows outright instead of marking them deleted; when none
            // match, nothing happens.
            _userDepartmentRepository.HardDelete(x => x.UserId == input.UserId && x.DepartmentId == input.DepartmentId && x.OrgId == userService.OrgId);

        }
        /// <summary>
        /// 领导启用停用
        /// </summary>
        /// <returns></returns>
        public async Task LeaderAssociated(EntityDto<Guid> input)
        {
            // input.Id is the link row's id, not a user or department id.
            var associated = _userDepartmentRepository.GetAll().Where(x => x.Id == input.Id && x.OrgId == userService.OrgId).SingleOrDefault();
            if (associated != null)
            {
                associated.IsLeader = !associated.IsLeader;
                await _userDepartmentRepository.UpdateAsync(associated);
            }
        }
        /// <summary>
        /// 主部门启用停用
        /// </summary>
        /// <returns></returns>
        public async Task MainAssociated(EntityDto<Guid> input)
        {
            var associated = _userDepartmentRepository.GetAll().Where(x => x.Id == input.Id && x.OrgId == userService.OrgId).SingleOrDefault();
            if (associated != null)
            {
                associated.IsMain = !associated.IsMain;

                // Only when the link becomes main is the old one cleared. Example: user U is main
                // in A and B is switched on; the query finds A's link and sets it false. The
                // DepartmentId check stops the row from clearing itself.
                if (associated.IsMain)
                {
                    var tempModel = _userDepartmentRepository.GetAll().Where(x => x.IsMain && x.UserId == associated.UserId).FirstOrDefault();
                    if (tempModel != null && tempModel.DepartmentId != associated.DepartmentId)
                    { 
                        tempModel.IsMain = false;
                        _userDepartmentRepository.Update(tempModel);
                    }
                }
               

                await _userDepartmentRepository.UpdateAsync(associated);
            }
        }
    }

}
