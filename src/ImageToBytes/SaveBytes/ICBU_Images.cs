/*
 * Contract for the CBU saver, which Save_Images calls for "CbuRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface ICBU_Images
    {
        Task SaveCBU_ImageToBytes(Settings settings);
    }
}
