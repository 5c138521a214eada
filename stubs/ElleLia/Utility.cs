// Stand-in for the maker's utility library: the scene path of an object, for log messages.
using UnityEngine;

namespace ElleLia.Utility
{
    /// <summary>
    /// Hierarchy helpers.
    /// </summary>
    public static class GameObjectExtensions
    {
        public static string GetPathOnScene(this GameObject p_object)
        {
            Transform parent = p_object.transform.parent;
            return parent is null ? p_object.name : $"{parent.gameObject.GetPathOnScene()}/{p_object.name}";
        }
    }
}
