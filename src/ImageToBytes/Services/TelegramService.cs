/*
 * Implements the per-rate work the polling loop calls: each rate method checks its GenerateImage
 * flag, compares the highest id in the database with the id last recorded through IImageToBytes,
 * and on a difference saves the image bytes, records the id and sends the image. The default
 * method instead pushes all seven rates in one batch once a configured time of day has passed and
 * the caller's count is below one. Every dependency comes in through the constructor; each call
 * builds its own console logger, and exceptions are logged by message rather than rethrown, so the
 * caller's waits complete normally.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DB_Services;
using HtmlToImage;
using ImageToBytes.Function;
using ImageToBytes.SaveBytes;
using ImageToBytes.SendApi;
using Microsoft.Extensions.Logging;
using TelegramBotService.ViewModels;
using ViewModels;

namespace ImageToBytes.Services
{
    public class TelegramService : ITelegramService
    {
        private readonly IDataBaseServices dataBaseServices;
        private readonly ISave_Images save_Images;
        private readonly IImageToBytes imageToBytes;
        private readonly ISendImages sendImages;
        private readonly ICheckSendingDb check;
        /// <summary>
        /// Rate names the default batch walks in this order; each string is passed to saving and
        /// sending the same way the per-rate methods pass currency.ToString().
        /// </summary>
        private readonly List<string> Rates = new List<string>
        {
            "BankRate",
            "BirjaRate",
            "CbuRate",
            "MarketRate",
            "RegionRate",
            "RublRate",
            "KriptoCurrency"
        };

        public TelegramService(IDataBaseServices _dataBaseServices, ISave_Images _save_Images, IImageToBytes _imageToBytes, ISendImages _sendImages, ICheckSendingDb _check)
        {
            dataBaseServices = _dataBaseServices;
            save_Images = _save_Images;
            imageToBytes = _imageToBytes;
            sendImages = _sendImages;
            check = _check;
        }

        /// <summary>
        /// count is the caller's last-image-generate value; any value of 1 or more skips the batch
        /// entirely.
        /// </summary>
        public async Task ProcessImageToByteDefault(Settings settings, int count)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();
            
            // Both sides go through DateSettings.ToDateTime after formatting now as HH:mm, so the
            // check compares times of day: with Default set to "09:00", a poll at 08:59 skips and
            // one at 09:00 or later runs, provided count is 0 or less.
            if (DateSettings.ToDateTime(DateTime.Now.ToString("HH:mm")) >= DateSettings.ToDateTime(settings.Telegram.Send.Default) && count < 1)
            {
                foreach (var rate in Rates)
                {
                    // The try wraps each rate separately, so a failure is logged and the loop
                    // moves to the next rate; if saving throws, sending for that rate is skipped.
                    try
                    {
                        await save_Images.Save_ImageToBytes(settings, rate);
                        await sendImages.SendImageForApi(settings, rate);
                    }
                    catch (Exception e)
                    {
                        _logger?.LogError(e.Message);
                    }
                }

                // Runs after the loop however many rates failed, and outside any try, so an
                // exception here propagates to the caller.
                check.Update(Currency.Default);
            }
        }

        /// <summary>
        /// Pattern shared by all seven rate methods in this class: only the GenerateImage flag and
        /// the Currency value differ.
        /// </summary>
        public async Task ProcessMarketCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();

            try
            {
                if (settings.GenerateImage.MarketRate)
                {
                    var currency = Currency.MarketRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());

                    // Any difference triggers work, not only a larger database id: with db 42 and
                    // stored 41 the image is rebuilt and sent, and on the next poll both read 42
                    // so nothing happens.
                    if (db != binary)
                    {
                        // The id is recorded only after the bytes are saved, so a save failure
                        // leaves the ids unequal and the next poll retries; a send failure comes
                        // after the id is recorded, so the next poll treats the rate as done.
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                // Only e.Message is logged, so the stack trace of the failing step is not kept.
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to RegionRate and its GenerateImage flag.
        /// </summary>
        public async Task ProcessRegionCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();

            try
            {
                if (settings.GenerateImage.RegionRate)
                {
                    var currency = Currency.RegionRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());

                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to CbuRate; the loop reaches it through
        /// the ProcessCbCurrencyRate endpoint flag.
        /// </summary>
        public async Task ProcessCbuCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();

            try
            {
                if (settings.GenerateImage.CbuRate)
                {
                    var currency = Currency.CbuRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());

                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to BankRate.
        /// </summary>
        public async Task ProcessBankCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();
            try
            {
                if (settings.GenerateImage.BankRate)
                {
                    var currency = Currency.BankRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());
                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }

                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to RublRate.
        /// </summary>
        public async Task ProcessRublCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();
            try
            {
                if (settings.GenerateImage.RublRate)
                {
                    var currency = Currency.RublRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());
                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to BirjaRate.
        /// </summary>
        public async Task ProcessBirjaCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();
            try
            {
                if (settings.GenerateImage.BirjaRate)
                {
                    var currency = Currency.BirjaRate;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());
                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Same steps as ProcessMarketCurrencyRate, keyed to KriptoCurrency; its endpoint flag is
        /// ProcessKriptoCurrency.
        /// </summary>
        public async Task ProcessKriptoCurrencyRate(Settings settings)
        {
            var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            var _logger = loggerFactory.CreateLogger<TelegramService>();
            try
            {
                if (settings.GenerateImage.KriptoCurrency)
                {
                    var currency = Currency.KriptoCurrency;
                    var db = await dataBaseServices.GetMaxId(currency.ToString());
                    var binary = await imageToBytes.GetMaxId(currency.ToString());
                    if (db != binary)
                    {
                        await save_Images.Save_ImageToBytes(settings, currency.ToString());
                        await imageToBytes.SaveMaxId(currency.ToString());
                        await sendImages.SendImageForApi(settings, currency.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
            }
        }
    }
}
