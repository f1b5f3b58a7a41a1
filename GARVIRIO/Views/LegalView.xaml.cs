/*
 * Builds the view from its markup and passes the military radio group's selection to the view
 * model.
 */
using Xamarin.Forms;

namespace GARVIRIO.Views {
	public partial class LegalView : ContentView {
		#region Constructors
		public LegalView() {
			InitializeComponent();
		}
		#endregion

		private void MilitaryRadio_SelectedItemChanged(object sender, System.EventArgs e) {
			// The sender is read as the radio group, and its index is stored as given.
			viewModel.MilitarySelectedIndex = (sender as Plugin.InputKit.Shared.Controls.RadioButtonGroupView).SelectedIndex;
		}
	}
}
