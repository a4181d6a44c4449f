/*
 * Checks the program's database queries against a live database: the stored max Id kept by
 * DB_Services.ImageToBytes, the bank rankings and CheckSendingDb's daily count. Each test starts
 * from TestHost.Reset, so tables are empty and identities restart at 1, which the expected Ids and
 * times rely on.
 */
using DB_Services;
using ViewModels;

namespace ImageToBytes.Tests;

public class DataBaseTests
{
    private readonly DataBaseServices dataBase = new DataBaseServices();

    public DataBaseTests()
    {
        TestHost.Reset();
    }

    [Fact]
    public async Task NewRowChangesMaxIdAndSaveMaxIdCatchesUp()
    {
        var imageToBytes = new DB_Services.ImageToBytes(dataBase);
        TestHost.Execute("INSERT INTO \"CbuRate\" (\"Code\", \"Rate\") VALUES ('USD', 1), ('EUR', 2)");
        // The Ids are 1 and 2, so the Dates become 09:15 plus 5 and 10 hours, which is 14:15 and
        // 19:15. The newest row gives 19:15.
        TestHost.Execute("UPDATE \"CbuRate\" SET \"Date\" = timestamp '2026-12-01 09:15' + \"Id\" * interval '5 hours'");
        Assert.Equal("19:15", dataBase.GetLastTimeCbu());

        Assert.Equal(2, await dataBase.GetMaxId("CbuRate"));
        // With ImageToBytes empty the stored value is 0 until SaveMaxId copies the table's current
        // maximum, 2.
        Assert.Equal(0, await imageToBytes.GetMaxId("CbuRate"));
        await imageToBytes.SaveMaxId("CbuRate");
        Assert.Equal(2, await imageToBytes.GetMaxId("CbuRate"));

        TestHost.Execute("INSERT INTO \"CbuRate\" (\"Code\", \"Rate\") VALUES ('USD', 3)");
        Assert.Equal(3, await dataBase.GetMaxId("CbuRate"));
        // The stored value moves only on SaveMaxId, so the new row with Id 3 leaves it at 2.
        Assert.Equal(2, await imageToBytes.GetMaxId("CbuRate"));
    }

    [Fact]
    public void BestThreeBanksComeFromEachBanksNewestRow()
    {
        // A's older row has the extreme rates 999 and 1, so A would lead both lists if that row
        // counted. D has the lowest buy and the highest sell, so it falls outside both top-three
        // lists.
        TestHost.Execute("INSERT INTO \"BankRate\" (\"BankName\", \"BuyRate\", \"SelRate\", \"Date\") VALUES "
            + "('A', 999, 1, now() - interval '1 hour'), ('A', 100, 200, now()), ('B', 110, 190, now()), ('C', 120, 180, now()), ('D', 90, 210, now())");

        Assert.Equal(new[] { "C", "B", "A" }, dataBase.GetLastExpensiveBankRate().Select(rate => rate.BankName));
        Assert.Equal(new[] { "C", "B", "A" }, dataBase.GetLastCheapBankRate().Select(rate => rate.BankName));
    }

    [Fact]
    public void ForBankirLeavesOutYesterdaysRows()
    {
        TestHost.Execute("INSERT INTO \"BankRate\" (\"BankName\", \"BuyRate\", \"SelRate\", \"Date\") VALUES "
            + "('Old', 999, 1, now() - interval '1 day'), ('A', 100, 200, now()), ('B', 110, 190, now())");

        // Only today's A and B remain, so each list holds two banks. The plain query still ranks
        // Old first by its buy rate of 999.
        Assert.Equal(new[] { "B", "A" }, dataBase.GetLastExpensiveBankRateForBankir().Select(rate => rate.BankName));
        Assert.Equal(new[] { "B", "A" }, dataBase.GetLastCheapBankRateForBankir().Select(rate => rate.BankName));
        Assert.Equal("Old", dataBase.GetLastExpensiveBankRate()[0].BankName);
    }

    [Fact]
    public async Task GetLastSendingIsNullBeforeUpdateAndCountsTodaysDefaultRuns()
    {
        var check = new CheckSendingDb();
        Assert.Null(await check.GetLastSending());

        check.Update(Currency.Default);
        check.Update(Currency.BankRate);
        // Only Default updates add to the count, so the BankRate update leaves it at 1.
        Assert.Equal(1, (await check.GetLastSending())!.GetLastImageGenerate);

        check.Update(Currency.Default);
        Assert.Equal(2, (await check.GetLastSending())!.GetLastImageGenerate);
    }
}
