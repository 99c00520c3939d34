/*
 * Currency entry with its code, symbol and decimal Rate, and IsBase marking the base currency.
 */
namespace SytaBex.Models
{
    public class Currency
    {
        public int idCurrency{ get; set; }
        public string Code { get; set; }
        public string Symbol { get; set; }
        public decimal Rate { get; set; }
        public bool IsBase { get; set; }
    }
}
