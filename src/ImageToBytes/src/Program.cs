/*
 * Hosts ImageToByteService as a Windows service through Topshelf, taking its name, display name
 * and description from the app configuration file.
 */
using System.Configuration;
using ImageToBytes.Services;
using Topshelf;

namespace ImageToBytes;

public class Program
{
    public static void Main(string[] args)
    {
        var serviceName = ConfigurationManager.AppSettings["ServiceName"]!;
        var serviceDisplayName = ConfigurationManager.AppSettings["ServiceDisplayName"];
        var serviceDescription = ConfigurationManager.AppSettings["ServiceDescription"];


        HostFactory.Run(config =>
        {
            config.Service<ImageToByteService>(service =>
            {
                // Topshelf builds the service object, then calls Start when the service starts and
                // Stop when it stops, which blocks until the polling loop exits.
                service.ConstructUsing(name => new ImageToByteService());
                service.WhenStarted(serviceConfig => serviceConfig.Start());
                service.WhenStopped(serviceConfig => serviceConfig.Stop());
            });
            config.RunAsLocalSystem();
            config.SetServiceName(serviceName);
            config.SetDisplayName(serviceDisplayName);
            config.SetDescription(serviceDescription);
        });
    }
}
