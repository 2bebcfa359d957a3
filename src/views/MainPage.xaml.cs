using System;
using System.Threading.Tasks;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.managers;
using TruckersSlideCalc.models;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.utils;
using Xamarin.Forms;

namespace TruckersSlideCalc.views
{
    public partial class MainPage : ContentPage
    {
        // Load data synchronization helper
        private static readonly Object updateLock = new Object();
        private static bool _isUpdating = false;

        private Color TextColor
        {
            get => (Color)Application.Current.Resources["TxtColor"];
            set { }
        }

        private Color HintColor
        {
            get => (Color)Application.Current.Resources["HintColor"];
            set { }
        }

        private bool IsUpdating
        {
            // The lock is there because OnEraserClicked runs on a worker thread, while LoadData
            // sets and clears this flag from inside a main-thread callback.
            get { lock (updateLock) { return _isUpdating; } }
            set { lock (updateLock) { _isUpdating = value; } }
        }

        // Ad Helper
        private DateTime SkipAdAfterTime = DateTime.MaxValue;

        public MainPage()
        {
            InitializeComponent();
        }

        // Add iPhoneX top padding
        protected override void OnSizeAllocated(double width, double height)
        {
            // Modify padding size when safe area is set
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, portrait gets 20 units of top padding and landscape gets none. The
                // padding is recomputed on every size change, so rotating the device switches
                // between the two.
                if (width > height) { Padding = new Thickness(0, 0, 0, 0); } else { Padding = new Thickness(0, 20, 0, 0); }
            }
            // Padding is set before the base call so that the layout pass triggered here already
            // uses the new value.
            base.OnSizeAllocated(width, height); // Must be called
        }

        // Load data when the application starts
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Ask for an app store review if necessary
            if (!Settings.AskedForRating)
            {
                // The rating prompt appears at most once. It needs at least 20 quick tips, and
                // AskedForRating is set straight after asking, so it won't show again.
                if (TruckData.QuickTipCount >= 20)
                {
                    DependencyService.Get<IRatingRequest>().Ask();
                    Settings.AskedForRating = true;
                }
            }

            // Load weight data if previously saved, or apply default settings
            if (TruckData.DoesWeightExist()) { LoadData(); }
            else { OnEraserClicked(BtnEraser, null); } // Clear operation

            // Display ad button if user doesn't have remove-ads, otherwise show more options
            if (PurchaseManager.IsRemoveAds())
            {
                BannerAd.IsVisible = false;
                // For paying users, the help button hides once 30 quick tips have been shown. Free
                // users always see it because it doubles as the way into the purchase page.
                BalanceHelpBtn.IsVisible = TruckData.QuickTipCount < 30;
                // The count check keeps the paid option from being added a second time each time
                // the page reappears.
                if (BalancePref.Items.Count < 2) { BalancePref.Items.Add("maximize trailer weight"); }
            }
            else
            {
                DependencyService.Get<IInterstitial>().Init();
                BannerAd.IsVisible = true;
                BalanceHelpBtn.IsVisible = true;
                // Every option after the first is removed and the stored algorithm is reset to 0.
                // This stops a user whose purchase no longer shows from keeping the paid balancing
                // choice.
                while (BalancePref.Items.Count > 1) { BalancePref.Items.RemoveAt(1); }
                TruckData.BalanceAlgorithm = 0; // reset balance option for this user
                BalancePref.SelectedIndex = 0;
            }
        }

        // Place data on the screen
        private void LoadData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Setting WeightType.SelectedIndex below fires OnWeightUnitSelected. This flag
                // makes that handler return early, so loading saved data never triggers the
                // unit-conversion prompt.
                IsUpdating = true;

                // Set the lazy value for weight type first
                // Weight units are restored before any entry text is set, because every
                // StringFromLBS call below formats in the current unit.
                WeightType.SelectedIndex = TruckData.WeightUnits;

                SteerEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersAsLbs, TruckData.WeightUnits);
                DriveEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesAsLbs, TruckData.WeightUnits);
                TrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.TrailersAsLbs, TruckData.WeightUnits);
                SteerDriveEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersDrivesAsLbs, TruckData.WeightUnits);
                DriveTrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesTrailersAsLbs, TruckData.WeightUnits);
                GrossEntry.Text = StringHelpers.StringFromLBS(TruckData.GrossAsLbs, TruckData.WeightUnits);

                HoleNum.SelectedIndex = TruckData.OriginalHole;
                HoleSpacing.SelectedIndex = TruckData.HoleSpacingAsInches;
                HoleSpacingType.SelectedIndex = TruckData.HoleDistanceUnits;
                // UpdateHoleOptions rebuilds the spacing items to match HoleSpacingType, so it has
                // to run after both pickers are restored.
                UpdateHoleOptions();
                BalancePref.SelectedIndex = TruckData.BalanceAlgorithm;
                // UpdateHoleNumbers clears and refills HoleNum, which drops the index set above,
                // so it sets HoleNum.SelectedIndex again from TruckData.OriginalHole.
                UpdateHoleNumbers();
                // UpdateWeightTexts recomputes the derived entries and the limit labels from what
                // was just loaded.
                UpdateWeightTexts();

                // The flag is cleared inside the same main-thread callback, so it covers every
                // picker change made above.
                IsUpdating = false;
            });
        }

        // Set the maximum number of holes
        private void UpdateHoleNumbers()
        {
            // Index 0 is the "--" placeholder, so an OriginalHole of 0 means no hole is chosen,
            // and hole number i sits at index i.
            HoleNum.Items.Clear();
            HoleNum.Items.Add("--");
            for (int i = 1; i <= Settings.NumHoles; i++)
            {
                HoleNum.Items.Add(i.ToString());
            }
            HoleNum.SelectedIndex = TruckData.OriginalHole;
        }

        // User hit the balance help button, display alert or open store
        private async void OnHelpBalanceButtonPushed(object sender, EventArgs e)
        {
            // Disable button so a user can't push it while another alert is visible
            SetButtonActive((ImageButton)sender, false);

            // Build the display message
            string msg = "DRIVE AND TRAILER EQUAL\n" +
                         "Attempts to equalize the weight between your drive and trailer axles. Can result in a smoother ride and improved fuel economy.\n\n" +
                         "MAXIMIZE TRAILER WEIGHT(Plus Users)\n" +
                         "Places as much weight as possible on the trailer axle. This provides tightest turning radius and maximizes the amount of tractor fuel you can have on extra-heavy loads.";

            // Display alert (either message for purchase users, or message + options for non-purchase users)
            if (PurchaseManager.IsRemoveAds())
            {
                await DisplayAlert("Target Balance Options", msg, "OK");
            }
            else
            {
                bool openPurchasePage = await DisplayAlert("Target Balance Options", msg, "Purchase", "Close");
                if (openPurchasePage)
                {
                    Page pg = new PurchasePage(); // show purchase page
                    await Navigation.PushModalAsync(pg);
                }
            }

            // Enable button
            SetButtonActive((ImageButton)sender, true);
        }

        #region Custom method handlers

        // Update the current hole
        private void OnHoleSelected(object sender, FocusEventArgs e)
        {
            TruckData.OriginalHole = HoleNum.SelectedIndex;
        }

        // User has changed the hole spacing
        private void OnSpacingSelected(object sender, FocusEventArgs e)
        {
            // The spacing index is stored as is. Index 0 means the smaller spacing and index 1 the
            // larger, in whichever unit is selected.
            TruckData.HoleSpacingAsInches = HoleSpacing.SelectedIndex; // selected index always matches
            UpdateHoleOptions(); // update the spacing if necessary
        }

        // User changed the hole distance units
        private void OnSpacingUnitSelected(object sender, FocusEventArgs e)
        {
            TruckData.HoleDistanceUnits = HoleSpacingType.SelectedIndex;  // selected index always matches
            UpdateHoleOptions(); // Picker changed. Update spacing.
        }

        // Display the settings page if the user hits the settings menu
        private async void OnSettingsButtonPushed(object sender, EventArgs e)
        {
            SetButtonActive((ImageButton)sender, false);
            Page pg = new SettingsPage();
            await Navigation.PushModalAsync(pg);
            SetButtonActive((ImageButton)sender, true);
        }

        // Display the store if the user hits the store menu button
        private async void OnStoreButtonPushed(object sender, EventArgs e)
        {
            SetButtonActive((ImageButton)sender, false);
            Page pg = new PurchasePage();
            await Navigation.PushModalAsync(pg);
            SetButtonActive((ImageButton)sender, true);
        }

        // Change the button on screen to visually look like it is disabled
        // Normally you can set a button to disabled, but button has been customized with an image. This allows you
        // to turn off the button and make the button look disabled at the same time.
        private void SetButtonActive(ImageButton btn, bool isActive)
        {
            // An opacity of 0.6 is the only visual sign of the disabled state, because the image
            // button doesn't dim by itself.
            if (isActive) { btn.IsEnabled = true; btn.Opacity = 1; }
            else { btn.IsEnabled = false; btn.Opacity = 0.6; }
        }

        // User pushed the next button, try loading a new quick tip or show an ad
        private void OnNextButtonPushed(object sender, EventArgs e)
        {
            // Need to check some error conditions to see if we can load a new load
            SetButtonActive((ImageButton)sender, false);

            string u = "lbs";
            if (TruckData.WeightUnits == 1) { u = "kgs"; }

            // The range checks are in pounds whatever unit is displayed. The alert converts the
            // value back to the display unit for the message.
            if (TruckData.SteersAsLbs < 4500 || TruckData.SteersAsLbs > 20000)
            { 
                // DisplayAlert is not awaited, so the method returns while the alert is still
                // open. The early return skips the re-enable at the end, which leaves the Next
                // button disabled until UpdateWeightTexts or CalcNextButtonActive runs again.
                DisplayAlert("Steer Axle out of Range", "Your steer axle of " + StringHelpers.StringFromLBS(TruckData.SteersAsLbs, TruckData.WeightUnits) + " " + u + " appears to be invalid. Please check your entered weights and try again.", "OK");
                return;
            }
            else if (TruckData.DrivesAsLbs < 5000 || TruckData.DrivesAsLbs > 45000)
            {
                DisplayAlert("Drive Axle out of Range", "Your drive axle of " + StringHelpers.StringFromLBS(TruckData.DrivesAsLbs, TruckData.WeightUnits) + " " + u + " appears to be invalid. Please check your entered weights and try again.", "OK");
                return;
            }
            else if (TruckData.TrailersAsLbs < 5000 || TruckData.TrailersAsLbs > 45000)
            {
                DisplayAlert("Trailer Axle out of Range", "Your trailer axle of " + StringHelpers.StringFromLBS(TruckData.TrailersAsLbs, TruckData.WeightUnits) + " " + u + " appears to be invalid. Please check your entered weights and try again.", "OK");
                return;
            }
            else if (PurchaseManager.IsRemoveAds())
            {
                LoadQuickTip(); // No ad, display load immediately
            }
            else
            {
                // First check if an interstitial ad is ready.
                if (DependencyService.Get<IInterstitial>().IsReady())
                {
                    // LoadQuickTip is passed as the callback, so the tip is expected to open once
                    // the interstitial finishes rather than straight away.
                    DependencyService.Get<IInterstitial>().Show(LoadQuickTip); // display the ad and track the callback
                }
                else
                {
                    // Ad was not ready. Try caching a new ad
                    DependencyService.Get<IInterstitial>().Init();

                    // Will a user need to wait a bit longer
                    DateTime currTime = DateTime.Now;
                    // MaxValue means no wait window is running. The first tap without an ad starts
                    // a 59-second window, and later taps count down against it.
                    if (SkipAdAfterTime == DateTime.MaxValue)
                    {
                        SkipAdAfterTime = currTime.AddSeconds(59.0); // well over a 50 second timeout I wait before loading a new ad
                    }
                    // The cast truncates the remaining time. For example, 0.8 seconds left gives
                    // 0, and the tip then loads without an ad.
                    int waitTime = (int)(SkipAdAfterTime - currTime).TotalSeconds;

                    // Do we skip the ad, or display an alert?
                    if (waitTime < 1)
                    {
                        // Resetting to MaxValue means the next tap without an ad starts a fresh
                        // 59-second window.
                        SkipAdAfterTime = DateTime.MaxValue; // wait some time again
                        LoadQuickTip();
                    }
                    else
                    {
                        DisplayAlert("Reward Ad Not Loaded", "Try again after " + waitTime + " seconds. If no ad is loaded, we will skip it.\n\nMissing ads can be caused by a poor data connection, an ad blocker, or the ad service not having one ready. Attempting to retrieve a new ad, please try again in one minute.", "OK");
                    }
                }
            }
            // This call restores the Next button's proper look after the disabled state set at the
            // top of the method.
            CalcNextButtonActive();
            SetButtonActive((ImageButton)sender, true);
        }

        // Show a new quick tip
        private void LoadQuickTip()
        {
            // HoleInches maps the spacing index to inches: index 0 gives 4 + 0 = 4, and index 1
            // gives 4 + 2 = 6. It is always recorded in inches, whatever distance unit is shown.
            // Weights are saved in pounds.
            LoadHistory.Add(new Load() { Steers = TruckData.SteersAsLbs, Drives = TruckData.DrivesAsLbs, Trailers = TruckData.TrailersAsLbs, HoleInches = (4 + (2 * TruckData.HoleSpacingAsInches)), CurrentHole = TruckData.OriginalHole, Timestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds() });
            Page pg = new QuickTipPage();
            // The push is not awaited, so this method returns before the quick tip page is shown.
            Navigation.PushModalAsync(pg);
        }

        // Clear operation
        private void OnEraserClicked(object sender, EventArgs e)
        {
            SetButtonActive((ImageButton)sender, false);

            // The reset runs on a worker thread. LoadData marshals its UI work to the main thread,
            // and re-enabling the button is also posted there, because UI elements have to be
            // touched on the main thread.
            Task.Run(() =>
            {
                // Clear all weights
                TruckData.SteersAsLbs = 0;
                TruckData.DrivesAsLbs = 0;
                TruckData.TrailersAsLbs = 0;
                TruckData.SteersDrivesAsLbs = 0;
                TruckData.DrivesTrailersAsLbs = 0;
                TruckData.GrossAsLbs = 0;
                // Clearing every UserEnteredWeight flag makes all six entries count as derived
                // again, so UpdateWeightTexts recalculates them all from zero.
                UserEnteredWeight.Steers = false;
                UserEnteredWeight.Drives = false;
                UserEnteredWeight.Trailers = false;
                UserEnteredWeight.SteersDrives = false;
                UserEnteredWeight.DrivesTrailers = false;
                UserEnteredWeight.Gross = false;

                // Restore all default settings
                TruckData.HoleSpacingAsInches = Settings.DefaultHoleSpacing;
                TruckData.HoleDistanceUnits = Settings.DefaultHoleDistanceUnits;
                TruckData.OriginalHole = 0;
                TruckData.BalanceAlgorithm = Settings.DefaultBalanceAlgorithm;
                TruckData.WeightUnits = Settings.DefaultWeightUnits;

                // Refresh display
                LoadData();

                Device.BeginInvokeOnMainThread(() =>
                {
                    SetButtonActive((ImageButton)sender, true);
                });
            });
        }

        // Update the balance preference for the current user
        private void OnBalanceAlgorithmSelected(object sender, FocusEventArgs e)
        {
            // Any index other than 0 is stored as 1, so only two algorithm values are ever saved.
            if (BalancePref.SelectedIndex == 0) { TruckData.BalanceAlgorithm = 0; }
            else { TruckData.BalanceAlgorithm = 1; }
        }

        // Weight unit type changed. Prompt to see if a user wants to convert all weights entered
        private async void OnWeightUnitSelected(object sender, EventArgs e)
        {
            // This returns early while LoadData is setting the picker, so programmatic changes
            // never prompt the user or convert weights.
            if (IsUpdating) { return; }

            if (((Picker)sender).SelectedIndex == 0) { TruckData.WeightUnits = 0; }
            else { TruckData.WeightUnits = 1; }

            // The prompt appears only when weights exist and the steer entry has text. Otherwise
            // the new unit is just stored and the labels are refreshed.
            if (TruckData.DoesWeightExist() && !string.IsNullOrEmpty(SteerEntry.Text))
            {
                // Build a message
                string msg = "Are these weights currently in pounds or kilograms?\n\n";
                bool containsEntry = false;
                if (UserEnteredWeight.Steers) { msg += "     steers: " + SteerEntry.Text + "\n"; containsEntry = true; }
                if (UserEnteredWeight.Drives) { msg += "     drives: " + DriveEntry.Text + "\n"; containsEntry = true; }
                if (UserEnteredWeight.Trailers) { msg += "     trailers: " + TrailerEntry.Text + "\n"; containsEntry = true; }
                if (UserEnteredWeight.SteersDrives) { msg += "     steers + drives: " + SteerDriveEntry.Text + "\n"; containsEntry = true; }
                if (UserEnteredWeight.DrivesTrailers) { msg += "     drives + trailers: " + DriveTrailerEntry.Text + "\n"; containsEntry = true; }
                if (UserEnteredWeight.Gross) { msg += "     gross: " + GrossEntry.Text + "\n"; containsEntry = true; }

                // If every weight was derived rather than typed, nothing is converted here. The
                // derived entries are recalculated in the new unit by UpdateWeightTexts below.
                if (containsEntry)
                {
                    // Display a message based on the unit settings that were selected. When a new unit is selected either convert or do not convert to the new units.
                    bool pounds = await DisplayAlert("Changing Unit", msg, "Pounds", "Kilograms");

                    // The typed text is parsed in the unit the user says it was written in, stored
                    // in pounds, and then redisplayed in the newly selected unit. For example,
                    // with the new unit set to kilograms, answering "Pounds" for "22046" stores
                    // 22046 lbs and shows it in kgs.
                    int prevUnit = pounds ? 0 : 1; // pounds unit has the value of 0
                    if (UserEnteredWeight.Steers) { TruckData.SteersAsLbs = StringHelpers.LbsFromString(SteerEntry.Text, prevUnit); SteerEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersAsLbs, TruckData.WeightUnits); }
                    if (UserEnteredWeight.Drives) { TruckData.DrivesAsLbs = StringHelpers.LbsFromString(DriveEntry.Text, prevUnit); DriveEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesAsLbs, TruckData.WeightUnits); }
                    if (UserEnteredWeight.Trailers) { TruckData.TrailersAsLbs = StringHelpers.LbsFromString(TrailerEntry.Text, prevUnit); TrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.TrailersAsLbs, TruckData.WeightUnits); }
                    if (UserEnteredWeight.SteersDrives) { TruckData.SteersDrivesAsLbs = StringHelpers.LbsFromString(SteerDriveEntry.Text, prevUnit); SteerDriveEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersDrivesAsLbs, TruckData.WeightUnits); }
                    if (UserEnteredWeight.DrivesTrailers) { TruckData.DrivesTrailersAsLbs = StringHelpers.LbsFromString(DriveTrailerEntry.Text, prevUnit); DriveTrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesTrailersAsLbs, TruckData.WeightUnits); }
                    if (UserEnteredWeight.Gross) { TruckData.GrossAsLbs = StringHelpers.LbsFromString(GrossEntry.Text, prevUnit); GrossEntry.Text = StringHelpers.StringFromLBS(TruckData.GrossAsLbs, TruckData.WeightUnits); }
                }
            }
            UpdateWeightTexts(); // Just update the texts so max weights are refreshed
        }

        // Steers entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnSteersChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = SteerEntry;
            // Entries filled in by UpdateWeightTexts are not focused, so their text changes don't
            // re-enter this handler. Only the entry being typed in drives the recalculation.
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                // Clearing the field marks the weight as not typed, so UpdateWeightTexts may
                // derive it again from the other fields. The labels only refresh if the stored
                // value actually changed.
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.Steers = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.SteersAsLbs != 0) { TruckData.SteersAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.SteersAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.Steers = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    // The text is only rewritten when the parsed value differs from the stored
                    // one, because rewriting it on every keystroke moves the cursor to the start.
                    if (newWeight != TruckData.SteersAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.SteersAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.SteersAsLbs, TruckData.WeightUnits);
                    }
                    // UpdateWeightTexts skips this entry because its flag is now true, so it won't
                    // overwrite what is being typed.
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Drives entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnDrivesChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = DriveEntry;
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.Drives = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.DrivesAsLbs != 0) { TruckData.DrivesAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.DrivesAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.Drives = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    if (newWeight != TruckData.DrivesAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.DrivesAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.DrivesAsLbs, TruckData.WeightUnits);
                    }
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Trailers entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnTrailersChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = TrailerEntry;
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.Trailers = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.TrailersAsLbs != 0) { TruckData.TrailersAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.TrailersAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.Trailers = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    if (newWeight != TruckData.TrailersAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.TrailersAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.TrailersAsLbs, TruckData.WeightUnits);
                    }
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Steers and drives entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnSteersDrivesChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = SteerDriveEntry;
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.SteersDrives = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.SteersDrivesAsLbs != 0) { TruckData.SteersDrivesAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.SteersDrivesAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.SteersDrives = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    if (newWeight != TruckData.SteersDrivesAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.SteersDrivesAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.SteersDrivesAsLbs, TruckData.WeightUnits);
                    }
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Drives and trailers entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnDrivesTrailersChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = DriveTrailerEntry;
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.DrivesTrailers = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.DrivesTrailersAsLbs != 0) { TruckData.DrivesTrailersAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.DrivesTrailersAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.DrivesTrailers = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    if (newWeight != TruckData.DrivesTrailersAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.DrivesTrailersAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.DrivesTrailersAsLbs, TruckData.WeightUnits);
                    }
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Gross entry changed, recalculate other weights. This function assumes the keyboard is being typed, so the button doesn't restart. Only called if the first char is typed.
        private void OnGrossChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = GrossEntry;
            if (entry.IsFocused) // only do updates when the keyboard is open
            {
                string newEntry = entry.Text;
                if (newEntry.Equals(""))
                {
                    UserEnteredWeight.Gross = false; // e.g. user selected the default entry before putting in a new entry
                    if (TruckData.GrossAsLbs != 0) { TruckData.GrossAsLbs = 0; UpdateWeightTexts(); }
                    else { TruckData.GrossAsLbs = 0; }
                }
                else
                {
                    UserEnteredWeight.Gross = true;
                    int newWeight = StringHelpers.LbsFromString(entry.Text, TruckData.WeightUnits);
                    if (newWeight != TruckData.GrossAsLbs)
                    {
                        // Update the field if the value changed. There is a bug that happens when the bound field is also set during the callback. The cursor moves to the start of the string.
                        TruckData.GrossAsLbs = newWeight;
                        entry.Text = StringHelpers.StringFromLBS(TruckData.GrossAsLbs, TruckData.WeightUnits);
                    }
                    UpdateWeightTexts(); // Set the remaining text widget fields
                }
            }
        }

        // Calculate the current load's weight distribution
        private void UpdateWeightTexts()
        {
            #region Determine Steer weight (lbs)

            // The steers weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.Steers)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedSteers = 0;
                bool foundValidSteer = false;
                // Each branch needs every field it reads to be flagged as typed. The first
                // matching branch wins. For example, steers plus drives of 46000 with drives of
                // 34000 gives steers of 12000.
                if (UserEnteredWeight.SteersDrives && UserEnteredWeight.Drives)
                {
                    calculatedSteers = TruckData.SteersDrivesAsLbs - TruckData.DrivesAsLbs;
                    foundValidSteer = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.Drives && UserEnteredWeight.Trailers)
                {
                    calculatedSteers = TruckData.GrossAsLbs - TruckData.DrivesAsLbs - TruckData.TrailersAsLbs;
                    foundValidSteer = true;
                }
                else if (UserEnteredWeight.DrivesTrailers && UserEnteredWeight.Gross)
                {
                    calculatedSteers = TruckData.GrossAsLbs - TruckData.DrivesTrailersAsLbs;
                    foundValidSteer = true;
                }
                else if (UserEnteredWeight.SteersDrives && UserEnteredWeight.Drives)
                {
                    calculatedSteers = TruckData.SteersDrivesAsLbs - TruckData.DrivesAsLbs;
                    foundValidSteer = true;
                }

                // Update the steers entry
                TruckData.SteersAsLbs = calculatedSteers;
                SteerEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidSteer) { MakeEntryInactive(SteerEntry); }
                else { MakeEntryActive(SteerEntry); }
            }
            #endregion

            #region Determine Drive weight (lbs)

            // The drives weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.Drives)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedDrives = 0;
                bool foundValidDrive = false;

                // Drives are derived from typed values only. For example, a gross of 80000 minus
                // steers of 12000 and trailers of 34000 gives drives of 34000.
                if (UserEnteredWeight.SteersDrives && UserEnteredWeight.Steers)
                {
                    calculatedDrives = TruckData.SteersDrivesAsLbs - TruckData.SteersAsLbs;
                    foundValidDrive = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.Steers && UserEnteredWeight.Trailers)
                {
                    calculatedDrives = TruckData.GrossAsLbs - TruckData.SteersAsLbs - TruckData.TrailersAsLbs;
                    foundValidDrive = true;
                }
                else if (UserEnteredWeight.DrivesTrailers && UserEnteredWeight.Trailers)
                {
                    calculatedDrives = TruckData.DrivesTrailersAsLbs - TruckData.TrailersAsLbs;
                    foundValidDrive = true;
                }

                // Update the drives entry
                TruckData.DrivesAsLbs = calculatedDrives;
                DriveEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidDrive) { MakeEntryInactive(DriveEntry); }
                else { MakeEntryActive(DriveEntry); }
            }
            #endregion

            #region Determine Trailers weight (lbs)

            // The trailers weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.Trailers)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedTrailers = 0;
                bool foundValidTrailer = false;
                // For example, a gross of 80000 minus steers plus drives of 46000 gives trailers
                // of 34000.
                if (UserEnteredWeight.Gross && UserEnteredWeight.SteersDrives)
                {
                    calculatedTrailers = TruckData.GrossAsLbs - TruckData.SteersDrivesAsLbs;
                    foundValidTrailer = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.Steers && UserEnteredWeight.Drives)
                {
                    calculatedTrailers = TruckData.GrossAsLbs - TruckData.SteersAsLbs - TruckData.DrivesAsLbs;
                    foundValidTrailer = true;
                }
                else if (UserEnteredWeight.DrivesTrailers && UserEnteredWeight.Drives)
                {
                    calculatedTrailers = TruckData.DrivesTrailersAsLbs - TruckData.DrivesAsLbs;
                    foundValidTrailer = true;
                }

                // Update the trailers entry
                TruckData.TrailersAsLbs = calculatedTrailers;
                TrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.TrailersAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidTrailer) { MakeEntryInactive(TrailerEntry); }
                else { MakeEntryActive(TrailerEntry); }
            }
            #endregion

            #region Determine SteersDrives weight (lbs)

            // The steersDrives weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.SteersDrives)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedSteersDrives = 0;
                bool foundValidSteerDrive = false;
                if (UserEnteredWeight.Steers && UserEnteredWeight.Drives)
                {
                    calculatedSteersDrives = TruckData.SteersAsLbs + TruckData.DrivesAsLbs;
                    foundValidSteerDrive = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.Trailers)
                {
                    calculatedSteersDrives = TruckData.GrossAsLbs - TruckData.TrailersAsLbs;
                    foundValidSteerDrive = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.DrivesTrailers && UserEnteredWeight.Drives)
                {
                    // Gross minus drives plus trailers leaves steers, and adding drives back gives
                    // steers plus drives. For example, 80000 − 68000 + 34000 = 46000.
                    calculatedSteersDrives = TruckData.GrossAsLbs - TruckData.DrivesTrailersAsLbs + TruckData.DrivesAsLbs;
                    foundValidSteerDrive = true;
                }
                else if (UserEnteredWeight.DrivesTrailers && UserEnteredWeight.Trailers && UserEnteredWeight.Steers)
                {
                    calculatedSteersDrives = TruckData.SteersAsLbs + TruckData.DrivesTrailersAsLbs - TruckData.TrailersAsLbs;
                    foundValidSteerDrive = true;
                }

                // Update the steers + drives entry
                TruckData.SteersDrivesAsLbs = calculatedSteersDrives;
                SteerDriveEntry.Text = StringHelpers.StringFromLBS(TruckData.SteersDrivesAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidSteerDrive || UserEnteredWeight.DrivesTrailers) { MakeEntryInactive(SteerDriveEntry); }
                else { MakeEntryActive(SteerDriveEntry); }
            }
            #endregion

            #region Determine DrivesTrailers weight (lbs)

            // The drivesTrailers weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.DrivesTrailers)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedDrivesTrailers = 0;
                bool foundValidDriveTrailer = false;
                if (UserEnteredWeight.Drives && UserEnteredWeight.Trailers)
                {
                    calculatedDrivesTrailers = TruckData.DrivesAsLbs + TruckData.TrailersAsLbs;
                    foundValidDriveTrailer = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.Steers)
                {
                    calculatedDrivesTrailers = TruckData.GrossAsLbs - TruckData.SteersAsLbs;
                    foundValidDriveTrailer = true;
                }
                else if (UserEnteredWeight.Gross && UserEnteredWeight.SteersDrives && UserEnteredWeight.Drives)
                {
                    // For example, 80000 − 46000 + 34000 = 68000, which is gross minus steers,
                    // giving drives plus trailers.
                    calculatedDrivesTrailers = TruckData.GrossAsLbs - TruckData.SteersDrivesAsLbs + TruckData.DrivesAsLbs;
                    foundValidDriveTrailer = true;
                }
                else if (UserEnteredWeight.SteersDrives && UserEnteredWeight.Steers && UserEnteredWeight.Trailers)
                {
                    calculatedDrivesTrailers = TruckData.TrailersAsLbs + TruckData.SteersDrivesAsLbs - TruckData.SteersAsLbs;
                    foundValidDriveTrailer = true;
                }

                // Update the drives + trailers entry
                TruckData.DrivesTrailersAsLbs = calculatedDrivesTrailers;
                DriveTrailerEntry.Text = StringHelpers.StringFromLBS(TruckData.DrivesTrailersAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidDriveTrailer || UserEnteredWeight.SteersDrives) { MakeEntryInactive(DriveTrailerEntry); }
                else { MakeEntryActive(DriveTrailerEntry); }
            }
            #endregion

            #region Determine Gross weight (lbs)

            // The gross weight isn't known. Try to calculate it.
            if (!UserEnteredWeight.Gross)
            {
                // There are many combinations that could yield an appropriate weight. None of these fields could be valid if this
                // triggers, however the count will be forced to 0.
                int calculatedGross = 0;
                bool foundValidGross = false;
                // Gross is derived last, but only from typed fields, not from the values derived
                // above.
                if (UserEnteredWeight.Steers && UserEnteredWeight.Drives && UserEnteredWeight.Trailers)
                {
                    calculatedGross = TruckData.SteersAsLbs + TruckData.DrivesAsLbs + TruckData.TrailersAsLbs;
                    foundValidGross = true;
                }
                else if (UserEnteredWeight.SteersDrives && UserEnteredWeight.Trailers)
                {
                    calculatedGross = TruckData.SteersDrivesAsLbs + TruckData.TrailersAsLbs;
                    foundValidGross = true;
                }
                else if (UserEnteredWeight.Steers && UserEnteredWeight.DrivesTrailers)
                {
                    calculatedGross = TruckData.SteersAsLbs + TruckData.DrivesTrailersAsLbs;
                    foundValidGross = true;
                }

                // Update the gross entry
                TruckData.GrossAsLbs = calculatedGross;
                GrossEntry.Text = StringHelpers.StringFromLBS(TruckData.GrossAsLbs, TruckData.WeightUnits);

                // Update the text fields so a user know which field is the calculated field (e.g. user hasn't put in the weight)
                if (foundValidGross) { MakeEntryInactive(GrossEntry); }
                else { MakeEntryActive(GrossEntry); }
            }
            #endregion

            #region Update the max/min remaining weight and change color if a limit is hit

            // Display max weight field (the remaining weight for a field)
            char sign;
            // The sign shows the direction against the limit. With a limit of 12000 and steers of
            // 12500, the label reads "+500" in red. With steers of 11000, it reads "-1000" in
            // green.
            if (TruckData.SteersAsLbs > Settings.SteerLimitAsLbs) { SteerEntry.TextColor = SteerLabel.TextColor = Color.Red; sign = '+'; }
            else { SteerLabel.TextColor = Color.Green; sign = '-'; if (UserEnteredWeight.Steers) SteerEntry.TextColor = TextColor; }
            SteerLabel.Text = sign + StringHelpers.StringFromLBS(Math.Abs(Settings.SteerLimitAsLbs - TruckData.SteersAsLbs), TruckData.WeightUnits);

            if (TruckData.DrivesAsLbs > Settings.DriveLimitAsLbs) { DriveEntry.TextColor = DriveLabel.TextColor = Color.Red; sign = '+'; }
            else { DriveLabel.TextColor = Color.Green; sign = '-'; if (UserEnteredWeight.Drives) DriveEntry.TextColor = TextColor; }
            DriveLabel.Text = sign + StringHelpers.StringFromLBS(Math.Abs(Settings.DriveLimitAsLbs - TruckData.DrivesAsLbs), TruckData.WeightUnits);

            if (TruckData.TrailersAsLbs > Settings.TrailerLimitAsLbs) { TrailerEntry.TextColor = TrailerLabel.TextColor = Color.Red; sign = '+'; }
            else { TrailerLabel.TextColor = Color.Green; sign = '-'; if (UserEnteredWeight.Trailers) TrailerEntry.TextColor = TextColor; }
            TrailerLabel.Text = sign + StringHelpers.StringFromLBS(Math.Abs(Settings.TrailerLimitAsLbs - TruckData.TrailersAsLbs), TruckData.WeightUnits);

            // Gross is calculated based on user inputs
            string u = " lbs ";
            if (TruckData.WeightUnits == 1) { u = " kgs "; }
            // Unless gross was typed, the limit check uses the sum of the three axle weights,
            // which may include derived values.
            float gross = 0;
            if (UserEnteredWeight.Gross) { gross = TruckData.GrossAsLbs; }
            else { gross = TruckData.SteersAsLbs + TruckData.DrivesAsLbs + TruckData.TrailersAsLbs; }

            if (gross > Settings.GrossLimitAsLbs)
            {
                GrossEntry.TextColor = GrossLabel.TextColor = Color.Red; sign = '+'; u += "over gross limit";
            }
            else { GrossLabel.TextColor = Color.Green; sign = '-';  u+= "under gross limit"; if (UserEnteredWeight.Gross) GrossEntry.TextColor = TextColor; }
            // The unit suffix already has spaces on both sides. For example, a gross limit of
            // 80000 with 78000 gives "-2000 lbs under gross limit".
            GrossLabel.Text = sign + StringHelpers.StringFromLBS(Math.Abs(Settings.GrossLimitAsLbs - gross), TruckData.WeightUnits) + u;
            #endregion

            CalcNextButtonActive(); // Change next button look
        }

        // Update whether the next button is useable by a load
        private void CalcNextButtonActive()
        {
            // A quick tip needs all three axle weights, so Next stays disabled while any one of
            // them is 0.
            if (TruckData.SteersAsLbs != 0 && TruckData.DrivesAsLbs != 0 && TruckData.TrailersAsLbs != 0)
            {
                NextButton.IsEnabled = true;
                NextButton.Source = "btn_next";
            }
            else
            {
                NextButton.IsEnabled = false;
                NextButton.Source = "btn_next_inactive";
            }
        }

        // Make an entry inactive
        private void MakeEntryInactive(Entry entry)
        {
            // Read-only plus the hint colour marks a derived entry, so the user can tell it apart
            // from a typed one.
            entry.IsReadOnly = true;
            entry.TextColor = HintColor;
        }

        // Make an entry active
        private void MakeEntryActive(Entry entry)
        {
            entry.IsReadOnly = false;
            entry.TextColor = TextColor;
        }

        // Update the hole options (4|6) or (2.5|5)
        private void UpdateHoleOptions()
        {
            // Function can be called outside of setting the picker index
            // e.g. double-clicking the distance button can cause the text to change without needing to update the index

            int newIndex = HoleSpacing.SelectedIndex;
            double spacing;
            // This method also writes the distance unit back to TruckData, so the picker and the
            // stored value stay in step.
            if (HoleSpacingType.SelectedIndex == 0) { TruckData.HoleDistanceUnits = HoleDistanceUnit.INCHES; spacing = 1.0; }
            else { TruckData.HoleDistanceUnits = HoleDistanceUnit.CENTIMETERS; spacing = 2.5; }

            // The multiplier turns the two base spacings into the shown unit: 1.0 gives "4" and
            // "6", and 2.5 gives "10" and "15".
            string[] data = new string[] { (4 * spacing).ToString(), (6 * spacing).ToString() };
            // The items are rebuilt only when the first label differs, so the current selection
            // isn't disturbed on calls where nothing changed.
            if (!HoleSpacing.Items[0].Equals(data[0]))
            {
                HoleSpacing.Items.Clear();
                HoleSpacing.Items.Add((4 * spacing).ToString());
                HoleSpacing.Items.Add((6 * spacing).ToString());
                // Clearing the items drops the selection, so the index read before the rebuild is
                // restored. Index 0 or 1 means the same spacing in either unit.
                HoleSpacing.SelectedIndex = newIndex;
            }
        }
        #endregion
    }
}
