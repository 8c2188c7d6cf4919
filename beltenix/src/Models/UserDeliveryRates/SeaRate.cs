/*
 * Sea tariff figures: the SxNotDanger rate and the SxInsurance value, both decimal.
 */
namespace beltenix.Models.UserDeliveryRates
{
    public class SeaRate
    {
        public decimal SxNotDanger { get; set; }

        public decimal SxInsurance { get; set; }
    }
}
