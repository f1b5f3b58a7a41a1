/*
 * Builds the data template for a list card offering a payment plan: a framed stack with a partly
 * bold message and a button. Each button runs the page-level payment plan command with its own row
 * item as parameter. Colours and styles come from the page's resources or, failing that, the
 * application's.
 */
using GARVIRIO.ViewModels;
using GARVIRIO.ViewModels.CustomerPages;
using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        private DataTemplate CreatePaymentPlanTemplate()
        {
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = "Struggling to pay back your loan balance? " });
                formattedText.Spans.Add(new Span { Text = "We understand.", FontAttributes = FontAttributes.Bold });

                var messageLabel = new Label
                {
                    TextColor = (Color)GetStaticResource("SecondaryColor"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FormattedText = formattedText
                };

                var paymentPlanButton = new Button
                {
                    Text = "SETUP PAYMENT PLAN",
                    Style = (Style)GetStaticResource("LoanButtonStyle"),
                    BackgroundColor = (Color)GetStaticResource("PrimaryColor"),
                    WidthRequest = 200d
                };
                // The lambda looks up the element named "PtpPraposalList" each time it builds a
                // card, so every row's button shares that element's context command.
                paymentPlanButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.PaymentPlanCommand", source: FindByName("PtpPraposalList")));
                // "." binds the parameter to the card's own binding context, so the command
                // receives that row's item.
                paymentPlanButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var layout = new StackLayout { Spacing = 10d };
                layout.Children.Add(messageLabel);
                layout.Children.Add(paymentPlanButton);

                return new Frame
                {
                    Style = (Style)GetStaticResource("FrameStyle"),
                    Content = layout
                };
            });
        }

        private object GetStaticResource(string key)
        {
            // Page-level resources win, and only keys missing here fall through to the application
            // dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
