/*
 * Computes, at construction, a slide suggestion that loads the trailer up to its limit, using the
 * same per-hole weight model as QuickTipBalanced but ignoring drive and steer limits. If one step
 * toward a lower hole keeps the trailer within its limit, it keeps stepping down while the trailer
 * stays under; otherwise it steps up until the trailer is no longer over the limit. The resulting
 * hole, weights and stop flag are stored for the getters.
 */
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.views;

namespace TruckersSlideCalc.utils.balance_logic
{
    internal class QuickTipMaxTrailer: IQuickTip
    {
        private readonly int changeHoleCount;
        private readonly int newHoleNumber;
        private readonly double expectedSteer;
        private readonly double expectedDrive;
        private readonly double expectedTrailer;
        private readonly double gross;
        private readonly bool blockedByMinHole;
        private readonly bool blockedByMaxHole;

        public int GetChangeHoleCount()
        {
            return changeHoleCount;
        }

        public int GetSteerAsPounds()
        {
            return (int) expectedSteer;
        }

        public int GetDriveAsPounds()
        {
            return (int) expectedDrive;
        }

        public int GetTrailerAsPounds()
        {
            return (int) expectedTrailer;
        }

        public int GetGrossAsPounds()
        {
            return (int) gross;
        }

        public int GetNewHoleNumber()
        {
            return newHoleNumber;
        }

        public bool BlockedByMinHole()
        {
            return blockedByMinHole;
        }

        public bool BlockedByMaxHole()
        {
            return blockedByMaxHole;
        }

        public QuickTipMaxTrailer()
        {
            double currentGross = TruckData.GrossAsLbs;
            double currentDrive = TruckData.DrivesAsLbs;
            double currentTrailer = TruckData.TrailersAsLbs;
            
            double expectedDrives = currentDrive;
            double expectedTrailers = currentTrailer;

            double trailerLimit = Settings.TrailerLimitAsLbs + Settings.AllowableOverageIndex * 50;
            double driveRatio = TruckData.RatioToDrives;

            int tempHoleB4 = TruckData.OriginalHole;
            int tempHole = tempHoleB4;

            // Saved settings
            int thisInch = (TruckData.HoleSpacingAsInches == 1) ? 6 : 4;

            // Trailer share moved per hole is 6 or 4 inches over 463.2; a 30000 lb trailer at
            // 6-inch spacing moves (30000-4000)*6/463.2 ≈ 337 lb.
            double lbsPerHole = thisInch / 463.2f;
            double increment = (currentTrailer - 4000) * lbsPerHole;
            // Preview of one step to a lower hole; the drive loses the added trailer weight times
            // RatioToDrives, measured from the original weights.
            double tempTrl = currentTrailer + increment;
            double tempTrlDiff = expectedTrailers - tempTrl;
            double tempDri = expectedDrives + (tempTrlDiff * driveRatio);

            // If the trailer is under its limit but one step down would pass it, the else branch
            // runs and its loop does not start, so the hole stays put.
            if (tempTrl <= trailerLimit)
            {
                // An original hole of 0 lifts the hole-range stop, so the weight limit ends the
                // loop, or a step that adds no weight (a trailer at or under 4000 lb).
                while (tempTrl < trailerLimit && increment > 0 &&
                       (tempHoleB4 == 0 || tempHole > Settings.MinHoleNumber))
                {
                    currentDrive = tempDri;
                    currentTrailer = tempTrl;
                    --tempHole;
                    // Stops on reaching MinHoleNumber with blockedByMinHole set, except when that
                    // minimum is 1.
                    if (tempHole == Settings.MinHoleNumber && tempHole > 1) //Don't go to the min hole number
                    {
                        blockedByMinHole = true;
                        break;
                    }

                    increment = (currentTrailer - 4000) * lbsPerHole;
                    tempTrl = currentTrailer + increment;
                    tempTrlDiff = expectedTrailers - tempTrl;
                    tempDri = expectedDrives + (tempTrlDiff * driveRatio);
                }
            }
            else
            {
                increment = (currentTrailer - 4000) * lbsPerHole;
                // Preview of one step to a higher hole, which takes the increment off the trailer.
                tempTrl = currentTrailer - increment;
                tempTrlDiff = expectedTrailers - tempTrl;
                tempDri = expectedDrives + (tempTrlDiff * driveRatio);

                // Tests the committed trailer weight, so the last step taken is the one that
                // brings it to or under the limit; e.g. 34300 lb with a 34100 lb limit at 4-inch
                // spacing takes one step to about 34040 lb.
                while (currentTrailer > trailerLimit && 
                       (tempHoleB4 == 0 || tempHole < Settings.MaxHoleNumber))
                {
                    currentDrive = tempDri;
                    currentTrailer = tempTrl;
                    ++tempHole;
                    // Same stop at MaxHoleNumber, skipped when it equals NumHoles.
                    if (tempHole == Settings.MaxHoleNumber && tempHole != Settings.NumHoles) //Don't go to the max hole number
                    {
                        blockedByMaxHole = true;
                        break;
                    }

                    increment = (currentTrailer - 4000) * lbsPerHole;
                    tempTrl = currentTrailer - increment;
                    tempTrlDiff = expectedTrailers - tempTrl;
                    tempDri = expectedDrives + (tempTrlDiff * driveRatio);
                }
            }

            var steer = currentGross - currentDrive - currentTrailer;

            // Positive for higher holes, negative for lower ones; steer absorbs whatever the drive
            // and trailer do not carry.
            changeHoleCount = tempHole - tempHoleB4;
            expectedSteer = steer;
            expectedDrive = currentDrive;
            expectedTrailer = currentTrailer;
            gross = steer + currentDrive + currentTrailer;
            newHoleNumber = tempHole;
        }
    }
}
