/*
 * Drives each rate kind through ITelegramService as ImageToByteService's own provider builds it,
 * then checks the files under Images, the stored max Id and what TestHost's listener received. The
 * constructor resets state, writes settings.json with the sender pointed at the listener, and puts
 * one row in each of the seven rate tables. Every kind therefore has a row newer than its stored
 * max Id, which starts at 0.
 */
using DB_Services;
using ImageToBytes.Services;
using TelegramBotService.ViewModels;

namespace ImageToBytes.Tests;

public class PublishingTests
{
    private readonly ITelegramService telegramService;
    private readonly Settings settings;
    private readonly DataBaseServices dataBase = new DataBaseServices();

    public PublishingTests()
    {
        TestHost.Reset();
        settings = TestHost.WriteSettings();
        telegramService = TestHost.TelegramService();
        TestHost.Execute("INSERT INTO \"BankRate\" (\"BankName\", \"BuyRate\", \"SelRate\") VALUES ('Асака банк', 12660, 12720), ('Хамкор банк', 12630, 12680);"
            + "INSERT INTO \"RublRate\" (\"BankName\", \"BuyRate\", \"SellRate\") VALUES ('Капитал банк', 152, 158);"
            + "INSERT INTO \"CbuRate\" (\"Code\", \"Rate\") VALUES ('USD', 12655.3);"
            + "INSERT INTO \"BirjaRate\" (\"Code\", \"Rate\") VALUES ('USD', 12650);"
            + "INSERT INTO \"MarketRate\" (\"Code\", \"BuyRate\", \"SellRate\") VALUES ('USD', 12700, 12750);"
            + "INSERT INTO \"RegionRate\" (\"RegionName\", \"BuyRate\", \"SellRate\") VALUES ('Тошкент', 12650, 12700);"
            + "INSERT INTO \"KriptoCurrency\" (\"Code\", \"Price\") VALUES ('BTC', 98000);");
    }

    /// <summary>
    /// Kinds not named here, such as KriptoCurrency, fall to the Kripto method.
    /// </summary>
    private Task Process(string kind) => kind switch
    {
        "BankRate" => telegramService.ProcessBankCurrencyRate(settings),
        "BirjaRate" => telegramService.ProcessBirjaCurrencyRate(settings),
        "CbuRate" => telegramService.ProcessCbuCurrencyRate(settings),
        "MarketRate" => telegramService.ProcessMarketCurrencyRate(settings),
        "RegionRate" => telegramService.ProcessRegionCurrencyRate(settings),
        "RublRate" => telegramService.ProcessRublCurrencyRate(settings),
        _ => telegramService.ProcessKriptoCurrencyRate(settings)
    };

    private static void AssertPicture(string file)
    {
        // The path is relative to the working directory, and only the first three bytes are
        // compared, not the rest of the picture.
        Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, File.ReadAllBytes($"Images/{file}.jpg").Take(3));
    }

    [Theory]
    [InlineData("BankRate", "Bank/bank_rates", "- Асака банк - <code>12660 сўм</code>\n- Хамкор банк")]
    [InlineData("BirjaRate", "Birja/birja_rates", "Валюта  биржаси курси")]
    [InlineData("CbuRate", "CBU/cbu_rates", "Марказий банк расмий курси")]
    [InlineData("MarketRate", "Market/market_rates", "Бозор курси")]
    [InlineData("RegionRate", "Region/region_rates", "Худудларидаги доллар курси")]
    [InlineData("RublRate", "Rubl/rubl_rates", "- Капитал банк - <code>158 сўм</code>")]
    [InlineData("KriptoCurrency", "Kripto/kripto_currency", "Крипто валюта курслари")]
    public async Task NewRowsMakeSaveAndSendTheKindsPicture(string kind, string file, string caption)
    {
        await Process(kind);

        AssertPicture(file);
        Assert.Contains(caption, File.ReadAllText($"Images/{file}_caption.txt"));
        // After a run the stored max Id must equal the table's maximum, so the next run finds no
        // new row.
        Assert.Equal(await dataBase.GetMaxId(kind), await new DB_Services.ImageToBytes(dataBase).GetMaxId(kind));
        // Exactly one request reaches the listener. Its multipart body carries the file name, for
        // example bank_rates.jpg from Bank/bank_rates, and the caption text.
        var body = Assert.Single(TestHost.Received);
        Assert.Contains(Path.GetFileName(file) + ".jpg", body);
        Assert.Contains(caption, body);
        // A BankRate run also writes the bankir_channel picture and caption, but the
        // single-request check above means that picture is not posted.
        if (kind == "BankRate")
        {
            AssertPicture("Bank/bankir_channel");
            Assert.Contains("- Асака банк - <code>12660 сўм</code>", File.ReadAllText("Images/Bank/bankir_channel_caption.txt"));
        }
    }

    [Fact]
    public async Task NothingIsMadeWhenNoNewRowOrWhenTheFlagIsOff()
    {
        // Storing max Id 1 for these kinds matches the one row the constructor inserted, so
        // neither kind has a new row.
        TestHost.Execute("INSERT INTO \"ImageToBytes\" VALUES ('CbuRate', 1), ('KriptoCurrency', 1)");

        await telegramService.ProcessCbuCurrencyRate(settings);
        await telegramService.ProcessKriptoCurrencyRate(settings);
        Assert.False(Directory.Exists("Images"));
        Assert.Empty(TestHost.Received);

        TestHost.Execute("INSERT INTO \"CbuRate\" (\"Code\", \"Rate\") VALUES ('EUR', 2)");
        // The new EUR row, Id 2, is newer than the stored 1, so only the false flag holds the run
        // back. The change stays in memory and is passed directly; it is not written to
        // settings.json.
        settings.GenerateImage.CbuRate = false;
        await telegramService.ProcessCbuCurrencyRate(settings);
        Assert.False(Directory.Exists("Images"));
        Assert.Empty(TestHost.Received);
    }

    [Fact]
    public async Task DailyDefaultSendsAllSevenOncePerDay()
    {
        var check = new CheckSendingDb();
        // 00:00 puts the send time at or before any time of day, so the run is due whenever the
        // test executes.
        settings.Telegram.Send.Default = "00:00";

        // With no CheckSending row, GetLastSending is null and the count passed is 0.
        await telegramService.ProcessImageToByteDefault(settings, (await check.GetLastSending())?.GetLastImageGenerate ?? 0);
        Assert.Equal(7, TestHost.Received.Count);
        foreach (var file in new[] { "Bank/bank_rates", "Birja/birja_rates", "CBU/cbu_rates", "Market/market_rates", "Region/region_rates", "Rubl/rubl_rates", "Kripto/kripto_currency" })
        {
            AssertPicture(file);
        }
        Assert.Equal(1, (await check.GetLastSending())!.GetLastImageGenerate);

        Directory.Delete("Images", true);
        // With today's count now at 1, the second run makes nothing, as the absent Images folder
        // shows.
        await telegramService.ProcessImageToByteDefault(settings, (await check.GetLastSending())!.GetLastImageGenerate);
        Assert.False(Directory.Exists("Images"));
        Assert.Equal(1, (await check.GetLastSending())!.GetLastImageGenerate);
    }
}
