/*
 * Holds the settings as a tree of Telegram, image-generation, endpoint and thread sections, plus
 * the path of settings.json. Every string starts as "" and every nested section is created up
 * front, so a new Settings has no null members, and every bool starts false.
 */
namespace TelegramBotService.ViewModels
{
    public class Settings
    {
        public Telegram Telegram { get; set; } = new Telegram();
        public GenerateImage GenerateImage { get; set; } = new GenerateImage();
        public EndPointSettings EndPointSettings { get; set; } = new EndPointSettings();
        public ThreadSettings ThreadSettings { get; set; } = new ThreadSettings();
    }

    public class Telegram
    {
        public string SendApiUrlImage { get; set; } = "";
        public string HtmPath { get; set; } = "";
        public Send Send { get; set; } = new Send();
        public ImagePath ImagePath { get; set; } = new ImagePath();
    }

    public class Send
    {
        public string Default { get; set; } = "";
    }

    public class ImagePath
    {
        public string Bank { get; set; } = "";
        public string Birja { get; set; } = "";
        public string CBU { get; set; } = "";
        public string Market { get; set; } = "";
        public string Region { get; set; } = "";
        public string Rubl { get; set; } = "";
        public string Kripto { get; set; } = "";
    }

    public class GenerateImage
    {
        public bool BankRate { get; set; }
        public bool BirjaRate { get; set; }
        public bool CbuRate { get; set; }
        public bool MarketRate { get; set; }
        public bool RegionRate { get; set; }
        public bool RublRate { get; set; }
        public bool KriptoCurrency { get; set; }
    }

    public class EndPointSettings
    {
        public bool ProcessImageToByte { get; set; }
        public bool ProcessRegionCurrencyRate { get; set; }
        public bool ProcessMarketCurrencyRate { get; set; }
        public bool ProcessBankCurrencyRate { get; set; }
        public bool ProcessCbCurrencyRate { get; set; }
        public bool ProcessBirjaCurrencyRate { get; set; }
        public bool ProcessRublCurrencyRate { get; set; }
        public bool ProcessKriptoCurrency { get; set; }
    }

    public class ThreadSettings
    {
        public string SleepMinutes { get; set; } = "";
    }

    public static class Configuration
    {
        /// <summary>
        /// Resolves against AppContext.BaseDirectory, the application's folder, not the working
        /// directory. The path is the same however the process is started.
        /// </summary>
        public static string Path => System.IO.Path.Combine(AppContext.BaseDirectory, "settings.json");
    }
}
