/*
 * CheckSendingDb stores these names as text in the CheckSending Currency column.
 */
namespace ViewModels
{
    public enum Currency
    {
        Default,
        BankRate,
        BirjaRate,
        CbuRate,
        MarketRate,
        RegionRate,
        RublRate,
        KriptoCurrency
    }
}
