// Finances: the balance and operation lists, operation details, selecting operations and paying them through LiqPay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using beltenix.Controls;
using beltenix.Models;
using beltenix.Models.Operations;
using beltenix.ViewModels;
using beltenix.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its own
/// PhoneHarness.
/// </summary>
[Collection("phone")]
public sealed class FinanceTests : IDisposable
{
    /// <summary>
    /// Server records checked after OP-000104 and OP-000107 are selected and paid.
    /// </summary>
    private static readonly Guid Op104 = Guid.Parse("f0000000-0000-4000-8000-000000000004");
    private static readonly Guid Op107 = Guid.Parse("f0000000-0000-4000-8000-000000000007");
    private readonly PhoneHarness phone = new PhoneHarness();

    public void Dispose() => phone.Dispose();

    private string OpenUnpaid()
    {
        phone.SignIn("380501112233", "cargo1");
        phone.Run("tap Финансы");
        return phone.Run("tap НЕОПЛАЧЕННЫЕ СЧЕТА");
    }

    /// <summary>
    /// Selection mode and payment both start from the ic_more menu, and the two operations are
    /// ticked in between.
    /// </summary>
    private string PayTwo()
    {
        OpenUnpaid();
        phone.Run("tap ic_more");
        phone.Run("tap Выбрать несколько операций");
        phone.Run("tap OP-000104");
        phone.Run("tap OP-000107");
        phone.Run("tap ic_more");
        return phone.Run("tap Оплатить выбранные операции");
    }

    /// <summary>
    /// The payment form is the topmost page on the modal stack.
    /// </summary>
    private static LiqPayPageView PaymentPage => (LiqPayPageView)Application.Current.MainPage.Navigation.ModalStack.Last();

    [Fact]
    public void FinancesTab_ShowsBalancePaidAndUnpaidOperations()
    {
        var unpaid = OpenUnpaid();

        // -215.50 $ is the balance, and the tab badge counts the four unpaid operations listed.
        Assert.Contains("-215.50 $", unpaid);
        Assert.Contains("Финансы (4)", unpaid);
        Assert.All(new[] { "OP-000103", "OP-000104", "OP-000105", "OP-000107" }, n => Assert.Contains(n, unpaid));
        Assert.DoesNotContain("MF-000106", unpaid);
        var paid = phone.Run("tap ОПЛАЧЕННЫЕ СЧЕТА");
        Assert.Contains("OP-000101", paid);
        Assert.DoesNotContain("OP-000103", paid);
    }

    [Fact]
    public void Operation_OpensWithItsDetails()
    {
        OpenUnpaid();

        var screen = phone.Run("tap OP-000104");

        Assert.Contains("== OperationDetailsPage: OP-000104", screen);
        Assert.Contains("RQ10004", screen);
        Assert.Contains("2490", screen);
        Assert.Contains("[Оплатить]", screen);
    }

    [Fact]
    public void PayingTwoSelected_OpensFormForTheirSum_AndLeavesThemUnpaid()
    {
        var screen = PayTwo();

        Assert.Contains("== LiqPayPageView (modal)", screen);
        // The LiqPay form carries its request as a base64 'data' field. Decoding it gives JSON
        // whose amount is (2490 + 1245) / 0.9725, about 3840.617, in UAH.
        var data = Regex.Match(((HtmlWebViewSource)PaymentPage.FindByName<PaymentWebView>("PaymentWebView").Source).Html, "name=\"data\" value=\"([^\"]+)\"").Groups[1].Value;
        var form = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data)));
        Assert.Equal((2490 + 1245) / 0.9725, (double)form["amount"], 6);
        Assert.Equal("UAH", (string)form["currency"]);
        // Closing the form returns to the list and leaves SxConfirmed unset on the server.
        screen = phone.Run("tap ic_close_popup");
        Assert.Contains("== FinancialOperationsView", screen);
        Assert.Null(phone.Server.Find("SxOperationCollection", Op104)["SxConfirmed"]);
    }

    /// <summary>On a phone whose clock is east of UTC, the payment date still goes out in UTC.</summary>
    [Fact]
    public void SuccessUrl_FinishesEachPaidOperation()
    {
        var zone = Environment.GetEnvironmentVariable("TZ");
        // Setting TZ and clearing TimeZoneInfo's cache makes the local zone Tokyo, nine hours
        // ahead of UTC, for this test only. The finally block restores both.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            PayTwo();

            // Setting CurrentUrl to the success URL on the main thread stands for the payment page
            // reporting success.
            Device.BeginInvokeOnMainThread(() => PaymentPage.FindByName<PaymentWebView>("PaymentWebView").CurrentUrl = "http://127.0.0.1/checkout/success/");
            var screen = phone.Until("show", "== FinancialOperationsView");

            Assert.Contains("== FinancialOperationsView", screen);
            Assert.All(new[] { Op104, Op107 }, id => Assert.True((bool)phone.Server.Find("SxOperationCollection", id)["SxConfirmed"]));
            // A payment date sent in Tokyo time would sit nine hours past DateTime.UtcNow and miss
            // this five-minute window.
            Assert.All(new[] { Op104, Op107 }, id => Assert.InRange((DateTime)phone.Server.Find("SxOperationCollection", id)["SxPaymentDate"], DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void WithoutKeys_PaymentServiceIsUnavailable()
    {
        // Emptying the financial settings removes the payment keys. Оплатить then shows the
        // unavailable alert, and OK returns to the details.
        phone.Server.Collections["SxFinancialSettingsCollection"].Clear();
        OpenUnpaid();
        phone.Run("tap OP-000104");

        var screen = phone.Run("tap Оплатить");

        Assert.Contains("! Сервис недоступен", screen);
        Assert.Contains("== OperationDetailsPage", phone.Run("tap OK"));
    }

    private static Operation Op(string currency, bool completed, decimal amountBase) =>
        new Operation { SxCompleted = completed, SxAmountBase = amountBase, Currency = new Currency { Name = currency } };

    /// <summary>
    /// The rows set the limit: with 600 already ticked, 400 more is taken but 401 is not. A USD or
    /// completed operation is refused.
    /// </summary>
    [Theory]
    [InlineData("USD", false, 60, 0, false)]
    [InlineData("UAH", true, 60, 0, false)]
    [InlineData("UAH", false, 400, 600, true)]
    [InlineData("UAH", false, 401, 600, false)]
    public void Selection_TakesUnpaidUahOperationsWithinTheLimit(string currency, bool completed, decimal amountBase, decimal selectedBefore, bool selected)
    {
        var vm = new OperationsPageViewModel(Guid.Empty, "RQ1", new List<Operation> { Op("UAH", false, selectedBefore), Op(currency, completed, amountBase) });
        // Called before the checks, so rows that cannot be paid are marked first. The first
        // operation is then checked, so its amount counts toward the limit.
        vm.DisableUnselectableOperations();

        vm.CheckPaymentOperation(vm.CargoOperationList[0]);
        vm.CheckPaymentOperation(vm.CargoOperationList[1]);

        Assert.Equal(selected, vm.CargoOperationList[1].IsSelected);
    }

    /// <summary>
    /// An unpaid UAH operation above 1000 cannot be paid but gets no warning. A USD one cannot be
    /// paid and shows the manager warning.
    /// </summary>
    [Theory]
    [InlineData("UAH", false, 60, true, false)]
    [InlineData("UAH", false, 1001, false, false)]
    [InlineData("UAH", true, 60, false, false)]
    [InlineData("USD", false, 60, false, true)]
    public void Details_CanPayUnpaidUahWithinLimit_OtherCurrenciesNeedTheManager(string currency, bool completed, decimal amountBase, bool canPay, bool warning)
    {
        var vm = new OperationDetailsPageViewModel(Op(currency, completed, amountBase));

        Assert.Equal(canPay, vm.CanPay);
        Assert.Equal(warning, vm.ShowPaymentWarning);
    }
}
