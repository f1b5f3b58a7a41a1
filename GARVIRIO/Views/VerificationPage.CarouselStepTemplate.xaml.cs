/*
 * Builds the item template for a step-by-step verification carousel, where each card shows a step
 * number, a group of three images, back and next arrows, and a two-line description. Every visual
 * gets its value by binding to a property of the item the card displays, so the item type must
 * expose Count, the two arrow image and visibility properties, the three image URL properties and
 * the two description texts. Both arrows send their taps to the page's
 * TapGestureVerifyCorosal_Tapped handler. Placement comes from Grid attached properties set on
 * each child before it is added to a 3x3 parent grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GARVIRIO.Views
{
    public partial class VerificationPage : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so each card the carousel creates gets its own
        /// fresh tree of controls and its own tap subscriptions.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            // The lambda runs once for each card that is created, not once per call to this
            // method, so nothing built inside it is shared between items.
            DataTemplate header_template =
                        new DataTemplate(() =>
                        {
                            // Rows are header (Auto), body (Star) and description (Auto); columns
                            // are left arrow (Auto), centre (Star) and right arrow (Auto), so the
                            // arrows take only their image width and the centre takes the rest.
                            Grid GridParent = new Grid()
                            {
                                RowDefinitions =
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Star },
                                    new RowDefinition { Height = GridLength.Auto },
                                },
                                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Auto },
                                },
                                BackgroundColor = Color.FromHex("#f6f6f6"),
                            };

                            // A 24x24 frame with CornerRadius 12, half its side, draws a round
                            // badge. With no row or column set it lands in row 0, column 0, and
                            // the 15 left and top margin keeps it off the card edge.
                            Frame CountFrame = new Frame()
                            {
                                HeightRequest = 24,
                                WidthRequest = 24,
                                CornerRadius = 12,
                                BorderColor = Color.FromHex("#0088cc"),
                                Margin = new Thickness(15, 15, 0, 0),
                                Padding = new Thickness(3),
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Content = new Label()
                                {
                                    HorizontalOptions = LayoutOptions.Center,
                                    Font = new OnIdiom<Font>
                                    {
                                        Phone = (Font)new FontTypeConverter().ConvertFromInvariantString("18"),
                                        Tablet = (Font)new FontTypeConverter().ConvertFromInvariantString("24"),
                                    }
                                },
                            };

                            // Content is typed as View, but SetBinding works on any bindable
                            // object, so this binds the inner label's Text to the item's Count.
                            CountFrame.Content.SetBinding(Label.TextProperty, "Count");

                            // Left arrow; only its row is set below, so it stays in column 0 and
                            // sits in the Star-height body row.
                            Image leftArrowImage = new Image()
                            {
                                AutomationId = "imgLeft",
                                HorizontalOptions = LayoutOptions.Start,

                                GestureRecognizers =
                                {
                                    new TapGestureRecognizer()
                                    {
                                        // One tap is enough to move, so a quick double tap fires
                                        // the handler twice.
                                        NumberOfTapsRequired=1,
                                    },
                                },
                            };

                            Grid.SetRow(leftArrowImage, 1);
                            leftArrowImage.SetBinding(Image.SourceProperty, "LeftArrowImage");
                            // When IsBackVisible is false the arrow is hidden and cannot be
                            // tapped. The recognizer is fetched by index 0 because it is the only
                            // one added in the initializer; the same handler is attached to the
                            // right arrow, so the subscription alone carries no direction.
                            leftArrowImage.SetBinding(VisualElement.IsVisibleProperty, "IsBackVisible");
                            ((TapGestureRecognizer)leftArrowImage.GestureRecognizers[0]).Tapped += TapGestureVerifyCorosal_Tapped;

                            // Sits in row 0 of the inner image grid, spanning both of its columns;
                            // EndAndExpand with a 30 right margin pushes it toward the right above
                            // the phone image.
                            Image commentImage = new Image()
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 28,
                                Margin = new Thickness(0, 10, 30, 0)
                            };
                            commentImage.SetBinding(Image.SourceProperty, "ImageUrlComment");
                            Grid.SetColumnSpan(commentImage, 2);

                            // Fixed 110x110 so the card layout does not shift when image sources
                            // of different sizes load; it sits in row 1, column 0 of the inner
                            // grid.
                            Image mainImage = new Image()
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HeightRequest=110,
                                WidthRequest=110,
                                Margin=new Thickness(0)
                            };
                            mainImage.SetBinding(Image.SourceProperty, "ImageUrl");
                            Grid.SetRow(mainImage, 1);

                            // Row 1, column 1 of the inner grid, to the right of the main image,
                            // with a 20 left margin separating the two.
                            Image phoneImage = new Image()
                            {
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                Margin=new Thickness(20,0,0,0),
                            };
                            phoneImage.SetBinding(Image.SourceProperty, "ImageUrlPhone");
                            Grid.SetRow(phoneImage, 1);
                            Grid.SetColumn(phoneImage, 1);

                            // All inner rows and columns are Auto, so this grid shrinks to its
                            // images and is then centred within its cell of the parent grid.
                            Grid GridImage = new Grid()
                            {
                                RowDefinitions =
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                },
                                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Auto },
                                },
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                {
                                    commentImage,
                                    mainImage,
                                    phoneImage
                                },
                            };

                            // No row is set, so it starts at row 0 and spans rows 0 and 1 of
                            // column 1, sitting beside the badge and between the two arrows.
                            Grid.SetRowSpan(GridImage, 2);
                            Grid.SetColumn(GridImage, 1);

                            // Mirror of the left arrow with its own recognizer, placed in row 1,
                            // column 2 below.
                            Image rightArrowImage = new Image()
                            {
                                AutomationId = "imgRight",
                                GestureRecognizers =
                                {
                                    new TapGestureRecognizer()
                                    {
                                        NumberOfTapsRequired=1
                                    },
                                },
                            };

                            Grid.SetRow(rightArrowImage, 1);
                            Grid.SetColumn(rightArrowImage, 2);
                            rightArrowImage.SetBinding(Image.SourceProperty, "RightArrowImage");
                            // Hidden when IsNextVisible is false, which also stops taps from
                            // reaching the shared handler.
                            rightArrowImage.SetBinding(VisualElement.IsVisibleProperty, "IsNextVisible");
                            ((TapGestureRecognizer)rightArrowImage.GestureRecognizers[0]).Tapped += TapGestureVerifyCorosal_Tapped;

                            // White text is chosen for the blue gradient behind it; FontSize 15
                            // sets it slightly smaller than the 16 content text below.
                            Label headerLabel = new Label()
                            {
                                FontSize=15,
                                TextColor = Color.White,
                                HorizontalTextAlignment=TextAlignment.Center,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                            };
                            headerLabel.SetBinding(Label.TextProperty, "HeaderDescription");

                            Label contentLabel = new Label()
                            {
                                FontSize=16,
                                TextColor = Color.White,
                                HorizontalTextAlignment=TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                            };
                            contentLabel.SetBinding(Label.TextProperty, "ContentDescription");

                            // FillAndExpand lets the description area absorb spare height. The
                            // gradient runs from top (0,0) to bottom (0,1); because the first stop
                            // is at 0.1, the top tenth is solid #0088cc before it darkens to
                            // #005c87 at the bottom.
                            Frame headerDescription = new Frame()
                            {
                                HasShadow = true,
                                Padding = new Thickness(10),
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                Background = new LinearGradientBrush()
                                {
                                    StartPoint = new Point(0, 0),
                                    EndPoint = new Point(0, 1),
                                    GradientStops =
                                    {
                                        new GradientStop
                                        {
                                            // Same blue as the badge border, so the badge and the
                                            // description block match.
                                            Color = Color.FromHex("#0088cc"),
                                            Offset = 0.1f
                                        },
                                        new GradientStop
                                        {
                                            Color = Color.FromHex("#005c87"),
                                            Offset=1f
                                        },
                                    }
                                },
                                Content = new StackLayout()
                                {
                                    Orientation = StackOrientation.Vertical,
                                    VerticalOptions = LayoutOptions.Fill,
                                    Children =
                                    {
                                        headerLabel,
                                        contentLabel
                                    },
                                },
                            };

                            // Bottom row spanning all three columns, so the description runs the
                            // full card width under both arrows.
                            Grid.SetRow(headerDescription, 2);
                            Grid.SetColumnSpan(headerDescription, 3);

                            // Cells come from the attached properties set above; the add order
                            // only decides which child is drawn on top where margins or sizes make
                            // them overlap.
                            GridParent.Children.Add(CountFrame);
                            GridParent.Children.Add(leftArrowImage);
                            GridParent.Children.Add(GridImage);
                            GridParent.Children.Add(rightArrowImage);
                            GridParent.Children.Add(headerDescription);

                            // Zero padding lets the parent grid's #f6f6f6 background reach the
                            // rounded frame's border, and the light gray border with shadow sets
                            // each card apart.
                            return new Frame
                            {
                                HasShadow = true,
                                BorderColor = Color.LightGray,
                                Padding = 0,
                                Content = GridParent
                            };
                        });

            // Each call builds a new template object; the views themselves are made only when a
            // card needs the template.
            return header_template;
        }
    }
}
