/*
 * Contract for the crypto saver, which Save_Images calls for "KriptoCurrency".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IKripto_Images
    {
        Task SaveKripto_ImageToBytes( Settings settings);
    }
}
