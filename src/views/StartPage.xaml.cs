/*
 * Runs the startup screen. On appearing, it starts purchase initialisation in the background, plus
 * a loop that polls every 250 ms. The loop waits until that check has finished and 1.5 seconds
 * have passed. It then switches the app to the pre-built MainPage if the EULA is accepted, and
 * otherwise shows the EULA text with accept and decline buttons. purchaseCheckComplete, guarded by
 * pCheckLockObj, is the only signal passed between the two tasks, and each UI change is marshalled
 * to the main thread.
 */
using System;
using System.Threading.Tasks;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.resources;
using TruckersSlideCalc.services.persistence;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TruckersSlideCalc.views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Built together with the StartPage, and the same instance is shown on every switch.
        /// </summary>
        private readonly MainPage mainPage = new MainPage();
        private readonly object mainPageLock = new object();
        private readonly object pCheckLockObj = new object();
        private bool purchaseCheckComplete = false;

        public StartPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sets the minimum splash time; until this line runs, timeCanLoadNext is MaxValue and
            // the loop cannot load.
            timeCanLoadNext = DateTime.Now.AddMilliseconds(1500);
            Task.Run(() =>
            {
                CheckForPurchases();
            });
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        bool checkComplete;
                        lock (pCheckLockObj)
                        {
                            checkComplete = purchaseCheckComplete;
                        }

                        // Both conditions must hold: a check done at 0.4 s still waits until 1.5
                        // s, and a check done at 3 s loads at the next poll after it.
                        if (checkComplete && DateTime.Now >= timeCanLoadNext)
                        {
                            LoadNext();
                            return;
                        }

                        await Task.Delay(250);
                    }
                }
                catch (Exception ex)
                {
                    UpdateProgress("Error: " + ex.Message);
                }
            });
        }

        private async void CheckForPurchases()
        {
            try
            {
                IPurchases purchases = DependencyService.Get<IPurchases>();
                // Init reports its progress through UpdateProgress, and a failure is only logged,
                // so startup carries on.
                await purchases.Init(UpdateProgress);
            } catch (Exception e)
            {
                Console.WriteLine(e);
            }
            lock(pCheckLockObj)
            {
                UpdateProgress("Done checking purchases");
                // Set after a failure too; otherwise the polling loop would wait forever.
                purchaseCheckComplete = true;
            }
        }

        private void UpdateProgress(string message)
        {
            // Callable from any thread, because the label is only touched on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStatus.Text = message + "...";
            });
        }

        private void OnAcceptEulaPressed(object sender, EventArgs e)
        {
            HandleButton(sender as Button, () =>
            {
                Settings.AcceptedEula = true;
                GotoMain();
            });
        }

        private void OnDeclineEulaPressed(object sender, EventArgs e)
        {
            HandleButton(sender as Button, () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "You must accept the EULA to use this app.", "OK");
                });
            });
           
        }

        private DateTime timeCanLoadNext = DateTime.MaxValue;

        private void LoadNext()
        {
            if (Settings.AcceptedEula)
            {
                UpdateProgress("Displaying Input page");
                GotoMain();
            } else {
                Device.BeginInvokeOnMainThread(() => {
                    // TxtColor must be in the current resource dictionary, or the indexer throws.
                    Color txtColor = (Color)Application.Current.Resources["TxtColor"];
                    foreach (string textLine in Eula.EULA)
                    {
                        Label lbl = new Label
                        {
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            Text = textLine,
                            TextColor = txtColor
                        };
                        EulaTextStack.Children.Add(lbl);
                    }
                    LogoImage.IsVisible = false;
                    LoadStatus.IsVisible = false;
                    EulaStack.IsVisible = true;
                });
            }
        }
        private void GotoMain()
        {
            // The lock only covers queueing the switch; the assignment itself runs later on the
            // main thread.
            lock(mainPageLock)
            {
                Device.BeginInvokeOnMainThread(() => {
                    Application.Current.MainPage = mainPage;
                });
            }
        }

        private void HandleButton(Button btn, Action action)
        {
            // The button is dimmed and disabled at once, so repeated taps during the 4 second
            // delay do nothing; it is restored on the main thread after the action.
            btn.IsEnabled = false;
            btn.Opacity = 0.5;
            Task.Run(async () =>
            {
                await Task.Delay(4000);
                try
                {
                    action.Invoke();
                } catch (Exception e)
                {
                    // A failing action is only logged, and the button is still re-enabled.
                    Console.WriteLine(e);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    btn.IsEnabled = true;
                    btn.Opacity = 1;
                });
            });
        }
    }
}
