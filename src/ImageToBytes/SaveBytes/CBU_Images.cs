/*
 * Renders the central-bank rate picture and writes it, with a caption text file, into the
 * configured CBU directory. The render result is taken by blocking on Result, the image is saved
 * as cbu_rates.jpg, and the caption is then written with today's date and the last CBU update time
 * from the database. Any error is rethrown, and the caption step runs only if the image write
 * succeeded.
 */
using DB_Services;
using HtmlToImage;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class CBU_Images : ICBU_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public CBU_Images(IConvertHtml _convertHtml, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        public Task SaveCBU_ImageToBytes(Settings settings)
        {
            try
            {
                // A render failure surfaces here as an AggregateException and nothing is written.
                var cbuRateImageBytes =  convertHtml.ConvertCbuRateForBot().Result;
                var path = settings.Telegram.ImagePath.CBU;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "cbu_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(cbuRateImageBytes))
                    {
                        // The configured CBU path needs a trailing separator because the name is
                        // appended directly, and FileMode.Create overwrites the previous image.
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
                    string textName = "cbu_rates_caption.txt";
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        // Here one bold tag wraps the whole caption, footer included, and the time
                        // comes from the latest CBU update recorded in the database.
                        writer.WriteLine("<b>Марказий банк расмий курси\n🗓Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "\n⏰ Янгиланган вақт — " + dataBaseServices.GetLastTimeCbu() + "\n\nСўнгги валюта курслари — @sample_rates_bot\n</b>");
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
