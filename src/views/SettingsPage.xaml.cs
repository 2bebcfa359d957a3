/*
 * Binds the settings screen to the stored Settings values. OnAppearing copies the stored values
 * into pickers and entries, and each control callback writes its change straight back to Settings.
 * Weight limits are stored in pounds and shown in the selected unit through StringHelpers, so
 * changing the weight unit reloads every limit field. The min and max hole pickers list only
 * numbers that keep min at or below max, and both are rebuilt after either one changes. The
 * max-trailer balance option is offered only when the remove-ads purchase is owned; otherwise the
 * stored default is reset to balanced.
 */
using System;
using TruckersSlideCalc.managers;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TruckersSlideCalc.views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			LoadData();
			PopulateHoleNumbers();
			SetHoleSpacing();

			//remove the option to maximize trailer weight if ads are enabled
			if (PurchaseManager.IsRemoveAds())
			{
				while (BalancePref.Items.Count < 2) BalancePref.Items.Add("maximize trailer weight");
			}
			else
			{
				while (BalancePref.Items.Count > 1) BalancePref.Items.RemoveAt(1);
				Settings.DefaultBalanceAlgorithm = 0;
			}
			//now set it to the value saved in preferences
			BalancePref.SelectedIndex = Settings.DefaultBalanceAlgorithm;
		}
		void SetHoleSpacing()
		{
			DefaultHoleSpacing.SelectedIndex = Settings.DefaultHoleSpacing;
			DefaultHoleSpacingType.SelectedIndex = Settings.DefaultHoleDistanceUnits;
			UpdateHoleOptions();
		}

		/// <summary>
		/// MinHole lists 1 up to MaxHoleNumber and MaxHole lists MinHoleNumber up to NumHoles, so
		/// picker indices are offsets. With NumHoles 10, min 3 and max 8, MinHole shows 1-8 at
		/// index 2 and MaxHole shows 3-10 at index 5.
		/// </summary>
		void PopulateHoleNumbers()
		{
			MinHole.Items.Clear();
			MaxHole.Items.Clear();

			for (int i = 1; i <= Settings.NumHoles; ++i)
			{
				if (i <= Settings.MaxHoleNumber)
					MinHole.Items.Add(i.ToString());
				if (i + Settings.MinHoleNumber - 1 <= Settings.NumHoles)
					MaxHole.Items.Add((Settings.MinHoleNumber - 1 + i).ToString());
			}

			MinHole.SelectedIndex = Settings.MinHoleNumber - 1;
			MaxHole.SelectedIndex = Settings.MaxHoleNumber - Settings.MinHoleNumber;
		}

		void LoadData()
		{
			//update weight units
			WeightType.SelectedIndex = Settings.DefaultWeightUnits;
			
			//load settings as strings
			SteerLimit.Text = StringHelpers.StringFromLBS(Settings.SteerLimitAsLbs, Settings.DefaultWeightUnits);
			DriveLimit.Text = StringHelpers.StringFromLBS(Settings.DriveLimitAsLbs, Settings.DefaultWeightUnits);
			TrailerLimit.Text = StringHelpers.StringFromLBS(Settings.TrailerLimitAsLbs, Settings.DefaultWeightUnits);
			GrossLimit.Text = StringHelpers.StringFromLBS(Settings.GrossLimitAsLbs, Settings.DefaultWeightUnits);
			if (Settings.DefaultWeightUnits == 0)
				WeightLimitLabel.Text = "Weight Limits (LBS)";
			else
				WeightLimitLabel.Text = "Weight Limits (KGS)";
			// Rebuilt here because the overage labels are also shown in the weight unit.
			UpdateOverageOptions();

			//update theme type
			ThemePref.SelectedIndex = (int)Settings.PreferredTheme;
		}

		async void OnHelpOverageButtonPushed(object sender, EventArgs e)
		{
			await DisplayAlert("Allowable Overage",
				"The amount of weight each axle can go over its limit.\n\n" +
				"For example, if an overage of 100 lbs is allowed, a 34,000 lb limited axle can weigh 34,100 lbs " +
				"when we calculate the suggestion.\n\n" +
				"Disclaimer: Drivers are responsible to ensure their truck meets all Federal and local laws. " +
				"We assume no responsibility for misuse of this feature. " +
				"Always make sure your load is safe and legal.", "OK");
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// Same iOS-only padding as the quick tip page: 20 on top when taller than wide, 0
			// otherwise.
			if (Device.RuntimePlatform == Device.iOS)
			{
				int new_margin_top;
				if (width > height)
					new_margin_top = 0;
				else
					new_margin_top = 20;

				Padding = new Thickness(0, new_margin_top, 0, 0);
			}
			base.OnSizeAllocated(width, height);
		}

		void UpdateOverageOptions()
		{
			//update string for min and max limit
			if (Settings.DefaultWeightUnits == 0)
				OveragePicker.Title = "Overage (LBS)";
			else
				OveragePicker.Title = "Overage (KGS)";

			OveragePicker.Items.Clear();
			// Seven choices from 0 to 300 lbs in 50 lb steps. The selected index is what
			// QuickTipPage multiplies by 50. An empty formatted value is shown as "0".
			for (int i = 0; i <= 6; ++i)
			{
				string s = StringHelpers.StringFromLBS(i * 50, Settings.DefaultWeightUnits);
				if (s.Length == 0)
					OveragePicker.Items.Add("0");
				else
					OveragePicker.Items.Add(s);
			}
			OveragePicker.SelectedIndex = Settings.AllowableOverageIndex;
		}

		void UpdateHoleOptions()
		{
			// Read before the items are replaced, so the same 4/6 position can be reselected after
			// the rebuild.
			int index = DefaultHoleSpacing.SelectedIndex;
			double multiplier;
			
			if (DefaultHoleSpacingType.SelectedIndex == 0)
			{
				Settings.DefaultHoleDistanceUnits = models.values.HoleDistanceUnit.INCHES;
				multiplier = 1;
			}
			else
			{
				Settings.DefaultHoleDistanceUnits = models.values.HoleDistanceUnit.CENTIMETERS;
				multiplier = 2.5;
			}

			string[] new_items = new string[] { (4*multiplier).ToString(), (6*multiplier).ToString() };
			// Items are rebuilt only when the unit changed, which the first label reveals: inches
			// give "4" and "6", centimeters give "10" and "15". This test needs the picker to
			// already hold at least one item.
			if (!DefaultHoleSpacing.Items[0].Equals(new_items[0]))
			{
				DefaultHoleSpacing.Items.Clear();
				DefaultHoleSpacing.Items.Add((4 * multiplier).ToString());
				DefaultHoleSpacing.Items.Add((6 * multiplier).ToString());
				DefaultHoleSpacing.SelectedIndex = index;
			}
		}

		#region Callbacks
		void OnPrevClicked(object sender, EventArgs e) { Navigation.PopModalAsync(); }
		void OnSteerLimitChanged(object sender, EventArgs e)
		{
			// Acts only on edits the user makes, so text set by LoadData while the field is
			// unfocused is ignored. The text is parsed to pounds, stored, and replaced by its
			// formatted form when the two differ. That replacement raises this handler again, but
			// the text then matches and the cycle stops.
			if (SteerLimit.IsFocused)
			{
				int lbs = StringHelpers.LbsFromString(SteerLimit.Text, Settings.DefaultWeightUnits);
				Settings.SteerLimitAsLbs = lbs;
				string validated = StringHelpers.StringFromLBS(lbs, Settings.DefaultWeightUnits);
				if (!SteerLimit.Text.Equals(validated))
					SteerLimit.Text = validated;
			}
		}
		/// <summary>
		/// Same parse, store and reformat cycle as the steer limit.
		/// </summary>
		void OnDriveLimitChanged(object sender, EventArgs e)
		{
			if (DriveLimit.IsFocused)
			{
				int lbs = StringHelpers.LbsFromString(DriveLimit.Text, Settings.DefaultWeightUnits);
				Settings.DriveLimitAsLbs = lbs;
				string validated = StringHelpers.StringFromLBS(lbs, Settings.DefaultWeightUnits);
				if (!DriveLimit.Text.Equals(validated))
					DriveLimit.Text = validated;
			}
		}

		void OnTrailerLimitChanged(object sender, EventArgs e)
		{
			if (TrailerLimit.IsFocused)
			{
				int lbs = StringHelpers.LbsFromString(TrailerLimit.Text, Settings.DefaultWeightUnits);
				Settings.TrailerLimitAsLbs = lbs;
				string validated = StringHelpers.StringFromLBS(lbs, Settings.DefaultWeightUnits);
				if (!TrailerLimit.Text.Equals(validated))
					TrailerLimit.Text = validated;
			}
		}

		void OnGrossLimitChanged(object sender, EventArgs e)
		{
			if (GrossLimit.IsFocused)
			{
				int lbs = StringHelpers.LbsFromString(GrossLimit.Text, Settings.DefaultWeightUnits);
				Settings.GrossLimitAsLbs = lbs;
				string validated = StringHelpers.StringFromLBS(lbs, Settings.DefaultWeightUnits);
				if (!GrossLimit.Text.Equals(validated))
					GrossLimit.Text = validated;
			}
		}

		/// <summary>
		/// Stores the unit index, then refreshes the spacing labels for that unit.
		/// </summary>
		void OnDefaultSpacingUnitSelected(object sender, EventArgs e)
		{
			Settings.DefaultHoleDistanceUnits = DefaultHoleSpacingType.SelectedIndex;
			UpdateHoleOptions();
		}

		void OnOveragePickerSelected(object sender, EventArgs e)
		{
			Settings.AllowableOverageIndex = OveragePicker.SelectedIndex;
		}

		void OnDefaultSpacingSelected(object sender, EventArgs e)
		{
			Settings.DefaultHoleSpacing = DefaultHoleSpacing.SelectedIndex;
			UpdateHoleOptions();
		}

		/// <summary>
		/// The picker index is zero-based, so index 0 is hole 1. A min above the max pulls the max
		/// up to it, and both pickers are rebuilt for the new range.
		/// </summary>
		void OnMinHoleChanged(object sender, EventArgs e)
		{
			Settings.MinHoleNumber = MinHole.SelectedIndex+1;
			if (Settings.MaxHoleNumber < Settings.MinHoleNumber)
				Settings.MaxHoleNumber = Settings.MinHoleNumber;

			PopulateHoleNumbers();
		}

		void OnMaxHoleChanged(object sender, EventArgs e)
		{
			// MaxHole's list starts at MinHoleNumber, so its index is added to that: index 5 with
			// min 3 is hole 8.
			Settings.MaxHoleNumber = MaxHole.SelectedIndex + Settings.MinHoleNumber;
			if (Settings.MinHoleNumber > Settings.MaxHoleNumber)
				Settings.MinHoleNumber = Settings.MaxHoleNumber;

			PopulateHoleNumbers();
		}

		void OnWeightUnitSelected(object sender, EventArgs e)
		{
			// Skipped when the picker already shows the stored unit, so LoadData setting this
			// picker does not start another reload.
			if (WeightType.SelectedIndex != Settings.DefaultWeightUnits)
			{
				Settings.DefaultWeightUnits = WeightType.SelectedIndex;
				LoadData();
			}
		}

		void OnDefaultBalanceSelected(object sender, EventArgs e)
		{
			Settings.DefaultBalanceAlgorithm = BalancePref.SelectedIndex;
		}

		void OnThemeSelected(object sender, FocusEventArgs e)
		{
			// Index 0 is Light and 1 is Dark. Index 2, or any other index including -1 for no
			// selection, falls back to Inherit.
			switch(ThemePref.SelectedIndex)
			{
				case 0:	Settings.PreferredTheme = models.values.Theme.Light;	break;
				case 1:	Settings.PreferredTheme = models.values.Theme.Dark;		break;

				case 2:
				default: Settings.PreferredTheme = models.values.Theme.Inherit; break;
			}
		}
		#endregion
	}
}
