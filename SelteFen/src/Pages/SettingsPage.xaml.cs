/*
 * Shows a settings list with a single change language row and opens the language page when that
 * row is selected; in Arabic the layout is mirrored and the row's label and arrow trade fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelteFen.Models;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		protected override async void OnAppearing()
		{
			base.OnAppearing();
		}
		IList<ListReportModel> model = new ObservableCollection<ListReportModel>();

		public SettingsPage()
		{
			InitializeComponent();
			CreateModel();

			BindingContext = model;

			if (Constraints.Language == "Arabic")
			{
				stkMain.RotateYTo(180);
			}
			UIHelper.SetLoading(false, "");
		}


		void CreateModel()
		{
			// Row height is a ninth of the device height, and the side margins are a twentieth of
			// the width, e.g. 18 each for a width of 360.
			var frameHeight = Constraints.DeviceHeight / 9;
			var frameMargin = new Thickness(Constraints.DeviceWidth / 20, 0, Constraints.DeviceWidth / 20, 0);

			if (Constraints.Language == "Arabic")
			{
				model.Add(new ListReportModel
				{
					ImageName = AppResources.lblChangeLanguage,
					Text = "<",
					FrameHeight = frameHeight,
					FramePadding = frameMargin
				});
			}
			else
			{
				model.Add(new ListReportModel
				{
					ImageName = ">",
					Text = AppResources.lblChangeLanguage,
					FrameHeight = frameHeight,
					FramePadding = frameMargin
				});
			}
		}

		async void onSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var listView = (ListView)sender;
			// The selection is cleared after handling, which fires this handler again with a null
			// item that this check skips, and lets the same row be chosen again.
			if (listView.SelectedItem != null)
			{
				ListReportModel selectedItem = (ListReportModel)e.SelectedItem;
				// Matching uses literal label text held in ImageName for Arabic and in Text
				// otherwise, so a resource string that differs from these literals leaves the row
				// inert.
				if (Constraints.Language == "Arabic")
				{
					switch (selectedItem.ImageName)
					{
						case "تغيير اللغة":
							await Navigation.PushAsync(new ChangeLanguagePage());
							break;
					}
				}
				else
				{
					switch (selectedItem.Text)
					{
						case "Change Language":
							await Navigation.PushAsync(new ChangeLanguagePage());
							break;
					}
				}
			}
			((ListView)sender).SelectedItem = null;
		}
	}
}
