/*
 * Reshapes per-hand finger curl values after the game's controller update, as a MelonLoader mod. A
 * Harmony postfix runs for one hand at a time. It reads that hand's B button and whether the hand
 * holds an object to toggle a middle-finger lock. When the middle curl reaches 1 it picks new ring
 * and pinky caps. It then clamps all four processed curls between a shared minimum and per-hand
 * maxima. Per-hand state is kept in Vector2 fields through HandednessExtensions, with x for the
 * left hand and y for the right. Settings are loaded from preferences into BoneMenu at startup and
 * saved on quit.
 */
using System;
using MelonLoader;
using StressLevelZero.Rig;
using HarmonyLib;
using UnityEngine;
using ModThatIsNotMod;
using ModThatIsNotMod.BoneMenu;
using StressLevelZero;
using StressLevelZero.Props.Weapons;
using StressLevelZero.Interaction;

[assembly: MelonInfo(typeof(IndexFingersBW.IndexFingersBW), IndexFingersBW.BuildInfo.Name, IndexFingersBW.BuildInfo.Version, IndexFingersBW.BuildInfo.Author, IndexFingersBW.BuildInfo.DownloadLink)]
namespace IndexFingersBW;

public class IndexFingersBW : MelonMod 
{
    /// <summary>
    /// These settings are bound to BoneMenu elements and read by the patch on every update.
    /// </summary>
    public static bool middleEnabled = true;
    public static bool closedHandFingerEnabled = true;
    public static bool movingFingersEnabled = true;
    /// <summary>
    /// This is the floor for every processed curl, and also the middle cap while the lock is on.
    /// </summary>
    public static float defaultMinimum = 0.1f;

	[HarmonyPatch(typeof(StressLevelZero.Rig.Controller), "OnUpdate")]
	public static class ControllerPatch
	{
		/// <summary>
		/// These are the per-hand caps for ring and pinky. They start at 1, so there is no cap
		/// until the first grip.
		/// </summary>
		public static Vector2 ringsMax = Vector2.one;
		public static Vector2 pinkysMax = Vector2.one;
		/// <summary>
		/// Holds last update's middle value from before clamping, used to see when it first reaches
		/// 1.
		/// </summary>
		public static Vector2 previousValues;
		/// <summary>
		/// A value of 1 means the middle lock is on for that hand, and 0 means it is off.
		/// </summary>
		public static Vector2 middleFingerUsage;
		/// <summary>
		/// Counts the seconds B has been held without a break for each hand.
		/// </summary>
		public static Vector2 buttonPressLengths;

		public static void Postfix(Controller __instance)
		{
			Handedness handedness = __instance.handedness;

			// A B press toggles the lock only with an empty hand, and grabbing anything while the
			// lock is on clears it.
			if (__instance._bButtonDown && !IsHoldingObject(handedness))
			{
				ToggleMiddle(handedness);
			}
			else if(IsHoldingObject(handedness) && IsMiddleToggled(handedness))
			{
				DisableMiddle(handedness);
			}

			if (__instance._bButton)
			{
				// After B is held for one second, the lock is cleared, so a long press always ends
				// with the lock off. The timer resets on release.
				buttonPressLengths.SetFromHandedness(handedness, buttonPressLengths.FromHandedness(handedness) + Time.deltaTime);

				if(buttonPressLengths.FromHandedness(handedness) >= 1)
				{
					DisableMiddle(handedness);
				}
			}
			else if (buttonPressLengths.FromHandedness(handedness) != 0)
			{
				buttonPressLengths.SetFromHandedness(handedness, 0);
			}

			// Fires only on an update where the raw middle equals exactly 1 and the stored value
			// did not.
			if (HandsWereOpen(handedness) && __instance._processedMiddle == 1)
			{
				RandomizeFingerLimits(handedness);
			}

			previousValues.SetFromHandedness(handedness, __instance._processedMiddle);
				
			var ringMax = ringsMax.FromHandedness(handedness);
			var pinkyMax = pinkysMax.FromHandedness(handedness);
			// With the lock on and toggling enabled, the cap equals defaultMinimum, so the middle
			// is pinned there, for example 0.1. Otherwise the cap is 1.
			var middleMax = middleFingerUsage.FromHandedness(handedness) == 1 
				? middleEnabled 
					? defaultMinimum 
					: 1 
				: 1;

			// The moving offset raises partial middle curls with a square root, so 0.25 becomes
			// 0.5, and lowers pinky curls by squaring, so 0.5 becomes 0.25. Index is only floored.
			__instance._processedMiddle = movingFingersEnabled 
				? Mathf.Clamp(Mathf.Sqrt(__instance._processedMiddle), defaultMinimum, middleMax)
				: Mathf.Clamp(__instance._processedMiddle, defaultMinimum, middleMax);
            __instance._processedIndex = Mathf.Clamp(__instance._processedIndex, defaultMinimum, 1f);
            __instance._processedRing = Mathf.Clamp(__instance._processedRing, defaultMinimum, ringMax);
            __instance._processedPinky = movingFingersEnabled
				? Mathf.Clamp(Mathf.Pow(__instance._processedPinky, 2), defaultMinimum, pinkyMax)
				: Mathf.Clamp(__instance._processedPinky, defaultMinimum, pinkyMax);
		}

		public static void EnableMiddle(Handedness handedness)
		{
			middleFingerUsage.SetFromHandedness(handedness, 1f);
		}

		public static void DisableMiddle(Handedness handedness)
		{
			middleFingerUsage.SetFromHandedness(handedness, 0f);
		}

		public static void ToggleMiddle(Handedness handedness)
		{
			if (IsMiddleToggled(handedness))
			{
				DisableMiddle(handedness);
			}
			else
			{
				EnableMiddle(handedness);
			}
		}

		/// <summary>
		/// With the grabbed offset off, both caps go back to 1. Otherwise the ring cap is drawn
		/// from 0.9 to 1 and the pinky cap from 0.8 to 1.
		/// </summary>
		public static void RandomizeFingerLimits(Handedness handedness)
		{
			if (!closedHandFingerEnabled)
			{
				ResetFingerLimits(handedness);
			}
			else
			{
				ringsMax.SetFromHandedness(handedness, UnityEngine.Random.Range(0.9f, 1f));
				pinkysMax.SetFromHandedness(handedness, UnityEngine.Random.Range(0.8f, 1f));
			}
		}

		public static void ResetFingerLimits(Handedness handedness)
		{
			ringsMax.SetFromHandedness(handedness, 1f);
			pinkysMax.SetFromHandedness(handedness, 1f);
		}
		
		/// <summary>
		/// Compares the float for exact equality with 1.
		/// </summary>
		public static bool HandsWereOpen(Handedness handedness) 
			=> previousValues.FromHandedness(handedness) != 1;

		public static bool IsMiddleToggled(Handedness handedness) 
			=> middleFingerUsage.FromHandedness(handedness) == 1;

		/// <summary>
		/// Any handedness other than LEFT is checked against the right hand.
		/// </summary>
		public static bool IsHoldingObject(Handedness handedness)
		{
			if (handedness == Handedness.LEFT)
				return Player.GetObjectInHand(Player.leftHand) != null;
            else
				return Player.GetObjectInHand(Player.rightHand) != null;
		}
	}

	public override void OnInitializeMelon()
	{
		MelonPreferences.CreateCategory(BuildInfo.Name);
		MelonPreferences.CreateEntry(BuildInfo.Name, "MidToggle", true);
        MelonPreferences.CreateEntry(BuildInfo.Name, "MovingOffset", true);
        MelonPreferences.CreateEntry(BuildInfo.Name, "GrabbedOffset", true);
        MelonPreferences.CreateEntry(BuildInfo.Name, "DefaultCurl", 0.1f);

        // Each element's starting value is loaded from preferences into its static field in the
        // same expression. The callback then keeps that field current.
        MenuCategory category = MenuManager.CreateCategory("IndexFingers", UnityEngine.Color.white);
        category.CreateBoolElement("Middle Finger Toggling", UnityEngine.Color.white, middleEnabled = MelonPreferences.GetEntryValue<bool>(BuildInfo.Name, "MidToggle"), b => middleEnabled = b);
        category.CreateBoolElement("Moving Finger Offset", UnityEngine.Color.white, movingFingersEnabled = MelonPreferences.GetEntryValue<bool>(BuildInfo.Name, "MovingOffset"), b => movingFingersEnabled = b);
        category.CreateBoolElement("Grabbed Finger Offset", UnityEngine.Color.white, closedHandFingerEnabled = MelonPreferences.GetEntryValue<bool>(BuildInfo.Name, "GrabbedOffset"), b => closedHandFingerEnabled = b);
        category.CreateFloatElement("Default Curl Amount", UnityEngine.Color.white, defaultMinimum = MelonPreferences.GetEntryValue<float>(BuildInfo.Name, "DefaultCurl"), f => defaultMinimum = f, 0.01f, 0f, 1f);
    }

    /// <summary>
    /// Writes the current fields back so that menu changes are kept for the next run.
    /// </summary>
    public override void OnApplicationQuit()
	{
		MelonPreferences.SetEntryValue(BuildInfo.Name, "MidToggle", middleEnabled);
        MelonPreferences.SetEntryValue(BuildInfo.Name, "MovingOffset", movingFingersEnabled);
        MelonPreferences.SetEntryValue(BuildInfo.Name, "GrabbedOffset", closedHandFingerEnabled);
        MelonPreferences.SetEntryValue(BuildInfo.Name, "DefaultCurl", defaultMinimum);
    }
}

public static class HandednessExtensions
{
	/// <summary>
	/// LEFT reads x, and any other handedness reads y.
	/// </summary>
	public static float FromHandedness(this Vector2 vector, Handedness handedness)
	{
		if (handedness == Handedness.LEFT)
			return vector.x;
		return vector.y;
	}

	/// <summary>
	/// The vector is passed by ref, so the static field itself changes rather than a copy of it.
	/// </summary>
	public static void SetFromHandedness(this ref Vector2 vector, Handedness handedness, float value)
	{
		if (handedness == Handedness.LEFT)
		{
			vector.x = value;
		}
		else
		{
			vector.y = value;
		}
	}
}

/// <summary>
/// These constants feed the MelonInfo attribute and name the preferences category.
/// </summary>
public static class BuildInfo
{
    public const string Name = "IndexFingersBW"; // Name of the Mod.  (MUST BE SET)
    public const string Author = null; // Author of the Mod.  (Set as null if none)
    public const string Company = null; // Company that made the Mod.  (Set as null if none)
    public const string Version = "1.0.0"; // Version of the Mod.  (MUST BE SET)
    public const string DownloadLink = null; // Download Link for the Mod.  (Set as null if none)
}
