using System.IO;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Altevex.BackgroundProcess.Application.Configuration;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.BackgroundProcess.LocalData;
using Altevex.BackgroundProcess.Services;
using Altevex.SharedCore.Entities;

namespace Altevex.BackgroundProcess
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// The host of the background process: the container filled by ServiceCompositionRoot,
        /// the web server on a port the system picks (Startup stores it for the clients), the
        /// database and the hosted services, which start in this order before the web server.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseServiceProviderFactory(new DryIocServiceProviderFactory())
                .ConfigureContainer<IContainer>(container => new ServiceCompositionRoot(container))
                .ConfigureServices(services =>
                {
                    // Transient, so the singletons that reach the context through repositories
                    // resolve it from the root provider, each with a context of its own.
                    services.AddDbContext<DeviceConfigStorageContext>((provider, options) =>
                    {
                        var dataPath = provider.GetRequiredService<LocalDataStorageOptions>().CommonDataPath;
                        Directory.CreateDirectory(dataPath);
                        options.UseSqlite($"Data Source={Path.Combine(dataPath, "service.db")}");
                    }, ServiceLifetime.Transient, ServiceLifetime.Singleton);

                    services.AddHostedService<BackgroundApplicationService>();
                    services.AddHostedService<ProfileChangeSerializerBackgroundService>();
                    services.AddHostedService<SoftwareFunctionService>();
                })
                .ConfigureWebHostDefaults(webBuilder => webBuilder
                    .UseStartup<Startup>()
                    .UseUrls("http://127.0.0.1:0"));
    }
}
