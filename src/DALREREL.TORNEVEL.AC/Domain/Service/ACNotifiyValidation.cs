/*
 * Reports whether the record that a notification points to has a nonzero state, under the
 * INotifiyValidation contract. ValidationData uses the message code to pick the invoice, payment,
 * payment application or settlement repository. It then loads the record by id and reads that
 * record's state field.
 */
using Abp.Domain.Repositories;
using Abp.Notifications;
using System;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;

namespace DALREREL.TORNEVEL.AC.Domain.Service
{
    public class ACNotifiyValidation : INotifiyValidation
    {
        IRepository<Invoice, Guid> _invoiceRepository;
        IRepository<UserNotificationInfo, Guid> _userNRepository;
        IRepository<PaymentApply, Guid> _paymentApplyRepository;
        IRepository<Payment, Guid> _paymentRepository;
        IRepository<Settle, Guid> _settleRepository;
        public UserService userService { get; set; }

        public ACNotifiyValidation(IRepository<Invoice, Guid> invoiceRepository,
            IRepository<PaymentApply, Guid> paymentApplyRepository,
            IRepository<Payment, Guid> paymentRepository,
            IRepository<Settle, Guid> settleRepository,
            IRepository<UserNotificationInfo, Guid> userNRepository
            )
        {
            _invoiceRepository = invoiceRepository;
            _paymentApplyRepository = paymentApplyRepository;
            _paymentRepository = paymentRepository;
            _settleRepository = settleRepository;
            _userNRepository = userNRepository;
        }
        /// <summary>
        /// Returns true when the loaded state is nonzero. It returns false for a zero state or for
        /// a code outside 0501 to 0515. ABP's Get throws when no row has the id, so a deleted
        /// record raises an exception instead of returning false.
        /// </summary>
        public bool ValidationData(Guid id, string msgCode, string param = null)
        {
            int state = 0;
            switch (msgCode)
            {
                case "0501":
                case "0502":
                case "0503":
                case "0504":
                    state = _invoiceRepository.Get(id).InvoiceState;
                    break;
                // Codes 0505 to 0508 share one branch through empty case labels falling through,
                // and read Payment.PaymentState. Codes 0509 to 0511 likewise read the PaymentApply
                // state.
                case "0505":
                case "0506":

                case "0507":
                case "0508":
                    state = _paymentRepository.Get(id).PaymentState;
                    break;
                case "0509":
                case "0510":

                case "0511":
                    state = _paymentApplyRepository.Get(id).PaymentState;
                    break;
                case "0512":
                case "0513":
                case "0514":
                case "0515":
                    state = _settleRepository.Get(id).SettleState;
                    break;
                default:
                    break;
            }
            return state != 0;
        }
    }
}
