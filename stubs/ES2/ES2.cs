// Easy Save 2 replacement, not the ES2 package: real storage of bool, int, float and long values by tag, one
// JSON file per save file under Application.persistentDataPath. Paths are "file" or "file?tag=name".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
  public static void Save<T>(T value, string path)
  {
    using (ES2Writer writer = ES2Writer.Create(File(path)))
    {
      writer.Write(value, Tag(path));
      writer.Save(false);
    }
  }

  public static T Load<T>(string path)
  {
    using (ES2Reader reader = ES2Reader.Create(File(path))) return reader.Read<T>(Tag(path));
  }

  public static bool Exists(string path)
  {
    string tag = Tag(path);
    return System.IO.File.Exists(FullPath(File(path))) && (tag == null || Read(File(path)).ContainsKey(tag));
  }

  private static string File(string path) { return path.Split('?')[0]; }

  private static string Tag(string path)
  {
    int at = path.IndexOf("?tag=", StringComparison.Ordinal);
    return at < 0 ? null : path.Substring(at + 5);
  }

  internal static string FullPath(string file) { return Path.Combine(Application.persistentDataPath, file); }

  internal static Dictionary<string, string> Read(string file)
  {
    string path = FullPath(file);
    return System.IO.File.Exists(path)
      ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(path))
      : new Dictionary<string, string>();
  }
}

public class ES2Writer : IDisposable
{
  private readonly string file;
  private readonly Dictionary<string, string> values;

  private ES2Writer(string file)
  {
    this.file = file;
    values = ES2.Read(file);
  }

  public static ES2Writer Create(string file) { return new ES2Writer(file); }

  public void Write<T>(T value, string tag) { values[tag] = Convert.ToString(value, CultureInfo.InvariantCulture); }

  public void Save(bool checkForOtherSaves)
  {
    Directory.CreateDirectory(Application.persistentDataPath);
    File.WriteAllText(ES2.FullPath(file), JsonSerializer.Serialize(values));
  }

  public void Dispose() { }
}

public class ES2Reader : IDisposable
{
  private readonly Dictionary<string, string> values;

  private ES2Reader(string file) { values = ES2.Read(file); }

  public static ES2Reader Create(string file) { return new ES2Reader(file); }

  public T Read<T>(string tag) { return (T)Convert.ChangeType(values[tag], typeof(T), CultureInfo.InvariantCulture); }

  public void Dispose() { }
}
