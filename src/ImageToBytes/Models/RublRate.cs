/*
 * A rouble rate row. Its sell column is SellRate, unlike BankRate's SelRate.
 */
namespace Models
{
    public class RublRate
    {
        public string BankName { get; set; } = "";
        public decimal BuyRate { get; set; }
        public decimal SellRate { get; set; }
    }
}
