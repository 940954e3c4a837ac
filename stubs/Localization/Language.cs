// Localization replacement, not the original package: strings from the Resources text file "Languages/<CODE>"
// of the device's language (KEY=Text lines), the key itself where that file lacks it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum LanguageCode { EN, ZH, DE, FR, ES, IT, JA, KO, PT, RU }

public static class Language
{
  private static LanguageCode loadedCode;
  private static Dictionary<string, string> strings;

  public static LanguageCode CurrentLanguage()
  {
    return Enum.TryParse(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant(), out LanguageCode code) ? code : LanguageCode.EN;
  }

  public static string Get(string key)
  {
    LanguageCode code = CurrentLanguage();
    if (strings == null || code != loadedCode)
    {
      strings = new Dictionary<string, string>();
      loadedCode = code;
      TextAsset file = Resources.Load<TextAsset>("Languages/" + code);
      foreach (string line in file == null ? new string[0] : file.text.Split('\n'))
      {
        int at = line.IndexOf('=');
        if (at > 0) strings[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
      }
    }
    return strings.TryGetValue(key, out string text) ? text : key;
  }
}
