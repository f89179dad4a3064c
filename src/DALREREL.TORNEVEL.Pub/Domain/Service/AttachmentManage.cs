/*
 * Keeps attachment rows tied to a business record through the FunctionName and FunctionId pair,
 * and removes the files behind them from the web root. BatchInsert tags and stores new
 * attachments. BatchUpdate brings the stored set for a pair in line with a given list. BatchDelete
 * drops the whole set, and GetList reads it. A file's disk location is the hosting environment's
 * WebRootPath followed directly by the row's Url.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Microsoft.AspNetCore.Hosting;

namespace DALREREL.TORNEVEL.Pub.Domain.Service
{
    /// <summary>
    /// 附件领域服务
    /// </summary>
    public class AttachmentManage : DomainService
    {
        private readonly IRepository<Attachments, Guid> _attrRepository;
        private readonly IHostingEnvironment _hostingEnvironment;
        /// <summary>
        /// 管理附件
        /// </summary>
        /// <param name="attrRepository"></param>
        public AttachmentManage(IRepository<Attachments, Guid> attrRepository,IHostingEnvironment hostingEnvironment)
        {
            _attrRepository = attrRepository;
            _hostingEnvironment = hostingEnvironment;
        }



        #region ==== 附件维护 =====

        /// <summary>
        /// 批量插入附件
        /// </summary>
        /// <param name="attrList">附件对象列表</param>
        /// <param name="funName">业务名</param>
        /// <param name="funId">业务ID</param>
        public List<Attachments> BatchInsert(IList<Attachments> attrList, string funName, string funId)
        {
            // Each passed object is changed in place to carry the given pair. The returned list
            // holds what Insert gave back, in input order, and an empty input gives an empty list.
            List<Attachments> attList = new List<Attachments>();
            foreach (Attachments attr in attrList)
            {
                attr.FunctionName = funName;
                attr.FunctionId = funId;
                attList.Add(_attrRepository.Insert(attr));
            }
            return attList;
        }
        /// <summary>
        /// 批量更新附件
        /// </summary>
        /// <param name="attrList">附件列表</param>
        /// <param name="funName">业务名</param>
        /// <param name="funId">业务ID</param>
        public void BatchUpdate(IList<Attachments> attrList, string funName, string funId)
        {
            var attachList = _attrRepository.GetAll().Where(x => x.FunctionName == funName && x.FunctionId == funId);
            string path = "";
            // delIds holds the Ids of the incoming list, which are the Ids to keep. A stored
            // attachment is removed only when its Id is absent here.
            var delIds = attrList.Select(x => x.Id).ToList();
            foreach (Attachments attr in attachList)
            {
                if (!delIds.Contains(attr.Id))
                {
                    //删除物理文件
                    path = _hostingEnvironment.WebRootPath + attr.Url;
                    // Url is appended to WebRootPath with no separator added, so it has to begin
                    // with one for the path to resolve. A failed file delete is ignored and the
                    // row is still removed below.
                    if (System.IO.File.Exists(path))
                    {
                        try
                        {
                            System.IO.File.Delete(path);
                        }
                        catch { }
                    }
                    _attrRepository.Delete(attr);
                }
            }
            // The stored query runs again here. Any incoming item whose Id is not among the stored
            // Ids is tagged and inserted, while items present on both sides are left untouched, so
            // their fields are not updated. For example, stored {A,B} and incoming {B,C} deletes
            // A, inserts C and keeps B.
            var oldIds = attachList.Select(x => x.Id).ToList();

            foreach (Attachments attr in attrList)
            {
                if (!oldIds.Contains(attr.Id))
                {
                    attr.FunctionName = funName;
                    attr.FunctionId = funId;
                    _attrRepository.Insert(attr);
                }
            }
        }
        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="funName">业务名</param>
        /// <param name="funId">业务ID</param>
        public void BatchDelete(string funName, string funId)
        {
            // Every attachment of the pair is removed, with its file deleted first when it exists.
            // A pair with no rows does nothing.
            var attachList = _attrRepository.GetAll().Where(x => x.FunctionName == funName && x.FunctionId == funId);
            string path = "";
            foreach (Attachments attr in attachList)
            {
                //删除物理文件
                path = _hostingEnvironment.WebRootPath + attr.Url;
                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch { }
                }
                _attrRepository.Delete(attr);
            }
        }

        #endregion

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="functionName">功能名称</param>
        /// <param name="functionId">功能ID</param>
        /// <returns></returns>
        public List<Attachments> GetList(string functionName, string functionId)
        {
            // Both FunctionName and FunctionId must match exactly, and the result is read into a
            // list at once.
            return _attrRepository.GetAll().Where(x => x.FunctionName == functionName && x.FunctionId == functionId).ToList();
        }
    }
}
