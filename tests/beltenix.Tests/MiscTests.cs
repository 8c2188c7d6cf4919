/*
 * Covers the Еще tab, which OpenMisc signs in to and opens. Each test follows one path: personal
 * data, bonuses, the manager, the info entries, or the feature switches that hide entries. It
 * checks the screen and, where something is saved, the server record.
 */
using System;
using Xunit;

[Collection("phone")]
public class MiscTests
{
    private static string OpenMisc(PhoneHarness phone, string login = "3800001", string password = "cargo1")
    {
        phone.SignIn(login, password);
        return phone.Run("tap Еще");
    }

    [Fact]
    public void SavesANewBirthDateThatShowsAfterReopening()
    {
        using (var phone = new PhoneHarness())
        {
            OpenMisc(phone);
            Assert.Contains("<date BirthDayPicker: 17.04.1988>", phone.Run("tap Личные данные"));
            phone.Run("type BirthDayPicker 05.06.1990");
            // Saving takes the ic_save button off the screen. After going back and reopening, the
            // picker shows the new date, which is also the server's anniversary Date.
            Assert.DoesNotContain("ic_save", phone.Run("tap ic_save"));
            phone.Run("back");

            Assert.Contains("<date BirthDayPicker: 05.06.1990>", phone.Run("tap Личные данные"));
            Assert.Equal(new DateTime(1990, 6, 5), (DateTime)phone.Server.Find("ContactAnniversaryCollection", new Guid("b1000000-0000-4000-8000-000000000001"))["Date"]);
        }
    }

    [Fact]
    public void ActivatesBonusesThenShowsTheHistory()
    {
        using (var phone = new PhoneHarness())
        {
            // User 3800002 has not activated bonuses, so the page offers АКТИВИРОВАТЬ. Activating
            // sets SxBonusesActivated and shows the empty history.
            OpenMisc(phone, "3800002", "cargo2");
            Assert.Contains("[АКТИВИРОВАТЬ]", phone.Run("tap Мои бонусы"));

            Assert.Contains("Упс... Тут пока пусто", phone.Run("tap АКТИВИРОВАТЬ"));
            Assert.True((bool)phone.Server.Find("AccountCollection", new Guid("a0000000-0000-4000-8000-000000000002"))["SxBonusesActivated"]);
        }
    }

    [Fact]
    public void ShowsTheBonusTotalPercentAndHistory()
    {
        using (var phone = new PhoneHarness())
        {
            OpenMisc(phone);
            var screen = phone.Run("tap Мои бонусы");

            // The harness puts each value on its own line: first the total 35, then the current
            // percent, then each cargo's accrual and balance.
            Assert.Contains("35\nТекущий %:\n3%", screen);
            Assert.Contains("RQ10007\n  Начислено: 25\n  Остаток: 45", screen);
        }
    }

    [Fact]
    public void ShowsTheManagerAndOpensAndClosesTheChat()
    {
        using (var phone = new PhoneHarness())
        {
            OpenMisc(phone);
            Assert.Contains("Анна Менеджер", phone.Run("tap Менеджер"));
            Assert.Contains("[open] tel:+380445550102", phone.Run("tap Телефон"));

            Assert.Contains("ManagerChatPopupView (popup)", phone.Run("tap Написать менеджеру"));
            // Closing the chat popup returns to the manager page.
            Assert.Contains("== ManagerPageView", phone.Run("tap ic_close_popup"));
        }
    }

    [Theory]
    [InlineData("О компании", "[open] http://www.carrier.example/")]
    [InlineData("Контакты", "ООО «Пример Карго»")]
    [InlineData("Грузы на хранении", "<list CargosList: 1-7 of 7>")]
    public void OpensEachEntry(string entry, string expected)
    {
        using (var phone = new PhoneHarness())
        {
            OpenMisc(phone);
            Assert.Contains(expected, phone.Run("tap " + entry));
        }
    }

    [Theory]
    [InlineData("7E52B7B8-C044-4B82-935A-E3EF41C315D0", "Мои бонусы")]
    [InlineData("19a5a0e2-3981-478c-8cd7-68bc0037fecc", "Контакты")]
    public void HidesAnEntryWhoseFeatureIsDisabled(string settingId, string entry)
    {
        using (var phone = new PhoneHarness())
        {
            // Switching a feature setting off on the server before sign-in hides its entry from
            // the Еще screen that OpenMisc returns.
            phone.Server.Find("SxFeatureSettingsCollection", new Guid(settingId))["SxEnable"] = false;

            Assert.DoesNotContain(entry, OpenMisc(phone));
        }
    }
}
