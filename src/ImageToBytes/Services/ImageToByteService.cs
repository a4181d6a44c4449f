/*
 * Runs a background polling loop that, on a fixed interval, asks TelegramService to regenerate and
 * send currency-rate images. Settings are read once from a JSON file when the object is built, and
 * a private DI container supplies the services. The constructor only creates the worker task;
 * Start runs it, and Stop cancels the token and blocks until the loop ends. Each pass runs the
 * enabled endpoints in a fixed order, then sleeps on the token's wait handle so that Stop wakes it
 * early.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DB_Services;
using HtmlToImage;
using ImageToBytes.SaveBytes;
using ImageToBytes.SendApi;
using ImageToBytes.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TelegramBotService.ViewModels;

namespace ImageToBytes.Services;

public class ImageToByteService
{
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Created unstarted in the constructor; a second call to Start makes Task.Start throw because
    /// the task has left the created state.
    /// </summary>
    private readonly Task _task;
    private readonly int sleepMilliseconds;

    public static Settings GetSettings()
    {
        using StreamReader r = new StreamReader(Configuration.Path);
        // If the file contents deserialize to null, such as the JSON literal null, an empty
        // Settings is used instead; a missing file or malformed JSON throws out of the field
        // initializer and so out of the constructor.
        return JsonConvert.DeserializeObject<Settings>(r.ReadToEnd())?? new Settings();
    }
    /// <summary>
    /// Field initializers run before the constructor body, so settings is already loaded when the
    /// constructor reads the sleep interval.
    /// </summary>
    private readonly Settings settings = GetSettings();

    /// <summary>
    /// Every service is registered as scoped but resolved straight from the root provider without
    /// creating a scope, so repeated GetService calls return the same instances for the life of
    /// this object.
    /// </summary>
    private readonly ServiceProvider serviceProvider = new ServiceCollection()
        .AddScoped<ITelegramService,TelegramService>()
        .AddScoped<IConvertHtml,ConvertHtml>()
        .AddScoped<ISave_Images,Save_Images>()
        .AddScoped<IBank_Images,Bank_Images>()
        .AddScoped<IBirja_Images,Birja_Images>()
        .AddScoped<ICBU_Images,CBU_Images>()
        .AddScoped<IKripto_Images,Kripto_Images>()
        .AddScoped<IMarket_Images,Market_Images>()
        .AddScoped<IRegion_Images,Region_Images>()
        .AddScoped<IRubl_Images,Rubl_Images>()
        .AddScoped<IDataBaseServices,DataBaseServices>()
        .AddScoped<IImageToBytes,DB_Services.ImageToBytes>()
        .AddScoped<ICheckSendingDb,CheckSendingDb>()
        .AddScoped<ISendImages,SendImages>()
        .BuildServiceProvider();


    public ImageToByteService()
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _cancellationToken = _cancellationTokenSource.Token;
        _task = new Task(DoWork, _cancellationToken);
        // Converts the configured minutes to milliseconds and multiplies by four: with
        // SleepMinutes "5", 5 * 60000 * 4 = 1,200,000 ms, a 20-minute pause. A non-numeric value
        // makes int.Parse throw here.
        sleepMilliseconds = int.Parse(settings.ThreadSettings.SleepMinutes) * 60000*4;

    }

    public void Start()
    {
        _task?.Start();
    }

    private void DoWork()
    {
        while (!_cancellationTokenSource.IsCancellationRequested)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var check_SendingDb = serviceProvider.GetService<ICheckSendingDb>();
            var _logger = loggerFactory.CreateLogger<ImageToByteService>();
            var telegramService = serviceProvider.GetService<ITelegramService>();

            
            try
            {
                _logger.LogInformation($"{DateTime.Now:u}\t\t:STARTING");

                if (settings.EndPointSettings.ProcessImageToByte)
                {
                    // Result blocks this thread until the last-sending record loads; a missing
                    // record or service yields a count of 0, which lets the default batch go
                    // ahead.
                    var check_send = check_SendingDb?.GetLastSending()?.Result;
                    // Wait(token) returns when the step finishes, or throws
                    // OperationCanceledException once Stop cancels; that exception lands in the
                    // catch below.
                    telegramService?.ProcessImageToByteDefault(settings, check_send?.GetLastImageGenerate ?? 0)
                        .Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessImageToByteDefault");
                }
                if (settings.EndPointSettings.ProcessRegionCurrencyRate)
                {
                    telegramService?.ProcessRegionCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessRegionCurrencyRate");
                }
                if (settings.EndPointSettings.ProcessMarketCurrencyRate)
                {
                    telegramService?.ProcessMarketCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessMarketCurrencyRate");
                }

                if (settings.EndPointSettings.ProcessBankCurrencyRate)
                {                  
                    telegramService?.ProcessBankCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessBankCurrencyRate");
                }
                if (settings.EndPointSettings.ProcessCbCurrencyRate)
                {
                    telegramService?.ProcessCbuCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessCbCurrencyRate");
                }
                if (settings.EndPointSettings.ProcessBirjaCurrencyRate)
                {
                    telegramService?.ProcessBirjaCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessBirjaCurrencyRate");

                }
                if (settings.EndPointSettings.ProcessRublCurrencyRate)
                {
                    telegramService?.ProcessRublCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessRublCurrencyRate");
                }
                if (settings.EndPointSettings.ProcessKriptoCurrency)
                {
                    telegramService?.ProcessKriptoCurrencyRate(settings).Wait(_cancellationToken);
                    _logger.LogInformation($"{DateTime.Now:u}\t\t:ProcessKriptoCurrencyRate");
                }
            }
            catch (Exception e)
            {
                // One try covers all steps, so any exception ends the pass early and the remaining
                // enabled steps wait for the next cycle.
                _logger.LogError(e.ToString());
            }

            // Returns early when Stop cancels the token, so shutdown does not sit out the full
            // interval; the log below still reports the configured value, not the time actually
            // slept.
            _cancellationToken.WaitHandle.WaitOne(sleepMilliseconds);
            _logger.LogInformation($"{DateTime.Now:u}\t\t:SLEPT FOR {sleepMilliseconds}");

            if (_cancellationToken.IsCancellationRequested)
                _logger.LogWarning(_cancellationToken.ToString() ?? "");
        }
    }

    public void Stop()
    {
        _cancellationTokenSource?.Cancel();
        // Blocks the caller until the loop sees the cancellation, which also cuts short any step
        // currently inside its Wait call.
        _task?.Wait();
    }
}
