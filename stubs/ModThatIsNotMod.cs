// Small working replacement for ModThatIsNotMod, the mod library of IndexFingersBW: the player's hands
// and a BoneMenu that keeps its categories and elements, so that they can be shown and used.
using StressLevelZero.Interaction;
using UnityEngine;

namespace ModThatIsNotMod
{
    public static class Player
    {
        public static Hand leftHand = new(), rightHand = new();

        public static GameObject GetObjectInHand(Hand hand) => hand.attachedObject;
    }
}

namespace ModThatIsNotMod.BoneMenu
{
    public static class MenuManager
    {
        public static readonly List<MenuCategory> categories = [];

        /// <summary>A category made again under the same name takes the place of the old one.</summary>
        public static MenuCategory CreateCategory(string name, Color color)
        {
            categories.RemoveAll(category => category.name == name);
            categories.Add(new MenuCategory(name));
            return categories[^1];
        }
    }

    public class MenuCategory(string name)
    {
        public readonly string name = name;
        public readonly List<MenuElement> elements = [];

        public void CreateBoolElement(string name, Color color, bool startValue, Action<bool> action)
            => elements.Add(new BoolElement(name, startValue, action));

        public void CreateFloatElement(string name, Color color, float startValue, Action<float> action, float increment, float min, float max)
            => elements.Add(new FloatElement(name, startValue, action, increment, min, max));
    }

    public abstract class MenuElement(string name)
    {
        public readonly string name = name;
    }

    public class BoolElement(string name, bool value, Action<bool> action) : MenuElement(name)
    {
        public bool value = value;

        public void Select() => action(value = !value);
    }

    public class FloatElement(string name, float value, Action<float> action, float increment, float min, float max) : MenuElement(name)
    {
        public float value = value;

        public void Step(int steps) => action(value = Mathf.Clamp(value + steps * increment, min, max));
    }
}
