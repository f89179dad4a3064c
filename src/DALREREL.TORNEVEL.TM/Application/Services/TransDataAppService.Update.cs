/*
 * Edits, deletes and re-areas the weighing records of a plan's transport data, and keeps the
 * figures derived from them in step. Update puts the weight change into the node's send or receive
 * total and, for destination records, into the plan's real amount. It then maps the input onto the
 * entity and calls CreateOrUpdateStoreData to adjust the stock flow lines and on-hand stock rows.
 * Handover copies and bill/attachment links follow after that. Every change joins the current unit
 * of work and is written by one SaveChangesAsync at the end of each public method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
	public partial class TransDataAppService : ApplicationService
	{
		/// <summary>
		/// The old weights must still be on the entity while the deltas are worked out, so the
		/// input is mapped onto it only after the node and plan totals are adjusted.
		/// </summary>
		public async Task<PlanNodesTransDataDto> Update(PlanNodesTransDataDto input)
		{
			var entity = _repository.Get(input.Id); //原来的
			PlanNodesSub nodeSubEntity =null;

			// DataState 0 is the send side and 1 the receive side. Example: RealSendAmount 100
			// with stored SendSuttle 30 and new SendSuttle 35 gives 100 - 30 + 35 = 105.
			if (entity.DataState==0)//更新发货信息
			{
				 nodeSubEntity = _nodeSubRepository.Get(input.SendNodeId);
				 nodeSubEntity.RealSendAmount = nodeSubEntity.RealSendAmount-entity.SendSuttle+input.SendSuttle;
			}
			else if(entity.DataState==1)
			{
				 nodeSubEntity = _nodeSubRepository.Get(input.RecNodeId.Value);
				 nodeSubEntity.RealRecAmount = nodeSubEntity.RealRecAmount-entity.RecSuttle+input.RecSuttle;
			}


			decimal? planRelaAmount = null;
			// The plan is read without change tracking, so its edits below persist only through
			// the explicit _planRepository.Update call.
			var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanId).FirstOrDefault();
			if (input.IsDestination)
			{
				// Port-closure handover types count the send weight toward the plan's real amount,
				// other types count the receive weight. Each case applies only for the matching
				// DataState.
				if (entity.DataState == 0 && DeliveryTypeManage.IsPortClosure(plan.HandoverType))
					plan.RealAmount = plan.RealAmount - entity.SendSuttle + input.SendSuttle;
				if (entity.DataState == 1 && !DeliveryTypeManage.IsPortClosure(plan.HandoverType))
					plan.RealAmount = plan.RealAmount - entity.RecSuttle + input.RecSuttle;
				// Holds the adjusted plan amount for the handover record. It stays null when
				// IsDestination is false.
				planRelaAmount = plan.RealAmount;
				_planRepository.Update(plan);
			}


			entity = ObjectMapper.Map<PlanNodesTransDataDto, PlanNodesTransData>(input, entity);
			// Passes recOrSend 1 for received records and 2 otherwise, with opt 2 so that the
			// existing stock flow line is updated rather than duplicated.
			CreateOrUpdateStoreData(entity.DataState == 1 ? 1 : 2, entity, nodeSubEntity, plan, 2,"");

			// Profit is recomputed only when both weights are positive, so a record missing one
			// weight keeps its previous profit.
			if (entity.RecSuttle > 0 && entity.SendSuttle > 0)
				entity.Profit = entity.RecSuttle - entity.SendSuttle;

			HandoverNodesTransData handoverTransdata = null;
			if (input.IsHandover)
			{
				// The handover copy always stores its figures in the Send fields. For port closure
				// these come from the send weighing, otherwise from the receive weighing.
				var RecOrSend = DeliveryTypeManage.IsPortClosure(plan.HandoverType) ? 2 : 1;
				var handover = _handoverRepoistory.Get(plan.Id);
				handover.PlanSendAmount = planRelaAmount;
				// The handover transport record is matched by the same Id as this transport
				// record.
				handoverTransdata = _handoverNodesTransDataRepoistory.GetAll().Where(x => x.Id == entity.Id).FirstOrDefault();
				if (RecOrSend == 2)
				{
					handoverTransdata.SendGross = entity.SendGross;
					handoverTransdata.SendSuttle = entity.SendSuttle;
					handoverTransdata.SendTare = entity.SendTare;
					handoverTransdata.SendTime = entity.SendTime.Value;
					handoverTransdata.SendUserName = entity.SendUserName;
					handoverTransdata.SendUserId = entity.SendUserId;
					handoverTransdata.WHAreaId = entity.WHAreaId;
					handoverTransdata.WHAreaName = entity.WHAreaName;
				}
				else
				{
					handoverTransdata.SendGross = entity.RecGross;
					handoverTransdata.SendSuttle = entity.RecSuttle;
					handoverTransdata.SendTare = entity.RecTare;
					handoverTransdata.SendTime = entity.RecTime.Value;
					handoverTransdata.SendUserName = entity.ReceiveUserName;
					handoverTransdata.SendUserId = entity.ReceiveUserId;
					handoverTransdata.WHAreaId = entity.RecWHAreaId;
					handoverTransdata.WHAreaName = entity.RecWHAreaName;
				}

				handoverTransdata.VVCode = entity.VVCode;
				handoverTransdata.VVInfoId = entity.VVInfoId;
				handoverTransdata.VVModel = entity.VVModel;
				handoverTransdata.VVType = entity.VVType;

				handoverTransdata.UnitId = entity.UnitId;
				handoverTransdata.UnitName = entity.UnitName;
				handoverTransdata.Driver = entity.Driver;
				handoverTransdata.DriverTel = entity.DriverTel;
			}

			//附件
			if (input.Attachments != null && input.Attachments.Count > 0)
			{

				// Syncs bills with the submitted attachments. Example: stored bills for A and B
				// with input A and C deletes B's bill and inserts one for C.
				var list = ObjectMapper.Map<List<Attachments>>(input.Attachments);
				_attachmentManage.BatchUpdate(list, "TM_PlanNodesTransData", entity.Id.ToString());
				var listBill=_billRepository.GetAll().Where(x => x.TransDataId == input.Id).ToList();
				var billIds = listBill.Select(x=>x.AttrId).ToList();
				var listIds = list.Select(x => x.Id).ToList();
				// Each bill dropped from the list also has its handover bill removed, which is
				// looked up by the bill's own Id.
				foreach (var id in billIds)
				{
					 if (!listIds.Contains(id)){
						var bill = listBill.Find(x=>x.AttrId ==id);
						await _billRepository.DeleteAsync(bill);
						if (input.IsHandover)
						{
							await _handBillRepoistory.DeleteAsync(bill.Id);
						}
					 }
				}

				foreach (var item in list)
				{
					if (!billIds.Contains(item.Id))
					{
						PlanNodesTransBill billEntity = new PlanNodesTransBill();
						billEntity.PlanId = entity.PlanId;
						// The bill is tied to the send node with BillType 2 for send records, or
						// to the receive node with BillType 1 otherwise.
						billEntity.NodeSubId = entity.DataState == 0 ? entity.SendNodeId : entity.RecNodeId.Value;
						billEntity.TransDataId = entity.Id;
						billEntity.BillType = entity.DataState == 0 ? 2 : 1;
						billEntity.AttrId = item.Id;
						billEntity.BillUrl = item.Url;
						billEntity = await _billRepository.InsertAsync(billEntity);

						if (input.IsHandover)
						{
							HandoverNodesTransBill handoverNodesTransBill = new HandoverNodesTransBill();
							// The handover bill reuses the new bill's Id, which is what the delete
							// loop above relies on when it removes it by that Id.
							handoverNodesTransBill.Id = billEntity.Id;
							handoverNodesTransBill.AttrId = billEntity.AttrId;
							handoverNodesTransBill.BillType = billEntity.BillType;
							handoverNodesTransBill.BillUrl = billEntity.BillUrl;
							handoverNodesTransBill.Remark = billEntity.Remark;

							handoverNodesTransBill.TransDataId = handoverTransdata.Id;
							handoverNodesTransBill.HandoverId = handoverTransdata.HandoverId;
							handoverNodesTransBill.HandoverNodesId = handoverTransdata.HandoverNodesId;
							await _handBillRepoistory.InsertAsync(handoverNodesTransBill);
						}
					}
				}
			}
			else
			{
				// An empty or null attachment list removes every attachment and bill of this
				// record.
				_attachmentManage.BatchDelete("TM_PlanNodesTransData", entity.Id.ToString());
				await _billRepository.DeleteAsync(x => x.TransDataId == entity.Id);
				if (input.IsHandover)
				{
					await _handBillRepoistory.DeleteAsync(x => x.TransDataId == entity.Id);
				}
			}

			await CurrentUnitOfWork.SaveChangesAsync();
			return ObjectMapper.Map<PlanNodesTransDataDto>(entity);
		}

		/// <summary>
		/// 更新或创建库存数据
		/// </summary>
		/// <param name="recOrSend">1收货2发货</param>
		/// <param name="opt">1add,2update</param>
		private void CreateOrUpdateStoreData(int recOrSend, PlanNodesTransData transData, PlanNodesSub planNodesSub, Plan plan,int opt, string sectionName)
		{
			// Records without a warehouse change no stock.
			if (planNodesSub.WHId != null)
			{
				// Flag is +1 for receipts and -1 for dispatches. Every amount below is multiplied
				// by it, so one formula serves both directions.
				var Flag = recOrSend == 1 ? 1 : -1;
				// There is one stock flow header per plan, warehouse and direction, and it is
				// created on first use.
				var entity = _stockFlowRepoistory.GetAll().AsNoTracking().Where(x => x.SourceId == plan.Id
						&& x.WHId == planNodesSub.WHId.Value && x.Flag == Flag).FirstOrDefault();

				if (entity == null)//添加
				{
					entity = new StockFlow();
					entity.Flag = recOrSend == 1 ? 1 : -1;
					entity.WHId = planNodesSub.WHId.Value;
					entity.WHName = planNodesSub.SubName;
					entity.SourceId = plan.Id;
					entity.ContractId = plan.ContractId;
					entity.OrgId = plan.CreateOrgId.Value;
					entity.SourceType = 1;
					entity.SourceNo = plan.PlanCode;
					entity.InOutTime = recOrSend == 2 ? transData.SendTime.Value : transData.RecTime.Value;
					entity.Remark = sectionName;
					entity = _stockFlowRepoistory.Insert(entity);
				}

				var product = _pubProductRepoistory.Get(plan.ProductId);

				StockFlowSub stockFlowSub = null;
				var isUpdateWHAreaName = false;
				string WHAreaName = null;
				decimal subAmount = 0;

				// opt 1 always inserts a new flow line. opt 2 edits the line for this transport
				// record and direction, keeping its old area name and amount for the corrections
				// below.
				if (opt == 1) //监管变化
				{
					stockFlowSub = new StockFlowSub();
					//收料单信息
					stockFlowSub.StockFlowId = entity.Id;
					stockFlowSub.Amount = recOrSend == 1 ? transData.RecSuttle : transData.SendSuttle;
					stockFlowSub.SourceDataId = transData.Id;
					stockFlowSub.Unit = plan.Unit;
					stockFlowSub.Flag = recOrSend == 1 ? 1 : -1;
					stockFlowSub.WHAreaId = recOrSend == 1 ? transData.RecWHAreaId : transData.WHAreaId;
					stockFlowSub.WHAreaName = recOrSend == 1 ? transData.RecWHAreaName : transData.WHAreaName;
					// Empty area names become null so that the area-name filters on stock rows
					// match consistently.
					stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;

					//产品
					stockFlowSub.ProductId = product.Id;
					stockFlowSub.VVCode = transData.VVCode;
					stockFlowSub.ProductName = product.ProductName;
					stockFlowSub.ProductModel = product.ProductModel;
					stockFlowSub = _stockFlowSubRepoistory.Insert(stockFlowSub);
				}
				else if (opt == 2) //更改二次磅单物资数量及库区
				{
					stockFlowSub = _stockFlowSubRepoistory.GetAll().Where(x => x.SourceDataId == transData.Id && x.Flag ==(recOrSend == 1 ? 1 : -1)  ).FirstOrDefault();

					if (stockFlowSub != null) //找到流水记录
					{
						WHAreaName = stockFlowSub.WHAreaName;
						subAmount = stockFlowSub.Amount;

						stockFlowSub.Amount = recOrSend == 1 ? transData.RecSuttle : transData.SendSuttle;
						stockFlowSub.WHAreaId = recOrSend == 1 ? transData.RecWHAreaId : transData.WHAreaId;
						stockFlowSub.WHAreaName = recOrSend == 1 ? transData.RecWHAreaName : transData.WHAreaName;
						stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;

						stockFlowSub.ProductId = product.Id;
						stockFlowSub.ProductName = product.ProductName;
						stockFlowSub.ProductModel = product.ProductModel;
						stockFlowSub.Unit = plan.Unit;
						stockFlowSub.VVCode = transData.VVCode;
						stockFlowSub = _stockFlowSubRepoistory.Update(stockFlowSub);

						// A changed area means the amount has to move between two stock rows
						// instead of being adjusted in place.
						if (WHAreaName != stockFlowSub.WHAreaName)
						{
							isUpdateWHAreaName = true;
						}
					}
					else
					{
						// When no line exists yet, subAmount stays 0, so the in-place formula
						// below adds the full new amount.
						stockFlowSub = new StockFlowSub();
						//收料单信息
						stockFlowSub.StockFlowId = entity.Id;
						stockFlowSub.Amount = recOrSend == 1 ? transData.RecSuttle : transData.SendSuttle;
						stockFlowSub.SourceDataId = transData.Id;
						stockFlowSub.Unit = plan.Unit;
						stockFlowSub.Flag = Flag;
						stockFlowSub.WHAreaId = recOrSend == 1 ? transData.RecWHAreaId : transData.WHAreaId;
						stockFlowSub.WHAreaName = recOrSend == 1 ? transData.RecWHAreaName : transData.WHAreaName;
						stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;

						//产品
						stockFlowSub.ProductId = product.Id;
						stockFlowSub.VVCode = transData.VVCode;
						stockFlowSub.ProductName = product.ProductName;
						stockFlowSub.ProductModel = product.ProductModel;
						stockFlowSub = _stockFlowSubRepoistory.Insert(stockFlowSub);
					}
				}


				// On-hand stock is keyed by org, warehouse, product and area name.
				var stockExisting = _stockExistingRepoistory.GetAll().Where(x => x.OrgId == plan.CreateOrgId
						&& x.WHId == planNodesSub.WHId && x.ProductId == plan.ProductId && x.WHAreaName == stockFlowSub.WHAreaName).FirstOrDefault();
				if (stockExisting == null)
				{
					var stockInit = _stockInitRepoistory.GetAll().Where(x => x.OrgId == plan.CreateOrgId
						&& x.WHId == planNodesSub.WHId && x.ProductId == plan.ProductId && x.WHAreaName == stockFlowSub.WHAreaName).FirstOrDefault();

					stockExisting = new StockExisting();
					stockExisting.WHId = planNodesSub.WHId.Value;
					stockExisting.WHName = planNodesSub.SubName;

					stockExisting.OrgId = plan.CreateOrgId.Value;
					stockExisting.WHAreaId = stockFlowSub.WHAreaId;
					stockExisting.WHAreaName = stockFlowSub.WHAreaName;

					stockExisting.ProductId = stockFlowSub.ProductId;
					stockExisting.ProductName = stockFlowSub.ProductName;
					stockExisting.ProductModel = stockFlowSub.ProductModel;
					stockExisting.Unit = stockFlowSub.Unit;
					// A new stock row starts from the matching initial stock if there is one.
					// Example: initial 50 plus a receipt of 20 gives 70, while a dispatch of 20
					// gives 30.
					stockExisting.Amount = stockInit == null ? stockFlowSub.Amount * entity.Flag : stockInit.Amount + (stockFlowSub.Amount * entity.Flag);

					_stockExistingRepoistory.Insert(stockExisting);
				}
				else
				{
					if (opt == 1) //监管变化
					{
						stockExisting.Amount = stockExisting.Amount + (stockFlowSub.Amount * entity.Flag);
					}
					else if (opt == 2) //更改二次磅单物资数量及库区
					{
						if (isUpdateWHAreaName)
						{
							stockExisting.Amount += stockFlowSub.Amount * entity.Flag;
						}
						else
						{
							// Replaces the old signed amount with the new one. Example: receipt,
							// stock 100, old 20, new 25 gives 105. For a dispatch with the same
							// numbers it gives 95.
							stockExisting.Amount = stockExisting.Amount - entity.Flag * subAmount + stockFlowSub.Amount * entity.Flag;
						}
					}

					_stockExistingRepoistory.Update(stockExisting);
				}


				// After an area change the new area already holds the full new amount, so the old
				// area's row gives back the previous signed amount.
				if (isUpdateWHAreaName)
				{
					var stockExisting2 = _stockExistingRepoistory.GetAll().Where(x => x.OrgId == plan.CreateOrgId
					&& x.WHId == planNodesSub.WHId && x.ProductId == plan.ProductId && x.WHAreaName == WHAreaName).FirstOrDefault();
					if (stockExisting2 != null)
					{
						stockExisting2.Amount -= subAmount * entity.Flag;

						_stockExistingRepoistory.Update(stockExisting2);
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 and deletes nothing when the record is received or confirmed, and 1 once it is
		/// deleted.
		/// </summary>
		public async Task<int> Delete(EntityDto<Guid> input)
		{
			var entity = _repository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefault();
			if (entity.DataState == 1 || entity.ConfirmState == 1)
			{
				return 0;
			}

			await _repository.DeleteAsync(input.Id);

			return 1;
		}

		/// <summary>
		/// Sets the receive-side area when RecOrSend is 1 and the send-side area otherwise. The
		/// tracked entities are saved once after the loop.
		/// </summary>
		[HttpPost]
		public async Task AllotWHArea(Allot input)
		{
			if (input.IdList.Count > 0)
			{
				PlanNodesTransData entity = null;

				foreach (var id in input.IdList)
				{
					entity = _repository.Get(id);
					if (input.RecOrSend == 1)
					{
						entity.RecWHAreaId = input.WHAreaId;
						entity.RecWHAreaName = input.WHAreaName;
					}
					else
					{
						entity.WHAreaId = input.WHAreaId;
						entity.WHAreaName = input.WHAreaName;
					}
				}
				await CurrentUnitOfWork.SaveChangesAsync();
			}
		}

		/// <summary>
		/// 上传火车票, 添加附件关联表
		/// </summary>
		/// <param name="input"></param>
		[HttpPost]
		public async Task UploadTrainBill(TrainBill input)
		{
			// Every id must parse as a Guid, otherwise Guid.Parse throws. Existing bills of this
			// BillType are removed for each record before the new ones are added.
			var list = ObjectMapper.Map<List<Attachments>>(input.Attachments);
			foreach (var id in input.TransDataIds)
			{
				await _billRepository.DeleteAsync(x => x.TransDataId == Guid.Parse(id) && x.BillType == input.BillType);
			}

			// Attachments are stored under the node sub id, not under a single transport record.
			list = _attachmentManage.BatchInsert(list, "TM_PlanNodesTransData", input.NodeSubId.ToString());
			foreach (var item in list)
			{
				// One bill is created per attachment per record. Example: two attachments and
				// three records give six bills.
				foreach (var transId in input.TransDataIds)
				{
					PlanNodesTransBill billEntity = new PlanNodesTransBill();
					billEntity.PlanId = input.PlanId;
					billEntity.NodeSubId = input.NodeSubId;
					billEntity.TransDataId = Guid.Parse(transId);
					billEntity.BillType = input.BillType;
					billEntity.BillUrl = item.Url;
					billEntity.AttrId = item.Id;
					await _billRepository.InsertAsync(billEntity);
				}
			}
			await CurrentUnitOfWork.SaveChangesAsync();
		}
	}
}
