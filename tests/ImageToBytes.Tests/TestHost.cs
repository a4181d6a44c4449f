using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using Dapper;
using DB_Services;
using ImageToBytes.Services;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TelegramBotService.ViewModels;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageToBytes.Tests;

// What the tests share: the program's database and settings, and a listener standing at SendApiUrlImage.
public static class TestHost
{
    public static readonly string Url = "http://127.0.0.1:5081/";
    /// <summary>
    /// A concurrent queue is used because the listener loop fills it on another thread.
    /// </summary>
    public static readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

    /// <summary>
    /// The static constructor runs once per test run, so the listener starts once and is never
    /// stopped.
    /// </summary>
    static TestHost()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // The whole multipart body is kept as text, so tests find file names and
                    // captions by substring.
                    Received.Enqueue(reader.ReadToEnd());
                }
                context.Response.Close();
            }
        });
    }

    // Writes the program's settings.json with SleepMinutes "1" (a sleep of minutes, which Stop must cut short) and the sender pointed at the listener.
    public static Settings WriteSettings()
    {
        // Starting from the program's own settings keeps every other key as it is.
        var settings = ImageToByteService.GetSettings();
        settings.ThreadSettings.SleepMinutes = "1";
        settings.Telegram.SendApiUrlImage = Url;
        File.WriteAllText(Configuration.Path, JsonConvert.SerializeObject(settings));
        return settings;
    }

    // Empties the tables, the image folders and what the listener received.
    public static void Reset()
    {
        // RESTART IDENTITY makes Ids start at 1 again, which the Id-based dates and max-id checks
        // rely on.
        Execute("TRUNCATE \"BankRate\", \"RublRate\", \"CbuRate\", \"BirjaRate\", \"MarketRate\", \"RegionRate\", \"KriptoCurrency\", \"ImageToBytes\", \"CheckSending\" RESTART IDENTITY");
        // Tests assert that "Images" does not exist when nothing was made.
        if (Directory.Exists("Images")) Directory.Delete("Images", true);
        Received.Clear();
    }

    public static void Execute(string sql)
    {
        using var connection = DataBaseServices.Connect();
        connection.Execute(sql);
    }

    // TelegramService as ImageToByteService's own ServiceCollection builds it.
    public static ITelegramService TelegramService()
    {
        // GetField gives null if the private field is renamed. The "!" then lets GetValue throw a
        // NullReferenceException.
        var field = typeof(ImageToByteService).GetField("serviceProvider", BindingFlags.NonPublic | BindingFlags.Instance)!;
        return ((IServiceProvider)field.GetValue(new ImageToByteService())!).GetRequiredService<ITelegramService>();
    }
}
