/*
 * Static helpers for comma-joined number lists, ground-plane distances, an integer pair key and
 * digit-grouped number text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace ThrowIO
{
  public class Utils
  {
    /// <summary>
    /// int.Parse throws on any entry that isn't a whole number. Each parsed value is stored as an
    /// ObscuredInt.
    /// </summary>
    public static ObscuredInt[] StringsToObscuredInts(string[] strings)
    {
      var result = new ObscuredInt[strings.Length];
      for (var i = 0; i < strings.Length; ++i)
      {
        result[i] = int.Parse(strings[i]);
      }
      return result;
    }

    /// <summary>
    /// Joins the values with commas and no trailing comma, so {1, 2, 3} gives "1,2,3"; an empty
    /// array gives an empty string.
    /// </summary>
    public static string IntsToString(ObscuredInt[] ints)
    {
      var result = new StringBuilder();
      for (var i = 0; i < ints.Length; ++i)
      {
        result.Append((int)ints[i]);
        if (i < ints.Length - 1)
          result.Append(',');
      }
      return result.ToString();
    }

    public static string IntsToString(List<ObscuredInt> ints)
    {
      return IntsToString(ints.ToArray());
    }

    public static int[] StringsToInts(string[] strings)
    {
      var result = new int[strings.Length];
      for (var i = 0; i < strings.Length; ++i)
      {
        result[i] = int.Parse(strings[i]);
      }
      return result;
    }

    /// <summary>
    /// short.Parse throws OverflowException for any value outside -32768 to 32767.
    /// </summary>
    public static short[] StringsToShorts(string[] strings)
    {
      var result = new short[strings.Length];
      for (short i = 0; i < strings.Length; ++i)
      {
        result[i] = short.Parse(strings[i]);
      }
      return result;
    }

    public static string IntsToString(int[] ints)
    {
      var result = new StringBuilder();
      for (var i = 0; i < ints.Length; ++i)
      {
        result.Append(ints[i]);
        if (i < ints.Length - 1)
          result.Append(',');
      }
      return result.ToString();
    }

    public static string IntsToString(List<int> ints)
    {
      return IntsToString(ints.ToArray());
    }

    public static string IntsToString(short[] ints)
    {
      var result = new StringBuilder();
      for (short i = 0; i < ints.Length; ++i)
      {
        result.Append(ints[i]);
        if (i < ints.Length - 1)
          result.Append(',');
      }
      return result.ToString();
    }

    public static string IntsToString(List<short> ints)
    {
      var result = new StringBuilder();
      for (short i = 0; i < ints.Count; ++i)
      {
        result.Append(ints[i]);
        if (i < ints.Count - 1)
          result.Append(',');
      }
      return result.ToString();
    }

    /// <summary>
    /// Compares squared lengths, so no square root is taken. The test is strict, so points exactly
    /// distance apart return false.
    /// </summary>
    public static bool CheckPlanarDistance(float x1, float y1, float x2, float y2, float distance)
    {
      return ((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2) < distance * distance);
    }

    /// <summary>
    /// The Vector3 overloads use x and z and ignore height y.
    /// </summary>
    public static bool CheckPlanarDistance(Vector3 p1, Vector3 p2, float distance)
    {
      return CheckPlanarDistance(p1.x, p1.z, p2.x, p2.z, distance);
    }

    public static float GetPlanarDistance(Vector3 p1, Vector3 p2)
    {
      return GetPlanarDistance(p1.x, p1.z, p2.x, p2.z);
    }

    public static float GetPlanarDistance(float x1, float y1, float x2, float y2)
    {
      return Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
    }

    /// <summary>
    /// Packs two ints into one key, so (3, 42) gives 3042. Distinct pairs give distinct keys only
    /// while b stays within 0 to 999.
    /// </summary>
    public static int Pairing(int a, int b)
    {
      return 1000 * a + b;
    }

    /// <summary>
    /// Groups digits in threes with spaces, so 1234567 gives "1 234 567" through the "### ### ###"
    /// pattern. Zero and all negative numbers return plain text.
    /// </summary>
    public static string NumberWithSpacec(long number)
    {
      if (number == 0) return "0";
      if (number < 1000) return number.ToString();

      if (number < 1000000) return number.ToString("### ###");
      if (number < 1000000000) return number.ToString("### ### ###");
      if (number < 1000000000000) return number.ToString("### ### ### ###");
      if (number < 1000000000000000) return number.ToString("### ### ### ### ###");

      // Values of 10^15 and above are returned without grouping.
      return number.ToString();
    }
  }

}
