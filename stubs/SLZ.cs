// Stand-in for the game of IndexFingers (its assemblies SLZ.*): the fields and the frame method that the
// part's patch reads and hooks. Whoever runs the frames fills the fields and calls OnUpdate.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SLZ
{
    public enum Handedness { LEFT, RIGHT }
}

namespace SLZ.Rig
{
    public class OpenController
    {
        public Handedness handedness;
        public bool _bButtonDown, _bButton;
        public float _processedMiddle, _processedIndex, _processedRing, _processedPinky;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUpdate() { }
    }
}

namespace SLZ.Interaction
{
    public class Hand
    {
        public GameObject attachedObject;
    }
}

namespace SLZ.Marrow
{
    /// <summary>Only here so that the part's import of this namespace resolves.</summary>
    public class Gun : GameObject { }
}
