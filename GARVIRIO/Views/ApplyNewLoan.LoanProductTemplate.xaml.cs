/*
 * Builds in code the card shown for one loan product. The card is a frame holding a stack with a
 * title, the pre-approved amount, a tappable information label and a four-row bullet grid.
 * Resources are looked up by key through TemplateResource. The bindings expect a binding context
 * that exposes isSelected, loanProduct.LoanType and maxAmount. The bullet grid's visibility is
 * bound to the information label's CharacterSpacing, so changing that spacing shows or hides the
 * details.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
    public partial class ApplyNewLoan : ContentPage
    {
        /// <summary>
        /// Checks the page's own Resources first, so a page entry shadows an application entry with
        /// the same key. Returns null when neither dictionary has the key.
        /// </summary>
        private object TemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Only reached when the page lacks the key. It reuses the same out variable.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private View CreateLoanProductTemplate()
        {
            // Computed once and shared by the title, the amount line and every bullet.
            double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            var labelStyle = (Style)TemplateResource("LabelStyle");
            var loanTypeStringConverter = (IValueConverter)TemplateResource("LoanTypeStringConverter");
            var textInfoOneConverter = (IValueConverter)TemplateResource("TextInfoOneConverter");
            var textInfoTwoConverter = (IValueConverter)TemplateResource("TextInfoTwoConverter");

            var prodFrame = new Frame
            {
                Style = (Style)TemplateResource("FrameStyle")
            };
            // Binds one way, so the border colour follows isSelected through the converter. The
            // frame never writes the value back.
            prodFrame.SetBinding(Frame.BorderColorProperty, new Binding("isSelected", BindingMode.OneWay,
                (IValueConverter)TemplateResource("BoolToColorConverter")));
            var frameTap = new TapGestureRecognizer();
            // A tap anywhere on the card raises LoanTypeSelect_Tapped, including taps outside the
            // information label.
            frameTap.Tapped += LoanTypeSelect_Tapped;
            prodFrame.GestureRecognizers.Add(frameTap);

            var stack = new StackLayout { Spacing = 10d };

            var titleLabel = new Label
            {
                FontSize = mediumSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelStyle
            };
            // The string format is applied to the converter's output. If the converter yields
            // "Home", the title reads "Home Loan".
            titleLabel.SetBinding(Label.TextProperty, new Binding("loanProduct.LoanType",
                converter: loanTypeStringConverter, stringFormat: "{0} Loan"));
            stack.Children.Add(titleLabel);

            var preApprovedSpan = new Span { Text = "You are pre-approved for " };
            // The first colour is used in the light theme and the second in the dark theme.
            preApprovedSpan.SetAppThemeColor(Span.TextColorProperty,
                (Color)TemplateResource("PageDarkPrimary"),
                (Color)TemplateResource("PagePrimary"));
            var amountSpan = new Span
            {
                TextColor = (Color)TemplateResource("PrimaryColor")
            };
            // The "C" format uses the current culture. For example, 5000 shows as "$5,000.00"
            // under en-US.
            amountSpan.SetBinding(Span.TextProperty, new Binding("maxAmount", stringFormat: "{0:C}"));
            var formattedText = new FormattedString();
            formattedText.Spans.Add(preApprovedSpan);
            formattedText.Spans.Add(amountSpan);

            var amountLabel = new Label
            {
                FontSize = mediumSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = formattedText
            };
            stack.Children.Add(amountLabel);

            // The starting CharacterSpacing of 0 matters because the grid's visibility is derived
            // from it.
            var infoLabel = new Label
            {
                StyleId = "infoLabel",
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = 0d,
                TextDecorations = TextDecorations.Underline,
                Style = labelStyle,
                Margin = new Thickness(0d, 15d, 0d, 5d)
            };
            infoLabel.SetBinding(Label.TextProperty, new Binding("loanProduct.LoanType",
                converter: loanTypeStringConverter, stringFormat: "More information on {0} loans"));
            var expandTap = new TapGestureRecognizer();
            expandTap.Tapped += Expand_TapGesture_Tapped;
            infoLabel.GestureRecognizers.Add(expandTap);
            stack.Children.Add(infoLabel);

            var infoGrid = new Grid
            {
                RowSpacing = 5d,
                ColumnSpacing = 5d,
                Margin = new Thickness(5d, 0d, 0d, 0d)
            };
            // Four auto-height rows hold one bullet each. The two auto-width columns hold the
            // bullet mark and its text.
            for (int row = 0; row < 4; row++)
                infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The source is the information label itself, not the binding context. So the grid
            // tracks that label's CharacterSpacing through the converter.
            infoGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("CharacterSpacing",
                converter: (IValueConverter)TemplateResource("TextToVisibleConverter"), source: infoLabel));

            // Each call returns a new Label, because a view can have only one parent. The local
            // functions share the captured size and style.
            Label CreateBullet()
            {
                return new Label
                {
                    Text = "•",
                    FontSize = mediumSize,
                    FontAttributes = FontAttributes.Bold,
                    Style = labelStyle
                };
            }

            Label CreateInfoText()
            {
                return new Label { Style = labelStyle };
            }

            var firstInfo = CreateInfoText();
            firstInfo.SetBinding(Label.TextProperty, new Binding("loanProduct.LoanType", converter: textInfoOneConverter));
            // Arguments are the view, then the column, then the row. Here the bullet goes to
            // column 0 and the text to column 1.
            infoGrid.Children.Add(CreateBullet(), 0, 0);
            infoGrid.Children.Add(firstInfo, 1, 0);

            var secondInfo = CreateInfoText();
            secondInfo.SetBinding(Label.TextProperty, new Binding("loanProduct.LoanType", converter: textInfoTwoConverter));
            infoGrid.Children.Add(CreateBullet(), 0, 1);
            infoGrid.Children.Add(secondInfo, 1, 1);

            var thirdInfo = CreateInfoText();
            // The last two bullets are fixed text and do not depend on the loan type.
            thirdInfo.Text = "Payment due date extensions available.";
            infoGrid.Children.Add(CreateBullet(), 0, 2);
            infoGrid.Children.Add(thirdInfo, 1, 2);

            var fourthInfo = CreateInfoText();
            fourthInfo.Text = "Available for instant funding.";
            infoGrid.Children.Add(CreateBullet(), 0, 3);
            infoGrid.Children.Add(fourthInfo, 1, 3);

            stack.Children.Add(infoGrid);

            prodFrame.Content = stack;
            prodFrame.StyleId = "prodFrame";

            // Each card gets its own name scope, so several cards can each register "prodFrame"
            // and "infoLabel" without clashing.
            var nameScope = new NameScope();
            NameScope.SetNameScope(prodFrame, nameScope);
            ((INameScope)nameScope).RegisterName("prodFrame", prodFrame);
            ((INameScope)nameScope).RegisterName("infoLabel", infoLabel);

            // The frame is the root returned to the caller, and its name scope resolves both
            // registered elements.
            return prodFrame;
        }
    }
}
