using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 获取合同变更信息时的请求类
    /// </summary>
    public class ConChangeInputDto: RequestQueryBaseDto
    {
        /// <summary>
        /// 合同编号
        /// </summary>
        public string ConNo { get; set; }
    }
}
