/*
 * Dapper fills these properties from BankRate columns of the same name.
 */
namespace Models
{
    public class BankRate
    {
        public string BankName { get; set; } = "";
        public decimal BuyRate { get; set; }
        public decimal SelRate { get; set; }
    }
}
