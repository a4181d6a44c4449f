using DB_Services;
using HtmlToImage;
using Models;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Rubl_Images : IRubl_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IDataBaseServices dataBaseServices;
        public Rubl_Images(IConvertHtml _convertHtml, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            dataBaseServices = _dataBaseServices;
        }

        /// <summary>
        /// Writes rubl_rates.jpg and its caption under ImagePath.Rubl. It runs synchronously, so
        /// exceptions reach the caller before any task is returned.
        /// </summary>
        public Task SaveRubl_ImageToBytes(Settings settings)
        {
            try
            {
                // If conversion fails, nothing is written and the previous files stay.
                var rublImageBytes = convertHtml.ConvertRublRateForBot().Result;
                var path = settings.Telegram.ImagePath.Rubl;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "rubl_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(rublImageBytes))
                    {
                        // Plain concatenation here, so ImagePath.Rubl must end with a directory
                        // separator. The old image is overwritten.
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
                    string textName = "rubl_rates_caption.txt";

                    string expensiveText = "";
                    string cheapText = "";

                    // An empty list leaves its section heading with no lines under it.
                    List<RublRate> expensiveBankRates = dataBaseServices.GetLastExpensiveRublRate();
                    List<RublRate> cheapBankRates = dataBaseServices.GetLastCheapRublRate();

                    foreach (var expensiveRate in expensiveBankRates)
                    {
                        // Buy-side lines use BuyRate and sell-side lines use SellRate. Bank "A" at
                        // 150 gives "- A - <code>150 сўм</code>" plus a newline.
                        expensiveText += "- " + expensiveRate.BankName + " - <code>" + expensiveRate.BuyRate + " сўм</code>\n";
                    }

                    foreach (var cheapRate in cheapBankRates)
                    {
                        cheapText += "- " + cheapRate.BankName + " - <code>" + cheapRate.SellRate + " сўм</code>\n";
                    }
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    // Does nothing when the file is absent. The writer recreates it in UTF-8.
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        writer.WriteLine("<b>Тижорат банкларида  рубл курси</b>\n🗓<b>Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "</b>\n⏱ <b>Янгиланган вақт - " + dataBaseServices.GetLastTimeRubl() + "</b>\n\nЭнг яхши сотиб олиш курси:\n" + expensiveText + "\n\nЭнг яхши сотув курси:\n" + cheapText + "\n\n<b>Сўнгги валюта курслари — @sample_rates_bot</b>\n");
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
