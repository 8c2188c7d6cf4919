/*
 * Shows or hides a box view as the services section expands or collapses. For any expandable view
 * whose header is a stack layout holding an image, it turns that image to 180 degrees when
 * collapsing and back to 0 when expanding.
 */
using System;
using System.Linq;
using Expandable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace beltenix.Views
{
    public partial class DetailsPage : BaseContentPage
    {
        private async void OnExpandableViewStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only the services section toggles the files box, but the rotation below runs for
            // every sender.
            if (sender.Equals(ServicesExpandableView))
            {
                if (e.Status == ExpandStatus.Collapsing)
                {
                    FilesBoxView.IsVisible = false;
                }
                else if (e.Status == ExpandStatus.Expanding)
                {
                    FilesBoxView.IsVisible = true;
                }
            }

            if (sender is ExpandableView expandableViewSender)
            {
                if (expandableViewSender.PrimaryView is StackLayout expandableViewSenderStackLayout)
                {
                    // The type match is exact, so subclasses of Image are skipped; only the first
                    // matching image turns.
                    if (expandableViewSenderStackLayout.Children.FirstOrDefault(x => x.GetType() == typeof(Image)) is View expandableViewSenderImage)
                    {
                        int angle = -1;

                        switch (e.Status)
                        {
                            case ExpandStatus.Collapsing:
                                angle = 180;
                                break;
                            case ExpandStatus.Expanding:
                                angle = 0;
                                break;
                            // Other statuses leave the image as it is, so the -1 start value is
                            // never passed to RotateTo.
                            default:
                                return;
                        }

                        // Turns at a constant rate over 250 ms.
                        await expandableViewSenderImage.RotateTo(angle, 250, Easing.Linear);
                    }
                }
            }
        }
    }
}
