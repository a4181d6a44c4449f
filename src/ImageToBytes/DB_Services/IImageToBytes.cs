/*
 * Reads and stores one remembered highest row id per table name.
 */
namespace DB_Services
{
    public interface IImageToBytes
    {
        Task<int> GetMaxId(string name);
        Task SaveMaxId(string name);
    }
}
