// Stand-in for Abp.EntityFrameworkCore (not served): the module that wires the EF unit of work, repositories, notification store and host stand-ins.
using System;
using System.Linq;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Configuration;
using Abp.EntityFrameworkCore.Repositories;
using Abp.EntityFrameworkCore.Uow;
using Abp.Modules;
using Abp.Net.Mail;
using Abp.Notifications;
using Abp.Reflection.Extensions;
using Castle.MicroKernel.Registration;
using DALREREL.TORNEVEL.Core.Message;

namespace Abp.EntityFrameworkCore
{
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<IAbpEfCoreConfiguration, AbpEfCoreConfiguration>();
            Configuration.ReplaceService<IUnitOfWork, EfCoreUnitOfWork>(DependencyLifeStyle.Transient);
            // Abp.EntityFrameworkCore's own module replaces neither the notification store nor the
            // email sender. Here both are swapped, for EfNotificationStore and EmailSenderStandIn.
            Configuration.ReplaceService<INotificationStore, EfNotificationStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<IEmailSender, EmailSenderStandIn>(DependencyLifeStyle.Singleton);
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(AbpEntityFrameworkCoreModule).GetAssembly());
            if (!IocManager.IsRegistered<ISMSService>()) // SmsServiceStandIn's name does not match ISMSService by convention
                IocManager.IocContainer.Register(Component.For<ISMSService>().UsingFactoryMethod(k => k.Resolve<SmsServiceStandIn>())
                    .Named("ISMSService.SmsServiceStandIn").LifestyleTransient());
            RegisterRepositories();
        }

        /// <summary>
        /// IRepository&lt;TEntity,TKey&gt; (and IRepository&lt;TEntity&gt; for int keys) for every entity type in the model of every
        /// DbContext registered through AddDbContext; the first registration of an entity wins.
        /// </summary>
        private void RegisterRepositories()
        {
            var efConfiguration = (AbpEfCoreConfiguration)IocManager.Resolve<IAbpEfCoreConfiguration>();
            foreach (var dbContextType in efConfiguration.Actions.Keys)
            {
                Type[] entityTypes;
                // The entity types come from the model of a throwaway context on an in-memory
                // SQLite connection. Abp.EntityFrameworkCore instead finds them from the DbSet
                // properties of contexts added with AddAbpDbContext.
                using (var context = AbpEfCoreConfiguration.CreateDbContext(efConfiguration, dbContextType, "Data Source=:memory:", null))
                    entityTypes = context.Model.GetEntityTypes().Where(e => !e.HasSharedClrType && !e.IsOwned()).Select(e => e.ClrType).Distinct().ToArray();

                foreach (var entityType in entityTypes)
                {
                    var entityInterface = entityType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>));
                    if (entityInterface == null) continue;
                    var keyType = entityInterface.GetGenericArguments()[0];

                    var repositoryInterface = typeof(IRepository<,>).MakeGenericType(entityType, keyType);
                    if (!IocManager.IsRegistered(repositoryInterface))
                    {
                        var implementation = keyType == typeof(int)
                            ? typeof(EfCoreRepositoryBase<,>).MakeGenericType(dbContextType, entityType)
                            : typeof(EfCoreRepositoryBase<,,>).MakeGenericType(dbContextType, entityType, keyType);
                        var services = keyType == typeof(int)
                            ? new[] { repositoryInterface, typeof(IRepository<>).MakeGenericType(entityType) }
                            : new[] { repositoryInterface };
                        if (services.Length == 2 && IocManager.IsRegistered(services[1])) services = new[] { repositoryInterface };
                        IocManager.IocContainer.Register(Component.For(services).ImplementedBy(implementation)
                            .Named(implementation.FullName + "#" + entityType.FullName).LifestyleTransient());
                    }
                }
            }
        }
    }
}
