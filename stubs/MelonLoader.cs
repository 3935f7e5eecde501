// Stand-in for MelonLoader, the host that loads both parts into the game: the mod base class, its info
// attribute, preferences, and the loader's own part (load a part's assembly, quit).
using System.Globalization;
using System.Reflection;
using HarmonyLib;

namespace MelonLoader;

public abstract class MelonMod
{
    public virtual void OnInitializeMelon() { }
    public virtual void OnApplicationQuit() { }
}

[AttributeUsage(AttributeTargets.Assembly)]
public class MelonInfoAttribute : Attribute
{
    public readonly Type SystemType;

    public MelonInfoAttribute(Type type, string name, string version, string author, string downloadLink = null) => SystemType = type;
}

public static class MelonPreferences
{
    const string File = "UserData/MelonPreferences.cfg";
    static readonly Dictionary<string, Dictionary<string, object>> categories = [];

    public static void CreateCategory(string identifier) => categories.TryAdd(identifier, []);

    /// <summary>Keeps a saved value, else takes the default.</summary>
    public static void CreateEntry<T>(string category, string identifier, T default_value)
    {
        var entries = categories[category];
        entries[identifier] = entries.TryGetValue(identifier, out var saved)
            ? (T)Convert.ChangeType(saved, typeof(T), CultureInfo.InvariantCulture)
            : default_value;
    }

    public static T GetEntryValue<T>(string category, string identifier) => (T)categories[category][identifier];

    public static void SetEntryValue<T>(string category, string identifier, T value) => categories[category][identifier] = value;

    /// <summary>Reads the saved preferences, in place of all that is in memory.</summary>
    internal static void Load()
    {
        categories.Clear();
        Dictionary<string, object> entries = null;
        foreach (var line in System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : [])
        {
            if (line.StartsWith('['))
                categories[line.Trim('[', ']')] = entries = [];
            else if (line.Split(" = ") is [var identifier, var value])
                entries[identifier] = value;
        }
    }

    internal static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(File));
        System.IO.File.WriteAllLines(File, categories.SelectMany(category =>
            category.Value.Select(entry => $"{entry.Key} = {Convert.ToString(entry.Value, CultureInfo.InvariantCulture)}")
                .Prepend($"[{category.Key}]")));
    }
}

/// <summary>The loader's part: reads the preferences when it starts, loads parts, and quits.</summary>
public class Loader
{
    readonly List<(MelonMod mod, Harmony harmony)> loaded = [];

    public Loader() => MelonPreferences.Load();

    public MelonMod Load(Assembly assembly)
    {
        var mod = (MelonMod)Activator.CreateInstance(assembly.GetCustomAttribute<MelonInfoAttribute>().SystemType);
        var harmony = new Harmony(assembly.FullName);
        harmony.PatchAll(assembly);
        mod.OnInitializeMelon();
        loaded.Add((mod, harmony));
        return mod;
    }

    /// <summary>Quits as the game closes: each part's OnApplicationQuit, then the preferences are written.
    /// The patches come off too, so that a part loaded again in the same process is patched once.</summary>
    public void Quit()
    {
        foreach (var (mod, harmony) in loaded)
        {
            mod.OnApplicationQuit();
            harmony.UnpatchAll(harmony.Id);
        }
        loaded.Clear();
        MelonPreferences.Save();
    }
}
