/*
 * Contract for the exchange saver, which Save_Images calls for "BirjaRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IBirja_Images
    {
        Task SaveBirja_ImageToBytes(Settings settings);
    }
}
