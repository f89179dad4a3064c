/*
 * Registers Swagger generation using the XML documentation files beside this assembly, with one
 * AddSwaggerGen call per matching file.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using System.IO;

namespace DALREREL.TORNEVEL.Extension
{
     /// <summary>
    /// swagger文档
    /// </summary>
    public static class SwaggerConfigExtension
    {
        public static void AddSwaggerByAssembly(this IServiceCollection services)
        {
            var basePath = Path.GetDirectoryName(typeof(SwaggerConfigExtension).Assembly.Location);
            // Only file names starting with DALREREL.TORNEVEL are kept, so if none match,
            // AddSwaggerGen is never called.
            var xmlFilesName = Directory.GetFiles(basePath, "*.xml").Select(x => Path.GetFileName(x))
                   .Where(x => x.StartsWith("DALREREL.TORNEVEL"));
            foreach (var fileName in xmlFilesName)
            {
                services.AddSwaggerGen(options =>
                {
                    // The full path is built inside the delegate, so it is combined only when
                    // options are configured, and each closure uses its own loop fileName.
                    var xmlFile = Path.Combine(basePath, fileName);
                    options.IncludeXmlComments(xmlFile);

                });
            }
        }
    }

}
