/*
 * Adds a by-name search over a GameObject's whole subtree, not just its direct children.
 */
using UnityEngine;

namespace Core
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// First descendant with that name, children before grandchildren; null when none.
        /// </summary>
        public static GameObject Search(this GameObject go, string name)
        {
            foreach (Transform child in go.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }

            // The recursion goes deep before wide, so a match deep under an earlier child wins
            // over a grandchild under a later child.
            foreach (Transform child in go.transform)
            {
                GameObject found = child.gameObject.Search(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
