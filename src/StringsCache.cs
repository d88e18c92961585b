/// <summary>
/// Precomputes decimal strings for 0 to 1499 and two-digit zero-padded strings for 0 to 9, so
/// repeated calls reuse one string instead of formatting each time; values outside either range are
/// formatted on every call.
/// </summary>
public class StringsCache {
    private static string[] numbers = new string[1500];
    private static string[] numbersWithZeroes = new string[10];

    static StringsCache () {
        for (int i = 0; i < numbers.Length; ++i) {
            numbers [i] = i.ToString ();
            if (i < numbersWithZeroes.Length) {
                // Format "00" pads to at least two digits: 7 gives "07", while 123 stays "123".
                numbersWithZeroes [i] = i.ToString ("00");
            }
        }
    }

    public static string GetNumber (int i) {
        if (i < numbers.Length && i >= 0) {
            return numbers [i];
        }
        else {
            return  i.ToString ();
        }
    }

    public static string GetNumberWithZero (int i) {
        if (i < numbersWithZeroes.Length && i >= 0) {
            return numbersWithZeroes [i];
        }
        else {
            return  i.ToString ("00");
        }
    }
}
