// Start, sign in, sign up, password recovery and log out, on the phone stand-in against the server stand-in.
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using beltenix.Controls;
using beltenix.Services;
using beltenix.Views;
using Xamarin.Forms;
using Xunit;

namespace beltenix.Tests
{
    /// <summary>
    /// [Collection("phone")] puts these tests in one xUnit collection with the other phone tests,
    /// so xUnit runs them one after another rather than in parallel.
    /// </summary>
    [Collection("phone")]
    public class AuthTests
    {
        [Fact]
        public void StartOpensSignInThenTheTabsOnceSignedIn()
        {
            using (var h = new PhoneHarness())
            {
                // A fresh harness starts signed out on AuthPage. After a sign-in, Restart must
                // land straight on the tabs, so the session has to survive the restart.
                Assert.StartsWith("== AuthPage", h.Screen);
                h.SignIn("3800001", "cargo1");
                Assert.Contains("tabs: *Грузы", h.Restart());
            }
        }

        [Fact]
        public void StartWithoutTheServerShowsNoConnection()
        {
            using (var h = new PhoneHarness())
            {
                Assert.DoesNotContain("Нет соединения с Интернетом", h.Screen);
                // The server is stopped only after the first screen was checked clean. The
                // no-connection message after the restart therefore comes from the failed start
                // and not from the opening state.
                h.Server.Stop();
                Assert.Contains("Нет соединения с Интернетом", h.Restart());
            }
        }

        [Fact]
        public void SignInRefusesAnEmptyFieldAndAWrongPassword()
        {
            using (var h = new PhoneHarness())
            {
                // Only the login is typed, so the empty password alone keeps the Вход button
                // disabled.
                Assert.Contains("[Вход] (disabled)", h.Run("type txtlogin 380501112233"));
                Assert.Contains("Неверный логин или пароль!", h.SignIn("380501112233", "wrong"));
                // The alert for the wrong password must be dismissed before the form takes the
                // next sign-in.
                h.Run("tap OK");
                Assert.Contains("tabs: *Грузы", h.SignIn("380501112233", "cargo1"));
            }
        }

        /// <summary>
        /// Opens sign-up and fills every field with values that pass its rules. The caller taps
        /// btnaccept.
        /// </summary>
        private static void FillSignUp(PhoneHarness h)
        {
            h.Run("tap Зарегистрироваться");
            h.Run("type NameEntry Тарас Шевчук");
            h.Run("type EmailEntry taras@mail.example");
            h.Run("type PhoneEntry 380931112244");
            h.Run("type PasswordEntry secret1");
            h.Run("type RepeatPasswordEntry secret1");
        }

        [Fact]
        public void SignUpThenSignIn()
        {
            using (var h = new PhoneHarness())
            {
                FillSignUp(h);
                Assert.Contains("Спасибо за регистрацию", h.Until("tap btnaccept", "Спасибо"));
                Assert.StartsWith("== AuthPage", h.Run("tap OK"));
                // Single proves the sign-up stored exactly one contact with the new phone: not
                // zero and not a duplicate.
                Assert.Single(h.Server.Collections["ContactCollection"], c => (string)c["Phone"] == "380931112244");
                Assert.Contains("tabs: *Грузы", h.SignIn("380931112244", "secret1"));
            }
        }

        [Theory]
        [InlineData("ContactCollection")]
        [InlineData("AccountCollection")]
        public void SignUpReportsAContactOrAccountTheServerDidNotCreate(string collection)
        {
            using (var h = new PhoneHarness())
            {
                FillSignUp(h);
                h.Server.Collections.Remove(collection);
                Assert.Contains("Произошла ошибка!", h.Until("tap btnaccept", "Произошла ошибка!", "Спасибо"));
            }
        }

        [Fact]
        public void RecoveredPasswordSignsIn()
        {
            using (var h = new PhoneHarness())
            {
                h.Run("tap Забыли пароль?");
                h.Run("type Телефон (380) 671234567");
                h.Until("tap Отправить", "Код из СМС");
                var account = h.Server.Collections["AccountCollection"].Single(a => (string)a["Phone"] == "380671234567");
                h.Run("type Код из СМС " + (string)account["SxKey"]);
                h.Run("type Новый пароль fre#h1");
                h.Run("type Повторите пароль fre#h1");
                // A password with '#' is refused without saving. The success text is absent and
                // the stored SxTrackPass stays cargo2.
                Assert.DoesNotContain("сохранен", h.Run("tap Продолжить"));
                Assert.Equal("cargo2", (string)account["SxTrackPass"]);
                h.Run("type Новый пароль fresh1");
                h.Run("type Повторите пароль fresh1");
                Assert.Contains("Ваш новый пароль успешно сохранен", h.Until("tap Продолжить", "сохранен"));
                Assert.StartsWith("== AuthPage", h.Run("tap Перейти ко входу"));
                Assert.Contains("tabs: *Грузы", h.SignIn("380671234567", "fresh1"));
            }
        }

        [Fact]
        public void LogOutReturnsToSignInAndARestartStaysThere()
        {
            using (var h = new PhoneHarness())
            {
                h.SignIn("3800001", "cargo1");
                h.Run("tap Еще");
                Assert.StartsWith("== AuthPage", h.Run("tap Выйти"));
                h.SignIn("3800002", "cargo2");
                Assert.Contains("У вас пока нет грузов", h.Until("back", "У вас пока нет грузов"));
                h.Run("tap Еще");
                h.Run("tap Выйти");
                // After a log-out, a restart stays on AuthPage, so logging out also ends the
                // session kept across restarts.
                Assert.StartsWith("== AuthPage", h.Restart());
            }
        }

        [Fact]
        public void RecoveryRefusesAnUnknownPhoneAMismatchAndAWrongCode()
        {
            using (var h = new PhoneHarness())
            {
                h.Run("tap Забыли пароль?");
                h.Run("type Телефон (380) 999999999");
                Assert.Contains("~ Произошла ошибка!", h.Until("tap Отправить", "Произошла ошибка"));
                h.Run("type Телефон (380) 501112233");
                h.Until("tap Отправить", "Код из СМС");
                h.Run("type Код из СМС 000000");
                h.Run("type Новый пароль fresh1");
                h.Run("type Повторите пароль fresh2");
                // The mismatch is reported straight after the tap, through Run rather than Until.
                Assert.Contains("Пароли не совпадают", h.Run("tap Продолжить"));
                h.Run("type Повторите пароль fresh1");
                Assert.Contains("~ Произошла ошибка!", h.Until("tap Продолжить", "Произошла ошибка"));
                Assert.Equal("cargo1", (string)h.Server.Collections["AccountCollection"].Single(a => (string)a["Phone"] == "380501112233")["SxTrackPass"]);
            }
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit share one PhoneHarness across this class's tests and dispose it
    /// after the last one.
    /// </summary>
    [Collection("phone")]
    public class AuthRuleTests : IClassFixture<PhoneHarness>
    {
        public AuthRuleTests(PhoneHarness h)
        {
            // A client whose code is his phone number, as the login's placeholder has it.
            h.Server.Collections["AccountCollection"].Single(a => (string)a["Phone"] == "380671234567")["Code"] = "380671234567";
        }

        /// <summary>
        /// The first three logins are the account's number in other notations, all normalised to
        /// 380671234567, which is also its Code. The last is the bare ten-digit number paired with
        /// cargo1 rather than the account's cargo2, and it is refused.
        /// </summary>
        [Theory]
        [InlineData("+38 (067) 123-45-67", "cargo2", true)]
        [InlineData("067_123_45_67", "cargo2", true)]
        [InlineData("8 067 123 45 67", "cargo2", true)]
        [InlineData("0671234567", "cargo1", false)]
        public async Task LoginAsyncMatchesTheNormalisedCodeOrTheTypedPhone(string login, string password, bool signedIn)
        {
            Assert.Equal(signedIn, await new AuthorizationService().LoginAsync(login, password));
        }

        /// <summary>
        /// Each row breaks one rule: an empty name, an e-mail without a dotted domain, a phone
        /// without the 380 prefix, a five-character password, a password with '#', or a repeat that
        /// differs.
        /// </summary>
        [Theory]
        [InlineData("", "taras@mail.example", "380931112244", "secret1", "secret1", false)]
        [InlineData("Тарас", "taras@mail", "380931112244", "secret1", "secret1", false)]
        [InlineData("Тарас", "taras@mail.example", "0931112244", "secret1", "secret1", false)]
        [InlineData("Тарас", "taras@mail.example", "380931112244", "sec12", "sec12", false)]
        [InlineData("Тарас", "taras@mail.example", "380931112244", "secr#t1", "secr#t1", false)]
        [InlineData("Тарас", "taras@mail.example", "380931112244", "secret1", "secret2", false)]
        public void SignUpIsOfferedOnlyForACompleteForm(string name, string email, string phone, string password, string repeat, bool offered)
        {
            var page = new SignUpPage();
            page.FindByName<TitledEntry>("NameEntry").Text = name;
            page.FindByName<TitledEntry>("EmailEntry").Text = email;
            page.FindByName<TitledEntry>("PhoneEntry").Text = phone;
            page.FindByName<TitledEntry>("PasswordEntry").Text = password;
            page.FindByName<TitledEntry>("RepeatPasswordEntry").Text = repeat;
            // Setting Text on the entries is enough to re-run the page's checks, so btnaccept's
            // IsEnabled reflects the whole form.
            Assert.Equal(offered, page.FindByName<Button>("btnaccept").IsEnabled);
        }
    }
}
