/*
 * Request and response bundle for one handover with its node list and view flags; ABP input
 * validation is turned off for it.
 */
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    [Abp.Runtime.Validation.DisableValidation]
    public class HandoverDataDto
    {
        public HandoverDto Handover { get; set; }
        public bool IsAgent { get; set; }
        public bool IsEdit { get; set; }
        //生成交割单的时候查询  
        public bool IsManualUpdata { get; set; }
        public List<HandoverNodesDto> HandoverNodes { get; set; }
    }
}
