/*
 * Holds the app's persisted values. Data<T> caches one entry of Application.Current.Properties: it
 * reads the entry once at construction and writes changes back with a save. TruckData, Settings
 * and UserEnteredWeight are static groups of properties over Xamarin.Essentials Preferences. Each
 * of their properties reads or writes its own fixed key on every access and falls back to a
 * default when the key is absent. Settings.PreferredTheme also swaps the application resources
 * when it is set.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TruckersSlideCalc.services.persistence
{
    /**
    Wrapper class for a value in Application.Current.Properties. Reads the currently value
    from Application.Current.Properties when constructed. "GetVal" returns the current value
    in Application.Current.Properties (which should've been updated on another instance of "Data).
    "SetVal" also updates the value in Application.Current.Properties.
    * 
    * Added locks to try and prevent occasional crashes when reading or writing values from 
    * multiple threads simultaneously
    */
    public class Data<T>
    {
        private readonly string Key;
        private T value;
        /// <summary>
        /// Each instance has its own lock, so two Data objects for the same key do not serialize
        /// against each other.
        /// </summary>
        private readonly object valueLock = new object();

        public Data(string key, T defaultValue)
        {
            lock(valueLock)
            {
                Key = key;
                value = defaultValue;
                if (Application.Current.Properties.ContainsKey(key))
                {
                    // The cast throws InvalidCastException if the stored object is not a boxed T,
                    // for example a boxed long read through Data<int>.
                    value = (T)Application.Current.Properties[key];
                }
            }
        }

        public void SetVal(T newValue)
        {
            lock(valueLock)
            {
                // Skips the store and the save when nothing changed; the static Equals also
                // handles null on either side.
                if (!Equals(value, newValue))
                {
                    value = newValue;
                    Application.Current.Properties[Key] = newValue;
                    // The save is not awaited, so SetVal returns before it finishes.
                    Application.Current.SavePropertiesAsync();
                }
            }
        }

        public T GetVal()
        {
            T returnVal;
            lock(valueLock)
            {
                // Read under the same lock as SetVal, so the caller gets the value from before or
                // after a concurrent set.
                returnVal = value;
            }

            return returnVal;
        }
    }

    /// <summary>
    /// The weight properties are ints that default to 0, which DoesWeightExist treats as no weight
    /// entered.
    /// </summary>
    public static class TruckData
    {
        public static int QuickTipCount
        {
            get => Preferences.Get("QTC", 0);
            set => Preferences.Set("QTC", value);
        }
        public static double RatioToDrives
        {
            // Unlike the other values in this class, the default here is 0.96 rather than 0.
            get => Preferences.Get("RatioToDrives", 0.96);
            set => Preferences.Set("RatioToDrives", value);
        }
        public static int SteersAsLbs
        {
            get => Preferences.Get("SteerWeightAsLbs", 0);
            set => Preferences.Set("SteerWeightAsLbs", value);
        }
        public static int DrivesAsLbs
        {
            get => Preferences.Get("DriveWeightAsLbs", 0);
            set => Preferences.Set("DriveWeightAsLbs", value);
        }
        public static int TrailersAsLbs
        {
            get => Preferences.Get("TrailerWeightAsLbs", 0);
            set => Preferences.Set("TrailerWeightAsLbs", value);
        }
        public static int GrossAsLbs
        {
            get => Preferences.Get("GrossWeightAsLbs", 0);
            set => Preferences.Set("GrossWeightAsLbs", value);
        }
        public static int SteersDrivesAsLbs
        {
            get => Preferences.Get("SteerDriveWeightAsLbs", 0);
            set => Preferences.Set("SteerDriveWeightAsLbs", value);
        }
        public static int DrivesTrailersAsLbs
        {
            get => Preferences.Get("DriveTrailerWeightAsLbs", 0);
            set => Preferences.Set("DriveTrailerWeightAsLbs", value);
        }
        public static int WeightUnits
        {
            get => Preferences.Get("WeightUnits", 0);
            set => Preferences.Set("WeightUnits", value);
        }
        public static int HoleDistanceUnits
        {
            get => Preferences.Get("HoleDistanceUnits", 0);
            set => Preferences.Set("HoleDistanceUnits", value);
        }
        public static int OriginalHole
        {
            get => Preferences.Get("OriginalHole", 0);
            set => Preferences.Set("OriginalHole", value);
        }
        public static int HoleSpacingAsInches
        {
            get => Preferences.Get("HoleSpacingAsInches", 0);
            set => Preferences.Set("HoleSpacingAsInches", value);
        }
        public static int BalanceAlgorithm
        {
            get => Preferences.Get("BalanceAlgorithm", 0);
            set => Preferences.Set("BalanceAlgorithm", value);
        }

        /// <summary>
        /// True as soon as any one of the six weight values is nonzero, negative ones included;
        /// units and hole settings play no part.
        /// </summary>
        public static bool DoesWeightExist()
        {
            return SteersAsLbs != 0 ||
                DrivesAsLbs != 0 ||
                TrailersAsLbs != 0 ||
                SteersDrivesAsLbs != 0 ||
                DrivesTrailersAsLbs != 0 ||
                GrossAsLbs != 0;
        }
    }


    /// <summary>
    /// Each getter reads Preferences at call time, so a value set anywhere is seen on the next
    /// read.
    /// </summary>
    public static class Settings
    {
            public static bool AcceptedEula
        {
            // The key includes the EULA version, so each new version starts unaccepted: after
            // acceptance under a key built with version 3, a version of 4 reads a different,
            // absent key and gets false.
            get => Preferences.Get($"EULA{resources.Eula.version}", false);
            set => Preferences.Set($"EULA{resources.Eula.version}", value);
        }
        public static bool AskedForRating
        {
            get => Preferences.Get("AskedRating1", false);
            set => Preferences.Set("AskedRating1", value);
        }
        public static int NumHoles
        {
            // MaxHoleNumber also uses this value as its own default.
            get => Preferences.Get("NumHoles", 50);
            set => Preferences.Set("NumHoles", value);
        }
        public static int SteerLimitAsLbs
        {
            // The limits default to 12000 steer, 34000 drive and trailer, and 80000 gross until a
            // user changes them.
            get => Preferences.Get("SteerLimitAsLbs", 12000);
            set => Preferences.Set("SteerLimitAsLbs", value);
        }
        public static int DriveLimitAsLbs
        {
            get => Preferences.Get("DriveLimitAsLbs", 34000);
            set => Preferences.Set("DriveLimitAsLbs", value);
        }
        public static int TrailerLimitAsLbs
        {
            get => Preferences.Get("TrailerLimitAsLbs", 34000);
            set => Preferences.Set("TrailerLimitAsLbs", value);
        }
        
        public static int GrossLimitAsLbs
        {
            get => Preferences.Get("GrossLimitAsLbs", 80000);
            set => Preferences.Set("GrossLimitAsLbs", value);
        }
        public static int AllowableOverageIndex
        {
            get => Preferences.Get("AllowableOverageIndex", 2);
            set => Preferences.Set("AllowableOverageIndex", value);
        }
        public static int DefaultWeightUnits
        {
            get => Preferences.Get("DefaultWeightUnits", 0);
            set => Preferences.Set("DefaultWeightUnits", value);
        }
        public static int DefaultHoleDistanceUnits
        {
            get => Preferences.Get("DefaultHoleDistanceUnits", 0);
            set => Preferences.Set("DefaultHoleDistanceUnits", value);
        }
        public static int DefaultHoleSpacing
        {
            get => Preferences.Get("DefaultHoleSpacing", 1);
            set => Preferences.Set("DefaultHoleSpacing", value);
        }
        public static int DefaultBalanceAlgorithm
        {
            get => Preferences.Get("DefaultBalanceAlgorithm", 0);
            set => Preferences.Set("DefaultBalanceAlgorithm", value);
        }
        public static int MinHoleNumber
        {
            get => Preferences.Get("MinHoleNumber", 1);
            set => Preferences.Set("MinHoleNumber", value);
        }
        public static int MaxHoleNumber
        {
            // The default is read from NumHoles on every get, so until MaxHoleNumber is set it
            // follows NumHoles (50 unless changed).
            get => Preferences.Get("MaxHoleNumber", NumHoles);
            set => Preferences.Set("MaxHoleNumber", value);
        }
        public static long LastSave
        {
            // The 0L default selects the long overload of Preferences.Get, matching the long the
            // setter stores.
            get => Preferences.Get("LastSave", 0L);
            set => Preferences.Set("LastSave", value);
        }
        public static string SaveData
        {
            get => Preferences.Get("SaveFlag", "hadw3fsdf");
            set => Preferences.Set("SaveFlag", value);
        }
        public static string VerificationServerUrl
        {
            // The literal is only the fallback; a URL stored under this key takes precedence.
            get => Preferences.Get("VerificationServerUrl", "https://api.vendor.example/api/VerifyAndroid30");
            set => Preferences.Set("VerificationServerUrl", value);
        }
        public static string LoadReportServerUrl
        {
            get => Preferences.Get("LoadReportServerUrl", "https://api.loadreports.example/api/ReportLoadHistory");
            set => Preferences.Set("LoadReportServerUrl", value);
        }
        public static models.values.Theme PreferredTheme
        {
            set
            {
                // Stored as the enum member's name, so the getter can Enum.Parse it back.
                Preferences.Set("ThemeFlag", value + "");
                ResourceDictionary resources;
                switch (value)
                {
                    case models.values.Theme.Light: resources = new views.styles.LightTheme(); break;
                    case models.values.Theme.Dark: resources = new views.styles.DarkTheme(); break;
                    // Any value other than Light or Dark, such as Inherit, follows the OS theme as
                    // it is at the moment of setting.
                    default:
                        if (Application.Current.RequestedTheme == OSAppTheme.Dark)
                        {
                            resources = new views.styles.DarkTheme();
                        } else
                        {
                            resources = new views.styles.LightTheme();
                        }
                        break;
                }
                // Replaces the whole application resource dictionary with the chosen theme's.
                Application.Current.Resources = resources;
            }
            get
            {
                // With nothing stored this parses Inherit; stored text that is not a Theme name
                // makes Enum.Parse throw.
                return (models.values.Theme)Enum.Parse(typeof(models.values.Theme), Preferences.Get("ThemeFlag", models.values.Theme.Inherit + ""));
            }
        }
    }

    /// <summary>
    /// Six bool flags in Preferences, all false until set, named after the six TruckData weights.
    /// </summary>
    static class UserEnteredWeight
    {
        public static bool Steers
        {
            get => Preferences.Get("UserWeightSteers", false);
            set => Preferences.Set("UserWeightSteers", value);
        }

        public static bool Drives
        {
            get => Preferences.Get("UserWeightDrives", false);
            set => Preferences.Set("UserWeightDrives", value);
        }

        public static bool Trailers
        {
            get => Preferences.Get("UserWeightTrailers", false);
            set => Preferences.Set("UserWeightTrailers", value);
        }

        public static bool SteersDrives
        {
            get => Preferences.Get("UserWeightSteersDrives", false);
            set => Preferences.Set("UserWeightSteersDrives", value);
        }

        public static bool DrivesTrailers
        {
            get => Preferences.Get("UserWeightDrivesTrailers", false);
            set => Preferences.Set("UserWeightDrivesTrailers", value);
        }

        public static bool Gross
        {
            get => Preferences.Get("UserWeightGross", false);
            set => Preferences.Set("UserWeightGross", value);
        }
    }
}
