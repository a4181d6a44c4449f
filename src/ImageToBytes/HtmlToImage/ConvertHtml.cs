/*
 * Builds an HTML page for each rate table from IDataBaseServices.GetLastRates and screenshots it
 * through PuppeteerSharp. Page turns the newest row per name into a heading plus a table. Render
 * loads that page into a headless Chromium and returns a JPEG of it.
 */
using System.Configuration;
using System.Net;
using DB_Services;
using PuppeteerSharp;

namespace HtmlToImage
{
    // Makes each rate's picture: a page with a heading and a table of the rate's latest rows, rendered to JPEG by Chromium.
    public class ConvertHtml : IConvertHtml
    {
        private readonly IDataBaseServices dataBaseServices;
        public ConvertHtml(IDataBaseServices _dataBaseServices)
        {
            dataBaseServices = _dataBaseServices;
        }

        public Task<byte[]> ConvertBankRateForBot() => Render(Page("Тижорат банкларида доллар курси", "BankRate", "BankName"));
        /// <summary>
        /// Only this variant passes today, so it shows just rows dated today.
        /// </summary>
        public Task<byte[]> ConvertBankirChannel() => Render(Page("Бугунги кун учун тижорат банкларида доллар курси", "BankRate", "BankName", true));
        public Task<byte[]> ConvertBirjaRateForBot() => Render(Page("Валюта биржаси курси", "BirjaRate", "Code"));
        public Task<byte[]> ConvertCbuRateForBot() => Render(Page("Марказий банк расмий курси", "CbuRate", "Code"));
        public Task<byte[]> ConvertMarketRateForBot() => Render(Page("Бозор курси (норасмий)", "MarketRate", "Code"));
        public Task<byte[]> ConvertRegionalRateForBot() => Render(Page("Худудлардаги доллар курси", "RegionRate", "RegionName"));
        public Task<byte[]> ConvertRublRateForBot() => Render(Page("Тижорат банкларида рубл курси", "RublRate", "BankName"));
        public Task<byte[]> ConvertKriptoCurrencyForBot() => Render(Page("Крипто валюта курслари", "KriptoCurrency", "Code"));

        private string Page(string heading, string table, string nameColumn, bool today = false)
        {
            var rows = dataBaseServices.GetLastRates(table, nameColumn, today);
            // Columns come from the first row's keys with Id dropped. An empty result gives a page
            // with only the heading and an empty table.
            var columns = rows.FirstOrDefault()?.Keys.Where(key => key != "Id").ToList() ?? new List<string>();
            // Every cell is HTML-encoded. DateTime values print as dd.MM.yyyy HH:mm, and null
            // prints as an empty cell because interpolating null gives "".
            string Cell(string tag, object? value) =>
                $"<{tag}>{WebUtility.HtmlEncode(value is DateTime date ? date.ToString("dd.MM.yyyy HH:mm") : $"{value}")}</{tag}>";
            return "<html><head><meta charset=\"utf-8\"><style>body{font-family:'DejaVu Sans';width:760px}"
                + "table{border-collapse:collapse;width:100%}th,td{border:1px solid #999;padding:6px}</style></head><body>"
                + $"<h2>{WebUtility.HtmlEncode(heading)}</h2><table><tr>{string.Concat(columns.Select(column => Cell("th", column)))}</tr>"
                + string.Concat(rows.Select(row => $"<tr>{string.Concat(columns.Select(column => Cell("td", row[column])))}</tr>"))
                + "</table></body></html>";
        }

        private static async Task<byte[]> Render(string html)
        {
            // A new browser is launched and disposed on each call. --no-sandbox is added only when
            // running as root, where Chromium will not start with its sandbox.
            await using var browser = await Puppeteer.LaunchAsync(new LaunchOptions
            {
                Headless = true,
                ExecutablePath = ConfigurationManager.AppSettings["ChromiumPath"],
                Args = Environment.UserName == "root" ? new[] { "--no-sandbox" } : Array.Empty<string>()
            });
            await using var page = await browser.NewPageAsync();
            await page.SetContentAsync(html);
            // FullPage captures the whole page height, not just the viewport, so long tables are
            // not cut off.
            return await page.ScreenshotDataAsync(new ScreenshotOptions { Type = ScreenshotType.Jpeg, FullPage = true });
        }
    }
}
