/*
 * Delivery types; CalcPageViewModel picks the user's tariff by these three values.
 */
namespace beltenix.Enums
{
    public enum EDeliveryType
    {
        Avia,
        Sea,
        Train
    }
}
