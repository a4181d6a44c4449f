/*
 * Renders the exchange-rate picture and stores it with a caption file in the configured Birja
 * directory. The image comes first, by blocking on the renderer's Result, and is written as
 * birja_rates.jpg. Then the caption is written with today's date and the last exchange update time
 * from the database. Errors are rethrown, so a failed image write skips the caption.
 */
using DB_Services;
using HtmlToImage;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Birja_Images : IBirja_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public Birja_Images(IConvertHtml _convertHtml, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        /// <summary>
        /// The returned Task is already complete, because the work is synchronous and exceptions
        /// come directly from the call.
        /// </summary>
        public Task SaveBirja_ImageToBytes(Settings settings)
        {
            try
            {
                var birjaRateImageBytes =  convertHtml.ConvertBirjaRateForBot().Result;
                var path = settings.Telegram.ImagePath.Birja;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "birja_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(birjaRateImageBytes))
                    {
                        // The path is concatenated with the name, so the configured directory must
                        // end with a separator, and FileMode.Create replaces any earlier image.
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
                    string textName = "birja_rates_caption.txt";
                    // Deleting first is harmless when no caption exists yet, and the new caption
                    // fully replaces the old one.
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        writer.WriteLine("<b>Валюта  биржаси курси</b>\n🗓Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "\n⏱ Янгиланган вақт - " + dataBaseServices.GetLastTimeBirja() + "\n\nСўнгги валюта курслари — @sample_rates_bot\n");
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
