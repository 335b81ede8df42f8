/*
 * Shows the shared list of VAT codes from AppManager.CodiciIVA, with a search bar filter and
 * toolbar actions to reload or add a code. In selection mode, tapping a code sends it through
 * MessagingCenter as "SelectCodIva" and closes the page. Otherwise, tapping or the edit button
 * opens NewCodiceIvaPage on a Duplica copy. Deletion is confirmed here, and a "DeleteCodIva"
 * message is sent.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrivoTia.Models;

using BrivoTia.ViewModels;

namespace BrivoTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CodIVAPage : ContentPage
	{
		private IVAViewModel viewModel;
		/// <summary>
		/// When true, a tapped item is returned to the previous page instead of opened for editing.
		/// </summary>
		private bool _selection;

		public CodIVAPage(bool selection = false)
		{
			InitializeComponent();

			BindingContext = viewModel = AppManager.CodiciIVA;
			Title = viewModel.Title;
			this.AddCommonToolbar();
			
			_selection = selection;
		}


		public CodIVAPage()
		{
			InitializeComponent();

			BindingContext = viewModel = AppManager.CodiciIVA;
			Title = viewModel.Title;
			this.AddCommonToolbar();
			_selection = false;
		}

		async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
		{
			var item = args.SelectedItem as CodiceIVA;
			// Clearing SelectedItem below raises this handler again with a null item, which this
			// check ignores.
			if (item == null)
				return;
			if (_selection)
			{
				MessagingCenter.Send(item, "SelectCodIva");
				await Navigation.PopAsync();
			}
			else
			{
				await Navigation.PushAsync(new NewCodiceIvaPage(AppManager.CodiciIVA.Duplica(item)));

				// Manually deselect item.
				ItemsListView.SelectedItem = null;
			}

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Loads only when the list is empty, no load has completed and none is running, so
			// coming back from an editor does not reload.
			if (viewModel.Items.Count == 0 && !viewModel.LoadComplete && !viewModel.IsBusy)
				viewModel.LoadItemsCommand.Execute(null);
			// Reapplies the current search text after loading or returning.
			SearchBar_TextChanged(null, null);
		}

		private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(searchbar1.Text))
				ItemsListView.ItemsSource = viewModel.Items;
			else
			{
				Filter();
			}
		}

		private void Filter()
		{
			var filtro = searchbar1.Text.ToLower();

			// A null Codice or Descrizione counts as empty, and matching is a case-insensitive
			// substring, so "iva" matches "IVA22".
			var filtrati = viewModel.Items.Where(o => (o.Codice ?? "").ToLower().Contains(filtro) || (o.Descrizione ?? "").ToLower().Contains(filtro));

			ItemsListView.ItemsSource = filtrati;
		}

		async private void ToolbarItem_Clicked(object sender, EventArgs e)
		{
			if (aggiorna == sender)
				viewModel.LoadItemsCommand.Execute(null);
			else if (aggiungi == sender)
				await Navigation.PushAsync(new NewCodiceIvaPage());
		}



		async void Button_Clicked(object sender, EventArgs e)
		{
			var button = sender as Button;
			var codice = button.BindingContext as CodiceIVA;
			if (codice == null)
				return;
			
			
			await Navigation.PushAsync(new NewCodiceIvaPage(AppManager.CodiciIVA.Duplica(codice)));
			
			ItemsListView.SelectedItem = null;
		}

		async void Button_Clicked_1(object sender, EventArgs e)
		{
			var button = sender as Button;
			var codice = button.BindingContext as CodiceIVA;
			if (codice == null)
				return;

			// Cancelling sends nothing, and the removal itself is left to the "DeleteCodIva"
			// subscriber.
			bool result = await DisplayAlert("Eliminazione", "Eliminare l'oggetto selezonato?", "Elimina", "Annulla");
			if (result)
				MessagingCenter.Send(codice, "DeleteCodIva");

		}

	}

}
