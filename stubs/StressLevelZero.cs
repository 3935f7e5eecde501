// Stand-in for the game of IndexFingersBW (its assemblies StressLevelZero.*): the fields and the frame
// method that the part's patch reads and hooks. Whoever runs the frames fills the fields and calls OnUpdate.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StressLevelZero
{
    public enum Handedness { LEFT, RIGHT }
}

namespace StressLevelZero.Rig
{
    public class Controller
    {
        public Handedness handedness;
        public bool _bButtonDown, _bButton;
        public float _processedMiddle, _processedIndex, _processedRing, _processedPinky;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUpdate() { }
    }
}

namespace StressLevelZero.Interaction
{
    public class Hand
    {
        public GameObject attachedObject;
    }
}

namespace StressLevelZero.Props.Weapons
{
    /// <summary>Only here so that the part's import of this namespace resolves.</summary>
    public class Gun : GameObject { }
}
