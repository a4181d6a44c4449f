/*
 * Renders two rate pictures and writes each one, with an HTML-tagged caption text file, into the
 * configured Bank directory. One method runs four steps in order: the bank-rate image, then its
 * caption built from the database's latest buy and sell lists and last update time, then the
 * bankir-channel image, then its caption from the ForBankir queries. Each render blocks on Result,
 * so every write is done by the time the completed Task is returned. Any failure is rethrown and
 * stops the remaining steps, and files written by earlier steps stay on disk.
 */
using DB_Services;
using HtmlToImage;
using Models;
using TelegramBotService.ViewModels;

namespace ImageToBytes.SaveBytes
{
    public class Bank_Images : IBank_Images
    {
        private readonly IConvertHtml convertHtml;
        private readonly IImageToBytes imageSaves;
        private readonly IDataBaseServices dataBaseServices;
        public Bank_Images(IConvertHtml _convertHtml, IImageToBytes _imageSaves, IDataBaseServices _dataBaseServices)
        {
            convertHtml = _convertHtml;
            imageSaves = _imageSaves;
            dataBaseServices = _dataBaseServices;
        }

        /// <summary>
        /// All work runs synchronously before Task.CompletedTask is returned, so exceptions come
        /// straight out of the call rather than through the Task, and that is how Save_Images'
        /// try/catch sees them.
        /// </summary>
        public Task SaveBank_ImageToBytes(Settings settings)
        {
            try
            {
                // Rendering happens before the directory check, so a render failure, which Result
                // wraps in an AggregateException, leaves the directory untouched.
                var bankRateImageBytes = convertHtml.ConvertBankRateForBot().Result;
                var path = settings.Telegram.ImagePath.Bank;
                // The image name is appended by plain concatenation, so the configured Bank path
                // must end with a directory separator for the image to land inside it, while the
                // caption uses Path.Combine.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                try
                {
                    string imgName = "bank_rates.jpg";

                    using (MemoryStream ms = new MemoryStream(bankRateImageBytes))
                    {
                        // FileMode.Create truncates any existing bank_rates.jpg, so each run
                        // replaces the previous image, and MemoryStream.WriteTo copies the whole
                        // rendered array.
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
                    string textName = "bank_rates_caption.txt";

                    string cheapText = "";
                    string expensiveText = "";

                    // The expensive list supplies buy rates and the cheap list supplies sell
                    // rates, and an empty list leaves its heading with no lines under it.
                    List<BankRate> expensiveBankRates = dataBaseServices.GetLastExpensiveBankRate();
                    List<BankRate> cheapBankRates = dataBaseServices.GetLastCheapBankRate();

                    foreach (var expensiveRate in expensiveBankRates)
                    {
                        // Each entry becomes one line: a bank named A with BuyRate 12650 gives "-
                        // A - <code>12650 сўм</code>" followed by a newline.
                        expensiveText += "- " + expensiveRate.BankName + " - <code>" + expensiveRate.BuyRate + " сўм</code>\n";
                    }

                    foreach (var cheapRate in cheapBankRates)
                    {
                        cheapText += "- " + cheapRate.BankName + " - <code>" + cheapRate.SelRate + " сўм</code>\n";
                    }
                    // FileInfo.Delete does nothing when the file is absent, so the first run
                    // works, and the caption is rewritten from scratch on every run.
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        // Layout is a bold title, today's date as dd.MM.yyyy, the last bank update
                        // time from the database, the buy list, the sell list and a footer, and
                        // StreamWriter's default UTF-8 keeps the Cyrillic intact.
                        writer.WriteLine("<b>Тижорат банкларида  доллар курси</b>\n🗓<b>Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "</b>\n⏱ <b>Янгиланган вақт - " + dataBaseServices.GetLastTimeBank() + "</b>\n\nЭнг яхши сотиб олиш курси:\n" + expensiveText + "\n\nЭнг яхши сотув курси:\n" + cheapText + "\n\n<b>Сўнгги валюта курслари — @sample_rates_bot</b>\n");
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                // This render starts only after the bank caption is written, and its files use
                // different names in the same directory, so the two sets do not overwrite each
                // other.
                var bankirChannelRateImageBytes = convertHtml.ConvertBankirChannel().Result;
                try { 
                string imgName = "bankir_channel.jpg";

                using (MemoryStream ms = new MemoryStream(bankirChannelRateImageBytes))
                {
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
                    string textName = "bankir_channel_caption.txt";

                    string cheapText = "";
                    string expensiveText = "";

                    // Same line format as above but from the ForBankir queries, and the caption
                    // below has no update-time line.
                    List<BankRate> expensiveBankRates = dataBaseServices.GetLastExpensiveBankRateForBankir();
                    List<BankRate> cheapBankRates = dataBaseServices.GetLastCheapBankRateForBankir();

                    foreach (var expensiveRate in expensiveBankRates)
                    {
                        expensiveText += "- " + expensiveRate.BankName + " - <code>" + expensiveRate.BuyRate + " сўм</code>\n";
                    }

                    foreach (var cheapRate in cheapBankRates)
                    {
                        cheapText += "- " + cheapRate.BankName + " - <code>" + cheapRate.SelRate + " сўм</code>\n";
                    }
                    FileInfo f = new FileInfo(Path.Combine(path, textName));
                    f.Delete();
                    using (StreamWriter writer = new StreamWriter(Path.Combine(path, textName)))
                    {
                        writer.WriteLine("<b>Бугунги кун учун тижорат банкларида  доллар курси</b>\n🗓<b>Cана — " + DateTime.Now.ToString("dd.MM.yyyy") + "</b>\n\nЭнг яхши сотиб олиш курси:\n" + expensiveText + "\n\nЭнг яхши сотув курси:\n" + cheapText + "\n\n<b>@sample_channel</b>\n");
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
