using System;
using System.Text;
using TruckersSlideCalc.dependency;
using TruckersSlideCalc.models.values;
using Xamarin.Forms;

namespace TruckersSlideCalc.utils
{
    public static class StringHelpers
    {
        /// <summary>
        /// Zero shows as an empty string so unset fields stay blank; unit 1 means kilograms, e.g.
        /// 22046 lb gives "10,000".
        /// </summary>
        public static string StringFromLBS(float thisNumber, int OutputUnit)
        {
            if (thisNumber == 0)
            {
                return "";
            }

            if (OutputUnit == 1)
            {
                thisNumber /= 2.2046225f;//Convert output to kilograms
            }

            return $"{thisNumber:n0}";
        }

        /// <summary>
        /// Keeps ASCII 0-9 only and swaps every other character for replace; null input returns
        /// null.
        /// </summary>
        public static string DigitsOnly(string number, string replace = null)
        {
            if (replace == null)
            {
                replace = "";
            }
            
            if (number == null)
            {
                return null;
            }

            var result = new StringBuilder(number.Length);

            // Before https://github.com/dotnet/runtime/issues/18357 is completed you're likely
            // better off iterating through the string manually rather than trying to find
            // the char as a string because the implementation is shit
            foreach (var digit in number)
            {
                if (digit >= '0' && digit <= '9')  // Could use Char.IsDigit but doesn't handle other numeric char classes
                    result.Append(digit);
                else
                    result.Append(replace);
            }

            return result.ToString();
        }

        public static int LbsFromString(string thisNumber, int inputUnit)
        {
            // On a failed parse num stays 0, so an empty or oversized number yields 0 after the
            // message.
            if (!int.TryParse(DigitsOnly(thisNumber), out var num))
            {
                //May happen when the iOS keyboard has a clear button
                DependencyService.Get<INotify>().ShowMessage("Error reading saved weight: " + thisNumber);
            }

            if (inputUnit == 1) // we decided to be agnostic here and internal units are lb if unit is kilograms
            {
                // Kilogram input is stored as pounds, truncated toward zero, e.g. 1000 kg gives
                // 2204.
                num = (int) (num * 2.2046225f);
            }

            return num;
        }

        /// <summary>
        /// Splits an absolute distance into large and small units, e.g. 30 in gives "2 feet, 6
        /// inches", 100 cm gives "1 meter"; zero gives an empty string.
        /// </summary>
        public static string DistanceScalerAsString(int distance, int units)
        {
            var denominator = 12;
            var singular = "foot";
            var plural = "feet";
            var singularSmaller = "inches";
            if (units == HoleDistanceUnit.CENTIMETERS)
            {
                denominator = 100;
                singular = "meter";
                plural = "meters";
                singularSmaller = "centimeters";
            }

            distance = Math.Abs(distance);
            var numberOfLargerUnit = (int) Math.Floor((double) distance / denominator);
            var restInSmallerUnit = distance - numberOfLargerUnit * denominator;
            var result = "";
            if (numberOfLargerUnit == 1)
            {
                result += "1 " + singular;
            }
            else if (numberOfLargerUnit > 1)
            {
                result += $"{numberOfLargerUnit} {plural}";
            }

            if (restInSmallerUnit > 0)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }

                result += $"{restInSmallerUnit} {singularSmaller}";
            }

            return result;
        }
    }
}
