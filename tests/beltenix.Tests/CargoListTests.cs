/*
 * Covers the cargo list tab on the phone: paging, the archive entry, the state and date filter
 * panel, pull to refresh and opening a cargo. It also tests the query and chip building of
 * CargoPageViewModel without any page.
 */
using System;
using System.Linq;
using beltenix;
using beltenix.Models;
using beltenix.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

[Collection("phone")]
public class CargoListTests
{
    [Fact]
    public void ListPagesFiltersShowsTheArchiveAndOpensACargo()
    {
        using (var phone = new PhoneHarness())
        {
            Assert.Contains("<list: 1-10 of 20>", phone.SignIn("3800001", "cargo1"));
            // Scrolling to the last shown cargo loads the next page of ten.
            Assert.Contains("<list: 11-20 of 22>", phone.Run("scroll RQ10028"));
            // Scrolling on to RQ10018 brings up the АРХИВ entry. It opens the six archived cargos,
            // and ic_closefilter leaves them.
            Assert.Contains("[АРХИВ]", phone.Run("scroll RQ10018"));
            var archive = phone.Run("tap АРХИВ");
            Assert.Contains("<list: 1-6 of 6>", archive);
            Assert.Contains("Complete/Завершена", archive);
            Assert.Contains("<list: 1-10 of 20>", phone.Run("tap ic_closefilter"));

            phone.Run("tap ic_settings");
            phone.Run("tap Shipping/В пути");
            // A state plus a start date narrow the list to one cargo, shown with a 'с' chip.
            // Closing a chip widens it to six, and Сбросить restores the full list.
            phone.Run("type StartDatePicker 20.04.2025");
            var filtered = phone.Run("tap Готово");
            Assert.Contains("<list: 1-1 of 1>", filtered);
            Assert.Contains("с 20.04.2025", filtered);
            Assert.Contains("<list: 1-6 of 6>", phone.Run("tap ic_closefilter"));
            phone.Run("tap ic_settings");
            Assert.Contains("<list: 1-10 of 20>", phone.Run("tap Сбросить"));

            Assert.Contains("== DetailsPage: RQ10027", phone.Run("tap RQ10027"));
        }
    }

    [Fact]
    public void ListReloadsOnPull()
    {
        using (var phone = new PhoneHarness())
        {
            phone.SignIn("3800001", "cargo1");
            AddCargo(phone, "RQ20001");
            Assert.Contains("- RQ20001", phone.Run("pull RQ10028"));
        }
    }

    /// <summary>
    /// Clones the first seeded cargo with DeepClone so the original record is untouched. The copy
    /// gets a new Id, the given number and a creation time of now.
    /// </summary>
    private static void AddCargo(PhoneHarness phone, string number)
    {
        var cargos = phone.Server.Collections["SxRequestCollection"];
        var cargo = (JObject)cargos[0].DeepClone();
        cargo["Id"] = Guid.NewGuid().ToString();
        cargo["SxNumber"] = number;
        cargo["CreatedOn"] = DateTime.Now.ToString("s");
        cargos.Add(cargo);
    }

    /// <summary>
    /// States are joined with 'or' inside one group, and the dates are joined with 'and'. The end
    /// day is made exclusive by moving to the next midnight, so 2025-01-10 becomes 'lt 2025-01-11'.
    /// An empty list gives Constants.DefaultCargoQuery.
    /// </summary>
    [Theory]
    [InlineData(new string[0], null, null, null, "")]
    [InlineData(new[] { "Shipping/В пути" }, null, null, "((SxRequestState/Name eq 'Shipping/В пути'))", "Shipping/В пути")]
    [InlineData(new[] { "Shipping/В пути", "Готова к выдаче" }, "2025-01-05", "2025-01-10",
        "((SxRequestState/Name eq 'Shipping/В пути' or SxRequestState/Name eq 'Готова к выдаче') and CreatedOn ge datetime'2025-01-05T00:00:00' and CreatedOn lt datetime'2025-01-11T00:00:00')",
        "Shipping/В пути; Готова к выдаче; с 05.01.2025 по 10.01.2025")]
    [InlineData(new string[0], null, "2025-01-10", "(CreatedOn lt datetime'2025-01-11T00:00:00')", "по 10.01.2025")]
    public void FilterQueryOrsTheStatesAndAndsTheDateRange(string[] states, string start, string end, string query, string chips)
    {
        var filters = new CargoPageViewModel().Filters.Where(f => states.Contains(f.Data.FilterLabel)).Select(f => f.Data).ToList();
        if (start != null || end != null)
            filters.Add(CargoPageViewModel.CreateDateFilter(start == null ? (DateTime?)null : DateTime.Parse(start), end == null ? (DateTime?)null : DateTime.Parse(end)));

        Assert.Equal(query ?? Constants.DefaultCargoQuery, CargoPageViewModel.BuildFilterQuery(filters));
        Assert.Equal(chips, string.Join("; ", filters.Select(f => f.FilterLabel)));
    }
}
