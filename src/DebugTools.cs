using MoreMountains.NiceVibrations;
using UnityEngine;

public class DebugTools
{
    private static Color randomColor
    {
        get { return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)); }
    }

    /// <summary>
    /// Maps 0-15 to one hex digit. Values outside that range are clamped, so -3 gives "0" and 16
    /// gives "F".
    /// </summary>
    private static string DenaryToHex(int denary)
    {
        string[] hexArray = {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "A",
            "B",
            "C",
            "D",
            "E",
            "F"
        };
        string hexOut = hexArray[Mathf.Clamp(denary, 0, 15)];

        return hexOut;
    }

    /// <summary>
    /// Each channel is scaled to 0-255 and split into a high digit (floor of value/16) and a low
    /// digit (rounded remainder). For example, r = 0.5 gives 127.5, so the high digit is 7; the
    /// remainder 15.5 rounds to 16, which is clamped to F, giving "7F".
    /// </summary>
    private static string RGBToHex(Color color)
    {
        float red = color.r * 255;
        float green = color.g * 255;
        float blue = color.b * 255;

        string val1 = DenaryToHex((int)Mathf.Floor(red / 16));
        string val2 = DenaryToHex((int)Mathf.Round(red % 16));
        string val3 = DenaryToHex((int)Mathf.Floor(green / 16));
        string val4 = DenaryToHex((int)Mathf.Round(green % 16));
        string val5 = DenaryToHex((int)Mathf.Floor(blue / 16));
        string val6 = DenaryToHex((int)Mathf.Round(blue % 16));
        string hexOut = val1 + val2 + val3 + val4 + val5 + val6;

        return hexOut;
    }

    public static string PANIC_RAINBOW(string message)
    {
        // The six hex digits plus "FF" form an #RRGGBBAA colour tag with full alpha.
        return "<b><color=#" + RGBToHex(randomColor) + "FF>OH SHIT SON! YOU'VE REALLY FUCKED IT THIS TIME!</color></b> (；ﾟДﾟ) - " + message;
    }

    public static string PANIC_ERROR(string message)
    {
        return "<b>OH SHIT SON! YOU'VE REALLY FUCKED IT THIS TIME!</b> (；ﾟДﾟ) - " + message;
    }

    public static string Todo(string message)
    {
        return "<color=yellow>Todo</color> " + message;
    }

    public static string Warning(string message)
    {
        return "<color=red>" + message + "</color>";
    }

    public static string UnsetField(System.Type _type, GameObject _gameObject, string p_fieldName, object p_defaultVariable)
    {
        // This calls ToString on the default value and on the object's name, so both must be
        // non-null.
        return "Using <color=cyan> " + p_defaultVariable.ToString() + " </color>. " + p_fieldName + " not set in component <color=yellow>" +
        _type.ToString() + "</color> on GameObject  <color=yellow> " + _gameObject.name.ToString() + "</color>.";
    }
}
