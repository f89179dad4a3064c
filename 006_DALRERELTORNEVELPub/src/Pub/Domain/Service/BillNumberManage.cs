using Abp.Domain.Services;
using Abp.UI;
using System;
using System.Text;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Abp.Domain.Repositories;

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
            var entity = _repository.Get(id);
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
                newCode.Append(entity.DateFormat.Replace("yyyy", now.Year.ToString()).Replace("yy", now.Year.ToString().Substring(2, 2)).Replace("mm", m).Replace("dd", d));
            }
            newCode.Append(entity.Separator);
            string nosNum = (entity.NowId + 1).ToString();
            for (int i = nosNum.Length; i < entity.NumberLength; i++)
            {
                nosNum = "0" + nosNum;
            }
            newCode.Append(nosNum);
            if (isUpdate)
            {
                entity.NowId++;
                CurrentUnitOfWork.SaveChanges();
            }
            return newCode.ToString();
        }
    }
}
