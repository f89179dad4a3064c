using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Application.Services;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.AC
{
    public class ACTests : TORNEVELTestBase
    {
        private static readonly Guid OtherOrg = new Guid("8A0D3C6E-1F2B-4C5D-9E7F-0000000000AC");

        /// <summary>
        /// 合同：本机构为供方；confirmed 为需方要求审核的模块（"AC" 时单据需对方审批）
        /// </summary>
        private Guid NewContract(string confirmed, decimal acPrice = 100, decimal spotPrice = 90, float count = 100)
        {
            var id = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                var productId = Resolve<IRepository<PubProduct, Guid>>().GetAll().Select(x => (Guid?)x.Id).FirstOrDefault();
                Resolve<IRepository<ContractMain, Guid>>().Insert(new ContractMain
                {
                    Id = id, ConNo = "HT" + id.ToString("N").Substring(0, 6), ConName = "焦炭合同", ConState = 2,
                    SuppDeptId = Session.OrgId, SuppDeptName = "平台", DemanderDeptId = OtherOrg, DemanderDeptName = "需方",
                    SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(), DemanderConfirmed = confirmed,
                    AcceptanceAmt = acPrice * (decimal)count, SpotAmt = spotPrice * (decimal)count,
                    SigningDate = DateTime.Today.AddDays(-10), EffectiveDate = DateTime.Today.AddDays(-10), ExpiryDate = DateTime.Today.AddDays(20),
                    ContractSubs = new List<ContractSub> { new ContractSub { Id = Guid.NewGuid(), ProductId = Guid.NewGuid(), AcceptancePrice = acPrice, SpotPrice = spotPrice, Count = count, TaxRate = 13 } }
                });
            });
            return id;
        }

        private ContractMain GetContract(Guid id) => Uow(() => Resolve<IRepository<ContractMain, Guid>>().Get(id));

        private T Uow<T>(Func<T> func)
        {
            T result = default;
            WithUnitOfWork(() => { result = func(); });
            return result;
        }

        private async Task<T> UowAsync<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => { result = await func(); });
            return result;
        }

        private InvoiceDto NewInvoice(Guid contractId, string state, params decimal[] moneys) => new InvoiceDto
        {
            ContractId = contractId, ContractNo = "HT", InvoiceNo = "No.1", InvoiceDate = DateTime.Today, InvoiceState = state, Flag = "1",
            SuppDeptId = Session.OrgId, DemanderDeptId = OtherOrg, SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(),
            InvoiceSubs = moneys.Select(m => new InvoiceSubDto { ProductId = Guid.NewGuid(), ProductName = "焦炭", Quantity = 1, PaymentMode = "2", Price = m, Money = m, InvoiceMoney = m }).ToList(),
            PaymentInvoices = new List<PaymentInvoiceDto>()
        };

        [Fact]
        public async Task Invoice_is_created_updated_seen_listed_audited_and_deleted()
        {
            var contractId = NewContract("AC");
            var service = Resolve<IInvoiceAppService>();
            var created = Uow(() => service.Create(NewInvoice(contractId, "1", 100, 50)));
            Assert.Equal(150, created.InvoiceMoney);
            Assert.False(string.IsNullOrEmpty(created.InvoiceCode));

            var dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), "Y"));
            Assert.Equal(2, dto.InvoiceSubs.Count);
            dto.InvoiceSubs.RemoveAt(1);
            WithUnitOfWork(() => service.Update(dto));
            dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), null));
            Assert.Equal(100, dto.InvoiceMoney);
            Assert.Single(dto.InvoiceSubs);

            Assert.Equal(1, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, ContractId = contractId, MaxResultCount = 10 })).TotalCount);
            Assert.Equal(0, Uow(() => service.GetAll(new ACQueryDto { Flag = 2, ContractId = contractId, MaxResultCount = 10 })).TotalCount);

            await WithUnitOfWorkAsync(() => service.AuditInvoice(new InvoiceDto { Id = created.Id, InvoiceState = "3", CheckOpinion = "金额不符" }));
            Assert.Equal("金额不符", Uow(() => service.GetOpinionAll(created.Id, "AC_Invoice")).Items.Single().CheckOpinion);
            Assert.Empty(Uow(() => service.GetInvoiceList(null, contractId)).Items);
            await WithUnitOfWorkAsync(() => service.AuditInvoice(new InvoiceDto { Id = created.Id, InvoiceState = "2", CheckOpinion = "同意" }));
            Assert.Single(Uow(() => service.GetInvoiceList(null, contractId)).Items);

            WithUnitOfWork(() => service.Delete(new EntityDto<Guid>(created.Id)));
            Assert.Equal(0, Uow(() => service.GetAll(new ACQueryDto { ContractId = contractId, MaxResultCount = 10 })).TotalCount);
        }
    }
}
