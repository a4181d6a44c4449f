/*
 * Contract for the regional saver, which Save_Images calls for "RegionRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IRegion_Images
    {
        Task SaveRegionImageToBytes(Settings settings);
    }
}
