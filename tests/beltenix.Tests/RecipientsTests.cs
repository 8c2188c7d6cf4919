using System;
using System.Linq;
using System.Threading.Tasks;
using beltenix.Models;
using beltenix.Services;
using Xunit;

namespace beltenix.Tests
{
    /// <summary>The recipients list of the seeded client, opened from the "Еще" tab.</summary>
    [Collection("phone")]
    public class RecipientsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test has its own server data and phone
        /// storage, and Dispose deletes both.
        /// </summary>
        private readonly PhoneHarness phone = new PhoneHarness();

        /// <summary>
        /// Signs in as the seeded client and opens the list; SignIn waits for the tabs to show, but
        /// the two taps after it run without waiting.
        /// </summary>
        public RecipientsTests()
        {
            phone.SignIn("380501112233", "cargo1");
            Run("tap Еще", "tap Получатели");
        }

        public void Dispose() => phone.Dispose();

        /// <summary>
        /// Runs the commands in order and returns only the screen after the last one; unlike Until
        /// it never looks again, so each step must show at once.
        /// </summary>
        private string Run(params string[] commands)
        {
            foreach (var command in commands)
                phone.Run(command);
            return phone.Screen;
        }

        /// <summary>
        /// Single throws when no receiver or more than one has the name, so a name used in a test
        /// must be unique in the collection.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject Stored(string name) =>
            phone.Server.Collections["SxReceiverCollection"].Single(x => (string)x["SxName"] == name);

        [Fact]
        public void ListShowsRecipientsOfEachType()
        {
            Assert.Contains("- Иван Петренко\n  Самовывоз", phone.Screen);
            Assert.Contains("- Мария Петренко\n  Meest Express, Адресная", phone.Screen);
            Assert.Contains("- Петр Иванов\n  Meest Express, Отделение", phone.Screen);
        }

        [Fact]
        public void NewBranchRecipientIsSavedAndListed()
        {
            // Builds a branch recipient step by step: the city is found by typing part of its
            // name, then a branch is picked from the list.
            var screen = Run("tap ic_add", "tap Отделение", "type NameEntry Олег Сидоренко", "type PhoneEntry 380671112233",
                "tap Город*", "type Поиск Ль", "tap Львов", "tap Отделение*", "tap Отделение №2", "tap Сохранить");

            Assert.Contains("- Олег Сидоренко\n  Meest Express, Отделение", screen);
            // The stored branch id must be the one of the branch that was picked.
            Assert.Equal("c5000000-0000-4000-8000-000000000003", (string)Stored("Олег Сидоренко")["SxMeestBranchId"]);
        }

        [Fact]
        public void NewDoorRecipientIsSavedAndListed()
        {
            var screen = Run("tap ic_add", "tap Адресная", "type NameEntry Анна Коваль", "type PhoneEntry 380931234567",
                "tap Город*", "tap Киев", "type StreetEntry Кр", "tap Крещатик", "type HouseEntry 5", "type FlatEntry 12", "tap Сохранить");

            Assert.Contains("- Анна Коваль\n  Meest Express, Адресная", screen);
            Assert.Equal("c4000000-0000-4000-8000-000000000001", (string)Stored("Анна Коваль")["SxMeestStreetId"]);
        }

        [Fact]
        public async Task StreetBranchAndCityAreFoundById()
        {
            Assert.Equal("Антоновича", (await new StreetService().FindStreet("c4000000-0000-4000-8000-000000000002")).Name);
            Assert.Equal("Отделение №5", (await new MeestBranchService().FindMeestBranch("c5000000-0000-4000-8000-000000000002")).Name);
            Assert.Equal("Львов", (await new CityService().GetCityInfo("c1000000-0000-4000-8000-000000000002")).Name);
        }

        [Fact]
        public void EditedRecipientKeepsTheChange()
        {
            // Only the name and house change; the reopened form must still show the old street
            // next to both changes.
            Run("tap Мария Петренко", "type NameEntry Мария Коваль", "type HouseEntry 30", "tap Сохранить");

            var screen = Run("tap Мария Коваль");
            Assert.Contains("<entry NameEntry: Мария Коваль>", screen);
            Assert.Contains("<entry StreetEntry: Крещатик>", screen);
            Assert.Contains("<entry HouseEntry: 30>", screen);
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            // No delivery type is tapped and no name typed, so Save stays disabled and the form
            // stays on the type selection view.
            var screen = Run("tap ic_add", "type PhoneEntry 380671112233", "tap Сохранить");

            Assert.Contains("== DeliveryTypeSelectionView", screen);
            Assert.Contains("[Сохранить] (disabled)", screen);
            // Still the three seeded receivers, so nothing reached the server.
            Assert.Equal(3, phone.Server.Collections["SxReceiverCollection"].Count);
        }

        /// <summary>Each type sends its own fields only; what it leaves null is not sent at all.</summary>
        [Theory]
        [InlineData(true, false, "SxDoor,SxName,SxPhone,SxTypeId")]
        [InlineData(false, false, "SxDoor,SxMeestBranchId,SxMeestCityId,SxName,SxPhone,SxTypeId")]
        [InlineData(false, true, "SxDoor,SxFlat,SxHouse,SxMeestCityId,SxMeestStreetId,SxName,SxPhone,SxTypeId")]
        public async Task RequestSendsTheFieldsOfItsType(bool pickup, bool door, string fields)
        {
            // Every id is filled whatever the type, so only the request decides which ones are
            // sent; pickup passes Guid.Empty as the city.
            var recipient = new Recipient
            {
                Name = "Тест",
                Phone = "380671112233",
                Door = door,
                MeestCityId = pickup ? Guid.Empty : Guid.NewGuid(),
                MeestBranchId = Guid.NewGuid(),
                MeestStreetId = Guid.NewGuid(),
                House = door ? "1" : null,
                Flat = door ? "2" : null
            };
            var service = new RecipientsService();
            var sxType = pickup ? Constants.PickupSxType : Constants.MeestOrNpSxType;

            Assert.True(await service.CreateRecipientAsync(recipient, sxType, pickup));
            var created = Stored("Тест");
            // Only Sx properties are compared, sorted ordinally, and create adds SxAccountId; for
            // pickup the expected text is SxAccountId,SxDoor,SxName,SxPhone,SxTypeId.
            Assert.Equal("SxAccountId," + fields, string.Join(",", created.Properties().Select(x => x.Name).Where(x => x.StartsWith("Sx")).OrderBy(x => x, StringComparer.Ordinal)));

            recipient.Id = Guid.Parse((string)created["Id"]);
            // Strips the stored object down to its Id, so after the update it holds only what the
            // update sent; ToList is needed because removing properties while enumerating them
            // would fail.
            created.Properties().Where(x => x.Name != "Id").ToList().ForEach(x => x.Remove());
            Assert.True(await service.UpdateRecipientAsync(recipient, sxType, pickup));
            // The update must send the same fields as create, without SxAccountId.
            Assert.Equal("Id," + fields, string.Join(",", created.Properties().Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal)));
        }
    }
}
