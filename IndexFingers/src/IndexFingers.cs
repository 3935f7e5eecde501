/*
 * Reshapes each hand's finger curl values after every controller update, via a Harmony postfix on
 * OpenController.OnUpdate that clamps them between a shared floor and per-finger ceilings.
 * Pressing B with an empty hand toggles a middle-finger mode that pins the middle finger to the
 * floor. Closing the hand can lower the ring and pinky ceilings at random. Settings load from
 * MelonPreferences into static fields at init, are edited through BoneMenu, and are written back
 * on quit. Per-hand state is kept in Vector2 fields, with x for left and y for right.
 */
using MelonLoader;
using UnityEngine;
using HarmonyLib;
using SLZ;
using SLZ.Rig;
using SLZ.Marrow;
using BoneLib;
using BoneLib.BoneMenu;
using BoneLib.BoneMenu.Elements;
using Object = UnityEngine.Object;

[assembly: MelonInfo(typeof(IndexFingers.IndexFingers), IndexFingers.BuildInfo.Name, IndexFingers.BuildInfo.Version, IndexFingers.BuildInfo.Author, IndexFingers.BuildInfo.DownloadLink)]
namespace IndexFingers
{
    public class IndexFingers : MelonMod
    {
        /// <summary>
        /// These statics are shared by the menu callbacks and the patch. OnInitializeMelon
        /// overwrites these initial values from the saved preferences.
        /// </summary>
        public static bool middleEnabled = true;
        public static bool closedHandFingerEnabled = true;
        public static bool movingFingersEnabled = true;
        public static float defaultMinimum = 0.1f;
        public override void OnInitializeMelon()
        {
            // The entries must exist before GetEntryValue reads them below, and their defaults
            // match the field initializers.
            MelonPreferences.CreateCategory("IndexFingers");
            MelonPreferences.CreateEntry("IndexFingers", "MidToggle", true);
            MelonPreferences.CreateEntry("IndexFingers", "MovingOffset", true);
            MelonPreferences.CreateEntry("IndexFingers", "GrabbedOffset", true);
            MelonPreferences.CreateEntry("IndexFingers", "DefaultCurl", 0.1f);
            MenuCategory category = MenuManager.CreateCategory(nameof(IndexFingers), Color.white);
            // The assignment inside the argument both loads the saved value into the field and
            // gives the menu its starting state. The callback only changes the field.
            category.CreateBoolElement("Middle Finger Toggling", Color.white, middleEnabled = MelonPreferences.GetEntryValue<bool>("IndexFingers", "MidToggle"), (b) => middleEnabled = b);
            category.CreateBoolElement("Moving Finger Offset", Color.white, movingFingersEnabled = MelonPreferences.GetEntryValue<bool>("IndexFingers", "MovingOffset"), (b) => movingFingersEnabled = b);
            category.CreateBoolElement("Grabbed Finger Offset", Color.white, closedHandFingerEnabled = MelonPreferences.GetEntryValue<bool>("IndexFingers", "GrabbedOffset"), (b) => closedHandFingerEnabled = b);
            // The slider steps by 0.01 within 0 to 1, and the value serves as the lower clamp for
            // every finger.
            category.CreateFloatElement("Default Curl Amount", Color.white, defaultMinimum = MelonPreferences.GetEntryValue<float>("IndexFingers", "DefaultCurl"), 0.01f, 0f, 1f, (f) => defaultMinimum = f);
        }
        /// <summary>
        /// Menu changes reach the preferences only here.
        /// </summary>
        public override void OnApplicationQuit()
        {
            MelonPreferences.SetEntryValue<bool>("IndexFingers", "MidToggle", middleEnabled);
            MelonPreferences.SetEntryValue<bool>("IndexFingers", "MovingOffset", movingFingersEnabled);
            MelonPreferences.SetEntryValue<bool>("IndexFingers", "GrabbedOffset", closedHandFingerEnabled);
            MelonPreferences.SetEntryValue<float>("IndexFingers", "DefaultCurl", defaultMinimum);
        }
        #region Patch
        [HarmonyPatch(typeof(OpenController), nameof(OpenController.OnUpdate))]
        public static class ControllerPatch
        {
            /// <summary>
            /// ringsMax and pinkysMax start at 1, so there is no extra cap until the first hand
            /// closing.
            /// </summary>
            public static Vector2 ringsMax = Vector2.one;
            public static Vector2 pinkysMax = Vector2.one;
            public static Vector2 previousValues;
            public static Vector2 middleFingerUsage;
            public static Vector2 buttonPressLengths;
            public static void Postfix(OpenController __instance)
            {
                Handedness handedness = __instance.handedness;
                #region Middle Finger Control
                // B toggles the middle mode only while the hand is empty. Grabbing anything forces
                // an active toggle off.
                if (__instance._bButtonDown && !IsHoldingObject(handedness))
                    ToggleMiddle(handedness);
                else if (IsHoldingObject(handedness) && IsMiddleToggled(handedness))
                    DisableMiddle(handedness);
                if (__instance._bButton)
                {
                    // Hold time adds up each frame while B is held. After one second the mode is
                    // forced off, undoing the toggle made on press. Releasing B resets the time to
                    // 0.
                    buttonPressLengths.SetFromHandedness(handedness, buttonPressLengths.FromHandedness(handedness) + Time.deltaTime);
                    if (buttonPressLengths.FromHandedness(handedness) >= 1f)
                        DisableMiddle(handedness);
                }
                else if (buttonPressLengths.FromHandedness(handedness) != 0)
                    buttonPressLengths.SetFromHandedness(handedness, 0f);
                #endregion

                #region Ring and Pinky Control
                // HandsWereOpen reads the previous frame's middle value, so new limits are drawn
                // only on the first frame the middle reaches exactly 1.
                if (HandsWereOpen(handedness) && __instance._processedMiddle == 1) // hand is changed from open to closed
                    RandomizeFingerLimits(handedness);
                #endregion

                // This stores the unclamped value so the next frame's open check sees the raw
                // input.
                previousValues.SetFromHandedness(handedness, __instance._processedMiddle); // do before value assignment

                #region Value Assignment
                float ringMax = ringsMax.FromHandedness(handedness);
                float pinkyMax = pinkysMax.FromHandedness(handedness);
                // The ceiling is 1 unless the toggle is on and the menu option is enabled. With a
                // floor of 0.1, the middle then becomes Clamp(x, 0.1, 0.1) = 0.1.
                float middleMax = middleFingerUsage.FromHandedness(handedness) == 1 ? IndexFingers.middleEnabled ? IndexFingers.defaultMinimum : 1 : 1;
                // Square root raises partial curls, so 0.25 becomes 0.5, while 0 and 1 stay fixed.
                __instance._processedMiddle = IndexFingers.movingFingersEnabled ? Mathf.Clamp(Mathf.Sqrt(__instance._processedMiddle), IndexFingers.defaultMinimum, middleMax) : Mathf.Clamp(__instance._processedMiddle, IndexFingers.defaultMinimum, middleMax);
                // The index finger gets only the floor and never a lowered ceiling.
                __instance._processedIndex = Mathf.Clamp(__instance._processedIndex, IndexFingers.defaultMinimum, 1);
                __instance._processedRing = Mathf.Clamp(__instance._processedRing, IndexFingers.defaultMinimum, ringMax);
                // Squaring the pinky lowers partial curls, so 0.5 becomes 0.25. With the ceiling,
                // a full grip can stop anywhere from 0.8 to 1.
                __instance._processedPinky = IndexFingers.movingFingersEnabled ? Mathf.Clamp(Mathf.Pow(__instance._processedPinky, 2), IndexFingers.defaultMinimum, pinkyMax) : Mathf.Clamp(__instance._processedPinky, IndexFingers.defaultMinimum, pinkyMax);
                #endregion
            }

            public static void EnableMiddle(Handedness handedness) => middleFingerUsage.SetFromHandedness(handedness, 1);
            public static void DisableMiddle(Handedness handedness) => middleFingerUsage.SetFromHandedness(handedness, 0);
            public static void ToggleMiddle(Handedness handedness)
            {
                if (IsMiddleToggled(handedness))
                    DisableMiddle(handedness);
                else EnableMiddle(handedness);
            }
            /// <summary>
            /// Each closing draws a ring ceiling from 0.9 to 1 and a pinky ceiling from 0.8 to 1.
            /// With the option off, both are set back to 1 instead.
            /// </summary>
            public static void RandomizeFingerLimits(Handedness handedness)
            {
                if (!closedHandFingerEnabled)
                {
                    ResetFingerLimits(handedness);
                    return;
                }
                ringsMax.SetFromHandedness(handedness, UnityEngine.Random.Range(0.9f, 1f));
                pinkysMax.SetFromHandedness(handedness, UnityEngine.Random.Range(0.8f, 1f));
            }
            public static void ResetFingerLimits(Handedness handedness)
            {
                ringsMax.SetFromHandedness(handedness, 1);
                pinkysMax.SetFromHandedness(handedness, 1);
            }
            public static bool HandsWereOpen(Handedness handedness) => previousValues.FromHandedness(handedness) != 1f;
            public static bool IsMiddleToggled(Handedness handedness) => middleFingerUsage.FromHandedness(handedness) == 1f;

            /// <summary>
            /// Any handedness other than LEFT is checked against the right hand.
            /// </summary>
            public static bool IsHoldingObject(Handedness handedness) 
            {
                if (handedness == Handedness.LEFT)
                    return Player.GetObjectInHand(Player.leftHand) != null;

                return Player.GetObjectInHand(Player.rightHand) != null;
            }
        }
        #endregion
    }
    public static class HandednessExtensions
    {
        /// <summary>
        /// Any handedness other than LEFT reads y.
        /// </summary>
        public static float FromHandedness(this Vector2 vector, Handedness handedness)
        {
            if (handedness == Handedness.LEFT)
                return vector.x;
            return vector.y;
        }
        /// <summary>
        /// The ref receiver is needed because Vector2 is a struct, so writes land in the static
        /// field rather than in a copy.
        /// </summary>
        public static void SetFromHandedness(this ref Vector2 vector, Handedness handedness, float value)
        {
            if (handedness == Handedness.LEFT)
                vector.x = value;
            else vector.y = value;
        }
    }
    /// <summary>
    /// These constants feed the MelonInfo assembly attribute.
    /// </summary>
    public static class BuildInfo
    {
        public const string Name = "IndexFingers";
        public const string Author = "NorlaTra";
        public const string Company = null;
        public const string Version = "2.2.0";
        public const string DownloadLink = null;
    }
}
