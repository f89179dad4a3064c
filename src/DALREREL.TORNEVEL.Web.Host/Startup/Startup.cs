/*
 * Sets up the web host: MVC with Newtonsoft JSON, JWT bearer authentication, SignalR, one CORS
 * policy, Swagger, and ABP with Log4Net logging, then the request pipeline. Every JWT and CORS
 * setting is read from the app configuration that the constructor loads. The "/signalr" path ties
 * the token hook in ConfigureServices to the hub mapped in Configure, so the two must stay equal.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.SignalR.Hubs;
using Abp.Castle.Logging.Log4Net;
using Abp.Runtime.Security;
using Castle.Facilities.Logging;
using Abp.Extensions;
using DALREREL.TORNEVEL.Controllers;
using DALREREL.Web.Host.Startup;
using DALREREL.TORNEVEL.Extension;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Web.Host.Startup
{
    public class Startup
    {
        /// <summary>
        /// This is only the policy's key; the allowed origins come from App:CorsOrigins.
        /// </summary>
        private const string DefaultCorsPolicyName = "localhost";
        private readonly IConfigurationRoot _appConfiguration;

        public Startup(IHostingEnvironment env)
        {
            _appConfiguration = env.GetAppConfiguration();
        }

        public void ConfigureServices(IServiceCollection services)
        {
            // ReferenceLoopHandling.Ignore makes Newtonsoft skip a back-reference in a cyclic
            // entity graph instead of throwing.
            services.AddControllersWithViews(options =>
            {
                // Index 0 gives this formatter first pick over the formatters that are registered
                // by default.
                options.OutputFormatters.Insert(0, new HttpResponseMessageOutputFormatter());
            }).AddNewtonsoftJson(options => options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore);

            //JWT 认证
            services.AddAuthentication(options =>
            {
                // Both defaults point at JWT, so [Authorize] endpoints validate bearer tokens and
                // answer a failure with a JWT 401 challenge.
                options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            }).AddJwtBearer(options =>
            {
                options.Audience = _appConfiguration["Authentication:JwtBearer:Audience"];
                // The key is the ASCII bytes of SecurityKey, so any non-ASCII character becomes
                // '?'. ClockSkew zero rejects a token at its exact expiry, without the default
                // five-minute grace.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_appConfiguration["Authentication:JwtBearer:SecurityKey"])),
                    ValidateIssuer = true,
                    ValidIssuer = _appConfiguration["Authentication:JwtBearer:Issuer"],
                    ValidateAudience = true,
                    ValidAudience = _appConfiguration["Authentication:JwtBearer:Audience"],
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.Zero
                };
                //SignalR 客户端在查询串中传递令牌（enc_auth_token 为 TokenAuthController 加密的令牌）
                options.Events = new JwtBearerEvents
                {
                    OnMessageReceived = context =>
                    {
                        // On other paths context.Token stays null, so the handler reads the
                        // Authorization header as usual.
                        if (context.HttpContext.Request.Path.StartsWithSegments("/signalr"))
                        {
                            var encrypted = context.Request.Query["enc_auth_token"].FirstOrDefault();
                            // enc_auth_token wins when both query values are present; when neither
                            // is, Token is null and the header lookup applies.
                            context.Token = encrypted != null
                                ? SimpleStringCipher.Instance.Decrypt(encrypted, "<ENCRYPTION_PASS_PHRASE>")
                                : context.Request.Query["access_token"].FirstOrDefault();
                        }
                        return Task.CompletedTask;
                    }
                };
            });

            // Hub messages use the same Newtonsoft serializer as MVC.
            services.AddSignalR().AddNewtonsoftJsonProtocol();

            services.AddCors(options => options.AddPolicy(DefaultCorsPolicyName, builder => builder
                .WithOrigins(_appConfiguration["App:CorsOrigins"].Split(",", StringSplitOptions.RemoveEmptyEntries).Select(o => o.RemovePostFix("/")).ToArray())
                .AllowAnyHeader().AllowAnyMethod().AllowCredentials()));

            services.AddSwaggerGen(options =>
            {
                options.SwaggerDoc("v1", new OpenApiInfo { Title = "TORNEVEL API", Version = "v1" });
                // Every API description goes into the single "v1" document, whatever its group
                // name.
                options.DocInclusionPredicate((docName, description) => true);
                // Full type names as schema ids keep same-named DTOs from different namespaces
                // apart.
                options.CustomSchemaIds(type => type.FullName);
            });
            services.AddSwaggerByAssembly();

            // ABP's Castle Windsor container gets the Log4Net facility, which reads
            // log4net.config.
            services.AddAbpWithoutCreatingServiceProvider<TORNEVELWebHostModule>(options => options.IocManager.IocContainer.AddFacility<LoggingFacility>(
                f => f.UseAbpLog4Net().WithConfig("log4net.config")));
        }

        public void Configure(IApplicationBuilder app)
        {
            // Request localization is switched off, so ABP does not pick a culture per request.
            app.UseAbp(options => { options.UseAbpRequestLocalization = false; });
            // CORS runs before authentication, so preflight requests, which carry no token, still
            // get CORS headers.
            app.UseCors(DefaultCorsPolicyName);
            app.UseStaticFiles();
            app.UseRouting();
            // Authentication and authorization sit between UseRouting and UseEndpoints so that
            // authorization sees the matched endpoint's metadata.
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                // This path must match the "/signalr" check in OnMessageReceived, or hub clients
                // lose their query-string token.
                endpoints.MapHub<AbpCommonHub>("/signalr");
                endpoints.MapControllers();
            });
            // Swagger comes after UseEndpoints, so its paths are served only because no endpoint
            // matches them.
            app.UseSwagger();
            app.UseSwaggerUI(options => options.SwaggerEndpoint("/swagger/v1/swagger.json", "TORNEVEL API V1"));
        }
    }
}
