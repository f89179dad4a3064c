// Stand-in for the SMTP host (cannot be had): an ABP IEmailSender that records each mail instead of sending it.
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using Abp.Net.Mail;

namespace Abp.Net.Mail
{
    public class EmailSenderStandIn : EmailSenderBase
    {
        /// <summary>Every mail "sent", in order.</summary>
        public List<MailMessage> Sent { get; } = new List<MailMessage>();

        public EmailSenderStandIn(IEmailSenderConfiguration configuration) : base(configuration) { }

        protected override void SendEmail(MailMessage mail)
        {
            lock (Sent) Sent.Add(mail);
        }

        /// <summary>As ABP's, but a missing "Abp.Net.Mail.DefaultFromAddress" setting does not stop the recording.</summary>
        protected override void NormalizeMail(MailMessage mail)
        {
            if (mail.From == null)
            {
                try { base.NormalizeMail(mail); return; }
                catch (AbpException) { mail.From = new MailAddress("noreply@localhost"); }
            }
            base.NormalizeMail(mail);
        }

        protected override Task SendEmailAsync(MailMessage mail)
        {
            SendEmail(mail);
            return Task.CompletedTask;
        }
    }
}
