/*
 * Builds the loan-agreement signing view in code. It creates the view model, makes it the binding
 * context, and stacks progress, a tip bubble, the contract list, name entries and navigation
 * buttons in a scroll view. A popup bound to IsNudgeOpened and a busy indicator share the root
 * grid on top of it.
 */
using System;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class SignLoanAgreementView : ContentView
    {
        /// <summary>
        /// Created in InitializeComponent and set as BindingContext, so every path-only binding
        /// here resolves against it.
        /// </summary>
        private SignLoanAgreementViewModel viewModel;
        private SfLinearProgressBar progress;
        private StackLayout Contracts;
        private SfTextInputLayout inputFName;
        private SfTextInputLayout inputLName;
        private Button btnNext;
        private Button btnBack;

        /// <summary>
        /// Builds the whole view tree in code.
        /// </summary>
        private void InitializeComponent()
        {
            viewModel = new SignLoanAgreementViewModel();
            BindingContext = viewModel;
            Resources.Add("TextToVisibleConverter", new GARVIRIO.TextToVisibleConverter());

            var rootGrid = new Grid();
            var scroll = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
            var content = new StackLayout
            {
                Padding = Device.Idiom == TargetIdiom.Tablet
                    ? new Thickness(50, 30)
                    : Device.Idiom == TargetIdiom.Phone ? new Thickness(10) : default(Thickness)
            };

            // progress
            var progressGrid = new Grid();
            progress = new SfLinearProgressBar
            {
                Progress = 93,
                Style = FindResource<Style>("SfLinearProgressBarStyle")
            };
            progressGrid.Children.Add(progress);
            var progressText = new Label { Style = FindResource<Style>("ProgressTextStyle") };
            progressText.SetBinding(Label.TextProperty, new Binding("Progress", source: progress, stringFormat: "{0}%"));
            progressGrid.Children.Add(progressText);
            content.Children.Add(progressGrid);

            // tip bubble
            var tipGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            tipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tipGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var tipFrame = new Frame { Style = FindResource<Style>("FrameStyle") };
            tipFrame.Content = new Label
            {
                Text = "A survey of 2,000 consumers in the U.S fount that 91% of people consent to legal terms and services conditions without reading them.",
                Style = FindResource<Style>("LabelStyle"),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            tipGrid.Children.Add(tipFrame);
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
            tipGrid.Children.Add(pointer);
            var avatar = new SfAvatarView
            {
                ContentType = ContentType.Custom,
                ImageSource = "ic_jane.jpeg",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            avatar.SetValue(SfAvatarView.HeightRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.WidthRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.CornerRadiusProperty, new Thickness(32));
            Grid.SetRow(avatar, 2);
            tipGrid.Children.Add(avatar);
            content.Children.Add(tipGrid);

            // headings
            content.Children.Add(new Label
            {
                Text = "Sign Loan Agreement",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindResource<Color>("SecondaryColor")
            });
            content.Children.Add(new Label
            {
                Text = "Please review the loan documents below and sign:",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindResource<Style>("LabelStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            });
            content.Children.Add(new Label
            {
                Text = "I agree",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Style = FindResource<Style>("LabelStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            });

            // documents
            Contracts = new StackLayout { Spacing = 8, Margin = new Thickness(0, 0, 0, 10) };
            Contracts.SetBinding(BindableLayout.ItemsSourceProperty, "Contracts.Sections");
            BindableLayout.SetEmptyView(Contracts, "No Documents Available");
            var contractsTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)contractsTemplate).LoadTemplate = LoadDataTemplate;
            BindableLayout.SetItemTemplate(Contracts, contractsTemplate);
            content.Children.Add(Contracts);

            // signature
            content.Children.Add(new Label
            {
                Text = "This is your legally binding signature",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindResource<Color>("SecondaryColor")
            });
            content.Children.Add(new Label
            {
                Text = "Your signature verifies that you agree to and accept the terms of the document",
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindResource<Style>("LabelStyle")
            });

            inputFName = new SfTextInputLayout
            {
                Hint = "First Name",
                CharMaxLength = 32,
                Style = FindResource<Style>("SfTextInputStyle"),
                ShowHelperText = true
            };
            inputFName.SetBinding(SfTextInputLayout.HelperTextProperty, new Binding("FirstName", stringFormat: "First Name : {0:N}"));
            var firstNameEntry = new Entry
            {
                Placeholder = "First Name",
                Keyboard = Keyboard.Default,
                Style = FindResource<Style>("EntryStyle")
            };
            firstNameEntry.SetBinding(Entry.TextProperty, "TypedFirstName");
            inputFName.InputView = firstNameEntry;
            content.Children.Add(inputFName);

            inputLName = new SfTextInputLayout
            {
                Hint = "Last Name",
                CharMaxLength = 32,
                Style = FindResource<Style>("SfTextInputStyle"),
                ShowHelperText = true
            };
            inputLName.SetBinding(SfTextInputLayout.HelperTextProperty, new Binding("LastName", stringFormat: "Last Name : {0:N}"));
            var lastNameEntry = new Entry
            {
                Placeholder = "Last Name",
                Keyboard = Keyboard.Default,
                Style = FindResource<Style>("EntryStyle")
            };
            lastNameEntry.SetBinding(Entry.TextProperty, "TypedLastName");
            inputLName.InputView = lastNameEntry;
            content.Children.Add(inputLName);

            // navigation
            btnNext = new Button
            {
                Text = "NEXT",
                TextColor = Color.White,
                Margin = new Thickness(0, 10),
                Style = FindResource<Style>("ButtonStyle"),
                BackgroundColor = FindResource<Color>("PrimaryColor")
            };
            btnNext.SetBinding(Button.CommandProperty, "SaveCommand");
            content.Children.Add(btnNext);

            btnBack = new Button
            {
                Text = "BACK",
                TextColor = Color.Black,
                Style = FindResource<Style>("ButtonStyle"),
                CommandParameter = "12",
                BackgroundColor = FindResource<Color>("Gray50")
            };
            btnBack.SetBinding(Button.CommandProperty, "BackCommand");
            content.Children.Add(btnBack);

            scroll.Content = content;
            rootGrid.Children.Add(scroll);

            // nudge popup
            var nudgePopup = new SfPopupLayout { ClosePopupOnBackButtonPressed = false };
            nudgePopup.SetBinding(VisualElement.IsVisibleProperty, "IsNudgeOpened", BindingMode.TwoWay);
            nudgePopup.SetBinding(SfPopupLayout.IsOpenProperty, "IsNudgeOpened", BindingMode.TwoWay);
            var nudgeView = new PopupView
            {
                ShowHeader = false,
                ShowFooter = false,
                ShowCloseButton = false,
                AutoSizeMode = AutoSizeMode.Both
            };
            var nudgeTemplate = new DataTemplate();
            var nudgeTemplateLoader = new NudgePopupTemplate();
            nudgeTemplateLoader.parentValues = new object[] { nudgeTemplate, nudgeView, nudgePopup, rootGrid, this };
            nudgeTemplateLoader.root = this;
            ((Xamarin.Forms.Internals.IDataTemplate)nudgeTemplate).LoadTemplate = nudgeTemplateLoader.LoadDataTemplate;
            nudgeView.ContentTemplate = nudgeTemplate;
            nudgePopup.PopupView = nudgeView;
            rootGrid.Children.Add(nudgePopup);

            // busy indicator
            var busyIndicator = new ActivityIndicator { Style = FindResource<Style>("IndicatorStyle") };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(busyIndicator);

            Content = rootGrid;
        }

        /// <summary>
        /// Looks in this view's resources first, then the application's; a missing key returns
        /// default(T), so a missing Color key gives a default Color.
        /// </summary>
        private T FindResource<T>(string key)
        {
            // When both dictionaries hold the key, this view's value wins over the application's.
            if (Resources.TryGetValue(key, out var value)
                || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
            {
                // The cast throws if the stored value is not a T.
                return (T)value;
            }
            return default(T);
        }
    }
}
