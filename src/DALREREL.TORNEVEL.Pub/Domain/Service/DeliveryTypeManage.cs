using Abp.Domain.Repositories;
using Abp.Domain.Services;
using System;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Service
{
    /// <summary>
    /// 发运类型服务
    /// </summary>
    public class DeliveryTypeManage : DomainService
    {
        public UserService UserService { get; set; }

        /// <summary>
        /// 直接发货（移库）类型编码
        /// </summary>
        public const string ZhaoShunYi = "0104";

        /// <summary>
        /// 公司间调库（海铁联运移库）类型编码
        /// </summary>
        public const string LongKouLongShunYi = "0106";

        /// <summary>
        /// 判断发运类型 是否为入港关闭
        /// </summary>
        /// <param name="typeCode">类型编码</param>
        /// <returns></returns>
        public bool IsPortClosure(string typeCode)
        {
            //直接发货 || 公司间调库
            if (typeCode == "0104" || typeCode == "0106")
                return true;
            return false;
        }

        /// <summary>
        /// 是否为入港关闭方式  根据Id
        /// </summary>
        /// <param name="dataId">数据字典ID</param>
        /// <returns></returns>
        public bool IsPortClosure(Guid dataId)
        {
            // ToString("D") gives hyphenated lower-case hex, and ToUpper makes it comparable with
            // the literal below. Only this one ID counts, while the string overload accepts two
            // codes.
            string id = dataId.ToString("D").ToUpper();
            //直接发货
            if (id == "8A91F75E-FF66-4EB5-A287-40C051DAEF4B")
                return true;
            return false;
        }

        /// <summary>
        /// 判断发运类型 是收货||发货(1||2)
        /// </summary>
        /// <param name="typeCode">类型编码</param>
        /// <returns></returns>
        public int RecOrSend(string typeCode)
        {
            //火车发运 || 汽车发运 || 船舶运输
            if (typeCode == "0102" || typeCode == "0103" || typeCode == "0105")
            {
                return 1;//收货方式
            }
            return 2;//发货方式
        }
        /// <summary>
        /// 判断发运类型 是收货||发货(1||2)
        /// </summary>
        /// <param name="id">数据字典id</param>
        /// <returns></returns>
        public int RecOrSend(Guid id)
        {
            //火车发运 || 汽车发运 || 船舶运输
            if (id == Guid.Parse("6bb13873-7690-4679-8592-1ed387249515") || id == Guid.Parse("b35ada86-01fc-48e2-8435-2d51fae97fb3") || id == Guid.Parse("361d3e7a-add1-46d9-af46-72bc4db335b2"))
            {
                return 1;//收货方式
            }
            // Every ID other than the three above is treated as sending (2).
            return 2;//发货方式
        }

        /// <summary>
        /// 发运类型是否需要 方确认 true为需要
        /// </summary>
        /// <param name="typeCode">类型编码</param>
        /// <param name="demanderOrgId">需方公司Id</param>
        /// <param name="suppOrgId">供方公司Id</param>
        /// <returns></returns>
        public bool IsHandoverConfirm(string typeCode, Guid? demanderOrgId, Guid? suppOrgId)
        {
            // Without both company IDs there is nothing to compare, so no confirmation is
            // required.
            if (demanderOrgId == null || suppOrgId == null)
                return false;
            // For code 0101 the demander company confirms; for every other code the supplier does.
            // The current user's OrgId must have a value, because .Value is read.
            if ((typeCode == "0101" && UserService.OrgId.Value == demanderOrgId) || (typeCode != "0101" && UserService.OrgId.Value == suppOrgId))
            {
                return true;
            }
            return false;
        }

    }
}
