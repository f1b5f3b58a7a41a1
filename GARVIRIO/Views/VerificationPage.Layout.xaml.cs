/*
 * Builds the bank verification page entirely in code: a notice frame with the start button, a
 * carousel of process steps, and an FAQ accordion of four question items. InitializeComponent
 * creates the view model first and makes it the BindingContext, so the carousel's
 * CarosalCollection binding resolves against it. Every style and color comes from application
 * resources through GetResource. Helper methods build the repeated section, question and answer
 * labels. Each question header's arrow icon binds to its own accordion item through
 * ExpanderIconConverter, so headers update independently when items open or close.
 */
using GARVIRIO.ViewModels.CustomerPages;
using Syncfusion.XForms.Accordion;
using Syncfusion.XForms.Expander;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class VerificationPage : ContentPage
    {
        /// <summary>
        /// Set once in InitializeComponent; the carousel takes its items from this object's
        /// CarosalCollection through the page BindingContext.
        /// </summary>
        private VerificationViewModel viewModel;
        /// <summary>
        /// Clicks go to BankVerification_Tapped.
        /// </summary>
        private Button btnVerify;
        private CarouselView verifyCarosal;
        private SfAccordion verifyAccordion;
        /// <summary>
        /// The four FAQ items in display order; each one is also the binding source for its own
        /// header icon.
        /// </summary>
        private AccordionItem accordItem1, accordItem2, accordItem3, accordItem4;

        /// <summary>
        /// Builds the whole page in code; viewModel must be created before BindingContext and the
        /// carousel binding use it.
        /// </summary>
        private void InitializeComponent()
        {
            viewModel = new VerificationViewModel();
            var expanderIconConverter = new ExpanderIconConverter();

            Style = (Style)GetResource("ContentPageStyle");
            BindingContext = viewModel;
            Resources.Add("ExpanderIconConverter", expanderIconConverter);

            var scrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
            var contentStack = new StackLayout
            {
                Margin = new Thickness(0, 10),
                Padding = new OnIdiom<Thickness>
                {
                    Tablet = new Thickness(50, 0, 50, 0),
                    Phone = new Thickness(0, 0, 0, 0)
                }
            };

            var noticeLabel = new Label
            {
                Text = "Please note: Completing a bank verification will NOT update the bank information we have on file.",
                Style = (Style)GetResource("LabelStyle"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            noticeLabel.SetValue(Label.FontProperty, IdiomFont(18, 22));

            var bankChangesLabel = new Label
            {
                Text = "For bank account changes, please call 1-800-555-0199",
                Margin = new Thickness(0, 0, 0, 15),
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("LabelStyle"),
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            };
            bankChangesLabel.SetValue(Label.FontProperty, IdiomFont(18, 22));

            btnVerify = new Button
            {
                Text = "Start Bank Verification",
                Style = (Style)GetResource("LoanButtonStyle"),
                BackgroundColor = (Color)GetResource("PrimaryColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            btnVerify.Clicked += BankVerification_Tapped;
            Grid.SetRow(btnVerify, 9);

            var bankFrame = new Frame
            {
                Margin = new Thickness(10, 20),
                Style = (Style)GetResource("FrameStyle"),
                Content = new StackLayout
                {
                    Children = { noticeLabel, bankChangesLabel, btnVerify }
                }
            };
            contentStack.Children.Add(bankFrame);

            contentStack.Children.Add(CreateSectionLabel("THE PROCESS"));

            verifyCarosal = new CarouselView
            {
                HeightRequest = 250,
                Margin = new Thickness(10)
            };
            verifyCarosal.SetBinding(ItemsView.ItemsSourceProperty, "CarosalCollection");
            verifyCarosal.ItemTemplate = LoadDataTemplate();
            contentStack.Children.Add(verifyCarosal);

            contentStack.Children.Add(CreateSectionLabel("FAQ"));

            verifyAccordion = new SfAccordion
            {
                AutoScrollPosition = AutoScrollPosition.Top,
                HeaderIconPosition = IconPosition.None,
                ExpandMode = ExpandMode.Multiple
            };

            accordItem1 = new AccordionItem { Style = (Style)GetResource("AccordionStyle") };
            accordItem1.Header = CreateAccordionHeader("What is bank verification?", accordItem1, expanderIconConverter);
            var whatIsLabel1 = CreateAnswerLabel("Bank verification is a service that allows us to instantly verify your identity and view an electronic copy of your bank statement allowing us to make a fast and accurate decision on your loan application.");
            whatIsLabel1.HorizontalOptions = LayoutOptions.Center;
            var whatIsLabel2 = CreateAnswerLabel("It replaces outdated methods such as faxing your bank statement or making time consuming calls to your bank. It also provides speed, accuracy, privacy and convenience for you the customer.");
            whatIsLabel2.HorizontalOptions = LayoutOptions.Center;
            accordItem1.Content = new StackLayout
            {
                Padding = new Thickness(2),
                Children = { whatIsLabel1, whatIsLabel2 }
            };
            verifyAccordion.Items.Add(accordItem1);

            accordItem2 = new AccordionItem { Style = (Style)GetResource("AccordionStyle") };
            accordItem2.Header = CreateAccordionHeader("What do we do with your information?", accordItem2, expanderIconConverter);
            accordItem2.Content = new StackLayout
            {
                Padding = new Thickness(2),
                Children =
                {
                    CreateAnswerLabel("Your user ID and password are securely transferred to your financial institution in order to verify your identity and retrieve a 90-day, read-only, copy of your bank transactions."),
                    CreateAnswerLabel("The information is viewed by us in order to make a fast and accurate decision on your loan application.")
                }
            };
            verifyAccordion.Items.Add(accordItem2);

            accordItem3 = new AccordionItem { Style = (Style)GetResource("AccordionStyle") };
            accordItem3.Header = CreateAccordionHeader("How do I know that this is safe?", accordItem3, expanderIconConverter);
            accordItem3.Content = new StackLayout
            {
                Padding = new Thickness(2),
                Children =
                {
                    CreateAnswerLabel("Bank Verification is designed specifically to enhance your security and privacy. It operates at bank-level security using the same encryption method as your Bank. Customer log-in information is never displayed, viewed or stored."),
                    CreateAnswerLabel("This is the safest and fastest method to submit your information for a loan approval.")
                }
            };
            verifyAccordion.Items.Add(accordItem3);

            accordItem4 = new AccordionItem { Style = (Style)GetResource("AccordionStyle") };
            accordItem4.Header = CreateAccordionHeader("I'd rather email/fax my information.", accordItem4, expanderIconConverter);
            var alternativeLabel1 = CreateAnswerLabel("Bank verification is the most secure, convenient and speedy route to ensure that your loan application is approved as soon as possible. We recommend using this service as it is more secure than outdated email/fax methods.");
            alternativeLabel1.VerticalOptions = LayoutOptions.CenterAndExpand;
            alternativeLabel1.HorizontalOptions = LayoutOptions.CenterAndExpand;
            var alternativeLabel2 = CreateAnswerLabel("If you would like more information about bank verification or would like to talk to someone about emailing or faxing your bank statement information, call 800-555-0199 to speak with a live representative.");
            alternativeLabel2.VerticalOptions = LayoutOptions.Center;
            alternativeLabel2.HorizontalOptions = LayoutOptions.CenterAndExpand;
            accordItem4.Content = new StackLayout
            {
                Padding = new Thickness(2),
                Children = { alternativeLabel1, alternativeLabel2 }
            };
            verifyAccordion.Items.Add(accordItem4);

            var faqFrame = new Frame
            {
                Margin = new Thickness(10, 0, 10, 10),
                Style = (Style)GetResource("FrameStyle"),
                Content = verifyAccordion
            };
            contentStack.Children.Add(faqFrame);

            scrollView.Content = contentStack;
            Content = scrollView;
        }

        private static object GetResource(string key)
        {
            // Throws KeyNotFoundException if the key is missing from the application resources, so
            // every style and color named on this page must be defined there.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The OnIdiom converts to a Font as it is returned, so the size is fixed for the current
        /// device at build time; e.g. IdiomFont(18, 22) gives an 18-point system font on a phone
        /// and 22 on a tablet.
        /// </summary>
        private static Font IdiomFont(double phone, double tablet)
        {
            return new OnIdiom<Font>
            {
                Phone = Font.SystemFontOfSize(phone),
                Tablet = Font.SystemFontOfSize(tablet)
            };
        }

        /// <summary>
        /// Section titles use the platform's Title named size rather than IdiomFont, so they do not
        /// follow the phone/tablet split the other labels use.
        /// </summary>
        private static Label CreateSectionLabel(string text)
        {
            return new Label
            {
                Text = text,
                Margin = new Thickness(10, 0, 0, 15),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("LabelStyle"),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
        }

        /// <summary>
        /// The item is passed in so the icon binding can target it directly; the header must be
        /// built after the AccordionItem exists.
        /// </summary>
        private static StackLayout CreateAccordionHeader(string question, AccordionItem item, IValueConverter iconConverter)
        {
            var questionLabel = new Label
            {
                Text = question,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(2, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex("#086B9C"),
                FontAttributes = FontAttributes.Bold
            };
            // Setting FontProperty after the initializer replaces the FontSize set above, giving
            // 18 on phones and 24 on tablets.
            questionLabel.SetValue(Label.FontProperty, IdiomFont(18, 24));

            var expanderIcon = new Image
            {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 20,
                WidthRequest = 20
            };
            // The header icon binds to the item's own IsExpanded, not the page's BindingContext,
            // so each header tracks only its own item's state. The converter turns that bool into
            // the image source.
            expanderIcon.SetBinding(Image.SourceProperty, new Binding("IsExpanded", converter: iconConverter, source: item));

            // A fixed 50-unit height keeps every question row the same height whatever its text
            // length.
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { questionLabel, expanderIcon }
            };
        }

        private static Label CreateAnswerLabel(string text)
        {
            // Every answer is bold and uses the shared LabelStyle, so restyling answers means
            // changing LabelStyle or this method.
            var answerLabel = new Label
            {
                Text = text,
                Style = (Style)GetResource("LabelStyle"),
                FontAttributes = FontAttributes.Bold
            };
            // Applied after Style, so this font overrides any font size the LabelStyle resource
            // sets.
            answerLabel.SetValue(Label.FontProperty, IdiomFont(15, 22));
            return answerLabel;
        }
    }

    /// <summary>
    /// Turns an accordion item's IsExpanded into its header icon: an up arrow while expanded, a
    /// down arrow while collapsed.
    /// </summary>
    public class ExpanderIconConverter : IValueConverter
    {
        /// <summary>
        /// Only a true bool gives the up arrow; false, null or a non-bool value all give the down
        /// arrow.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool expanded && expanded ? "ic_up_arrow.png" : "ic_down_arrow.png");
        }

        /// <summary>
        /// The icon binding only flows from IsExpanded to the image, so nothing here needs to map
        /// an image back to a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
