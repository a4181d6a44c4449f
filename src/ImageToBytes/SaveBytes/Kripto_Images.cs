/*
 * Renders the crypto-currency picture and saves it, with a caption text file, into the configured
 * Kripto directory. The renderer's Result is awaited by blocking, the bytes are written as
 * kripto_currency.jpg, and the caption is then rebuilt with today's date and the last crypto
 * update time from the database. Failures are rethrown, so a failed image write means no caption
 * is written.
 */
using DB_Services;
using HtmlToImage;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Kripto_Images : IKripto_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public Kripto_Images(IConvertHtml _convertHtml, IImageToBytes _imageSaves, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        public Task SaveKripto_ImageToBytes(Settings settings)
        {
            try
            {
                // Rendering happens before anything touches the disk, so a render error, wrapped
                // in an AggregateException, leaves existing files as they were.
                var kriptoImageBytes = convertHtml.ConvertKriptoCurrencyForBot().Result;
                var path = settings.Telegram.ImagePath.Kripto;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "kripto_currency.jpg";

                    using (MemoryStream ms = new MemoryStream(kriptoImageBytes))
                    {
                        // The path and name are concatenated, so the configured Kripto directory
                        // must end with a separator, and FileMode.Create truncates the old image.
                        using (FileStream fs = new FileStream(path + imgName, FileMode.Create))
                        {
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
                    string textName = "kripto_currency_caption.txt";
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        // Every line of this caption is bold, and the update time is the latest
                        // crypto timestamp from the database.
                        writer.WriteLine("<b>Крипто валюта курслари</b>\n🗓<b>Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "</b>\n⏱ <b>Янгиланган вақт - " + dataBaseServices.GetLastTimeKripto() + "</b>\n\n<b>Сўнгги валюта курслари — @sample_rates_bot</b>\n");
                    }
                }
                catch (Exception)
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
