/*
 * Reads from the rate tables: highest Id, time of the latest entry, top three bank and rouble
 * rates, and the newest row per name.
 */
using Models;

namespace DB_Services
{
    public interface IDataBaseServices
    {
        Task<int> GetMaxId(string table);
        string GetLastTimeBank();
        string GetLastTimeBirja();
        string GetLastTimeCbu();
        string GetLastTimeKripto();
        string GetLastTimeMarket();
        string GetLastTimeRegion();
        string GetLastTimeRubl();
        List<BankRate> GetLastExpensiveBankRate();
        List<BankRate> GetLastCheapBankRate();
        List<BankRate> GetLastExpensiveBankRateForBankir();
        List<BankRate> GetLastCheapBankRateForBankir();
        List<RublRate> GetLastExpensiveRublRate();
        List<RublRate> GetLastCheapRublRate();
        /// <summary>
        /// Rows come back as column-to-value maps, so ConvertHtml can render any table.
        /// </summary>
        List<IDictionary<string, object>> GetLastRates(string table, string nameColumn, bool today = false);
    }
}
