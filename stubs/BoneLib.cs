// Small working replacement for BoneLib, the mod library of IndexFingers: the player's hands and a
// BoneMenu that keeps its categories and elements. Its menu works as the ModThatIsNotMod replacement's does,
// so its category builds on that one and only takes the float element's arguments in BoneLib's order.
using SLZ.Interaction;
using UnityEngine;

namespace BoneLib
{
    public static class Player
    {
        public static Hand leftHand = new(), rightHand = new();

        public static GameObject GetObjectInHand(Hand hand) => hand.attachedObject;
    }
}

namespace BoneLib.BoneMenu
{
    public static class MenuManager
    {
        public static readonly List<Elements.MenuCategory> categories = [];

        /// <summary>A category made again under the same name takes the place of the old one.</summary>
        public static Elements.MenuCategory CreateCategory(string name, Color color)
        {
            categories.RemoveAll(category => category.name == name);
            categories.Add(new Elements.MenuCategory(name));
            return categories[^1];
        }
    }
}

namespace BoneLib.BoneMenu.Elements
{
    public class MenuCategory(string name) : ModThatIsNotMod.BoneMenu.MenuCategory(name)
    {
        public void CreateFloatElement(string name, Color color, float startValue, float increment, float min, float max, Action<float> action)
            => CreateFloatElement(name, color, startValue, action, increment, min, max);
    }
}
