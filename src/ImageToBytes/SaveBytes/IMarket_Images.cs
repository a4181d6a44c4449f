/*
 * Contract for the market saver, which Save_Images calls for "MarketRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IMarket_Images
    {
        Task SaveMarket_ImageToBytes(Settings settings);
    }
}
