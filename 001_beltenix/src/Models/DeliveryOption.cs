using beltenix.Enums;

namespace beltenix.Models
{
    public class DeliveryOption
    {
        public DeliveryOption()
        {

        }

        public DeliveryOption(string name, EDeliveryType deliveryType)
        {
            Name = name;
            DeliveryType = deliveryType;
        }

        public string Name { get; set; }
        public EDeliveryType  DeliveryType{ get; set; }
    }
}
