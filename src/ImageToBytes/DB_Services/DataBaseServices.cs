/*
 * Runs PostgreSQL queries on the rate tables through Dapper. Every method opens its own connection
 * from the "ImageToBytes" connection string and disposes it on return. LastRates builds the shared
 * query that picks the newest row per name. GetLastRates returns that query's rows as is, and
 * BestThree re-sorts them and keeps three. Other methods give a table's highest Id or the time of
 * its latest Date.
 */
using System.Configuration;
using Dapper;
using Models;
using Npgsql;

namespace DB_Services
{
    public class DataBaseServices : IDataBaseServices
    {
        public static NpgsqlConnection Connect()
        {
            return new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ImageToBytes"].ConnectionString);
        }

        public async Task<int> GetMaxId(string table)
        {
            using var connection = Connect();
            // COALESCE turns the NULL that MAX gives on an empty table into 0.
            return await connection.ExecuteScalarAsync<int>($"SELECT COALESCE(MAX(\"Id\"), 0) FROM \"{table}\"");
        }

        public string GetLastTimeBank() => GetLastTime("BankRate");
        public string GetLastTimeBirja() => GetLastTime("BirjaRate");
        public string GetLastTimeCbu() => GetLastTime("CbuRate");
        public string GetLastTimeKripto() => GetLastTime("KriptoCurrency");
        public string GetLastTimeMarket() => GetLastTime("MarketRate");
        public string GetLastTimeRegion() => GetLastTime("RegionRate");
        public string GetLastTimeRubl() => GetLastTime("RublRate");

        /// <summary>
        /// "Expensive" orders by buy rate from highest down, and "cheap" by sell rate from lowest
        /// up. The Bankir variants see only rows dated today.
        /// </summary>
        public List<BankRate> GetLastExpensiveBankRate() => BestThree<BankRate>("BankRate", "\"BuyRate\" DESC", false);
        public List<BankRate> GetLastCheapBankRate() => BestThree<BankRate>("BankRate", "\"SelRate\"", false);
        public List<BankRate> GetLastExpensiveBankRateForBankir() => BestThree<BankRate>("BankRate", "\"BuyRate\" DESC", true);
        public List<BankRate> GetLastCheapBankRateForBankir() => BestThree<BankRate>("BankRate", "\"SelRate\"", true);
        public List<RublRate> GetLastExpensiveRublRate() => BestThree<RublRate>("RublRate", "\"BuyRate\" DESC", false);
        public List<RublRate> GetLastCheapRublRate() => BestThree<RublRate>("RublRate", "\"SellRate\"", false);

        // The newest row of each name (of today's rows only, when today is set).
        public List<IDictionary<string, object>> GetLastRates(string table, string nameColumn, bool today = false)
        {
            using var connection = Connect();
            // Dapper's dynamic rows implement IDictionary, so each row maps column names to values
            // in query order.
            return connection.Query(LastRates(table, nameColumn, today)).Cast<IDictionary<string, object>>().ToList();
        }

        private static string LastRates(string table, string nameColumn, bool today)
        {
            var where = today ? "WHERE \"Date\"::date = CURRENT_DATE" : "";
            // DISTINCT ON keeps the first row of each name under this ORDER BY, which is the one
            // with the highest Id. For bank A with Ids 1 and 5 and bank B with Id 3, the query
            // returns A's Id 5 and B's Id 3. PostgreSQL needs the DISTINCT ON column to lead the
            // ORDER BY.
            return $"SELECT DISTINCT ON (\"{nameColumn}\") * FROM \"{table}\" {where} ORDER BY \"{nameColumn}\", \"Id\" DESC";
        }

        private static string GetLastTime(string table)
        {
            using var connection = Connect();
            // Gives "HH24:MI" text such as "14:05", or "" when the table has no rows and MAX
            // yields NULL.
            return connection.ExecuteScalar<string>($"SELECT to_char(MAX(\"Date\"), 'HH24:MI') FROM \"{table}\"") ?? "";
        }

        private static List<T> BestThree<T>(string table, string order, bool today)
        {
            using var connection = Connect();
            // The name column is always BankName, so only tables that have that column can be used
            // here.
            return connection.Query<T>($"SELECT * FROM ({LastRates(table, "BankName", today)}) last ORDER BY {order} LIMIT 3").ToList();
        }
    }
}
