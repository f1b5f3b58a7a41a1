/*
 * Builds the second personal-information form in code and binds it to a new PersonalInfoViewModel:
 * a progress bar with a percent label, a tip bubble, address, residence and phone entries, and
 * Back and Next buttons that run view-model commands. An activity indicator laid over the scroll
 * view shows while IsBusy is true.
 */
using GARVIRIO.ViewModels;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TextInputLayout;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalInfoContView : ContentView
    {
        private SfLinearProgressBar progress;
        /// <summary>
        /// Kept as fields so the Unfocused handlers can flag each container's error state.
        /// </summary>
        private SfTextInputLayout ZipContainer, addressContainer, cityContainer, stateContainer, YearsContainer, MonthsContainer, HomePhoneContainer, optionalContainer;
        private Entry ZipCode, Address, City, YearsResidence, MonthsResidence, HomePhone, MarketingCellPhone;
        private SfComboBox stateSelectPicker;
        private Button btnBack, btnNext;

        /// <summary>
        /// Throws if the key is absent from application resources or holds another type.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            BindingContext = new PersonalInfoViewModel();

            progress = new SfLinearProgressBar
            {
                Progress = 46,
                Style = GetResource<Style>("SfLinearProgressBarStyle")
            };
            var progressLabel = new Label
            {
                Style = GetResource<Style>("ProgressTextStyle")
            };
            progressLabel.SetBinding(Label.TextProperty, new Binding("Progress", source: progress, stringFormat: "{0}%"));
            var progressGrid = new Grid();
            progressGrid.Children.Add(progress);
            progressGrid.Children.Add(progressLabel);

            var tipLabel = new Label
            {
                Text = "Did you know there are 41,702 zip codes in the United States?",
                Style = GetResource<Style>("LabelStyle"),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            var tipFrame = new Frame
            {
                Style = GetResource<Style>("FrameStyle"),
                Content = tipLabel
            };
            var pointer = new Polygon
            {
                Points = new PointCollection { new Point(0, 0), new Point(30, 0), new Point(15, 15) },
                Fill = new SolidColorBrush(Color.FromHex("#A0A0A0")),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, -6, 0, 0),
                StrokeThickness = 0
            };
            Grid.SetRow(pointer, 1);
            var avatar = new SfAvatarView
            {
                ContentType = ContentType.Custom,
                ImageSource = ImageSource.FromFile("ic_agent.jpeg"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            avatar.SetValue(SfAvatarView.HeightRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.WidthRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.CornerRadiusProperty, new Thickness(32));
            Grid.SetRow(avatar, 2);
            var tipGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(0, 10, 0, 0)
            };
            tipGrid.Children.Add(tipFrame);
            tipGrid.Children.Add(pointer);
            tipGrid.Children.Add(avatar);

            var titleLabel = new Label
            {
                Text = "Personal Information Cont.",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = GetResource<Color>("SecondaryColor")
            };

            ZipContainer = new SfTextInputLayout
            {
                Hint = "Zip Code",
                Style = GetResource<Style>("SfTextInputStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            };
            ZipCode = new Entry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 5,
                Style = GetResource<Style>("EntryStyle")
            };
            ZipCode.SetBinding(Entry.TextProperty, "ZipCode");
            ZipCode.Unfocused += ZipCode_Unfocused;
            ZipCode.Behaviors.Add(new ZipCodeValidator());
            ZipContainer.InputView = ZipCode;

            addressContainer = new SfTextInputLayout
            {
                Hint = "Street Address",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            Address = new Entry
            {
                Keyboard = Keyboard.Default,
                Style = GetResource<Style>("EntryStyle")
            };
            Address.SetBinding(Entry.TextProperty, "StreetAddress");
            Address.Unfocused += Address_Unfocused;
            addressContainer.InputView = Address;

            cityContainer = new SfTextInputLayout
            {
                Hint = "City",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            City = new Entry
            {
                Keyboard = Keyboard.Default,
                Style = GetResource<Style>("EntryStyle")
            };
            City.SetBinding(Entry.TextProperty, "City");
            City.Unfocused += City_Unfocused;
            cityContainer.InputView = City;

            stateContainer = new SfTextInputLayout
            {
                Hint = "State",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            stateSelectPicker = new SfComboBox
            {
                Text = "Select",
                Style = GetResource<Style>("SfComboBoxStyle"),
                ComboBoxSource = new List<string>
                {
                    "Alabama", "Alaska", "Arizona", "Arkansas", "California", "Colorado", "Connecticut",
                    "Delaware", "Florida", "Georgia", "Hawaii", "Idaho", "Illinois", "Indiana", "Iowa",
                    "Kansas", "Kentucky", "Louisiana", "Maine", "Maryland", "Massachusetts", "Michigan",
                    "Minnesota", "Mississippi", "Missouri", "Montana", "Nebraska", "Nevada", "New Hamshire",
                    "New Jersey", "New Mexico", "New York", "North Carolina", "North Dakota", "Ohio",
                    "Oklahoma", "Oregon", "Pennsylvania", "Rhode Island", "South Carolina", "South Dakota",
                    "Tennessee", "Texas", "Utah", "Vermont", "Virginia", "Washington", "West Virginia",
                    "Wisconsin", "Wyoming"
                }
            };
            stateSelectPicker.SetBinding(SfComboBox.SelectedItemProperty, "StateSelected");
            stateSelectPicker.Unfocused += stateSelectPicker_Unfocused;
            stateContainer.InputView = stateSelectPicker;

            YearsContainer = new SfTextInputLayout
            {
                Hint = "Years At Address",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            YearsResidence = new Entry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 2,
                Style = GetResource<Style>("EntryStyle")
            };
            YearsResidence.SetBinding(Entry.TextProperty, "YearsAtAddress");
            YearsResidence.Unfocused += YearsResidence_Unfocused;
            YearsContainer.InputView = YearsResidence;

            MonthsContainer = new SfTextInputLayout
            {
                ErrorText = "Invalid month (1 to 11)",
                Hint = "Months At Address",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            Grid.SetColumn(MonthsContainer, 1);
            MonthsResidence = new Entry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 2,
                Style = GetResource<Style>("EntryStyle")
            };
            MonthsResidence.SetBinding(Entry.TextProperty, "MonthsAtAddress");
            MonthsResidence.Unfocused += MonthsResidence_Unfocused;
            MonthsContainer.InputView = MonthsResidence;

            var residenceGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };
            residenceGrid.Children.Add(YearsContainer);
            residenceGrid.Children.Add(MonthsContainer);

            HomePhoneContainer = new SfTextInputLayout
            {
                Hint = "Home Phone",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            HomePhone = new Entry
            {
                Keyboard = Keyboard.Telephone,
                Placeholder = "Home Phone",
                MaxLength = 14,
                Style = GetResource<Style>("EntryStyle")
            };
            HomePhone.SetBinding(Entry.TextProperty, "HomePhone");
            HomePhone.Unfocused += HomePhone_Unfocused;
            HomePhone.Behaviors.Add(new PhoneNumberValidator());
            HomePhone.Behaviors.Add(new MaskedBehavior { Mask = "(XXX) XXX-XXXX" });
            HomePhoneContainer.InputView = HomePhone;

            var notificationLabel = new Label
            {
                Text = "If you would like to receive notifications sent to your mobile device from number 55500 regarding the status of your application with Brightway Funding, please provide your phone number below",
                Style = GetResource<Style>("LabelStyle")
            };

            optionalContainer = new SfTextInputLayout
            {
                Hint = "Cell Phone Number (Optional)",
                Style = GetResource<Style>("SfTextInputStyle")
            };
            MarketingCellPhone = new Entry
            {
                Keyboard = Keyboard.Telephone,
                Placeholder = "Optional Phone",
                MaxLength = 14,
                Style = GetResource<Style>("EntryStyle")
            };
            MarketingCellPhone.SetBinding(Entry.TextProperty, "OptionalPhone");
            MarketingCellPhone.Unfocused += OptionalPhone_Unfocused;
            MarketingCellPhone.Behaviors.Add(new PhoneNumberValidator());
            MarketingCellPhone.Behaviors.Add(new MaskedBehavior { Mask = "(XXX) XXX-XXXX" });
            optionalContainer.InputView = MarketingCellPhone;

            var termsLabel = new Label
            {
                Text = "We will send you 4 msgs/month. Message and data rates may apply. text HELP to 55500 for help and STOP to no longer receive alerts from 55500. If you do not wish to receive these notifications, please leave this field blank. Review our Privacy Policy and Terms of Use here.",
                Style = GetResource<Style>("LabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            btnBack = new Button
            {
                Text = "BACK",
                TextColor = Color.Black,
                Style = GetResource<Style>("ButtonStyle"),
                CommandParameter = "8",
                BackgroundColor = GetResource<Color>("Gray50")
            };
            btnBack.SetBinding(Button.CommandProperty, "BackCommand");

            btnNext = new Button
            {
                Text = "NEXT",
                TextColor = Color.White,
                Style = GetResource<Style>("ButtonStyle"),
                BackgroundColor = GetResource<Color>("PrimaryColor")
            };
            btnNext.SetBinding(Button.CommandProperty, "SavePersonalInfoContCommand");
            Grid.SetColumn(btnNext, 1);

            var buttonGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                VerticalOptions = LayoutOptions.End,
                ColumnSpacing = 20,
                Margin = new Thickness(0, 20, 0, 0)
            };
            buttonGrid.Children.Add(btnBack);
            buttonGrid.Children.Add(btnNext);

            var contentStack = new StackLayout
            {
                Padding = Device.Idiom == TargetIdiom.Tablet
                    ? new Thickness(50, 30)
                    : Device.Idiom == TargetIdiom.Phone ? new Thickness(10) : default(Thickness)
            };
            contentStack.Children.Add(progressGrid);
            contentStack.Children.Add(tipGrid);
            contentStack.Children.Add(titleLabel);
            contentStack.Children.Add(ZipContainer);
            contentStack.Children.Add(addressContainer);
            contentStack.Children.Add(cityContainer);
            contentStack.Children.Add(stateContainer);
            contentStack.Children.Add(residenceGrid);
            contentStack.Children.Add(HomePhoneContainer);
            contentStack.Children.Add(notificationLabel);
            contentStack.Children.Add(optionalContainer);
            contentStack.Children.Add(termsLabel);
            contentStack.Children.Add(buttonGrid);

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = contentStack
            };

            var indicator = new ActivityIndicator
            {
                Style = GetResource<Style>("IndicatorStyle")
            };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicator.SetBinding(IsVisibleProperty, "IsBusy");

            var rootGrid = new Grid();
            rootGrid.Children.Add(scrollView);
            rootGrid.Children.Add(indicator);

            Content = rootGrid;
        }
    }
}
