using UnityEngine;

namespace Core.Render
{
    public static class RenderHelper
    {
        /// <summary>
        /// Null does nothing, as callers pass FindChild results unchecked. Objects without a
        /// renderer are passed over, but their children are still reached.
        /// </summary>
        public static void EnableRenderer(Transform tr, bool enable, bool children)
        {
            if (tr == null)
            {
                return;
            }

            if (tr.renderer != null)
            {
                tr.renderer.enabled = enable;
            }

            if (children)
            {
                foreach (Transform child in tr)
                {
                    EnableRenderer(child, enable, true);
                }
            }
        }
    }
}
