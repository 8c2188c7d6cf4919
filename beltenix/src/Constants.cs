/*
 * Holds the app's shared static lookup data: GUID identifiers keyed by delivery type and by
 * trade-term code, icon names keyed by transport GUID, service endpoints and the XML namespaces
 * used to read Atom-formatted data service responses, contact links, limits, status names and
 * password patterns. Apart from the three readonly GUIDs, every field is public static and
 * writable, so any code can replace a value at runtime. A delivery type reaches its icon in two
 * steps: TransportKindIDs gives the GUID, and TransportKindIcons maps that GUID to an icon name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using beltenix.Enums;
using Xamarin.Forms;

namespace beltenix
{
    public static class Constants
    {
        public static readonly Guid PickupSxType = Guid.Parse("ab31305f-7c6d-4158-bd0a-760ac7897755");
        public static readonly Guid MeestOrNpSxType = Guid.Parse("50df77d0-7b1f-4dbc-a02d-7b6ebb95dfd0");
        public static readonly Guid SuperuserId = Guid.Parse("410006E1-CA4E-4502-A9EC-E54D922D2C00");
        /// <summary>
        /// TransportKindIDs and CargoKindIDs hold entries for Avia, Sea and Train only; indexing
        /// either one with another delivery type throws KeyNotFoundException, so TryGetValue is
        /// needed wherever other values can arrive.
        /// </summary>
        public static Dictionary<EDeliveryType, Guid> TransportKindIDs = new Dictionary<EDeliveryType, Guid> {
            { EDeliveryType.Avia, Guid.Parse("60FFC182-F005-4997-86DE-DEE542F13032") },
            { EDeliveryType.Sea, Guid.Parse("484A7D65-A1E6-465B-874A-19351A61710A") },
            { EDeliveryType.Train, Guid.Parse("D2DC4F65-6715-435C-83E4-6BC13E06FFA2") },
        };
        public static Dictionary<EDeliveryType, Guid> CargoKindIDs = new Dictionary<EDeliveryType, Guid> {
            { EDeliveryType.Avia, Guid.Parse("D3A92BBD-51A1-4235-B8BD-C6FC91004144") },
            { EDeliveryType.Sea, Guid.Parse("026B2C31-082A-4C57-8AF4-E3A109AC9E1D") },
            { EDeliveryType.Train, Guid.Parse("B7E2E584-F2DE-438B-B4C4-7489EA0EC0B3") },
        };
        /// <summary>
        /// The keys repeat the GUID values in TransportKindIDs; if a GUID changes in one dictionary
        /// without the other, the two-step icon lookup fails for that transport kind.
        /// </summary>
        public static Dictionary<Guid, string> TransportKindIcons = new Dictionary<Guid, string> {
            { Guid.Parse("60FFC182-F005-4997-86DE-DEE542F13032"), "ic_plain" },
            { Guid.Parse("484A7D65-A1E6-465B-874A-19351A61710A"), "ic_ship" },
            { Guid.Parse("D2DC4F65-6715-435C-83E4-6BC13E06FFA2"), "ic_train" }
        };
        /// <summary>
        /// The keys are upper-case three-letter codes compared with the default case-sensitive
        /// string comparer, so "fob" finds nothing while "FOB" does.
        /// </summary>
        public static Dictionary<string, Guid> DeliveryConditionsIDs = new Dictionary<string, Guid> { 
            { "DEQ", Guid.Parse("04752C62-2A5D-4010-8696-16A14314A65A") },
            { "FOB", Guid.Parse("FD135FE9-AA69-4F21-8DDC-2C022B242E00") },
            { "FAS", Guid.Parse("53354E98-7153-4C27-B3C8-313EEFC9EAE7") }, 
            { "DDU", Guid.Parse("5AE5B78B-8988-4C82-A795-5856B9A857B4") },
            { "CFR", Guid.Parse("95FB5E2B-8757-461A-9E11-79F1B6CF1285") }, 
            { "DES", Guid.Parse("3C8DD40A-BE84-4183-A5D9-8402B6555708") }, 
            { "CIF", Guid.Parse("54F0F0EB-1159-432D-AB55-B8ED18E0E571") }, 
            { "EXW", Guid.Parse("33CC76EB-BEC5-49DF-8C65-BA1E18525B2E") }, 
            { "DAF", Guid.Parse("17284A00-B5E1-4198-BFD3-C6FFAE62BE88") }, 
            { "CPT", Guid.Parse("0380B26D-4B09-4DE6-9848-D9D8AC2C408C") }, 
            { "CIP", Guid.Parse("B6590301-5238-499E-BC4D-DC40AA3E2D57") }, 
            { "DDP", Guid.Parse("F3EB7097-15BD-41F8-954E-E82281454C17") },
            { "FCA", Guid.Parse("288378CE-1B7A-4903-A8A8-F0DB2488492F") }
        };

        /// <summary>
        /// This is read once, when the class is first used, and takes only the first character of
        /// the separator string. For example, an en-US UI culture gives '.'. A culture change made
        /// later does not update it.
        /// </summary>
        public static char separator = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator[0];

        public static string serverUri = @"https://bpm.cargo.example/0/ServiceModel/EntityDataService.svc/";
        public static string authServiceUri = @"https://bpm.cargo.example/ServiceModel/AuthService.svc/Login";
        /// <summary>
        /// The restore code is appended directly after "Code=", so the caller must pass a value
        /// that is already valid in a query string.
        /// </summary>
        public static string restorePasswordUri = @"https://bpm.example/0/ServiceModel/ProcessEngineService.svc/SxRestorePassword/Execute?Code=";
        /// <summary>
        /// These XNamespace values combine with local names through the + operator. For example,
        /// atom + "entry" forms the XName of an Atom entry element, and ds + a property name forms
        /// the XName of a data service property element.
        /// </summary>
        public static System.Xml.Linq.XNamespace ds = "http://schemas.microsoft.com/ado/2007/08/dataservices";
        public static System.Xml.Linq.XNamespace dsmd = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
        public static System.Xml.Linq.XNamespace atom = "http://www.w3.org/2005/Atom";
        public static string bpmuser = "Supervisor";
        public static string bpmpassword = "<BPM_PASSWORD>";

        public static string messenger = "https://m.me/examplecargo";
        public static string telegram = "https://t.me/examplecargo_bot";
        public static string instagram = "https://www.instagram.com/examplecargo/";
        public static string fb = "https://www.facebook.com/examplecargo";
        public static string viber = "viber://pa?chatURI=examplecargo";

        /// <summary>
        /// The tel: and mailto: prefixes make these strings complete URIs that can be handed to the
        /// platform to open the dialer or mail app.
        /// </summary>
        public static string phone = "tel:+38 (044) 555-01-00";
        public static string phone2 = "tel:+38 (097) 555-01-01";
        public static string email = "mailto:hello@cargo.example";
        public static string companyName = "ООО «Пример Карго»";
        public static string adress = "ул. Примерная, 1";
        /// <summary>
        /// The embedded \r\n splits the hours into two lines when the text is displayed.
        /// </summary>
        public static string worktime = "Пн-Чт: 9:00-18:00\r\nПт: 09:00-17:00";

        public static int ITEMS_PER_LOAD = 20;

        public static decimal MAX_PAYMENT_LIMIT = 1000;

        /// <summary>
        /// These names mix an "English/Russian" form with Russian-only entries. DefaultCargoQuery
        /// matches three of them by exact prefix, so changing any of those entries means changing
        /// the query too.
        /// </summary>
        public static List<string> Statuses = new List<string>
        {
            "Identification/Идентификация",
            "Waiting/Ожидается на складе",
            "WH China/Китай склад",
            "Consolidation/В консолидации",
            "Shipping/В пути",
            "WH Europe/Европа склад",
            "WH Transit/Склад Транзит",
            "WH Lviv/Склад Львов",
            "WH Kyiv/Киев склад",
            "WH Meest Express",
            "Готова к выдаче",
            "Передана в службу доставки",
            "Частично передана клиенту",
            "Передана клиенту",
            "Complete/Завершена",
            "Canceled/Отменена"
        };

        /// <summary>
        /// This filter excludes requests whose state name starts with one of the three final
        /// statuses. Because it uses startswith, a name with extra trailing text is excluded as
        /// well.
        /// </summary>
        public static string DefaultCargoQuery = "(not (startswith(SxRequestState/Name, 'Передана клиенту') or startswith(SxRequestState/Name, 'Complete/Завершена') or startswith(SxRequestState/Name, 'Canceled/Отменена')))";

        /// <summary>
        /// The pattern rejects any '#', '%', '&amp;' or '@'. Because the star can backtrack to the
        /// start, the lookahead means the whole value must be at least five characters long. For
        /// example, "abcd" fails, "abcde" passes and "abc#de" fails.
        /// </summary>
        public static string PasswordRegExpressionFull = @"^[^#%&@]*(?=.{5,})[^#%&@]*$";
        /// <summary>
        /// The lookahead .{0,} always succeeds, so this pattern only rejects the characters '#',
        /// '%', '&amp;' and '@'. An empty string matches.
        /// </summary>
        public static string PasswordRegExpressionShort = @"^[^#%&@]*(?=.{0,})[^#%&@]*$";
    }
}
