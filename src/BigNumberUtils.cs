/// <summary>
/// Shortens a big integer's decimal text to maxDigits digits, inserts a point after the leading
/// three-digit group and appends a localised suffix chosen by how many groups the full number has.
/// </summary>
public class BigNumberUtils
{
    public static string Truncate(ScottGarland.BigInteger val, int maxDigits)
    {
        string strval = val.ToString();
        if (strval.Length > maxDigits) {

            int o = strval.Length / 3;
            int os = strval.Length % 3;
            if (os > 0)
                o++;

            string suffix = LocalisationManager.Instance.GetLocalisation("Money_Suffix_" + o);
            // Example: 1234567 with maxDigits 4 has 7 digits, so o is 3 and op is 1, giving
            // "1.234" followed by the Money_Suffix_3 text.
            strval = strval.Substring(0, maxDigits); // Truncate to max digits
            int op = os == 0 ? 3 : os;
            if (op < strval.Length)
                strval = strval.Substring(0, op) + "." + strval.Substring(op);
            strval += suffix;
        }
        return strval;
    }
}
