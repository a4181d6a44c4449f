/*
 * Routes a rate name to the matching saver, which writes that rate's image and caption files, and
 * logs any exception to the console instead of passing it on. The seven savers are injected once,
 * and each call builds its own console logger. The Bank, Birja, CBU, Market, Region and Kripto
 * savers finish all their work before their call returns, so their files exist once this method
 * completes.
 */
using Microsoft.Extensions.Logging;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Save_Images : ISave_Images
    {
        private readonly IBank_Images bank_Images;
        private readonly IBirja_Images birja_Images;
        private readonly ICBU_Images cbu_Images;
        private readonly IMarket_Images market_Images;
        private readonly IRegion_Images region_Images;
        private readonly IRubl_Images rubl_Images;
        private readonly IKripto_Images kripto_Images;

        public Save_Images(IBank_Images _bank_Images, IBirja_Images _birja_Images, ICBU_Images _cbu_Images, IMarket_Images _market_Images, IRegion_Images _region_Images, IRubl_Images _rubl_Images, IKripto_Images _kripto_Images)
        {
            bank_Images = _bank_Images;
            birja_Images = _birja_Images;
            cbu_Images = _cbu_Images;
            market_Images = _market_Images;
            region_Images = _region_Images;
            rubl_Images = _rubl_Images;
            kripto_Images = _kripto_Images;
        }   

        public Task Save_ImageToBytes(Settings settings ,string rate_name)
        {
            // A new logger factory is built on every call rather than injected.
            var loggerFactory = LoggerFactory.Create(builder => { builder.AddConsole(); });

            var _logger = loggerFactory.CreateLogger<Save_Images>();

            try
            {
                // Matching is exact and case-sensitive, so an unknown name such as "bankrate" does
                // no work and writes no log entry.
                switch (rate_name)
                {
                    case "BirjaRate":
                        // The returned Task is not awaited, but the shown savers throw
                        // synchronously, so their exceptions still reach the catch below.
                        birja_Images.SaveBirja_ImageToBytes(settings);
                        break;
                    case "BankRate":
                        bank_Images.SaveBank_ImageToBytes(settings);
                        break;
                    case "CbuRate":
                        cbu_Images.SaveCBU_ImageToBytes(settings);
                        break;
                    case "MarketRate":
                        market_Images.SaveMarket_ImageToBytes(settings);
                        break;
                    case "RegionRate":
                        region_Images.SaveRegionImageToBytes(settings);
                        break;
                    case "RublRate":
                        rubl_Images.SaveRubl_ImageToBytes(settings);
                        break;
                    case "KriptoCurrency":
                        kripto_Images.SaveKripto_ImageToBytes(settings);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, after the local time in the sortable "u" format and
                // a two-tab, pipe separator, and the stack trace is not included.
                _logger?.LogError($"{DateTime.Now:u}\t\t|" + ex.Message);
            }
            return Task.CompletedTask;
        }
    }
}
