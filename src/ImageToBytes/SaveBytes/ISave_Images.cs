/*
 * Contract for saving a rate's image and caption, selected by rate name.
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface ISave_Images
    {
        Task Save_ImageToBytes(Settings settings, string rate_name);
    }
}
