/*
 * Stores one MaxId per table name in the ImageToBytes table. SaveMaxId takes the table's current
 * highest Id from IDataBaseServices.GetMaxId and writes it. GetMaxId reads the stored value back.
 */
using Dapper;

namespace DB_Services
{
    // The id of the newest row of each rate table that its picture was last made from.
    public class ImageToBytes : IImageToBytes
    {
        private readonly IDataBaseServices dataBaseServices;
        public ImageToBytes(IDataBaseServices _dataBaseServices)
        {
            dataBaseServices = _dataBaseServices;
        }

        public async Task<int> GetMaxId(string name)
        {
            using var connection = DataBaseServices.Connect();
            // Gives 0 when no row holds this name. An empty rate table also gives 0.
            return await connection.ExecuteScalarAsync<int>("SELECT \"MaxId\" FROM \"ImageToBytes\" WHERE \"Name\" = @name", new { name });
        }

        public async Task SaveMaxId(string name)
        {
            var maxId = await dataBaseServices.GetMaxId(name);
            using var connection = DataBaseServices.Connect();
            // The name serves both as the table that GetMaxId reads and as the key here. The
            // upsert replaces any earlier value, so a table whose highest Id is 42 stores 42.
            await connection.ExecuteAsync("INSERT INTO \"ImageToBytes\" VALUES (@name, @maxId) ON CONFLICT (\"Name\") DO UPDATE SET \"MaxId\" = @maxId", new { name, maxId });
        }
    }
}
