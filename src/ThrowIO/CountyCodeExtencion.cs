/*
 * Turns a Unity SystemLanguage into a two-letter country code through one fixed lookup table, and
 * is called as an extension method on the language value. A language missing from the table falls
 * back to the code stored for SystemLanguage.Unknown, so a lookup can't fail while that row stays
 * in the table.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ThrowIO
{
  public static class CountyCodeExtencion
  {
    /// <summary>
    /// Several languages share a code; for example, Chinese, ChineseSimplified and
    /// ChineseTraditional all give "CN", so the table can't be read backwards to find a language.
    /// </summary>
    private static readonly Dictionary<SystemLanguage, string> COUTRY_CODES = new Dictionary<SystemLanguage, string>
    {
      {SystemLanguage.Afrikaans, "ZA"},
      {SystemLanguage.Arabic, "SA"},
      {SystemLanguage.Basque, "US"},
      {SystemLanguage.Belarusian, "BY"},
      {SystemLanguage.Bulgarian, "BG"},
      {SystemLanguage.Catalan, "ES"},
      {SystemLanguage.Chinese, "CN"},
      {SystemLanguage.Czech, "CZ"},
      {SystemLanguage.Danish, "DK"},
      {SystemLanguage.Dutch, "BE"},
      {SystemLanguage.English, "US"},
      {SystemLanguage.Estonian, "EE"},
      {SystemLanguage.Faroese, "FU"},
      {SystemLanguage.Finnish, "FI"},
      {SystemLanguage.French, "FR"},
      {SystemLanguage.German, "DE"},
      {SystemLanguage.Greek, "GR"},
      {SystemLanguage.Hebrew, "IL"},
      {SystemLanguage.Hungarian, "HU"},
      {SystemLanguage.Icelandic, "IS"},
      {SystemLanguage.Indonesian, "ID"},
      {SystemLanguage.Italian, "IT"},
      {SystemLanguage.Japanese, "JP"},
      {SystemLanguage.Korean, "KR"},
      {SystemLanguage.Latvian, "LV"},
      {SystemLanguage.Lithuanian, "LT"},
      {SystemLanguage.Norwegian, "NO"},
      {SystemLanguage.Polish, "PL"},
      {SystemLanguage.Portuguese, "PT"},
      {SystemLanguage.Romanian, "RO"},
      {SystemLanguage.Russian, "RU"},
      {SystemLanguage.SerboCroatian, "SP"},
      {SystemLanguage.Slovak, "SK"},
      {SystemLanguage.Slovenian, "SI"},
      {SystemLanguage.Spanish, "ES"},
      {SystemLanguage.Swedish, "SE"},
      {SystemLanguage.Thai, "TH"},
      {SystemLanguage.Turkish, "TR"},
      {SystemLanguage.Ukrainian, "UA"},
      {SystemLanguage.Vietnamese, "VN"},
      {SystemLanguage.ChineseSimplified, "CN"},
      {SystemLanguage.ChineseTraditional, "CN"},
      {SystemLanguage.Unknown, "US"}
    };
    public static string ToCountryCode(this SystemLanguage language)
    {
      string code;
      if (COUTRY_CODES.TryGetValue(language, out code)) return code;
      // Any language without a row returns the Unknown row's code, "US". Removing the Unknown row
      // would make this indexer throw KeyNotFoundException.
      return COUTRY_CODES[SystemLanguage.Unknown];
    }
  }
}
