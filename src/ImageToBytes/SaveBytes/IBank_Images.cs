/*
 * Contract for the bank saver, which Save_Images calls for "BankRate".
 */
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public interface IBank_Images
    {
        Task SaveBank_ImageToBytes(Settings settings);
    }
}
