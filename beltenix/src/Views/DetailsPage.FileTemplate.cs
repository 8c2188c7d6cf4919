/*
 * Builds the row template for a file list. Each row pairs a tappable icon-and-name area, which
 * runs the download command with the row's item, with a delete label that runs the delete command.
 * Both commands, and the delete label's visibility, are bound through the element named
 * "ParentPage", so they come from that element's BindingContext rather than from the row item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using beltenix.Controls;

namespace beltenix.Views
{
    public partial class DetailsPage : BaseContentPage
    {
        private DataTemplate CreateFileItemTemplate()
        {
            // The factory lambda runs once for each row that is created, so every row gets its own
            // fresh set of views.
            return new DataTemplate(() =>
            {
                // A row's own BindingContext is its file item, so anything page-level must be
                // bound with this named element as the explicit source.
                var parentPage = this.FindByName<object>("ParentPage");

                var itemLayout = new StackLayout
                {
                    Spacing = 8,
                    Margin = new Thickness(10, 8),
                    Orientation = StackOrientation.Horizontal
                };

                var fileLayout = new ClickableStackLayout
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    Padding = new Thickness(8)
                };
                fileLayout.SetBinding(ClickableStackLayout.CommandProperty, new Binding("BindingContext.DownloadFileCommand", source: parentPage));
                // "." binds the whole row item as the parameter, so the command receives the file
                // object rather than just its Name.
                fileLayout.SetBinding(ClickableStackLayout.CommandParameterProperty, new Binding("."));

                var fileIcon = new Image
                {
                    Source = "ic_file",
                    Aspect = Aspect.AspectFit
                };
                fileLayout.Children.Add(fileIcon);

                var fileName = new Label
                {
                    TextColor = Color.Black,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    FontSize = 14
                };
                fileName.SetBinding(Label.TextProperty, new Binding("Name"));
                fileLayout.Children.Add(fileName);

                itemLayout.Children.Add(fileLayout);

                // EndAndExpand takes up the leftover row width and pushes this fixed 60-wide label
                // to the right edge.
                var deleteLabel = new ActionLabel
                {
                    WidthRequest = 60,
                    Text = "Удалить",
                    FontSize = 14,
                    TextColor = Color.FromHex("#B3B3B3"),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                deleteLabel.SetBinding(ActionLabel.CommandProperty, new Binding("BindingContext.DeleteFileCommand", source: parentPage));
                deleteLabel.SetBinding(ActionLabel.CommandParameterProperty, new Binding("."));
                // Visibility follows the single page-level CanDelete value, so all rows show or
                // hide their delete label together.
                deleteLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CanDelete", source: parentPage));

                itemLayout.Children.Add(deleteLabel);

                return itemLayout;
            });
        }
    }
}
