// Stand-in for the maker's detection framework (ElleLia.Core.Detection): something the player's raycast can find.
using UnityEngine;

namespace ElleLia.Core.Detection.Data
{
    /// <summary>
    /// An object the player can detect, at its transform.
    /// </summary>
    public interface IDetectable
    {
        Transform DetectableTransform { get; }
    }
}
