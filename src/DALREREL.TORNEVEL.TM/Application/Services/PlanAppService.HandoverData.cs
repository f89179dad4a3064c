/*
 * Builds or refreshes the handover record for a plan and the handover nodes under it.
 * CreateHandoverData first finds the plan's handover node and that node's first sub-entry. It then
 * loads the handover whose Id equals the plan Id, creating, inserting and announcing one only when
 * none exists. Next it picks which transport sub-entries become handover nodes: a single fixed
 * node for types that IsPortClosure accepts, otherwise the transport nodes next to the handover
 * node on the plan's own route and on the other route. Each handover node reuses its plan
 * sub-entry's Id, so a rerun keeps the nodes it made before and deletes the rest.
 */
namespace DALREREL.TORNEVEL.TM.Application.Services
{
    using Abp.Application.Services;
    using Abp.Authorization;
    using Abp.Domain.Repositories;
    using Abp.Extensions;
    using Abp.Runtime.Caching;
    using AutoMapper;
    using DALREREL.TORNEVEL.TM.Domain.Entities;
    using Abp.UI;
    using AutoMapper.Configuration;
    using Dapper;
    using Microsoft.AspNetCore.Http;
    using Microsoft.EntityFrameworkCore;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.Formula.Functions;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Dynamic.Core;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using DALREREL.TORNEVEL.Contract.Domain.Service;

    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// Returns the handover Id, which always equals entity.Id, because the handover is either
        /// found by that Id or created with it. planNodes are the plan's own route nodes and
        /// OtherPlanNodes belong to otherRoute. route is only null-checked, while otherRoute's
        /// BeginNodeId and EndNodeId are matched against the handover node.
        /// </summary>
        private async Task<Guid> CreateHandoverData(Plan entity, List<PlanNodes> planNodes, List<PlanNodes> OtherPlanNodes, PlanRoute route, PlanRoute otherRoute)
        {
            //生成交接单
            Handover handover = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.Id).FirstOrDefault();
            // Precondition: planNodes must hold a node with IsHandover set, and that node must
            // have at least one PlanNodesSubs entry, or node or nodesSub access throws. When
            // several nodes are flagged, the first in list order is used.
            PlanNodes node = planNodes.Where(x =>x.IsHandover).FirstOrDefault();
            PlanNodesSub nodesSub = node.PlanNodesSubs[0];
            // recOrSend drives both the field choice for a new handover, where it is compared with
            // the literal 2, and which branch below runs, where it is compared with the RecOrSend
            // values.
            int recOrSend = DeliveryTypeManage.RecOrSend(entity.HandoverType);
            // An existing handover is left as it is: none of the fields below are refreshed and no
            // message is sent on later calls.
            if (handover == null)
            {
                handover = new Handover();
                // Id and PlanId both take the plan Id, which is what lets the lookup above find
                // this handover on the next call.
                handover.Id = entity.Id;
                handover.PlanId = entity.Id;
                handover.PlanNodeId = node.Id;
                handover.HandoverCode = entity.PlanCode;
                handover.ContractId = entity.ContractId;
                handover.ContractNo = entity.ContractNo;
                handover.BusinessType = entity.BusinessType;
                handover.SuppDeptId = entity.SuppOrgId;
                handover.SuppCustomerId = entity.SuppCustomerId;
                handover.SuppDeptName = entity.SuppOrgtName;
                handover.DemanderDeptId = entity.DemanderOrgId;
                handover.DemanderCustomerId = entity.DemanderCustomerId;
                handover.DemanderDeptName = entity.DemanderOrgName;
                handover.ProductId = entity.ProductId;
                handover.ProductName = entity.ProductName;
                handover.PlanAmount = entity.PlanAmount;
                handover.Unit = entity.Unit;
                handover.HandoverType = entity.HandoverType;
                handover.HandoverPlaceId = entity.HandoverPlaceId;
                handover.HandoverPlaceName = entity.HandoverPlaceName;
                handover.HandoverPlaceAddr = entity.HandoverPlaceAddr;
                // Every newly created handover starts with HandoverState 2 and IsApply true.
                handover.HandoverState = 2;
                handover.RecOrSend = recOrSend;
                handover.SubName = nodesSub.SubName;
                // When recOrSend is 2, the sub-entry's send-side address, time, person and phone
                // are copied. For any other value, its receive-side ones go into the same Send
                // fields. SubName and SendUnit come from the sub-entry either way.
                handover.SendAddress = recOrSend == 2 ? nodesSub.SendAddress : nodesSub.RecAddress;
                handover.IsApply = true;
                handover.SendTime = recOrSend == 2 ? nodesSub.SendTime : nodesSub.RecTime;
                handover.SendPerson = recOrSend == 2 ? nodesSub.SendPerson : nodesSub.RecPerson;
                handover.SendPersonTel = recOrSend == 2 ? nodesSub.SendPersonTel : nodesSub.RecPersonTel;
                handover.SendUnit = nodesSub.Unit;
                // The insert comes before any node work, and its returned entity replaces
                // handover, whose Id (the plan Id) becomes HandoverId on every node below.
                handover=await _handoverRepository.InsertAsync(handover);
                ConConfirmedValidation cfm = ContractValidation;
                // The second argument is 2 when the plan's supplier org is the current user's org,
                // else 1. Only a non-zero returned user id gets the message. ContractId is read
                // with .Value, so the plan needs a contract id here.
                long userId = cfm.GetContractUserId(entity.ContractId.Value, entity.SuppOrgId == UserService.OrgId? 2:1);
                if (userId != 0)
                {
                    TMPublicService.SendMessage(entity, null, 0, "", false, new long[] { userId });
                }
            }

            // Existing nodes are read without tracking. They serve only as the set to reuse by Id
            // and, at the end, to pick which ones to delete.
            List<HandoverNodes> handoverNodes = _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == handover.Id).ToList();
            // newHandoverNodes collects every node, new or reused, that should remain under the
            // handover after this call.
            List<HandoverNodes> newHandoverNodes = new List<HandoverNodes>();

          
            //如果移库或者是海铁联运移库
            if (DeliveryTypeManage.IsPortClosure(entity.HandoverType))
            {
                // Handover nodes take their Id from the plan sub-entry, so the existence check is
                // made by the sub-entry Id.
                if(handoverNodes.Where(x=>x.Id==node.PlanNodesSubs[0].Id).Count() == 0)
                {
                    HandoverNodes handoverNode = new HandoverNodes();
                    // Only the two handover type codes compared here set TransType; for any other
                    // port-closure type it keeps its default value.
                    if(entity.HandoverType == "0104")
                        handoverNode.TransType = (int)PlanTransType.TransferOutWareHouse;
                    else if (entity.HandoverType == "0106")
                        handoverNode.TransType = (int)PlanTransType.Porter;
                    handoverNode.Id = node.PlanNodesSubs[0].Id;
                    handoverNode.NodesName = node.NodeName;
                    handoverNode.PlanNodeSubId = nodesSub.Id;
                    handoverNode.HandoverId = handover.Id;
                    handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                    // This branch always yields exactly one node, numbered 1, named after the
                    // handover node itself.
                    handoverNode.NodeIndex = 1;
                    handoverNode = _handoverNodesRepository.Insert(handoverNode);
                    newHandoverNodes.Add(handoverNode);
                }
                else
                {
                    // The reused entry is the untracked copy read above; only its Id matters
                    // later, for the delete step.
                    newHandoverNodes.Add(handoverNodes.Where(x => x.Id == node.PlanNodesSubs[0].Id).FirstOrDefault());
                }
              
            }
            else
            {
                //如果是发单
                if (recOrSend == (int)RecOrSend.Send)
                {
                    // With no own route, no own-route transport node is added, but the other-route
                    // check below still runs.
                    if (route != null)
                    {
                        // Looks forward from the handover node: among nodes with a higher
                        // NodeIndex, it takes the transport node and the non-transport node with
                        // the lowest OrderNum. For example, later transport nodes with OrderNum 7
                        // and 4 give the one with 4.
                        var transNode = planNodes.Where(x => x.NodeIndex > node.NodeIndex && x.NodeType == (int)PlanNodeType.TransNode).OrderBy(x => x.OrderNum).FirstOrDefault();
                        var sendNode = planNodes.Where(x => x.NodeIndex > node.NodeIndex && x.NodeType != (int)PlanNodeType.TransNode).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (transNode != null)
                        {
                            foreach (PlanNodesSub item in transNode.PlanNodesSubs)
                            {
                                if (handoverNodes.Where(x => x.Id == item.Id).Count() == 0)
                                {
                                    HandoverNodes handoverNode = new HandoverNodes();
                                    handoverNode.Id = item.Id;
                                    handoverNode.TransType = item.TransType;
                                    handoverNode.PlanNodeSubId = item.Id;
                                    // The name joins the following non-transport node and the
                                    // handover node with "--".
                                    handoverNode.NodesName = sendNode.NodeName + "--" + node.NodeName;
                                    handoverNode.HandoverId = handover.Id;
                                    handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                    // NodeIndex is the 1-based position of the sub-entry in the
                                    // transport node's list, so three sub-entries get 1, 2 and 3.
                                    handoverNode.NodeIndex = transNode.PlanNodesSubs.IndexOf(item) + 1;
                                    handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                    newHandoverNodes.Add(handoverNode);
                                }
                                else
                                {
                                    // A node already stored for this sub-entry is kept instead of
                                    // inserted again, so repeated calls do not duplicate nodes.
                                    newHandoverNodes.Add(handoverNodes.Where(x => x.Id == item.Id).FirstOrDefault());
                                }
                            }                         
                        }
                    }

                    // For a send, the other route is used only when it starts at this handover
                    // node.
                    if (otherRoute != null && otherRoute.BeginNodeId == node.Id)
                    {

                        // When the other route has only transport nodes, every sub-entry of each
                        // of them becomes a handover node. Otherwise, in the else branch, only the
                        // lowest-OrderNum transport node is used.
                        if (OtherPlanNodes.Where(x => x.NodeType != (int)PlanNodeType.TransNode).Count() == 0)
                        {
                            foreach (PlanNodes itemNode in OtherPlanNodes.Where(x => x.NodeType == (int)PlanNodeType.TransNode))
                            {
                                foreach (PlanNodesSub item in itemNode.PlanNodesSubs)
                                {
                                    if (handoverNodes.Where(x => x.Id == item.Id).Count() == 0)
                                    {
                                        HandoverNodes handoverNode = new HandoverNodes();
                                        // The far end for the name is looked up in planNodes, not
                                        // in OtherPlanNodes, by the other route's EndNodeId.
                                        var RecNode = planNodes.Where(x => x.Id == otherRoute.EndNodeId).FirstOrDefault();
                                        handoverNode.Id = item.Id;
                                        handoverNode.TransType = item.TransType;
                                        handoverNode.PlanNodeSubId = item.Id;
                                        handoverNode.NodesName = node.NodeName + "--" + RecNode.NodeName;
                                        handoverNode.HandoverId = handover.Id;
                                        handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                        // Every sub-entry in this branch gets NodeIndex 1, unlike
                                        // the position-based numbering in the other branches.
                                        handoverNode.NodeIndex = 1;
                                        handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                        newHandoverNodes.Add(handoverNode);
                                    }
                                    else
                                    {
                                        newHandoverNodes.Add(handoverNodes.Where(x => x.Id == item.Id).FirstOrDefault());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Here both ends come from the other route's own nodes, again taking
                            // the lowest OrderNum of each kind; the name's second part is still
                            // the handover node.
                            var sendNode = OtherPlanNodes.Where(x => x.NodeType != (int)PlanNodeType.TransNode).OrderBy(x => x.OrderNum).FirstOrDefault();
                            var transNode = OtherPlanNodes.Where(x => x.NodeType == (int)PlanNodeType.TransNode).OrderBy(x => x.OrderNum).FirstOrDefault();
                            foreach (PlanNodesSub item in transNode.PlanNodesSubs)
                            {
                                if (handoverNodes.Where(x => x.Id == item.Id).Count() == 0)
                                {
                                    HandoverNodes handoverNode = new HandoverNodes();
                                    handoverNode.Id = item.Id;
                                    handoverNode.TransType = item.TransType;
                                    handoverNode.PlanNodeSubId = item.Id;
                                    handoverNode.NodesName = sendNode.NodeName + "--" + node.NodeName;
                                    handoverNode.HandoverId = handover.Id;
                                    handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                    handoverNode.NodeIndex = transNode.PlanNodesSubs.IndexOf(item) + 1;
                                    handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                    newHandoverNodes.Add(handoverNode);
                                }
                                else
                                {
                                    newHandoverNodes.Add(handoverNodes.Where(x => x.Id == item.Id).FirstOrDefault());
                                }
                               
                            }
                        }

                    }
                }
                else if(recOrSend == (int)RecOrSend.Recv)
                {
                    if(route != null)
                    {
                        // The receive case mirrors the send case backward: among nodes with a
                        // lower NodeIndex, OrderByDescending picks the highest OrderNum. For
                        // example, earlier transport nodes with OrderNum 1 and 2 give the one with
                        // 2.
                        var transNode = planNodes.Where(x => x.NodeIndex < node.NodeIndex && x.NodeType == (int)PlanNodeType.TransNode).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        var sendNode = planNodes.Where(x => x.NodeIndex < node.NodeIndex && x.NodeType != (int)PlanNodeType.TransNode).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        if (transNode != null)
                        {
                            foreach (PlanNodesSub item in transNode.PlanNodesSubs)
                            {
                                if (handoverNodes.Where(x => x.Id == item.Id).Count() == 0)
                                {
                                    HandoverNodes handoverNode = new HandoverNodes();
                                    handoverNode.Id = item.Id;
                                    handoverNode.TransType = item.TransType;
                                    handoverNode.PlanNodeSubId = item.Id;
                                    handoverNode.NodesName = sendNode.NodeName + "--" + node.NodeName;
                                    handoverNode.HandoverId = handover.Id;
                                    handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                    handoverNode.NodeIndex = transNode.PlanNodesSubs.IndexOf(item) + 1;
                                    handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                    newHandoverNodes.Add(handoverNode);
                                }
                                else
                                {
                                    newHandoverNodes.Add(handoverNodes.Where(x => x.Id == item.Id).FirstOrDefault());
                                }
                              
                            }
                        }
                    }

                    // For a receive, the other route counts only when it ends at this handover
                    // node.
                    if (otherRoute != null && otherRoute.EndNodeId == node.Id )
                    {

                        if (OtherPlanNodes.Where(x => x.NodeType != (int)PlanNodeType.TransNode).Count() == 0)
                        {
                            foreach (PlanNodes itemNode in OtherPlanNodes.Where(x => x.NodeType == (int)PlanNodeType.TransNode))
                            {
                                foreach (PlanNodesSub item in itemNode.PlanNodesSubs)
                                {
                                    if (handoverNodes.Where(x => x.Id == item.Id).Count() == 0)
                                    {
                                        HandoverNodes handoverNode = new HandoverNodes();
                                        // The sending end for the name is looked up in planNodes
                                        // by the other route's BeginNodeId.
                                        var sendNode = planNodes.Where(x => x.Id == otherRoute.BeginNodeId).FirstOrDefault();
                                        handoverNode.Id = item.Id;
                                        handoverNode.TransType = item.TransType;
                                        handoverNode.PlanNodeSubId = item.Id;
                                        handoverNode.NodesName = sendNode.NodeName + "--" + node.NodeName;
                                        handoverNode.HandoverId = handover.Id;
                                        handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                        handoverNode.NodeIndex = 1;
                                        handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                        newHandoverNodes.Add(handoverNode);
                                    }
                                    else
                                    {
                                        newHandoverNodes.Add(handoverNodes.Where(x => x.Id == item.Id).FirstOrDefault());
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Unlike the send case, the highest OrderNum of each kind is taken
                            // from the other route's nodes.
                            var sendNode = OtherPlanNodes.Where(x => x.NodeType != (int)PlanNodeType.TransNode).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                            var transNode = OtherPlanNodes.Where(x => x.NodeType == (int)PlanNodeType.TransNode).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                            foreach (var itemsub in transNode.PlanNodesSubs)
                            {
                                if (handoverNodes.Where(x => x.Id == itemsub.Id).Count() == 0)
                                {
                                    HandoverNodes handoverNode = new HandoverNodes();
                                    handoverNode.Id = itemsub.Id;
                                    handoverNode.TransType = itemsub.TransType;
                                    handoverNode.PlanNodeSubId = itemsub.Id;
                                    handoverNode.NodesName = sendNode.NodeName + "--" + node.NodeName;
                                    handoverNode.HandoverId = handover.Id;
                                    handoverNode.NodeState = (int)HandoverNodeState.UnStart;
                                    // Numbering again follows the sub-entry's position, counting
                                    // from 1.
                                    handoverNode.NodeIndex = transNode.PlanNodesSubs.IndexOf(itemsub) + 1;
                                    handoverNode = _handoverNodesRepository.Insert(handoverNode);
                                    newHandoverNodes.Add(handoverNode);
                                }
                                else
                                {
                                    newHandoverNodes.Add(handoverNodes.Where(x => x.Id == itemsub.Id).FirstOrDefault());
                                }
                            }
                        }

                    }
                }
            }
            // Reconciles the stored nodes with this run's result by deleting every existing node
            // whose Id was not added to newHandoverNodes. If nothing was added, for example when
            // recOrSend is neither Send nor Recv for a type that is not a port closure, all
            // existing nodes are removed.
            if (handoverNodes.Count > 0)
            {
                // Matching is by Id only, since the stored rows are untracked copies and the
                // reused entries in newHandoverNodes are those same copies.
                var items = handoverNodes.Where(x => !newHandoverNodes.Select(b => b.Id).ToList().Contains(x.Id)).ToList();
                foreach (HandoverNodes item in items)
                {
                    await _handoverNodesRepository.DeleteAsync(item);
                }
            }

            // The plan Id comes back whether the handover was found or newly created, and whatever
            // nodes were added or removed.
            return handover.Id;
        }
    }
}
