/*
 * Builds a loan application page entirely in code and supplies the value converters its loan list
 * uses. InitializeComponent creates the view model, makes it the page's binding context, registers
 * the five converters in the page Resources, then stacks three panels under a title: Verify,
 * stackDebitInfo and SelectAmount. Only Verify starts visible. radioStack, MilitaryStatus,
 * stkLoansList and the other two panels start hidden. The buttons, check boxes, radio group and
 * picker are wired to handlers on this page. The converters turn an ElligibleList item or a bool
 * into the text or color shown for each loan product.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GARVIRIO.Models;
using GARVIRIO.Services;
using Newtonsoft.Json;
using GARVIRIO.Models.Loans;
using GARVIRIO.ViewModels.CustomerPages;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Views
{
    public partial class ApplyNewLoan : ContentPage
    {
        #region Variables
        /// <summary>
        /// Created in InitializeComponent and set as the BindingContext, so the
        /// "NewCardExpiration", "NewCardSecurity" and "EligList" bindings resolve against it.
        /// </summary>
        private ApplyNewLoanViewModel viewModel;
        private Label lblTitle;
        /// <summary>
        /// First panel and the only one visible at start. It holds the two notices, the four check
        /// boxes, the military statements and the Cancel/Next row.
        /// </summary>
        private StackLayout Verify;
        private StackLayout radioStack;
        private CheckBox PayDateRadio;
        private CheckBox BankRoutingRadio;
        private CheckBox ContactNumberRadio;
        private CheckBox CreditCardRadio;
        /// <summary>
        /// Hidden at start. It holds the three statements grouped in MilitaryRadio, whose selection
        /// changes are wired to MilitaryRadio_SelectedItemChanged.
        /// </summary>
        private StackLayout MilitaryStatus;
        private RadioButtonGroupView MilitaryRadio;
        private RadioButton NotMilitary;
        private RadioButton Military;
        private RadioButton Dependent;
        private Button Next;
        /// <summary>
        /// Card panel with the number, expiry, security code and billing fields. The billing name
        /// entry is read-only, so the user sees it but cannot type in it.
        /// </summary>
        private StackLayout stackDebitInfo;
        private Entry cardNumber;
        private Entry cardExpiry;
        private Entry cardSecurity;
        private Entry txtBillingName;
        private Entry txtBillingAddress;
        private Entry txtBillingCity;
        private Entry txtBillingState;
        /// <summary>
        /// Limited to 5 numeric characters, so only a five-digit ZIP such as 12345 fits.
        /// </summary>
        private Entry txtBillinZip;
        private Button CardPreviousAmount;
        private Button CardSubmitLoan;
        /// <summary>
        /// Amount panel. Its grid places the picker in row 0, the promo field in row 1 and the loan
        /// list in row 2, each spanning both equal columns, with Previous and Next side by side in
        /// row 3.
        /// </summary>
        private StackLayout SelectAmount;
        private Picker AmountPicker;
        private SfTextInputLayout txtPromo;
        private Entry Promo;
        private StackLayout stkLoansList;
        /// <summary>
        /// Builds one child per EligList item from CreateLoanProductTemplate, and rebuilds them
        /// when the bound list is replaced.
        /// </summary>
        private StackLayout loanAmtList;
        private Button PreviousAmount;
        private Button SubmitLoan;
        #endregion
        #region Constructor
        public ApplyNewLoan()
        {
            // Calls the layout method defined below rather than loading XAML. viewModel and every
            // control field stay null until it returns.
            InitializeComponent();
        }
        #endregion
        #region Layout
        /// <summary>
        /// Builds the whole page in code. Only Verify starts visible, with Next and SubmitLoan
        /// disabled. The converters are added to Resources before the loan item template is
        /// created. The card number's MaxLength of 19 fits the mask "XXXX XXXX XXXX XXXX": 16
        /// digits plus 3 spaces. The expiry's 5 fits "XX/XX".
        /// </summary>
        private void InitializeComponent()
        {
            T FromResources<T>(string key) => (T)Application.Current.Resources[key];

            viewModel = new ApplyNewLoanViewModel();
            Style = FromResources<Style>("ContentPageStyle");
            BindingContext = viewModel;
            Resources.Add("LoanTypeStringConverter", new GARVIRIO.LoanTypeStringConverter());
            Resources.Add("TextToVisibleConverter", new GARVIRIO.TextToVisibleConverter());
            Resources.Add("TextInfoOneConverter", new PreapprovedLoanInfoOneTextConverter());
            Resources.Add("TextInfoTwoConverter", new PreapprovedLoanInfoTwoTextConverter());
            Resources.Add("BoolToColorConverter", new BoolToColorConverter());

            lblTitle = new Label
            {
                Style = FromResources<Style>("LabelStyle"),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5)
            };

            var verifyInfoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "•", TextColor = Color.Gray, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                        new Span { Text = "  Please verify the information below. If any of the following information has changed, please update your profile before continuing." }
                    }
                }
            };

            var payDateInfoLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 0),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "•", TextColor = Color.Gray, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                        new Span { Text = "  Your pay date may " },
                        new Span { Text = "not", TextDecorations = TextDecorations.Underline },
                        new Span { Text = " be your loan due date. View the loan documents at the end of the application to verify the date your loan will be due." }
                    }
                }
            };

            PayDateRadio = new CheckBox { Type = CheckBox.CheckType.Check };
            PayDateRadio.CheckChanged += Radio_CheckChanged;
            PayDateRadio.Style = FromResources<Style>("CheckBoxStyle");
            PayDateRadio.TextFontSize = 15;

            BankRoutingRadio = new CheckBox { Type = CheckBox.CheckType.Check };
            BankRoutingRadio.CheckChanged += Radio_CheckChanged;
            BankRoutingRadio.Style = FromResources<Style>("CheckBoxStyle");
            BankRoutingRadio.TextFontSize = 15;

            ContactNumberRadio = new CheckBox { Type = CheckBox.CheckType.Check };
            ContactNumberRadio.CheckChanged += Radio_CheckChanged;
            ContactNumberRadio.Style = FromResources<Style>("CheckBoxStyle");
            ContactNumberRadio.TextFontSize = 15;

            CreditCardRadio = new CheckBox { Type = CheckBox.CheckType.Check };
            CreditCardRadio.CheckChanged += Radio_CheckChanged;
            CreditCardRadio.Style = FromResources<Style>("CheckBoxStyle");
            CreditCardRadio.TextFontSize = 15;

            radioStack = new StackLayout
            {
                IsVisible = false,
                Children = { PayDateRadio, BankRoutingRadio, ContactNumberRadio, CreditCardRadio }
            };

            var militaryInfoLabel = new Label
            {
                Text = "Federal law provides important protections to active duty members of the Armed Forces and their dependents. To ensure that these protections are provided to eligible applicants, we require you to sign one of the following statements as applicable:",
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                Style = FromResources<Style>("LabelStyle"),
                Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(NamedSize.Small), Tablet = Font.SystemFontOfSize(20) }
            };

            NotMilitary = new RadioButton
            {
                Text = "I AM NOT a regular or reserve member of the Army, Navy, Marin Corps, Air Force, or Coast Guard, serving on active duty unde a call or order that dos not specify a period of 30 days or fewer(or a dependent of such a member).",
                Style = FromResources<Style>("RadioButtonStyle"),
                TextFontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };

            Military = new RadioButton
            {
                Text = "I AM a regular or reserve member of the Army, Navy, Marine Corps. or Coast Guard, serving on active duty under a call or order that does not specify a period of 30 days or fewer",
                Style = FromResources<Style>("RadioButtonStyle"),
                TextFontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };

            Dependent = new RadioButton
            {
                Text = "I AM a dependent of a member of the Armed Forces on active duty as described above, because I am the member's spouse, the member's child under the age of eighteen years old, or I am an individual for whom the member provided more than one-half of my financial support for 180 days immediately preceding today's date.",
                Style = FromResources<Style>("RadioButtonStyle"),
                TextFontSize = new OnIdiom<double> { Phone = 12, Tablet = 20 }
            };

            MilitaryRadio = new RadioButtonGroupView();
            MilitaryRadio.SelectedItemChanged += MilitaryRadio_SelectedItemChanged;
            MilitaryRadio.Children.Add(NotMilitary);
            MilitaryRadio.Children.Add(Military);
            MilitaryRadio.Children.Add(Dependent);

            MilitaryStatus = new StackLayout
            {
                Margin = new Thickness(0, 5),
                IsVisible = false,
                Children =
                {
                    militaryInfoLabel,
                    new StackLayout { Children = { MilitaryRadio } }
                }
            };

            var cancelButton = new Button
            {
                Text = "Cancel",
                IsEnabled = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White
            };
            cancelButton.Clicked += BackBtn_Clicked;

            Next = new Button
            {
                Text = "Next",
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White
            };
            Next.Clicked += Next_Clicked;

            Verify = new StackLayout
            {
                IsVisible = true,
                Children =
                {
                    verifyInfoLabel,
                    payDateInfoLabel,
                    radioStack,
                    MilitaryStatus,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(0, 10),
                        Children = { cancelButton, Next }
                    }
                }
            };

            cardNumber = new Entry
            {
                MaxLength = 19,
                Keyboard = Keyboard.Numeric,
                Style = FromResources<Style>("EntryStyle"),
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            cardNumber.Behaviors.Add(new MaskedBehavior { Mask = "XXXX XXXX XXXX XXXX" });
            var cardNumberLayout = new SfTextInputLayout
            {
                Hint = "Card Number",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = cardNumber
            };

            cardExpiry = new Entry
            {
                Placeholder = "Exp (MM/YY)",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLength = 5,
                Keyboard = Keyboard.Numeric
            };
            cardExpiry.SetBinding(Entry.TextProperty, "NewCardExpiration", BindingMode.TwoWay);
            cardExpiry.Style = FromResources<Style>("EntryStyle");
            cardExpiry.Behaviors.Add(new MaskedBehavior { Mask = "XX/XX" });
            var cardExpiryLayout = new SfTextInputLayout
            {
                Hint = "Exp (MM/YY)",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = cardExpiry
            };

            cardSecurity = new Entry
            {
                Placeholder = "Security code",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                Keyboard = Keyboard.Numeric
            };
            cardSecurity.SetBinding(Entry.TextProperty, "NewCardSecurity", BindingMode.TwoWay);
            cardSecurity.Style = FromResources<Style>("EntryStyle");
            cardSecurity.MaxLength = 3;
            var cardSecurityLayout = new SfTextInputLayout
            {
                Hint = "Security code",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = cardSecurity
            };
            Grid.SetColumn(cardSecurityLayout, 1);

            var cardDetailsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                ColumnSpacing = 10,
                Children = { cardExpiryLayout, cardSecurityLayout }
            };

            txtBillingName = new Entry
            {
                MaxLength = 32,
                Style = FromResources<Style>("EntryStyle"),
                IsReadOnly = true,
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            var billingNameLayout = new SfTextInputLayout
            {
                Hint = "Billing Name",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = txtBillingName
            };

            txtBillingAddress = new Entry
            {
                MaxLength = 32,
                Style = FromResources<Style>("EntryStyle"),
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            var billingAddressLayout = new SfTextInputLayout
            {
                Hint = "Billing Address",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = txtBillingAddress
            };

            txtBillingCity = new Entry
            {
                MaxLength = 32,
                Style = FromResources<Style>("EntryStyle"),
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            var billingCityLayout = new SfTextInputLayout
            {
                Hint = "Billing City",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = txtBillingCity
            };

            txtBillingState = new Entry
            {
                MaxLength = 32,
                Style = FromResources<Style>("EntryStyle"),
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            var billingStateLayout = new SfTextInputLayout
            {
                Hint = "Billing State",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = txtBillingState
            };

            txtBillinZip = new Entry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 5,
                Style = FromResources<Style>("EntryStyle"),
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 22 }
            };
            var billingZipLayout = new SfTextInputLayout
            {
                Hint = "Billing Zip Code",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = txtBillinZip
            };
            Grid.SetColumn(billingZipLayout, 1);

            var billingStateGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                Children = { billingStateLayout, billingZipLayout }
            };

            CardPreviousAmount = new Button
            {
                Text = "Previous",
                IsEnabled = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White,
                CornerRadius = 10,
                HeightRequest = 40
            };
            Grid.SetRow(CardPreviousAmount, 3);
            CardPreviousAmount.Clicked += CardPrevious_Clicked;
            CardPreviousAmount.FontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 };

            CardSubmitLoan = new Button
            {
                Text = "Next",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White
            };
            Grid.SetRow(CardSubmitLoan, 3);
            Grid.SetColumn(CardSubmitLoan, 1);
            CardSubmitLoan.Clicked += CardSubmitLoan_Clicked;
            CardSubmitLoan.CornerRadius = 10;
            CardSubmitLoan.HeightRequest = 40;
            CardSubmitLoan.FontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 };

            var cardButtonsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                ColumnSpacing = 10,
                Children = { CardPreviousAmount, CardSubmitLoan }
            };

            stackDebitInfo = new StackLayout
            {
                IsVisible = false,
                Children =
                {
                    cardNumberLayout,
                    cardDetailsGrid,
                    billingNameLayout,
                    billingAddressLayout,
                    billingCityLayout,
                    billingStateGrid,
                    cardButtonsGrid
                }
            };

            AmountPicker = new Picker
            {
                Title = "Select an Amount",
                TitleColor = FromResources<Color>("PrimaryColor"),
                Style = FromResources<Style>("PickerStyle")
            };
            AmountPicker.SelectedIndexChanged += AmountPicker_SelectedIndexChanged;
            var amountLayout = new SfTextInputLayout
            {
                Hint = "Select an Amount",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = AmountPicker
            };
            Grid.SetColumnSpan(amountLayout, 2);

            Promo = new Entry
            {
                Placeholder = "Promo Code (Optional)",
                Style = FromResources<Style>("EntryStyle")
            };
            txtPromo = new SfTextInputLayout
            {
                Hint = "Promo Code (Optional)",
                Style = FromResources<Style>("SfTextInputStyle"),
                InputView = Promo
            };
            Grid.SetRow(txtPromo, 1);
            Grid.SetColumnSpan(txtPromo, 2);

            var loanTypeLabel = new Label
            {
                Text = "Please select a loan type",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FromResources<Style>("LabelStyle")
            };

            loanAmtList = new StackLayout();
            loanAmtList.SetBinding(BindableLayout.ItemsSourceProperty, "EligList", BindingMode.TwoWay);
            loanAmtList.Margin = new Thickness(0, 10, 0, 0);
            loanAmtList.Spacing = 10;
            BindableLayout.SetItemTemplate(loanAmtList, new DataTemplate(CreateLoanProductTemplate));

            stkLoansList = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 10),
                IsVisible = false,
                Children = { loanTypeLabel, loanAmtList }
            };
            Grid.SetRow(stkLoansList, 2);
            Grid.SetColumnSpan(stkLoansList, 2);

            PreviousAmount = new Button
            {
                Text = "Previous",
                IsEnabled = true,
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White
            };
            Grid.SetRow(PreviousAmount, 3);
            PreviousAmount.Clicked += PreviousAmount_Clicked;

            SubmitLoan = new Button
            {
                Text = "Next",
                IsEnabled = false,
                BackgroundColor = FromResources<Color>("PrimaryColor"),
                TextColor = Color.White
            };
            SubmitLoan.Clicked += SubmitLoan_Clicked;
            Grid.SetRow(SubmitLoan, 3);
            Grid.SetColumn(SubmitLoan, 1);

            var amountGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                RowSpacing = 10,
                ColumnSpacing = 10,
                Margin = new Thickness(0, 10),
                Children = { amountLayout, txtPromo, stkLoansList, PreviousAmount, SubmitLoan }
            };

            SelectAmount = new StackLayout
            {
                IsVisible = false,
                Children = { amountGrid }
            };

            Content = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = new StackLayout
                {
                    Padding = 15,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Children = { lblTitle, Verify, stackDebitInfo, SelectAmount }
                }
            };
        }
        #endregion
    }
    #region Converter
    /// <summary>
    /// Registered in the page Resources under its own class name. It turns a loan item into the
    /// payment method text.
    /// </summary>
    public class LoanTypeStringConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // P or S maps to "Card", and L or EXT maps to "Bank". Any other ID, a null or empty
            // ID, or a non-ElligibleList value falls back to "Card or Bank". The comparison is
            // case-sensitive, so "p" is not "Card".
            if (value is ElligibleList)
            {
                var data = value as ElligibleList;
                // Guards the equality tests below, so a null or empty LoanTypeID goes straight to
                // the fallback.
                if (!string.IsNullOrEmpty(data.LoanTypeID))
                {
                    // For example, LoanTypeID "EXT" fails the first test and matches the second,
                    // giving "Bank". "X" matches neither and gives "Card or Bank".
                    if (data.LoanTypeID == "P" || data.LoanTypeID == "S")
                        return "Card";
                    else if (data.LoanTypeID == "L" || data.LoanTypeID == "EXT")
                        return "Bank";
                    else
                        return "Card or Bank";
                }
                else
                    return "Card or Bank";
            }
            else
                return "Card or Bank";
        }
        /// <summary>
        /// One-way only. Any value written back becomes the fixed fallback text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "Card or Bank";
        }
    }

    /// <summary>
    /// Registered in the page Resources. It reads a loan item's HasActiveLoan text to decide
    /// whether something is shown.
    /// </summary>
    public class TextToVisibleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the strings "True" or "False", not a bool. Only an exact "Y" yields "True".
            // Null, empty or any other flag yields "False".
            if (value is ElligibleList)
            {
                var data = value as ElligibleList;
                if (!string.IsNullOrEmpty(data.HasActiveLoan))
                {
                    if (data.HasActiveLoan == "Y")
                        return "True";
                    else
                        return "False";
                }
            }
            return "False";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "False";
        }
    }

    /// <summary>
    /// Registered in the page Resources. It yields a fixed heading for any input.
    /// </summary>
    public class PreapprovedLoanInfoOneTextConverter : IValueConverter
    {

        /// <summary>
        /// Every path returns "Preapproved Loan", so the HasActiveLoan check does not change the
        /// result.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ElligibleList)
            {
                var data = value as ElligibleList;
                if (!string.IsNullOrEmpty(data.HasActiveLoan))
                {
                    return "Preapproved Loan";
                }
            }
            return "Preapproved Loan";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "Preapproved Loan";
        }
    }

    public class PreapprovedLoanInfoTwoTextConverter : IValueConverter
    {

        /// <summary>
        /// Shows Description only when HasActiveLoan is non-empty, whatever its value, so "N" also
        /// shows it. Otherwise it shows "Preapproved Loan". A null Description passes through as
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ElligibleList)
            {
                var data = value as ElligibleList;
                if (!string.IsNullOrEmpty(data.HasActiveLoan))
                {
                    return data.Description;
                }
            }
            return "Preapproved Loan";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "Preapproved Loan";
        }
    }

    /// <summary>
    /// Registered in the page Resources. It maps a bool to a text color for the loan item template.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {

        /// <summary>
        /// true gives White. false, null or any non-bool value gives Gray.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test keeps the unboxing cast below from throwing on null or on a value of
            // another type.
            if (value is bool)
            {
                bool data = (bool)value;
                if (data)
                    return Color.White;
                else
                    return Color.Gray;
            }
            return Color.Gray;
        }
        /// <summary>
        /// ConvertBack always yields Gray and never recovers a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Color.Gray;
        }
    }
    #endregion
}
