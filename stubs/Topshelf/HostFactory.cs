// Stand-in for Topshelf, which NuGet here does not serve: only the members Program.cs calls.
// Like Topshelf's console mode, it builds the service, starts it, waits for Ctrl+C or SIGTERM and stops it.
using System.Runtime.InteropServices;

namespace Topshelf;

public static class HostFactory
{
    /// <summary>
    /// Returns void here, while Topshelf's Run returns a TopshelfExitCode.
    /// </summary>
    public static void Run(Action<HostConfigurator> configure)
    {
        var config = new HostConfigurator();
        configure(config);
        Console.WriteLine($"{config.DisplayName} ({config.ServiceName}): {config.Description}");
        config.RunService?.Invoke(config.ServiceName);
    }
}

public class HostConfigurator
{
    internal string ServiceName = "";
    internal string? DisplayName;
    internal string? Description;
    internal Action<string>? RunService;

    public void Service<T>(Action<ServiceConfigurator<T>> configure)
    {
        var service = new ServiceConfigurator<T>();
        configure(service);
        RunService = service.Run;
    }

    /// <summary>
    /// Does nothing in this stub. Topshelf records that an installed Windows service runs under the
    /// LocalSystem account.
    /// </summary>
    public void RunAsLocalSystem() { }
    public void SetServiceName(string name) => ServiceName = name;
    public void SetDisplayName(string? name) => DisplayName = name;
    public void SetDescription(string? description) => Description = description;
}

public class ServiceConfigurator<T>
{
    private Func<string, T>? construct;
    private Action<T>? started;
    private Action<T>? stopped;

    public void ConstructUsing(Func<string, T> factory) => construct = factory;
    public void WhenStarted(Action<T> start) => started = start;
    public void WhenStopped(Action<T> stop) => stopped = stop;

    internal void Run(string name)
    {
        var service = construct!(name);
        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); });
        started?.Invoke(service);
        Console.WriteLine($"The {name} service is now running, press Control+C to exit.");
        stop.Wait();
        Console.WriteLine($"The {name} service is stopping.");
        stopped?.Invoke(service);
    }
}
