/*
 * Renders the regional dollar-rate picture and saves it, with a caption text file, in the
 * configured Region directory. The render is taken by blocking on Result and written as
 * region_rates.jpg. After that, the caption is rebuilt with today's date and the last regional
 * update time from the database. Any error is rethrown, and the caption step runs only after a
 * successful image write.
 */
using DB_Services;
using HtmlToImage;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Region_Images : IRegion_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public Region_Images(IConvertHtml _convertHtml, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        public Task SaveRegionImageToBytes(Settings settings)
        {
            try
            {
                // A render error arrives as an AggregateException before any file or directory
                // work.
                var regionalRateImageBytes = convertHtml.ConvertRegionalRateForBot().Result;
                var path = settings.Telegram.ImagePath.Region;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "region_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(regionalRateImageBytes))
                    {
                        // The configured Region path must end with a separator because the file
                        // name is appended directly, and FileMode.Create overwrites the old image.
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
                    string textName = "region_rates_caption.txt";
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        // Only the title is bold here, and the time shown is the latest regional
                        // timestamp from the database.
                        writer.WriteLine("<b>Худудларидаги доллар курси</b>\n🗓Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "\n⏱ Янгиланган вақт - " + dataBaseServices.GetLastTimeRegion() + "\n\nСўнгги валюта курслари — @sample_rates_bot\n");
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
