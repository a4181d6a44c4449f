/*
 * Declares one asynchronous processing operation per rate kind, each given the shared Settings,
 * and a default image operation that also receives an integer count.
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.Services
{
    public interface ITelegramService
    {
        Task ProcessRegionCurrencyRate(Settings settings);
        Task ProcessMarketCurrencyRate(Settings settings);
        Task ProcessCbuCurrencyRate(Settings settings);
        Task ProcessBankCurrencyRate(Settings settings);
        Task ProcessBirjaCurrencyRate(Settings settings);
        Task ProcessRublCurrencyRate(Settings settings);
        Task ProcessKriptoCurrencyRate(Settings settings);
        Task ProcessImageToByteDefault(Settings settings, int count);
    }
}
