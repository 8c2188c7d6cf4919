/*
 * Pairs a display name with a delivery type and builds the fixed list of selectable options.
 */
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The three transport kinds, each with its icon, as a list to choose from.
        /// </summary>
        public static List<SelectableData<DeliveryOption>> CreateSelectableList()
        {
            // Gives Авиа, Море and Поезд in that order. Each icon is found by mapping the delivery
            // type to an ID through Constants.TransportKindIDs, then that ID to an icon name
            // through Constants.TransportKindIcons.
            return new[] { new DeliveryOption("Авиа", EDeliveryType.Avia), new DeliveryOption("Море", EDeliveryType.Sea), new DeliveryOption("Поезд", EDeliveryType.Train) }
                .Select(x => new SelectableData<DeliveryOption>(x) { IconName = Constants.TransportKindIcons[Constants.TransportKindIDs[x.DeliveryType]] })
                .ToList();
        }
    }
}
