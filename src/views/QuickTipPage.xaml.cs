/*
 * Each time the page appears, shows a hole-change suggestion. It counts the view, picks a
 * balancing strategy from TruckData.BalanceAlgorithm, and turns that strategy's predicted hole
 * change and axle weights into a headline and a details text. The chosen IQuickTip supplies the
 * hole count, the new hole number, the predicted axle and gross weights, and whether the hole
 * range blocked a better answer; BuildText only formats these values. The tip field must be set in
 * OnAppearing before BuildText runs.
 */
using System;
using TruckersSlideCalc.managers;
using TruckersSlideCalc.models.values;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.utils;
using TruckersSlideCalc.utils.balance_logic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TruckersSlideCalc.views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuickTipPage : ContentPage
	{
		/// <summary>
		/// Strategy chosen in OnAppearing. BuildText reads every prediction from it, so it is null
		/// until the page first appears.
		/// </summary>
		IQuickTip tip;


		public QuickTipPage()
		{
			InitializeComponent();
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();

			//update the tip count when quick tip appears, which defacto displays the tip
			TruckData.QuickTipCount++;

			// Zero selects the balanced-load strategy and any other value selects the max-trailer
			// one; the title and the tip object below use the same test.
			if(TruckData.BalanceAlgorithm == 0)
			{
				TitleText.Text = "Quick Tip - Targeting Balanced Load";
			}
			else
			{
				TitleText.Text = "Quick Tip - Targeting Max Trailer Weight";
			}

			//determine what algorithm to produce the appropriate hole change
			if (TruckData.BalanceAlgorithm == 0) tip = new QuickTipBalanced();
			else tip = new QuickTipMaxTrailer();

			//display suggestion to the user
			BuildText();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			// Only on iOS: portrait gets 20 units of top padding and landscape gets none. Other
			// platforms keep their padding.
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

		#region Callbacks
		void OnPrevClicked(object sender, EventArgs e) { Navigation.PopModalAsync(); }
		#endregion


		#region Build Tip 
		void BuildText()
		{
			// Each axle limit is raised by the overage index times 50 lbs, so a 12,000 lb steer
			// limit with index 2 becomes 12,100. Gross gets no allowance.
			int steerLimit = Settings.SteerLimitAsLbs + Settings.AllowableOverageIndex * 50;
			int driveLimit = Settings.DriveLimitAsLbs + Settings.AllowableOverageIndex * 50;
			int trailerLimit = Settings.TrailerLimitAsLbs + Settings.AllowableOverageIndex * 50;
			int grossLimit = Settings.GrossLimitAsLbs;

			int units = TruckData.HoleDistanceUnits;
			int spacing;
			// A spacing setting of 0 means 4-inch holes; any other value means 6-inch holes.
			if (TruckData.HoleSpacingAsInches == 0)
				spacing = 4;
			else
				spacing = 6;


			//get and scale hole count, then convert to distance
			spacing *= tip.GetChangeHoleCount();
			if (units == HoleDistanceUnit.CENTIMETERS) spacing = (int)(spacing * 2.5);
			string scaled_spacing = StringHelpers.DistanceScalerAsString(spacing, units);

			//Set strings
			string bottomTip = "";
			string topTip = "";
			string weightUnits = "lbs";
			if (TruckData.WeightUnits == 1) weightUnits = "kgs";


			//build the top tip portion
			if(TruckData.GrossAsLbs > grossLimit)
			{//if the truck is overweight on gross...
				topTip = "Your truck is over gross limit";
				topTip += "\n(remove " + StringHelpers.StringFromLBS(TruckData.GrossAsLbs - Settings.GrossLimitAsLbs, TruckData.WeightUnits) + " " + weightUnits + " to get legal)";
				if (tip.GetChangeHoleCount() != 0)
					bottomTip += "However, if you...\n";
			}
			else if (tip.GetSteerAsPounds() > steerLimit || tip.GetDriveAsPounds() > driveLimit || tip.GetTrailerAsPounds() > trailerLimit)
			{//if a new hole can't get all axles within the allowed overage
				topTip = "Warning! Cannot get all axles within allowable limit";
				if (tip.GetChangeHoleCount() != 0)
					bottomTip = "However, if you...\n";
			}

			//add to the top tip portion
			string newHoleString;
			// A positive count means pull forward, a negative count means back up, and zero means
			// stay. The backup text shows the count with its minus sign, e.g. "(-2 holes)". When
			// OriginalHole is zero, only the relative move is shown, without a target hole number.
			if (tip.GetChangeHoleCount() > 0)
			{//pull forward suggestion
				if (TruckData.OriginalHole != 0)
					newHoleString = string.Format("Pull truck forward to hole {0} (+{1} holes)", tip.GetNewHoleNumber(), tip.GetChangeHoleCount());
				else
					newHoleString = string.Format("Pull truck forward {0} holes", tip.GetChangeHoleCount());

				newHoleString += "\n(" + scaled_spacing + ")";
			}
			else if (tip.GetChangeHoleCount() < 0)
			{//backup suggestion
				if (TruckData.OriginalHole != 0)
					newHoleString = string.Format("Backup truck to hole {0} ({1} holes)", tip.GetNewHoleNumber(), tip.GetChangeHoleCount());
				else
					newHoleString = string.Format("Backup truck {0} holes", tip.GetChangeHoleCount());

				newHoleString += "\n(" + scaled_spacing + ")";
			}
			else //stay suggestion
				newHoleString = "Stay on the current hole, no other hole is better.";
			
			// With no warning, the suggestion itself becomes the headline.
			if (topTip.Equals(""))
				topTip = newHoleString;
			else
				bottomTip += newHoleString;


			//build the bottom tip portion
			if (!bottomTip.Equals("")) bottomTip += "\n\n";
			if (tip.GetChangeHoleCount() != 0)
				bottomTip += "This will put about...\n";
			else
				bottomTip += "You have...\n";

			//add to the bottom tip portion
			int overage;
			string overageString;
			// The per-axle "over" amounts are measured against the plain limits, not the
			// overage-raised ones, so a suggestion within the allowance still reports its overage.
			overage = tip.GetSteerAsPounds() - Settings.SteerLimitAsLbs;
			if (overage > 0)
				overageString = " (" + StringHelpers.StringFromLBS(overage, TruckData.WeightUnits) + " over)";
			else
				overageString = "";
			bottomTip += string.Format("    {0} {1} on your steers{2}\n", StringHelpers.StringFromLBS(tip.GetSteerAsPounds(), TruckData.WeightUnits), weightUnits, overageString);

			//add to the bottom tip portion
			overage = tip.GetDriveAsPounds() - Settings.DriveLimitAsLbs;
			if (overage > 0)
				overageString = " (" + StringHelpers.StringFromLBS(overage, TruckData.WeightUnits) + " over)";
			else
				overageString = "";
			bottomTip += string.Format("    {0} {1} on your drives{2}\n", StringHelpers.StringFromLBS(tip.GetDriveAsPounds(), TruckData.WeightUnits), weightUnits, overageString);

			//add to the bottom tip portion
			overage = tip.GetTrailerAsPounds() - Settings.TrailerLimitAsLbs;
			if (overage > 0)
				overageString = " (" + StringHelpers.StringFromLBS(overage, TruckData.WeightUnits) + " over)";
			else
				overageString = "";
			bottomTip += string.Format("    {0} {1} on your trailers{2}", StringHelpers.StringFromLBS(tip.GetTrailerAsPounds(), TruckData.WeightUnits), weightUnits, overageString);

			// Tells the user the strategy stopped at the min or max hole set in settings.
			if (tip.BlockedByMinHole() || tip.BlockedByMaxHole())
				bottomTip += "\n\nThere may be a better hole, but it isn't within the hole range found in settings.";


			// Checked against the plain limits, gross included, so any suggestion that uses the
			// overage allowance gets this caution.
			if (tip.GetSteerAsPounds() > Settings.SteerLimitAsLbs ||
				tip.GetDriveAsPounds() > Settings.DriveLimitAsLbs ||
				tip.GetTrailerAsPounds() > Settings.TrailerLimitAsLbs ||
				tip.GetGrossAsPounds() > Settings.GrossLimitAsLbs)
			{
				bottomTip += "\n\nCaution: This suggestion contains an overweight. Make sure your truck is safe and following all laws and regulations.";
				if (!Settings.AskedForRating)
					bottomTip += " Change the \"Allowable Overage\" setting to zero if you want to avoid overweight suggestions.";
			}

			if (!PurchaseManager.IsRemoveAds())
				bottomTip += "\n\n*Make a purchase in settings to remove ads";

			if (bottomTip.Equals(""))
				bottomTip = "Thank you for supporting this app!";

			// TipText gets the headline and InfoText gets the details.
			TipText.Text = topTip;
			InfoText.Text = bottomTip;
		}
		#endregion
	}
}
