/*
 * Hosts tabs for editing a product's details and media, and coordinates saving through the product
 * tab. When the variations tab is absent, it listens for the view model's static Saved event, then
 * either closes the page or adds the variations tab for a variable product.
 */
using System;
using BrivoTia.ViewModels;
using BrivoTia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivoTia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditProdotto : TabbedPage
	{
		NewProdottoPage prodPage = null;
		NewProdottoMedia mediaPage = null;
		NewVariazioniPage varPage = null;
		public EditProdotto (Prodotto item)
		{
			InitializeComponent ();

            prodPage = new NewProdottoPage(item);
			mediaPage = new NewProdottoMedia(item);
			varPage = new NewVariazioniPage(item);
			Children.Add(prodPage);
			Children.Add(mediaPage);
			if(!String.IsNullOrEmpty(item.Id)){
				// Only saved variable products get the variations tab here; a new product gets it
				// after its first save.
				if(item.WooProduct.type=="variable") Children.Add(varPage);
				Title = "Modifica Articolo";}
			else Title = "Nuovo Articolo";
		}

		void ToolbarItem_Clicked(object sender, EventArgs e)
		{	
			if(Children.Count==3){prodPage.Salva(true);}else{
			// Removing before adding leaves one subscription even if the button is pressed
			// repeatedly.
			ProdottiViewModel.Saved -= ProdottiViewModel_Saved;
			ProdottiViewModel.Saved += ProdottiViewModel_Saved;
			
			prodPage.Salva(false);
			}
			
		}

		async void ProdottiViewModel_Saved(object sender, EventArgs e)
		{
			// Unsubscribes at once because the static event would otherwise keep calling into this
			// page.
			ProdottiViewModel.Saved -= ProdottiViewModel_Saved;
			if(prodPage.Item.WooProduct.type!="variable"){await Navigation.PopAsync();return;}
			varPage = new NewVariazioniPage(prodPage.Item);
            Children.Add(varPage);
			await DisplayAlert("Salvataggio completato","E' stata aggiunta la scheda variazioni al nuovo prodotto","OK");
		}
	}
}
