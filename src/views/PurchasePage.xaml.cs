/*
 * Shows the paid upgrade options (monthly, annual, permanent) and keeps their buttons and text in
 * step with what PurchaseManager reports as owned. While the page is visible, RedrawOptions is
 * registered as the IPurchases verify callback, so results from the purchase service repaint the
 * page. Each purchase handler awaits AttemptPurchase and then redraws. RedrawOptions is the only
 * place that sets button state, images, visibility and descriptions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TruckersSlideCalc.models.iap;
using TruckersSlideCalc.models;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.managers;
using Xamarin.Essentials;
using TruckersSlideCalc.models.values;

namespace TruckersSlideCalc.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        public PurchasePage()
        {
            InitializeComponent();

            // Tapping anywhere on a grid runs the same handler as its button; null sender and args
            // are passed because the handlers never read them.
            PlusMonthlyGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { OnPurchasePlusMonthly(null, null); })
            });

            PlusAnnualGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { OnPurchasePlusAnnual(null, null); })
            });

            PlusPermGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { OnPurchasePlus(null, null); })
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, portrait gets 20 of top padding and landscape none: for example, 375x812
                // gives 20 and 812x375 gives 0. Other platforms keep their padding.
                var paddingTop = (width > height) ? 0 : 20;
                Padding = new Thickness(0, paddingTop, 0, 0);
            }
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var iAP = DependencyService.Get<IPurchases>();
            // The callback is set before Init, so verify results the service reports from Init
            // onward reach this page.
            iAP.HandleVerifyResult = RedrawOptions;
            iAP.Init();

            // Draws at once from the current purchase state rather than waiting for verification.
            RedrawOptions();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var iAP = DependencyService.Get<IPurchases>();
            // Clearing the callback stops the service from redrawing a page that is no longer
            // shown.
            iAP.HandleVerifyResult = null;
        }

        public void RedrawOptions()
        {
            // Marshalled to the main thread because the verify callback may arrive from elsewhere
            // and controls must be changed on the UI thread. Product info for the three products
            // is awaited one after another.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The cancel hint names where subscriptions are managed, which differs by
                // platform.
                var cancelLocation = "the Play Store";
                if (Device.RuntimePlatform == Device.iOS)
                {
                    cancelLocation = "App Settings";
                }

                var iAP = DependencyService.Get<IPurchases>();

                // Monthly
                if (PurchaseManager.IsPurchased(Products.PlusSubMonthly))
                {
                    PlusMonthlyBtn.IsEnabled = false;
                    PlusMonthlyBtn.Source = "btn_check_grey";
                    PlusMonthlyDesc.Text = "Thank you for your support. " +
                        "Cancel anytime in " + cancelLocation + ".";
                } else
                {
                    PlusMonthlyBtn.IsEnabled = true;
                    PlusMonthlyBtn.Source = "btn_money";

                    // If the service returns no product, the description keeps whatever text it
                    // already had.
                    var product = await iAP.GetProductInfo(Products.PlusSubMonthly);
                    if (product != null)
                    {
                        PlusMonthlyDesc.Text = product.Price + " per month. " + product.Description;
                    }
                }

                // Annual
                if (PurchaseManager.IsPurchased(Products.PlusSubAnnual))
                {
                    PlusAnnualBtn.IsEnabled = false;
                    PlusAnnualBtn.Source = "btn_check_grey";
                    PlusAnnualDesc.Text = "Thank you for your support. " +
                        "Cancel anytime in " + cancelLocation + ".";
                }
                else
                {
                    PlusAnnualBtn.IsEnabled = true;
                    PlusAnnualBtn.Source = "btn_money";

                    var product = await iAP.GetProductInfo(Products.PlusSubAnnual);
                    if (product != null)
                    {
                        PlusAnnualDesc.Text = product.Price + " per year. " + product.Description;
                    }
                }

                // Permanent
                if (PurchaseManager.IsPurchased(Products.PlusPermanent))
                {
                    // Owning the permanent upgrade hides both subscription grids. The else branch
                    // shows them again, so the state can change back on a later redraw.
                    PlusMonthlyGrid.IsVisible = false;
                    PlusAnnualGrid.IsVisible = false;

                    PlusPermBtn.IsEnabled = false;
                    PlusPermBtn.Source = "btn_check_grey";
                    PlusPermDesc.Text = "Thank you for your support.";
                } else
                {
                    PlusMonthlyGrid.IsVisible = true;
                    PlusAnnualGrid.IsVisible = true;

                    PlusPermBtn.IsEnabled = true;
                    PlusPermBtn.Source = "btn_money";

                    var product = await iAP.GetProductInfo(Products.PlusPermanent);
                    if (product != null)
                    {
                        PlusPermDesc.Text = product.Price + ". " + product.Description;
                    }
                }
            });
        }

        #region --- INPUTS ---

        void OnPrevClicked(object sender, EventArgs e)
        {
            // Closes this page, which is expected to have been pushed modally. The task is not
            // awaited.
            Navigation.PopModalAsync();
        }

        async void OnPurchasePlusMonthly(object sender, EventArgs e)
        {
            var iAP = DependencyService.Get<IPurchases>();
            await iAP.AttemptPurchase(Products.PlusSubMonthly, this);
            // Redraws once the attempt finishes, whatever its outcome, so the buttons match what
            // PurchaseManager now reports.
            RedrawOptions();
        }

        async void OnPurchasePlusAnnual(object sender, EventArgs e)
        {
            var iAP = DependencyService.Get<IPurchases>();
            await iAP.AttemptPurchase(Products.PlusSubAnnual, this);
            RedrawOptions();
        }

        async void OnPurchasePlus(object sender, EventArgs e)
        {
            var iAP = DependencyService.Get<IPurchases>();
            await iAP.AttemptPurchase(Products.PlusPermanent, this);
            RedrawOptions();
        }

        void Restore(object sender, EventArgs e)
        {
            var notify = DependencyService.Get<INotify>();
            // No redraw happens here. The page refreshes only if the service later invokes
            // HandleVerifyResult while the page is visible.
            notify.ShowMessage("Restoring Purchases...");

            var iAP = DependencyService.Get<IPurchases>();
            iAP.RestorePurchases();
        }

        void OpenEULA(object sender, EventArgs e)
        {
            // Opens the agreement through Launcher in the system's handler. The returned task is
            // not awaited.
            Launcher.OpenAsync("https://slidecalc.example/Drivers/SlideCalcEULA");
        }

        void OpenPrivacy(object sender, EventArgs e)
        {
            Launcher.OpenAsync("https://slidecalc.example/Drivers/SlideCalcPrivacy");
        }

        #endregion
    }
}
