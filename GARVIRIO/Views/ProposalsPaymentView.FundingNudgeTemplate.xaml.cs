/*
 * Builds, entirely in code, the content for the instant-funding choice popup. The result is a
 * vertical stack: an alert image, a bold title, a partly bold message and two buttons. Both
 * buttons invoke one bound command and differ only in the parameter they pass. Padding depends on
 * the device idiom, and styles and colours come from dynamic resources so they follow resource
 * changes.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
	public partial class ProposalsPaymentView : Rg.Plugins.Popup.Pages.PopupPage
	{
		public ProposalsPaymentView()
		{
			InitializeComponent();
		}

		private sealed partial class FundingChoiceTemplate
		{
			internal object LoadDataTemplate()
			{
				// Padding is chosen once, when the template is loaded, by GetIdiomPadding.
				var layout = new StackLayout
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Spacing = 15d,
					Padding = GetIdiomPadding()
				};
				layout.SetDynamicResource(VisualElement.StyleProperty, "StackLayoutStyle");

				// "YES" and "NO" are the only things the shared command receives to tell the two
				// choices apart.
				var instantButton = new Button
				{
					Text = "I WANT INSTANT FUNDING",
					TextColor = Color.White,
					HeightRequest = 42d,
					CommandParameter = "YES"
				};
				var noInstantButton = new Button
				{
					Text = "I DON'T WANT INSTANT FUNDING",
					TextColor = Color.Black,
					HeightRequest = 42d,
					CommandParameter = "NO"
				};

				// The name scope is attached to this layout, so the button names resolve only
				// within this generated tree. StyleId takes the same name only when nothing has
				// already set it.
				var nameScope = new NameScope();
				NameScope.SetNameScope(layout, nameScope);
				((INameScope)nameScope).RegisterName("btnInstFund", instantButton);
				if (instantButton.StyleId == null)
				{
					instantButton.StyleId = "btnInstFund";
				}
				((INameScope)nameScope).RegisterName("btnNoInstFund", noInstantButton);
				if (noInstantButton.StyleId == null)
				{
					noInstantButton.StyleId = "btnNoInstFund";
				}

				var alertImage = new Image
				{
					Source = ImageSource.FromFile("alert.png"),
					HeightRequest = 40d,
					WidthRequest = 40d,
					HorizontalOptions = LayoutOptions.CenterAndExpand
				};
				layout.Children.Add(alertImage);

				var titleLabel = new Label
				{
					Text = "Attention",
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.Center
				};
				titleLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyle");
				layout.Children.Add(titleLabel);

				var messageLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
				};
				messageLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyle");
				// The text is split into three spans so that only the word "required" is bold.
				var message = new FormattedString();
				message.Spans.Add(new Span { Text = "Selecting 'Debit Card Payment Authorization' is " });
				message.Spans.Add(new Span { Text = "required", FontAttributes = FontAttributes.Bold });
				message.Spans.Add(new Span { Text = " to be eligible for instant funding" });
				messageLabel.FormattedText = message;
				layout.Children.Add(messageLabel);

				instantButton.SetDynamicResource(VisualElement.StyleProperty, "ButtonStyle");
				// The binding has no explicit source, so it resolves against whatever
				// BindingContext the layout inherits.
				instantButton.SetBinding(Button.CommandProperty, new Binding("NudgeFundingCommand"));
				instantButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");
				layout.Children.Add(instantButton);

				noInstantButton.SetDynamicResource(VisualElement.StyleProperty, "ButtonStyle");
				noInstantButton.SetBinding(Button.CommandProperty, new Binding("NudgeFundingCommand"));
				noInstantButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
				layout.Children.Add(noInstantButton);

				return layout;
			}

			/// <summary>
			/// On a tablet this gives 50 left and right and 30 top and bottom. On a phone it gives
			/// 20 on every side. Any other idiom gets zero padding.
			/// </summary>
			private static Thickness GetIdiomPadding()
			{
				if (Device.Idiom == TargetIdiom.Tablet)
				{
					return new Thickness(50d, 30d);
				}
				if (Device.Idiom == TargetIdiom.Phone)
				{
					return new Thickness(20d);
				}
				return default(Thickness);
			}
		}
	}
}
