/*
 * Contract for uploading a saved rate image and caption, selected by rate name.
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SendApi
{
    public interface ISendImages
    {
        Task SendImageForApi(Settings settings, string rateName);
    }
}
