/// <summary>
/// Stores the Stage progress as an int user setting under "FTUX_Level", casting between int and
/// Stage on every get and set.
/// </summary>
public static class FTUX
{
    public enum Stage {
        FreeRevive = 0,
        Free1v1Entry = 1,
        CoachMatch = 2,
        Practice = 3,

        Done = 100
    }

    public static Stage Level
    {
        get
        {
            int value = 0;
            User.Instance.GetSetting("FTUX_Level", out value);
            return (Stage)value;
        }

        set { User.Instance.SetSetting("FTUX_Level", (int)value); }
    }
}
