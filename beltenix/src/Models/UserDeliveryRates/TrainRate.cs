/*
 * Train tariff figures: the SxNotDanger rate and the SxInsurance value, both decimal.
 */
namespace beltenix.Models.UserDeliveryRates
{
    public class TrainRate
    {
        public decimal SxNotDanger { get; set; }

        public decimal SxInsurance { get; set; }
    }
}
