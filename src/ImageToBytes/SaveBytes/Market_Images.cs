/*
 * Renders the market-rate picture, falling back to a stored copy when rendering fails, and writes
 * it with a caption file into the configured Market directory. The image bytes are obtained first,
 * then the directory is ensured, the image written, and the caption rebuilt with today's date and
 * the last market update time. Failures after the fallback are rethrown to the caller.
 */
using DB_Services;
using HtmlToImage;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Market_Images : IMarket_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public Market_Images(IConvertHtml _convertHtml, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        public Task SaveMarket_ImageToBytes(Settings settings)
        {
            try
            {
                byte[] marketRateImageBytes;
                try
                {
                    // Result blocks until rendering ends and wraps any failure in an
                    // AggregateException, which the catch below handles.
                    marketRateImageBytes =  convertHtml.ConvertMarketRateForBot().Result;
                }
                catch (Exception)
                {
                    // The fallback reads market_rates.jpg from HtmPath, which is concatenated and
                    // so needs a trailing separator, and if that file is missing ReadAllBytes
                    // throws and the whole method fails.
                    marketRateImageBytes = File.ReadAllBytes(settings.Telegram.HtmPath + "market_rates.jpg");
                }

                var path = settings.Telegram.ImagePath.Market;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                try
                {
                    string imgName = "market_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(marketRateImageBytes))
                    {
                        using (FileStream fs = new FileStream(path + imgName, FileMode.Create))
                        {
                            // FileMode.Create replaces the previous market_rates.jpg, so a
                            // fallback copy simply overwrites it.
                            ms.WriteTo(fs);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                try
                {
                    string textName = "market_rates_caption.txt";
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        // The update time comes from the database even when the fallback image was
                        // used.
                        writer.WriteLine("<b>Бозор курси(норасмий)</b>\n\n🗓Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "\n⏰ Янгиланган вақт — " + dataBaseServices.GetLastTimeMarket() + "\n\nСўнгги валюта курслари — @sample_rates_bot\n");
                    }
                }
                catch
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }
            return Task.CompletedTask;
        }
    }
}
