/*
 * Uploads a rate's picture and caption to the configured HTTP endpoint as one multipart POST.
 * SendImageForApi maps the same seven rate names that Save_Images uses to a per-rate method. Each
 * method rebuilds the file paths from the configured directory and fixed file names, the same ones
 * the savers write, and posts both files. Both files are read from disk, so the matching save step
 * needs to have produced them. Exceptions raised while awaiting are logged to the console and not
 * rethrown.
 */
using Microsoft.Extensions.Logging;
using RestSharp;
using System;
using TelegramBotService.ViewModels;
using Method = RestSharp.Method;

namespace ImageToBytes.SendApi
{
    public class SendImages : ISendImages
    {
        /// <summary>
        /// A console logger is created per call, as in Save_Images.
        /// </summary>
        public async Task SendImageForApi(Settings settings, string rateName)
        {
            var loggerFactory = LoggerFactory.Create(builder => { builder.AddConsole(); });

            var _logger = loggerFactory.CreateLogger<SendImages>();

            try
            {
                // Names match exactly and case-sensitively, and an unmatched name sends nothing
                // and logs nothing.
                switch (rateName)
                {
                    case "BankRate":
                        await SendBankImage(settings);
                        break;
                    case "BirjaRate":
                        await SendBirjaImage(settings);
                        break;
                    case "CbuRate":
                        await SendCbuImage(settings);
                        break;
                    case "MarketRate":
                        await SendMarketImage(settings);
                        break;
                    case "RegionRate":
                        await SendRegionImage(settings);
                        break;
                    case "RublRate":
                        await SendRublImage(settings);
                        break;
                    case "KriptoCurrency":
                        await SendKriptoImage(settings);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The log entry holds only a sortable timestamp and the exception message.
                _logger?.LogError($"{DateTime.Now:u}\t\t|" + ex.Message);
            }
        }

        public async Task SendBankImage(Settings settings)
        {
            // Paths are built by concatenation, like the names written by Bank_Images, so the
            // configured Bank directory must end with a separator.
            var filePath = settings.Telegram.ImagePath.Bank + "bank_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Bank + "bank_rates_caption.txt";

            // A fresh client is created for each send, and every rate posts to this same
            // SendApiUrlImage.
            var bank_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            bank_Client.Timeout = -1;
            var bank_Request = new RestRequest(Method.POST);
            // Both parts use the form field name "file", with the image added first and the
            // caption text second.
            bank_Request.AddFile("file", filePath);
            bank_Request.AddFile("file", fileCaptionPath);
            // The response is discarded, so finishing the await means the request completed, not
            // that the server accepted it.
            await bank_Client.ExecuteAsync(bank_Request);
        }

        /// <summary>
        /// Same steps as SendBankImage, using the Birja directory and the file names Birja_Images
        /// writes.
        /// </summary>
        public async Task SendBirjaImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.Birja + "birja_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Birja + "birja_rates_caption.txt";

            var birja_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            birja_Client.Timeout = -1;
            var birja_Request = new RestRequest(Method.POST);
            birja_Request.AddFile("file", filePath);
            birja_Request.AddFile("file", fileCaptionPath);
            await birja_Client.ExecuteAsync(birja_Request);
        }

        /// <summary>
        /// Same steps, using the Kripto directory and the file names Kripto_Images writes.
        /// </summary>
        public async Task SendKriptoImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.Kripto + "kripto_currency.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Kripto + "kripto_currency_caption.txt";

            var kripto_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            kripto_Client.Timeout = -1;
            var kripto_Request = new RestRequest(Method.POST);
            kripto_Request.AddFile("file", filePath);
            kripto_Request.AddFile("file", fileCaptionPath);
            await kripto_Client.ExecuteAsync(kripto_Request);
        }

        /// <summary>
        /// Same steps, using the Rubl directory with rubl_rates.jpg and rubl_rates_caption.txt.
        /// </summary>
        public async Task SendRublImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.Rubl + "rubl_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Rubl + "rubl_rates_caption.txt";

            var rubl_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            rubl_Client.Timeout = -1;
            var rubl_Request = new RestRequest(Method.POST);
            rubl_Request.AddFile("file", filePath);
            rubl_Request.AddFile("file", fileCaptionPath);
            await rubl_Client.ExecuteAsync(rubl_Request);
        }

        /// <summary>
        /// Same steps with the Market files, which may hold the fallback image Market_Images copied
        /// from HtmPath.
        /// </summary>
        public async Task SendMarketImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.Market + "market_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Market + "market_rates_caption.txt";

            var market_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            market_Client.Timeout = -1;
            var market_Request = new RestRequest(Method.POST);
            market_Request.AddFile("file", filePath);
            market_Request.AddFile("file", fileCaptionPath);
            await market_Client.ExecuteAsync(market_Request);
        }

        /// <summary>
        /// Same steps, using the Region directory and the file names Region_Images writes.
        /// </summary>
        public async Task SendRegionImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.Region + "region_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.Region + "region_rates_caption.txt";

            var region_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            region_Client.Timeout = -1;
            var region_Request = new RestRequest(Method.POST);
            region_Request.AddFile("file", filePath);
            region_Request.AddFile("file", fileCaptionPath);
            await region_Client.ExecuteAsync(region_Request);
        }

        /// <summary>
        /// Same steps, using the CBU directory and the file names CBU_Images writes.
        /// </summary>
        public async Task SendCbuImage(Settings settings)
        {
            var filePath = settings.Telegram.ImagePath.CBU + "cbu_rates.jpg";
            var fileCaptionPath = settings.Telegram.ImagePath.CBU + "cbu_rates_caption.txt";

            var cbu_Client = new RestClient(settings.Telegram.SendApiUrlImage);
            cbu_Client.Timeout = -1;
            var cbu_Request = new RestRequest(Method.POST);
            cbu_Request.AddFile("file", filePath);
            cbu_Request.AddFile("file", fileCaptionPath);
            await cbu_Client.ExecuteAsync(cbu_Request);
        }
    }
}
