using System;
using System.IO;
using System.Linq;
using Xunit;

namespace beltenix.Tests
{
    /// <summary>Cargo details on the phone: sections, changes, files, operations, push notifications.</summary>
    [Collection("phone")]
    public class DetailsTests
    {
        /// <summary>
        /// The cargo the file test reaches through a notification, by id rather than by tapping its
        /// number.
        /// </summary>
        private const string FileCargo = "c0000000-0000-4000-8000-000000000001";

        private static PhoneHarness SignedIn()
        {
            var phone = new PhoneHarness();
            phone.SignIn("3800001", "cargo1");
            return phone;
        }

        /// <summary>
        /// Single requires exactly one server record with that number.
        /// </summary>
        private static Newtonsoft.Json.Linq.JObject Cargo(PhoneHarness phone, string number) =>
            phone.Server.Collections["SxRequestCollection"].Single(c => (string)c["SxNumber"] == number);

        [Fact]
        public void ChangedServiceAndProductShowAfterReopening()
        {
            using (var phone = SignedIn())
            {
                // Changes go to the server as they are made. Leaving the page and reopening
                // RQ10019 must show the chosen product and the full check, and SxIsFullCheck reads
                // back as True.
                Assert.Contains("Получатель: Иван Петренко", phone.Run("tap RQ10019"));
                Assert.Contains("(x) Авиа", phone.Run("tap Способ получения"));
                phone.Run("tap Хотите больше?");
                phone.Run("tap Полная проверка");
                phone.Run("tap Категория заказа");
                phone.Run("tap Электроника");
                phone.Run("tap Тип заказа");
                phone.Run("tap Телефон");
                phone.Run("back");
                phone.Run("tap RQ10019");
                Assert.Contains("(x) Телефон", phone.Run("tap Тип заказа"));
                Assert.Contains("(x) Полная проверка", phone.Run("tap Хотите больше?"));
                Assert.Equal("True", (string)Cargo(phone, "RQ10019")["SxIsFullCheck"]);
            }
        }

        /// <summary>Changes are taken only up to the China warehouse.</summary>
        [Theory]
        [InlineData("RQ10021", "Авиа", "60FFC182-F005-4997-86DE-DEE542F13032", true)]
        [InlineData("RQ10023", "Авиа", "60FFC182-F005-4997-86DE-DEE542F13032", false)]
        public void DeliveryTypeIsSavedOnlyWhileEditable(string number, string option, string transportKindId, bool saved)
        {
            using (var phone = SignedIn())
            {
                phone.Run("tap " + number);
                phone.Run("tap Способ получения");
                phone.Run("tap " + option);
                Assert.Equal(saved, string.Equals((string)Cargo(phone, number)["SxTransportKindId"], transportKindId, StringComparison.OrdinalIgnoreCase));
                // The text ') Полная проверка' matches the option whether it is ticked or not, so
                // this assert only checks that the services section is offered.
                Assert.Equal(saved, phone.Run("tap Хотите больше?").Contains(") Полная проверка"));
            }
        }

        [Fact]
        public void FailedSavePutsTheServiceBack()
        {
            using (var phone = SignedIn())
            {
                phone.Run("tap RQ10019");
                phone.Run("tap Хотите больше?");
                // The server stops after the services section is open, so only the save of the
                // tapped option fails and the tick goes back to '( )'.
                phone.Server.Stop();
                var screen = phone.Run("tap Полная проверка");
                Assert.Contains("Не удалось сохранить изменения", screen);
                Assert.Contains("( ) Полная проверка", screen);
            }
        }

        [Fact]
        public void FileDownloadsToThePhoneAndIsDeleted()
        {
            using (var phone = SignedIn())
            {
                // The notification opens FileCargo's details. Its invoice.txt is then saved under
                // the Download folder in the harness Home and compared byte for byte with the
                // server's file.
                phone.Run("notify entityName=SxRequest recordId=" + FileCargo);
                var screen = phone.Run("tap invoice.txt");
                var path = Path.Combine(phone.Home, "Download", "invoice.txt");
                Assert.Contains("Файл сохранён: " + path, screen);
                Assert.Equal(phone.Server.FileData("SxRequestFileCollection", new Guid("fa000000-0000-4000-8000-000000000001")), File.ReadAllBytes(path));
                Assert.DoesNotContain("invoice.txt", phone.Run("tap Удалить"));
                // Deleting removes the file from the screen and leaves the server's file
                // collection empty.
                Assert.Empty(phone.Server.Collections["SxRequestFileCollection"]);
            }
        }

        [Fact]
        public void OperationsOpenFromDetails()
        {
            using (var phone = SignedIn())
            {
                phone.Run("tap RQ10019");
                Assert.Contains("== OperationsPage", phone.Run("tap Операции"));
            }
        }

        /// <summary>
        /// An unknown cargo id and an empty id open no page and raise nothing marked '!!'. An
        /// SxOperation notification opens that operation's details with its number.
        /// </summary>
        [Theory]
        [InlineData("SxRequest", "c0000000-0000-4000-8000-000000000999", null)]
        [InlineData("SxRequest", "", null)]
        [InlineData("SxOperation", "f0000000-0000-4000-8000-000000000001", "OP-000101")]
        public void NotificationOpensItsOperationAndNothingForAnUnknownCargo(string entityName, string recordId, string number)
        {
            using (var phone = SignedIn())
            {
                var screen = phone.Run($"notify entityName={entityName} recordId={recordId}");
                Assert.DoesNotContain("!!", screen);
                Assert.Equal(number != null, screen.Contains("== OperationDetailsPage"));
                Assert.DoesNotContain("== DetailsPage", screen);
                if (number != null)
                {
                    Assert.Contains(number, screen);
                }
            }
        }
    }
}
