/*
 * Keeps a per-day counter in the CheckSending table, one row per currency and date. Update raises
 * the counter for a given currency, and GetLastSending reads back only the Default currency's
 * count for today.
 */
using Dapper;
using Models;
using ViewModels;

namespace DB_Services
{
    // How often each currency's default publication ran on a day.
    public class CheckSendingDb : ICheckSendingDb
    {
        public async Task<CheckSending?> GetLastSending()
        {
            using var connection = DataBaseServices.Connect();
            // Gives null when Default has no row dated today. The (Currency, Date) conflict key
            // allows at most one row to match.
            return await connection.QuerySingleOrDefaultAsync<CheckSending>("SELECT \"GetLastImageGenerate\" FROM \"CheckSending\" WHERE \"Currency\" = @currency AND \"Date\" = CURRENT_DATE", new { currency = Currency.Default.ToString() });
        }

        public void Update(Currency currency)
        {
            using var connection = DataBaseServices.Connect();
            // The first call of a day inserts a count of 1. Each later call that day for the same
            // currency adds 1, so three calls leave 3.
            connection.Execute("INSERT INTO \"CheckSending\" VALUES (@currency, CURRENT_DATE, 1) ON CONFLICT (\"Currency\", \"Date\") DO UPDATE SET \"GetLastImageGenerate\" = \"CheckSending\".\"GetLastImageGenerate\" + 1", new { currency = currency.ToString() });
        }
    }
}
