/*
 * Builds a document number from a Pub_BillNumber row as prefix, separator, formatted current date,
 * separator, then the counter left-padded with zeros. With isUpdate, the stored counter is raised
 * by one in the database before the row is read, so the returned number is taken. Without it,
 * NowId + 1 is returned as a preview and nothing is stored.
 */
using Abp.Domain.Services;
using Abp.UI;
using System;
using System.Text;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DALREREL.TORNEVEL.Pub.Domain.Service
{
    /// <summary>
    /// 单据编号 领域服务
    /// </summary>
    public class BillNumberManage : DomainService
    {
        private readonly IRepository<BillNumber, string> _repository;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="repositroy"></param>
        public BillNumberManage(IRepository<BillNumber, string> repositroy)
        {
            this._repository = repositroy;
        }
        /// <summary>
        /// 获取新单据编号
        /// </summary>
        /// <param name="id">编号ID</param>
        /// <param name="isUpdate">是否对当前生成的编号进行保存</param>
        public string GetNewBillNumber(string id, bool isUpdate)
        {
            //在数据库中递增：并发的请求等待行锁，不会取得同一编号
            if (isUpdate)
                _repository.GetDbContext().Database.ExecuteSqlRaw("update Pub_BillNumber set NowId = NowId + 1 where Id = {0}", id);
            // Read without tracking after the raw update, so it sees the raised NowId. An unknown
            // id returns null.
            var entity = _repository.GetAll().AsNoTracking().FirstOrDefault(x => x.Id == id);
            if (entity == null)
                return null;
            //生成新单据编号
            StringBuilder newCode = new StringBuilder();
            newCode.Append(entity.Prefix);
            newCode.Append(entity.Separator);
            if (!string.IsNullOrEmpty(entity.DateFormat))
            {
                var now = DateTime.Now;
                var m = now.Month.ToString(); if (m.Length == 1) { m = "0" + m; }
                var d = now.Day.ToString(); if (d.Length == 1) { d = "0" + d; }
                // yyyy must be replaced before yy, or a four-digit year would turn into two
                // two-digit years. mm is the two-digit month and dd the two-digit day.
                newCode.Append(entity.DateFormat.Replace("yyyy", now.Year.ToString()).Replace("yy", now.Year.ToString().Substring(2, 2)).Replace("mm", m).Replace("dd", d));
            }
            newCode.Append(entity.Separator);
            string nosNum = (isUpdate ? entity.NowId : entity.NowId + 1).ToString();
            // Zeros are prepended until NumberLength is reached, so counter 7 with length 4 gives
            // 0007. A counter longer than NumberLength is kept whole.
            for (int i = nosNum.Length; i < entity.NumberLength; i++)
            {
                nosNum = "0" + nosNum;
            }
            newCode.Append(nosNum);
            if (isUpdate)
            {
                CurrentUnitOfWork.SaveChanges();
            }
            return newCode.ToString();
        }
    }
}
