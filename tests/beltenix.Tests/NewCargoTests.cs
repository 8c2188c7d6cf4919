/*
 * Creates a cargo through the new-cargo form opened from ic_add, where OpenForm fills the typed
 * fields. The tests then pick category, product, transport and recipient in panels that open one
 * at a time. The view model's CanCreateCargo decides whether Создать is offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using beltenix.Models;
using beltenix.ViewModels;
using Xunit;

[Collection("phone")]
public class NewCargoTests
{
    private static void OpenForm(PhoneHarness phone)
    {
        phone.SignIn("3800001", "cargo1");
        phone.Run("tap ic_add");
        phone.Run("type Трекномер* UA 777 888");
        phone.Run("type Наименование* Фонарики");
        phone.Run("type Вес, кг* 1,5");
        phone.Run("type Стоимость, USD* 40");
        phone.Run("type Объем, м3* 0.02");
        phone.Run("type Количество мест, шт* 2");
    }

    [Fact]
    public void FilledFormCreatesTheCargoThatOpensAndTopsTheList()
    {
        using (var phone = new PhoneHarness())
        {
            OpenForm(phone);
            // The tracking number typed as 'UA 777 888' is kept without spaces, and it reaches
            // SxDeclarationNumber that way too.
            Assert.Contains("<entry: UA777888>", phone.Run("tap Категория товара*"));
            phone.Run("tap Электроника");
            phone.Run("tap Товар*");
            phone.Run("tap Телефон");
            phone.Run("tap Вид перевозки*");
            phone.Run("tap Авиа");
            phone.Run("tap Получатель*");
            phone.Run("tap Мария Петренко");
            phone.Run("tap Услуги");
            var form = phone.Run("tap Опасный груз");
            Assert.Contains("(x) Опасный груз", form);
            // A newline is appended so '[Создать]' must be followed directly by the line end. This
            // fails if the button shows ' (disabled)'.
            Assert.Contains("[Создать]\n", form + "\n");

            var details = phone.Run("tap Создать");
            Assert.Contains("== DetailsPage", details);
            Assert.Contains("Получатель: Мария Петренко", details);
            // The new record is the last in the collection. It belongs to user 3800001's account
            // and carries the dangerous flag chosen under Услуги.
            var cargo = phone.Server.Collections["SxRequestCollection"].Last();
            Assert.Equal("a0000000-0000-4000-8000-000000000001", (string)cargo["SxAccountId"]);
            Assert.Equal("UA777888", (string)cargo["SxDeclarationNumber"]);
            Assert.True((bool)cargo["SxIsDangerous"]);

            var list = phone.Run("back");
            Assert.Contains("- " + cargo["SxNumber"] + "\n  Фонарики", list.Substring(list.IndexOf("<list")));
            // Going back shows the new cargo in the list ahead of RQ10028.
            Assert.True(list.IndexOf("- " + cargo["SxNumber"]) < list.IndexOf("- RQ10028"));
        }
    }

    [Fact]
    public void OnePanelOpensAtATimeAndTheFormClearsOnlyWhenClosed()
    {
        using (var phone = new PhoneHarness())
        {
            OpenForm(phone);
            phone.Run("tap Категория товара*");
            // Opening the transport panel closes the category panel, so its Электроника option is
            // no longer shown.
            var screen = phone.Run("tap Вид перевозки*");
            Assert.DoesNotContain("Электроника", screen);
            Assert.Contains("Авиа", screen);

            phone.Run("tap Получатель*");
            Assert.Contains("== DeliveryTypeSelectionView", phone.Run("tap Создать нового получателя"));
            // Returning from the new-recipient page keeps the typed fields and the disabled
            // Создать.
            screen = phone.Run("back");
            Assert.Contains("<entry: Фонарики>", screen);
            Assert.Contains("[Создать] (disabled)", screen);
            Assert.Contains("*все поля обязательны к заполонению", screen);

            // The view model is captured while the form is still the top modal. After the second
            // back closes the form, its fields are checked to be empty.
            var page = (beltenix.Views.NewCargoView)Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Last();
            var vm = (NewCargoViewModel)page.BindingContext;
            Assert.Contains("== CargoPage", phone.Run("back"));
            Assert.True(vm.DeclarationNumber == "" && vm.ProductName == "" && vm.Weight == 0 && vm.AmountPlaces == "");
        }
    }

    [Theory]
    [InlineData(null)]
    [InlineData("number")]
    [InlineData("name")]
    [InlineData("weight")]
    [InlineData("price")]
    [InlineData("volume")]
    [InlineData("places")]
    [InlineData("category")]
    [InlineData("product")]
    [InlineData("transport")]
    [InlineData("recipient")]
    public void EveryFieldButTheNoteIsRequired(string missing)
    {
        // Each row leaves one field unfilled: a number of only a space, a null name, a zero
        // amount, '0' places, or a skipped selection. The null row fills everything and is the
        // only one that may create.
        var vm = new NewCargoViewModel
        {
            DeclarationNumber = missing == "number" ? " " : "UA1",
            ProductName = missing == "name" ? null : "Фонарики",
            Weight = missing == "weight" ? 0 : 1,
            Price = missing == "price" ? 0 : 1,
            Volume = missing == "volume" ? 0 : 0.01,
            AmountPlaces = missing == "places" ? "0" : "1",
            ProductCategories = new List<SelectableData<ProductCategory>>(),
            Products = new List<SelectableData<Product>>(),
            Recipients = new List<SelectableData<Recipient>>()
        };
        if (missing != "category")
            vm.ProductCategorySelectedCommand.Execute(new ProductCategory { Id = Guid.NewGuid() });
        if (missing != "product")
            vm.ProductSelectedCommand.Execute(new Product { Id = Guid.NewGuid() });
        if (missing != "transport")
            vm.DeliveryTypeSelectedCommand.Execute(vm.DeliveryOptions[0].Data);
        if (missing != "recipient")
            vm.RecipientCheckCommand.Execute(new SelectableData<Recipient>(new Recipient()));

        Assert.Equal(missing == null, vm.CanCreateCargo);
    }
}
