/*
 * The per-day sending counter that CheckSendingDb stores.
 */
using Models;
using ViewModels;

namespace DB_Services
{
    public interface ICheckSendingDb
    {
        Task<CheckSending?> GetLastSending();
        void Update(Currency currency);
    }
}
