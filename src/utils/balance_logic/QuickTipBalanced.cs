/*
 * Computes a slide suggestion once, at construction, from the current weights and limits in
 * TruckData and Settings, simulating the slide hole by hole and storing the resulting hole,
 * weights and stop flags for the getters. It first moves weight off an overweight trailer, then
 * shifts weight toward or away from the trailer depending on which side is heavier. An original
 * hole of 0 disables every hole-range bound.
 */
using TruckersSlideCalc.services.persistence;
using TruckersSlideCalc.views;

namespace TruckersSlideCalc.utils.balance_logic
{
    internal class QuickTipBalanced: IQuickTip
    {
        private readonly int changeHoleCount;
        private readonly int newHoleNumber;
        private readonly double expectedSteer;
        private readonly double expectedDrive;
        private readonly double expectedTrailer;
        private readonly double gross;
        private readonly bool stoppedAtMin;
        private readonly bool stoppedAtMax;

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
            return stoppedAtMin;
        }

        public bool BlockedByMaxHole()
        {
            return stoppedAtMax;
        }

        public QuickTipBalanced()
        {
            double currentGross = TruckData.GrossAsLbs;
            double currentDrive = TruckData.DrivesAsLbs;
            double currentTrailer = TruckData.TrailersAsLbs;
            
            double expectedDrives = currentDrive;
            double expectedTrailers = currentTrailer;

            // Each limit is raised by 50 lb per overage step, so a 34000 lb limit with
            // AllowableOverageIndex 2 becomes 34100.
            double steerLimit = Settings.SteerLimitAsLbs + Settings.AllowableOverageIndex * 50;
            double driveLimit = Settings.DriveLimitAsLbs + Settings.AllowableOverageIndex * 50;
            double trailerLimit = Settings.TrailerLimitAsLbs + Settings.AllowableOverageIndex * 50;
            double driveRatio = TruckData.RatioToDrives;

            int tempHoleB4 = TruckData.OriginalHole;
            int tempHole = tempHoleB4;

            // Fraction of the trailer weight above 4000 lb that one hole moves; with 4-inch
            // spacing a 34000 lb trailer shifts (34000-4000)*4/463.2 ≈ 259 lb per hole.
            double lbsPerHole = ((TruckData.HoleSpacingAsInches == 1) ? 6 : 4) / 463.2f;

            // Move the excess TRAILER weight over to the drives.
            while (currentTrailer > trailerLimit && (tempHoleB4 == 0 || tempHole < Settings.MaxHoleNumber))
            {
                // A higher hole takes weight off the trailer. The drive is recomputed from the
                // original drive weight and the total trailer change so far, scaled by
                // RatioToDrives, rather than accumulated step by step.
                double inc = (currentTrailer - 4000) * lbsPerHole;
                currentTrailer = currentTrailer - inc;

                double diff = expectedTrailers - currentTrailer;
                ++tempHole;
                currentDrive = expectedDrives + (diff * driveRatio);
            }

            // Move weight over from the drives to the trailer.
            double increment = (currentTrailer - 4000) * lbsPerHole;
            // Preview of one step toward a lower hole, which adds the increment to the trailer.
            double tempTrail = currentTrailer + increment;
            double tempDiff = expectedTrailers - tempTrail;
            double tempDrive = expectedDrives + tempDiff * driveRatio;

            // When the drives are heavier and the trailer has room, step down while the previewed
            // drive stays above the previewed trailer; otherwise the else branch steps up.
            if (currentDrive > currentTrailer && tempTrail <= trailerLimit)
            {
                while (tempDrive > tempTrail && tempTrail < trailerLimit && increment > 0 && (tempHoleB4 == 0 || tempHole > Settings.MinHoleNumber))
                {
                    currentDrive = tempDrive;
                    currentTrailer = tempTrail;
                    --tempHole;
                    // Ends the walk with stoppedAtMin set once the hole reaches MinHoleNumber,
                    // except when that minimum is 1.
                    if (tempHole == Settings.MinHoleNumber && tempHole > 1) //Don't go to the min hole number
                    {
                        stoppedAtMin = true;
                        break;
                    }

                    increment = (currentTrailer - 4000) * lbsPerHole;
                    tempTrail = currentTrailer + increment;
                    tempDiff = expectedTrailers - tempTrail;
                    tempDrive = expectedDrives + tempDiff * driveRatio;
                }
            }
            else
            {
                increment = (currentTrailer - 4000) * lbsPerHole;
                tempTrail = currentTrailer - increment;
                tempDiff = expectedTrailers - tempTrail;
                tempDrive = expectedDrives + tempDiff * driveRatio;

                var tempSteer = currentGross - tempDrive - tempTrail;

                // Compares the committed weights but checks the previewed drive and steer against
                // their limits, so a step is taken only if it keeps both within limits.
                while ((currentTrailer > currentDrive && increment > 0 && (tempDrive <= driveLimit && tempSteer < steerLimit && (tempHoleB4 == 0 || tempHole < Settings.MaxHoleNumber))))
                {
                    currentDrive = tempDrive;
                    currentTrailer = tempTrail;
                    ++tempHole;
                    // Same stop as the downward walk, skipped when MaxHoleNumber equals NumHoles.
                    if (tempHole == Settings.MaxHoleNumber && tempHole != Settings.NumHoles) //Don't go to the max hole number
                    {
                        stoppedAtMax = true;
                        break;
                    }

                    increment = (currentTrailer - 4000) * lbsPerHole;
                    tempTrail = currentTrailer - increment;
                    tempDiff = expectedTrailers - tempTrail;
                    tempDrive = expectedDrives + tempDiff * driveRatio;
                    tempSteer = currentGross - tempDrive - tempTrail;
                }
            }

            // Steer takes whatever the drive and trailer do not carry, so gross equals
            // currentGross; the getters truncate toward zero, e.g. 12345.9 becomes 12345.
            var steer = currentGross - currentDrive - currentTrailer;

            // Positive when the slide moved to higher holes, negative when it moved to lower ones.
            changeHoleCount = tempHole - tempHoleB4;
            expectedSteer = steer;
            expectedDrive = currentDrive;
            expectedTrailer = currentTrailer;
            gross = steer + currentDrive + currentTrailer;
            newHoleNumber = tempHole;
        }
    }
}
