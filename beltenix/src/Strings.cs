/*
 * Holds Russian user-interface text. The first three values are const, so the compiler copies them
 * into calling code at build time. The rest are static readonly status and delivery labels, read
 * at runtime. Several status labels are worded differently from the entries in Constants.Statuses:
 * "Склад Китай" appears there as "Китай склад", and "Передан" as "Передана". Matching one list
 * against the other by text therefore fails for those entries.
 */
using System.Resources;

namespace beltenix
{
    public static class Strings
    {
        public const string SelectOperations = "Выбрать несколько операций";
        public const string CancelSelectedOperations = "Отменить выбор";
        public const string PaySelectedOperations = "Оплатить выбранные операции";

        public static readonly string Identification = "Идентификация";
        public static readonly string Waiting = "Ожидается на складе";
        public static readonly string ChinaWarehouse = "Склад Китай";
        public static readonly string Shipping = "В пути";
        public static readonly string LvivWarehouse = "Склад Львов";
        public static readonly string KiyvWarehouse = "Склад Киев";
        public static readonly string Ready = "Готова к выдаче";
        public static readonly string DeliveryReady = "Передан в службу доставки";
        public static readonly string Finished = "Передана клиенту";
        public static readonly string Canceled = "Отменена";
        public static readonly string UnitDelivery = "Отделение";
        public static readonly string DoorDelivery = "Адресная";
        public static readonly string NewPostDelivery = "Нова Пошта";
        public static readonly string MeestDelivery = "Meest Express";
        public static readonly string Pickup = "Самовывоз";
    }
}
