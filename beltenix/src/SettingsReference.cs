/*
 * Holds setting record identifiers as GUID-formatted strings in mixed letter case, so plain string
 * comparisons against them are case-sensitive.
 */
namespace beltenix
{
    public static class SettingsReference
    {
        public static string LiqpayMoneyMultiplierId = "61bd24c9-2f1b-47fb-a24b-c6c9c38e7c9a";
        public static string BonusesVisibilitySettings = "7E52B7B8-C044-4B82-935A-E3EF41C315D0";
        public static string ContactsVisibilitySettings = "19a5a0e2-3981-478c-8cd7-68bc0037fecc";
    }
}
