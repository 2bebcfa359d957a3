/*
 * Checks the hole-slide tips and the unit strings directly, without the phone screens. Each test
 * fills TruckData through Load and may change Settings. It then builds QuickTipBalanced or
 * QuickTipMaxTrailer and reads the hole change, new hole, axle weights and range flags they
 * return. Values are always set before a tip is built, and a fresh tip is built after any setting
 * changes, as in the overage test.
 */
using System.Threading.Tasks;
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.utils;
using TruckersSlideCalc.utils.balance_logic;
using TruckersSlideCalc.views;
using Xunit;

namespace TruckersSlideCalc.Tests
{
    /// <summary>
    /// The balancing rules and the unit strings, computed from TruckData and Settings.
    /// </summary>
    public class RuleTests : PhoneTest
    {
        /// <summary>
        /// Gross is stored as the sum of the three axle groups so the data agrees with itself, and
        /// the hole spacing is reset to zero for every test.
        /// </summary>
        private static void Load(int steers, int drives, int trailers, int hole)
        {
            TruckData.SteersAsLbs = steers;
            TruckData.DrivesAsLbs = drives;
            TruckData.TrailersAsLbs = trailers;
            TruckData.GrossAsLbs = steers + drives + trailers;
            TruckData.OriginalHole = hole;
            TruckData.HoleSpacingAsInches = 0;
        }

        [Fact]
        public void ATrailerOverItsLimitMovesForwardUntilLegal()
        {
            // At hole 10 the 36,000 lb trailer makes both tips move forward. The new hole is 10
            // plus the count, and the trailer ends between 33,000 and 34,100. Gross stays at
            // 78,000 because sliding shifts weight only between drives and trailer.
            Load(12000, 30000, 36000, 10);
            foreach (IQuickTip tip in new IQuickTip[] { new QuickTipBalanced(), new QuickTipMaxTrailer() })
            {
                Assert.True(tip.GetChangeHoleCount() > 0);
                Assert.Equal(10 + tip.GetChangeHoleCount(), tip.GetNewHoleNumber());
                Assert.InRange(tip.GetTrailerAsPounds(), 33000, 34100);
                Assert.Equal(78000, tip.GetGrossAsPounds());
                Assert.False(tip.BlockedByMaxHole());
            }
        }

        [Fact]
        public void WeightGoesBackOntoTheTrailerWhileTheDrivesAreHeavier()
        {
            // With the drives 8,000 lb heavier, the balanced tip slides back until the drives are
            // no lighter than the trailer and less than 600 lb heavier. The max-trailer tip goes
            // further back, leaving the trailer at 33,700 to 34,100.
            Load(12000, 36000, 28000, 40);
            var balanced = new QuickTipBalanced();
            Assert.True(balanced.GetChangeHoleCount() < 0);
            Assert.True(balanced.GetDriveAsPounds() >= balanced.GetTrailerAsPounds());
            Assert.True(balanced.GetDriveAsPounds() - balanced.GetTrailerAsPounds() < 600);

            var maxTrailer = new QuickTipMaxTrailer();
            Assert.True(maxTrailer.GetChangeHoleCount() < balanced.GetChangeHoleCount());
            Assert.InRange(maxTrailer.GetTrailerAsPounds(), 33700, 34100);
        }

        [Fact]
        public void TheHoleRangeStopsTheMoveAndSaysSo()
        {
            // With the range set to 8 through 11 and the hole at 10, the backward move stops at 8
            // and reports the minimum as the block. In the forward case below, the 38,000 lb
            // trailer stops at 11.
            Settings.MinHoleNumber = 8;
            Settings.MaxHoleNumber = 11;
            Load(12000, 36000, 28000, 10);
            var back = new QuickTipBalanced();
            Assert.Equal(8, back.GetNewHoleNumber());
            Assert.True(back.BlockedByMinHole());
            Assert.True(new QuickTipMaxTrailer().BlockedByMinHole());

            Load(12000, 30000, 38000, 10);
            var forward = new QuickTipMaxTrailer();
            Assert.Equal(11, forward.GetNewHoleNumber());
            Assert.True(forward.BlockedByMaxHole());
            Assert.True(new QuickTipBalanced().GetNewHoleNumber() <= 11);
        }

        [Fact]
        public void WithNoOriginalHoleTheRangeDoesNotApply()
        {
            // Original hole 0 turns the range off, so the balanced tip goes more than two holes
            // back past minimum 8 without being blocked.
            Settings.MinHoleNumber = 8;
            Load(12000, 36000, 28000, 0);
            var tip = new QuickTipBalanced();
            Assert.True(tip.GetChangeHoleCount() < -2);
            Assert.False(tip.BlockedByMinHole());

            Load(12000, 34000, 0, 0);
            // Building the tips on a task with a five-second wait turns an endless slide into a
            // test failure instead of a hung run. With no trailer weight, both tips report a
            // change of 0.
            var unset = Task.Run(() => new IQuickTip[] { new QuickTipBalanced(), new QuickTipMaxTrailer() });
            Assert.True(unset.Wait(5000), "the slide never stops with no trailer weight to move");
            Assert.All(unset.Result, t => Assert.Equal(0, t.GetChangeHoleCount()));
        }

        [Fact]
        public void EachOverageStepAllowsFiftyPoundsMore()
        {
            // A 34,150 lb trailer still has to move forward at overage index 0, but not at index
            // 4.
            Load(12000, 30000, 34150, 10);
            Settings.AllowableOverageIndex = 0;
            Assert.True(new QuickTipMaxTrailer().GetChangeHoleCount() > 0);
            Settings.AllowableOverageIndex = 4;
            Assert.True(new QuickTipMaxTrailer().GetChangeHoleCount() <= 0);
        }

        /// <summary>
        /// Worked cases: 30 inches gives feet and inches, -18 loses its sign, 12 gives the singular
        /// "foot" with no zero-inch part, unit 1 gives meters and centimeters, and 0 gives an empty
        /// string.
        /// </summary>
        [Theory]
        [InlineData(30, 0, "2 feet, 6 inches")]
        [InlineData(-18, 0, "1 foot, 6 inches")]
        [InlineData(12, 0, "1 foot")]
        [InlineData(100, 1, "1 meter")]
        [InlineData(250, 1, "2 meters, 50 centimeters")]
        [InlineData(0, 0, "")]
        public void DistancesSplitIntoLargeAndSmallUnits(int distance, int units, string text)
        {
            Assert.Equal(text, StringHelpers.DistanceScalerAsString(distance, units));
        }

        [Fact]
        public void WeightsConvertBetweenPoundsAndKilogramsBothWays()
        {
            // Unit 0 means pounds and unit 1 means kilograms. 22,046 lb shows as 10,000 kg, while
            // 1000 kg reads back as 2,204 lb, so the two directions do not round alike. Zero shows
            // as empty.
            Assert.Equal("12,000", StringHelpers.StringFromLBS(12000, 0));
            Assert.Equal("10,000", StringHelpers.StringFromLBS(22046, 1));
            Assert.Equal("", StringHelpers.StringFromLBS(0, 1));
            Assert.Equal(12000, StringHelpers.LbsFromString("12,000", 0));
            Assert.Equal(2204, StringHelpers.LbsFromString("1000", 1));
        }
    }
}
