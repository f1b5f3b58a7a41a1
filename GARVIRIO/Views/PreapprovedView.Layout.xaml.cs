/*
 * Builds the pre-approval screen entirely in code: a progress bar, an avatar speech bubble, a
 * templated loan product list, an amount picker and NEXT/BACK buttons, with a busy indicator over
 * them. The view model is created and set as binding context first, and the converters are added
 * to Resources before any binding or item template reads them. The named controls are then
 * registered in a name scope so they can be found by name.
 */
namespace GARVIRIO.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Shapes;
    using Syncfusion.XForms.ProgressBar;
    using Syncfusion.XForms.AvatarView;
    using Syncfusion.XForms.TextInputLayout;
    using GARVIRIO.ViewModels;
    
    
    public partial class PreapprovedView : ContentView {
        /// <summary>
        /// Shared with the tap handlers, which run its commands and set IsAmountListVisible on it
        /// directly.
        /// </summary>
        private PreapprovedViewModel viewModel;
        private SfLinearProgressBar progress;
        private StackLayout loanAmtList;
        private Label txtChoosenLoan;
        private Picker loanAmountPicker;
        private Button btnNext;
        private Button btnBack;
        
        /// <summary>
        /// Builds the whole screen in code and sets the view model as the binding context before
        /// any bindings are created.
        /// </summary>
        private void InitializeComponent() {
            viewModel = new PreapprovedViewModel();
            this.SetValue(BindableObject.BindingContextProperty, viewModel);
            this.Resources.Add("LoanTypeStringConverter", new GARVIRIO.LoanTypeStringConverter());
            this.Resources.Add("TextToVisibleConverter", new GARVIRIO.TextToVisibleConverter());
            this.Resources.Add("TextInfoOneConverter", new PreapprovedLoanInfoOneTextConverter());
            this.Resources.Add("TextInfoTwoConverter", new PreapprovedLoanInfoTwoTextConverter());
            this.Resources.Add("BoolToColorConverter", new BoolToColorConverter());
            
            var rootGrid = new Grid();
            var scrollView = new ScrollView {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            var contentStack = new StackLayout {
                Padding = (Thickness)new OnIdiom<Thickness> {
                    Tablet = new Thickness(50, 30),
                    Phone = new Thickness(10)
                }
            };
            
            // Progress bar with percentage text
            var progressGrid = new Grid();
            progress = new SfLinearProgressBar {
                StyleId = "progress",
                Progress = 86d,
                Style = FindStaticResource<Style>("SfLinearProgressBarStyle")
            };
            progressGrid.Children.Add(progress);
            var progressText = new Label {
                Style = FindStaticResource<Style>("ProgressTextStyle")
            };
            progressText.SetBinding(Label.TextProperty, new Binding("Progress", stringFormat: "{0}%", source: progress));
            progressGrid.Children.Add(progressText);
            contentStack.Children.Add(progressGrid);
            
            // Speech bubble with avatar
            var bubbleGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(0, 10, 0, 0)
            };
            var bubbleFrame = new Frame {
                Style = FindStaticResource<Style>("FrameStyle")
            };
            bubbleFrame.Content = new Label {
                Text = "You're pre-approved! You have qualified for the loan below",
                Style = FindStaticResource<Style>("LabelStyle"),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            bubbleGrid.Children.Add(bubbleFrame);
            var bubbleArrow = new Polygon {
                Points = new PointCollection { new Point(0, 0), new Point(30, 0), new Point(15, 15) },
                Fill = new SolidColorBrush(Color.FromHex("#A0A0A0")),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, -6, 0, 0),
                StrokeThickness = 0d
            };
            Grid.SetRow(bubbleArrow, 1);
            bubbleGrid.Children.Add(bubbleArrow);
            var avatar = new SfAvatarView {
                ContentType = ContentType.Image,
                ImageSource = "ic_avatar.jpeg",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            avatar.SetValue(SfAvatarView.HeightRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.WidthRequestProperty, 64d);
            avatar.SetValue(SfAvatarView.CornerRadiusProperty, new Thickness(32));
            Grid.SetRow(avatar, 2);
            bubbleGrid.Children.Add(avatar);
            contentStack.Children.Add(bubbleGrid);
            
            contentStack.Children.Add(new Label {
                Text = "You're Pre-approved For...",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindStaticResource<Color>("SecondaryColor")
            });
            
            var chooseLoanLabel = new Label {
                Text = "Choose Your Loan",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStaticResource<Style>("LabelStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            };
            chooseLoanLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTextVisible"));
            contentStack.Children.Add(chooseLoanLabel);
            
            // Loan product list
            loanAmtList = new StackLayout {
                StyleId = "loanAmtList",
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 10d
            };
            loanAmtList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ProductList", BindingMode.TwoWay));
            BindableLayout.SetItemTemplate(loanAmtList, CreateLoanTypeTemplate());
            contentStack.Children.Add(loanAmtList);
            
            txtChoosenLoan = new Label {
                StyleId = "txtChoosenLoan",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = FindStaticResource<Style>("LabelStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            };
            contentStack.Children.Add(txtChoosenLoan);
            
            contentStack.Children.Add(new Label {
                Text = "Choose Your Loan Amount",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStaticResource<Style>("LabelStyle"),
                Margin = new Thickness(0, 10, 0, 0)
            });
            
            // Loan amount picker
            var amountInputLayout = new SfTextInputLayout {
                Hint = "Choose your loan amount",
                Style = FindStaticResource<Style>("SfTextInputStyle")
            };
            amountInputLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAmountListVisible"));
            loanAmountPicker = new Picker {
                StyleId = "loanAmountPicker",
                Title = "**Select Amount**",
                Style = FindStaticResource<Style>("PickerStyle")
            };
            loanAmountPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedLoanAmount"));
            loanAmountPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("LoanAmountList", BindingMode.TwoWay));
            amountInputLayout.InputView = loanAmountPicker;
            contentStack.Children.Add(amountInputLayout);
            
            // Navigation buttons
            btnNext = new Button {
                StyleId = "btnNext",
                Text = "NEXT",
                TextColor = Color.White,
                Margin = new Thickness(0, 10),
                Style = FindStaticResource<Style>("ButtonStyle")
            };
            btnNext.SetBinding(Button.CommandProperty, new Binding("SaveCommand"));
            btnNext.BackgroundColor = FindStaticResource<Color>("PrimaryColor");
            contentStack.Children.Add(btnNext);
            
            btnBack = new Button {
                StyleId = "btnBack",
                Text = "BACK",
                TextColor = Color.Black,
                Style = FindStaticResource<Style>("ButtonStyle")
            };
            btnBack.SetBinding(Button.CommandProperty, new Binding("BackCommand"));
            btnBack.CommandParameter = "12";
            btnBack.BackgroundColor = FindStaticResource<Color>("Gray50");
            contentStack.Children.Add(btnBack);
            
            scrollView.Content = contentStack;
            rootGrid.Children.Add(scrollView);
            
            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyIndicator.Style = FindStaticResource<Style>("IndicatorStyle");
            rootGrid.Children.Add(busyIndicator);
            
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("viewModel", viewModel);
            nameScope.RegisterName("progress", progress);
            nameScope.RegisterName("loanAmtList", loanAmtList);
            nameScope.RegisterName("txtChoosenLoan", txtChoosenLoan);
            nameScope.RegisterName("loanAmountPicker", loanAmountPicker);
            nameScope.RegisterName("btnNext", btnNext);
            nameScope.RegisterName("btnBack", btnBack);
            
            this.Content = rootGrid;
        }
        
        /// <summary>
        /// Looks up a style or color by key in this view's own resources first, then in the
        /// application's resources. Returns default(T) when the key is missing in both or has
        /// another type.
        /// </summary>
        private T FindStaticResource<T>(string key) {
            object value;
            // A local key hides an application key with the same name. A value of the wrong type
            // falls through to the next lookup instead of throwing.
            if (Resources != null && Resources.TryGetValue(key, out value) && value is T localValue) {
                return localValue;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue) {
                return appValue;
            }
            return default(T);
        }
    }
}
