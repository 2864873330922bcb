using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WelbeVel.Utility
{
    /// <summary>
    /// Small helpers shared by the UI and the game: layouts, layers, time and money text,
    /// arrays and assets.
    /// </summary>
    public static class UtilityFunctions
    {
        /// <summary>
        /// Puts a rect at its parent's origin with no rotation and unit scale, e.g. after it was
        /// instantiated under a new parent.
        /// </summary>
        public static void ResetLocalRectTransform(this RectTransform rectTransform)
        {
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localRotation = Quaternion.identity;
            rectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Sets the layer of the object and its children. A child already on ignoreLayer (e.g.
        /// "Guns") keeps its layer, with everything below it.
        /// </summary>
        public static void SetLayerRecursively(this GameObject gameObject, int layer, int ignoreLayer = -1)
        {
            if (gameObject == null)
                return;

            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                if (ignoreLayer != -1 && child.gameObject.layer == ignoreLayer)
                    continue;

                SetLayerRecursively(child.gameObject, layer, ignoreLayer);
            }
        }

        public static string FormatToTime(long seconds, TimeFormat timeFormat)
        {
            return FormatToTime((double)seconds, timeFormat);
        }

        public static string FormatToTime(float seconds, TimeFormat timeFormat)
        {
            return FormatToTime((double)seconds, timeFormat);
        }

        /// <summary>
        /// Writes a duration in the format's parts, e.g. 3725 seconds as HHMMSS is "01:02:05" and
        /// 65.25 seconds as MMSSMs is "01:05.2". Hours are not wrapped at a day.
        /// </summary>
        static string FormatToTime(double seconds, TimeFormat timeFormat)
        {
            if (seconds < 0)
                seconds = 0;

            long whole = (long)Math.Floor(seconds);
            long hours = whole / 3600;
            long minutes = (whole / 60) % 60;
            long totalMinutes = whole / 60;
            long secs = whole % 60;
            double fraction = seconds - whole;

            switch (timeFormat)
            {
                case TimeFormat.SSMs:
                    return whole.ToString("00") + Fraction(fraction, 1);
                case TimeFormat.SSMsMs:
                    return whole.ToString("00") + Fraction(fraction, 2);
                case TimeFormat.SSMsMsMs:
                    return whole.ToString("00") + Fraction(fraction, 3);
                case TimeFormat.MMSS:
                    return totalMinutes.ToString("00") + ":" + secs.ToString("00");
                case TimeFormat.MMSSMs:
                    return totalMinutes.ToString("00") + ":" + secs.ToString("00") + Fraction(fraction, 1);
                case TimeFormat.MMSSMsMs:
                    return totalMinutes.ToString("00") + ":" + secs.ToString("00") + Fraction(fraction, 2);
                case TimeFormat.HHMM:
                    return hours.ToString("00") + ":" + minutes.ToString("00");
                case TimeFormat.HHMMSS:
                    return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00");
                case TimeFormat.HHMMSSMs:
                    return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00") + Fraction(fraction, 1);
                case TimeFormat.HHMMSSMsMs:
                    return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00") + Fraction(fraction, 2);
                default:
                    return whole.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The first digits of the fraction of a second, e.g. ".25" for 2 digits (cut, not
        /// rounded, so 59.99 never shows as 60).
        /// </summary>
        static string Fraction(double fraction, int digits)
        {
            long scale = digits == 1 ? 10 : digits == 2 ? 100 : 1000;
            long value = (long)Math.Floor(fraction * scale);
            return "." + value.ToString(new string('0', digits));
        }

        /// <summary>
        /// An amount with thousands separators, e.g. 1250000 as "1,250,000".
        /// </summary>
        public static string ConvertToMoney(int amount)
        {
            return amount.ToString("N0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads an asset from Resources by its path, or by the name inside that folder.
        /// </summary>
        public static T GetAsset<T>(string path, string name) where T : Object
        {
            T asset = Resources.Load(path, typeof(T)) as T;
            if (asset == null && !string.IsNullOrEmpty(name) && name != path)
            {
                asset = Resources.Load(path + "/" + name, typeof(T)) as T;
            }
            return asset;
        }

        /// <summary>
        /// A copy of the array with the item added at the end.
        /// </summary>
        public static T[] Add<T>(T[] array, T item)
        {
            int length = array != null ? array.Length : 0;
            T[] result = new T[length + 1];
            if (array != null)
            {
                Array.Copy(array, result, length);
            }
            result[length] = item;
            return result;
        }

        /// <summary>
        /// The power-th power of two counted from 1: 1, 2, 4, 8, ... (QuestGenerator.GetEnemies
        /// passes index + 1, and its least budget of 1 must buy the ship at index 0).
        /// </summary>
        public static int TwoToThePowerOf(int power)
        {
            return 1 << (power - 1);
        }

        /// <summary>
        /// Sets a texture property of the material to the sprite's texture.
        /// </summary>
        public static void SetSprite(this Material material, string property, Sprite sprite)
        {
            material.SetTexture(property, sprite != null ? sprite.texture : null);
        }
    }
}
