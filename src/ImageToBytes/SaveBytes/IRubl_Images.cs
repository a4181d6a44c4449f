/*
 * Contract for the ruble saver, which Save_Images calls for "RublRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IRubl_Images
    {
        Task SaveRubl_ImageToBytes(Settings settings);
    }
}
