namespace beltenix
{
    /// <summary>
    /// Russian captions that the XAML reads with x:Static.
    /// </summary>
    public static class LocalizedString
    {
        public static readonly string NewCargo = "Новый груз";
        public static readonly string INFOS_GOODS = "Информация о грузе";
        public static readonly string DELIVERY_METHOD = "Способ доставки";
    }
}
