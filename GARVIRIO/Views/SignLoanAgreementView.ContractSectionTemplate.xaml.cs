/*
 * Builds in code the view tree for one contract section: a header row with a radio button, a bold
 * underlined title and a "View Documents" link, followed by an indented list of option rows with
 * the same layout, generated from the bound "options" collection. Every radio button reports to
 * RadioButton_Checked. Header taps go to TapGestureRecognizer_Tapped, while option-row taps run
 * viewModel.LinkTapped. Styles and colours are resolved through FindResource, which checks this
 * view's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
    public partial class SignLoanAgreementView : ContentView
    {
        /// <summary>
        /// Each call creates a new tree, and the header bindings ("isChecked", "title", ".")
        /// resolve against whatever binding context the returned stack receives.
        /// </summary>
        View LoadDataTemplate()
        {

            var stack = new StackLayout();
            // Each built tree gets its own name scope, so "MyRadio" is registered once per tree
            // and can be looked up inside that tree.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(stack, nameScope);

            var radio = new Plugin.InputKit.Shared.Controls.RadioButton { Style = (Style)FindResource("RadioButtonStyle"), 
                StyleId = "MyRadio"};
            nameScope.RegisterName("MyRadio", radio);
            // TwoWay means checking the header radio writes back to the source item's isChecked.
            radio.SetBinding(Plugin.InputKit.Shared.Controls.RadioButton.IsCheckedProperty, new Binding("isChecked", BindingMode.TwoWay));
            // "." passes the bound item itself as the parameter, so the handler knows which
            // section was checked.
            radio.SetBinding(Plugin.InputKit.Shared.Controls.RadioButton.CommandParameterProperty, new Binding("."));

            radio.Checked += RadioButton_Checked;

            var view = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 2) };

            view.Children.Add(radio);

            var titleTap = new TapGestureRecognizer();
            // The title and documents taps use the same handler and the same item parameter, so
            // the handler receives identical input whichever label was tapped.
            titleTap.Tapped += TapGestureRecognizer_Tapped;
            titleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var titleLabel = new Label
            {
                TextDecorations = TextDecorations.Underline,
                Style = (Style)FindResource("LabelStyle"),
                FontAttributes = FontAttributes.Bold,
                GestureRecognizers =
                {
                    titleTap,
                }
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("title"));

            view.Children.Add(titleLabel);

            var documentsTap = new TapGestureRecognizer();
            documentsTap.Tapped += TapGestureRecognizer_Tapped;
            documentsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            view.Children.Add(new Label
            {
                Text = "View Documents",
                TextDecorations = TextDecorations.Underline,
                TextColor = (Color)FindResource("SecondaryColor"),
                HorizontalTextAlignment = TextAlignment.End,
                GestureRecognizers =
                {
                    documentsTap,
                }

            });

            stack.Children.Add(view);

            var radiogroup = new StackLayout();
            // Each element of "options" becomes one row built by the template below.
            radiogroup.SetBinding(BindableLayout.ItemsSourceProperty,
                new Binding("options", BindingMode.TwoWay));
            // The left margin of 15 indents the options under the header, and the top margin of
            // -15 pulls them 15 units up toward it.
            radiogroup.Margin = new Thickness(15, -15, 0, 0);
            // This factory runs once for each item in "options", so each row gets its own controls
            // and gesture recognizers.
            var options = new DataTemplate(() =>
            {
                var itemView = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 2) };
                var itemRadio = new Plugin.InputKit.Shared.Controls.RadioButton { Style = (Style)FindResource("RadioButtonStyle") };
                // Unlike the header radio, this binding sets no mode, so it uses the property's
                // default binding mode.
                itemRadio.SetBinding(Plugin.InputKit.Shared.Controls.RadioButton.IsCheckedProperty, new Binding("isChecked"));
                itemRadio.SetBinding(Plugin.InputKit.Shared.Controls.RadioButton.CommandParameterProperty, new Binding("."));

                itemRadio.Checked += RadioButton_Checked;

                itemView.Children.Add(itemRadio);

                // viewModel is read when the factory runs, so rows built later pick up whatever
                // LinkTapped is at that time.
                var itemTitleTap = new TapGestureRecognizer
                {
                    Command = viewModel.LinkTapped,
                };
                itemTitleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var itemTitle = new Label
                {
                    TextDecorations = TextDecorations.Underline,
                    Style = (Style)FindResource("LabelStyle"),
                    FontAttributes = FontAttributes.Bold,
                    GestureRecognizers =
                    {
                        itemTitleTap,
                    }
                };
                itemTitle.SetBinding(Label.TextProperty, new Binding("title"));

                itemView.Children.Add(itemTitle);

                var itemDocumentsTap = new TapGestureRecognizer
                {
                    Command = viewModel.LinkTapped,
                };
                itemDocumentsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                itemView.Children.Add(new Label
                {
                    Text = "View Documents",
                    TextDecorations = TextDecorations.Underline,
                    TextColor = (Color)FindResource("SecondaryColor"),
                    HorizontalTextAlignment = TextAlignment.End,
                    GestureRecognizers =
                    {
                        itemDocumentsTap,
                    }

                });

                return itemView;
            });

            // Assigning the template makes BindableLayout render one row per option.
            radiogroup.SetValue(BindableLayout.ItemTemplateProperty, options);

            stack.Children.Add(radiogroup);

            return stack;
        }

        /// <summary>
        /// Returns this view's resource if one exists under the key, otherwise the application's,
        /// and null if neither has it.
        /// </summary>
        object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            // Resetting value here means that a miss in the application's resources still returns
            // null.
            value = null;
            if (Application.Current != null && Application.Current.Resources != null)
                Application.Current.Resources.TryGetValue(key, out value);

            return value;
        }
    }
}
