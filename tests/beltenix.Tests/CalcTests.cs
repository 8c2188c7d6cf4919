/*
 * Prices a shipment on the calculator tab as user 3800001. Calculate signs in, types only the
 * weight and invoice price it is given, and picks a transport kind unless it is null. It then taps
 * Рассчитать and returns that screen, whose total or refusal the tests check.
 */
using Xunit;

[Collection("phone")]
public class CalcTests
{
    private static string Calculate(PhoneHarness phone, string weight, string price, string kind)
    {
        phone.SignIn("3800001", "cargo1");
        phone.Run("tap Калькулятор");
        if (weight != null) phone.Run("type titledEntryWeight " + weight);
        if (price != null) phone.Run("type titledEntryInvoicePrice " + price);
        if (kind != null)
        {
            phone.Run("tap Вид перевозки");
            phone.Run("tap " + kind);
        }
        return phone.Run("tap Рассчитать");
    }

    [Theory]
    [InlineData("10", "200", "Море", "Стоимость доставки: 36 $")]
    [InlineData("5", "100", "Авиа", "Стоимость доставки: 50.5 $")]
    [InlineData("2", null, "Поезд", "Стоимость доставки: 9.6 $")]
    public void PricesWithTheUsersTariffForTheKind(string weight, string price, string kind, string expected)
    {
        using (var phone = new PhoneHarness())
        {
            Assert.Contains(expected, Calculate(phone, weight, price, kind));
        }
    }

    [Theory]
    [InlineData(null, "Море")]
    [InlineData("10", null)]
    public void RefusesWithoutWeightOrTransportKind(string weight, string kind)
    {
        using (var phone = new PhoneHarness())
        {
            Assert.Contains("Укажите вес и способ доставки", Calculate(phone, weight, "200", kind));
        }
    }

    [Fact]
    public void SaysSoWhenTheUserHasNoTariffForTheKind()
    {
        using (var phone = new PhoneHarness())
        {
            // Overwriting the account's sea tariff reference leaves sea freight with no tariff,
            // even though the weight and price are valid.
            phone.Server.Find("AccountCollection", new System.Guid("a0000000-0000-4000-8000-000000000001"))["SxMeestTarifSeaId"] = System.Guid.Empty.ToString();
            Assert.Contains("Тариф для этого способа доставки не найден", Calculate(phone, "10", "200", "Море"));
        }
    }
}
