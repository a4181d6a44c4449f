/*
 * Each method returns JPEG bytes of one rate table's picture. ConvertBankirChannel is the one
 * limited to today's bank rows.
 */
namespace HtmlToImage
{
    public interface IConvertHtml
    {
        Task<byte[]> ConvertBankRateForBot();
        Task<byte[]> ConvertBankirChannel();
        Task<byte[]> ConvertBirjaRateForBot();
        Task<byte[]> ConvertCbuRateForBot();
        Task<byte[]> ConvertMarketRateForBot();
        Task<byte[]> ConvertRegionalRateForBot();
        Task<byte[]> ConvertRublRateForBot();
        Task<byte[]> ConvertKriptoCurrencyForBot();
    }
}
