/*
 * Keeps user entries such as email, age and weight in the Xamarin.Forms application properties.
 * Each entry is a Variable that reads its stored value on first access and writes to the property
 * store on every assignment. Assignments only change the in-memory properties, so Save must be
 * called to persist them. Reset puts age and weight back to their empty defaults and then saves.
 */
using TBSACalc.Constants;
using Xamarin.Forms;

namespace TBSACalc
{
    internal static class Settings
    {
        public static readonly Variable<string> Email = new Variable<string>("Email", "");
        public static readonly Variable<string> Age = new Variable<string>("Age", "");
        public static readonly Variable<string> Weight = new Variable<string>("Weight", "");
        public static readonly Variable<string> AgeMetric = new Variable<string>("AgeMetric", TBSAConstants.pickerAgeYearText);
        public static readonly Variable<string> WeightMetric = new Variable<string>("WeightMetric", TBSAConstants.pickerWeightKgText);
        /// <summary>
        /// Joins the value and its unit with a space, so while the value is still empty this gives
        /// a leading space followed by the unit.
        /// </summary>
        public static string FormattedAge => Age.Value + " " + AgeMetric.Value;
        public static string FormattedWeight => Weight.Value + " " + WeightMetric.Value;

        public class Variable<T>
        {
            private T _Value;
            private bool IsLoaded;
            private readonly string Key;
            private readonly T DefaultValue;

            public Variable(string key, T defaultValue)
            {
                Key = key;
                DefaultValue = defaultValue;
            }

            public T Value
            {
                get
                {
                    if (!IsLoaded)
                    {
                        // Once loaded, later reads return the cached value even if the same key is
                        // changed in the property store by other code.
                        IsLoaded = true;
                        _Value = Read(Key, DefaultValue);
                    }
                    return _Value;
                }
                set
                {
                    IsLoaded = true;
                    Save(Key, _Value = value);
                }
            }

            public void Reset()
            {
                Value = DefaultValue;
            }
        }

        public static void Save()
        {
            // The returned task is not awaited, so the write may still be in progress when this
            // method returns.
            Application.Current.SavePropertiesAsync();
        }

        public static void Reset()
        {
            Age.Reset();
            Weight.Reset();
            Save();
        }

        private static T Read<T>(string key, T defaultValue)
        {
            try
            {
                // A missing key or a stored value of a different type throws here, and the catch
                // then returns the default.
                return (T)Application.Current.Properties[key];
            }
            catch
            {
                return defaultValue;
            }
        }

        private static void Save(string key, object value)
        {
            try
            {
                Application.Current.Properties[key] = value;
            }
            catch
            {
            }
        }
    }
}
