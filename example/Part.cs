using System.Collections;
using System.Reflection;
using MelonLoader;

/// <summary>
/// Plays MelonLoader's and the game's part for one of the two mods: loads it, runs its hands' controllers a
/// frame at a time, puts objects into the hands, and uses its BoneMenu. The two sets of stand-ins have the
/// same shape, so one piece of code serves both parts.
/// </summary>
public sealed class Part
{
    readonly Loader loader = new();
    readonly Type player, menuManager;
    readonly Dictionary<char, dynamic> controllers = [];

    Part(Assembly mod, Type controller, Type player, Type menuManager)
    {
        (this.player, this.menuManager) = (player, menuManager);
        loader.Load(mod);
        foreach (var hand in "LR")
        {
            controllers[hand] = Activator.CreateInstance(controller);
            controllers[hand].handedness = (dynamic)Enum.Parse(controllers[hand].handedness.GetType(), hand == 'L' ? "LEFT" : "RIGHT");
        }
    }

    public static Part Load(string name) => name switch
    {
        "IndexFingersBW" => new(typeof(IndexFingersBW.IndexFingersBW).Assembly, typeof(StressLevelZero.Rig.Controller),
            typeof(ModThatIsNotMod.Player), typeof(ModThatIsNotMod.BoneMenu.MenuManager)),
        "IndexFingers" => new(typeof(IndexFingers.IndexFingers).Assembly, typeof(SLZ.Rig.OpenController),
            typeof(BoneLib.Player), typeof(BoneLib.BoneMenu.MenuManager)),
        _ => throw new ArgumentException($"no part '{name}': IndexFingersBW or IndexFingers")
    };

    /// <summary>One frame of a hand's controller: raw curls in, the curls after the mod's patch out.</summary>
    public float[] Frame(char hand, float middle, float index, float ring, float pinky, bool b, float seconds)
    {
        var controller = controllers[hand];
        (controller._processedMiddle, controller._processedIndex, controller._processedRing, controller._processedPinky) = (middle, index, ring, pinky);
        // As the game sets it: down only on the frame B goes from not held to held.
        controller._bButtonDown = b && !controller._bButton;
        controller._bButton = b;
        UnityEngine.Time.deltaTime = seconds;
        controller.OnUpdate();
        return [controller._processedMiddle, controller._processedIndex, controller._processedRing, controller._processedPinky];
    }

    public void Hold(char hand, bool holds)
    {
        dynamic playerHand = player.GetField(hand switch { 'L' => "leftHand", 'R' => "rightHand", _ => throw new ArgumentException($"no hand '{hand}': L or R") }).GetValue(null);
        playerHand.attachedObject = holds ? new UnityEngine.GameObject() : null;
    }

    /// <summary>The BoneMenu's categories, each with its name and elements.</summary>
    public IEnumerable Menu => (IEnumerable)menuManager.GetField("categories").GetValue(null);

    /// <summary>The menu element of that name, or null.</summary>
    public dynamic Element(string name)
    {
        foreach (dynamic category in Menu)
            foreach (dynamic element in category.elements)
                if (element.name == name)
                    return element;
        return null;
    }

    public void Quit() => loader.Quit();
}
