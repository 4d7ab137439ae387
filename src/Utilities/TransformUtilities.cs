namespace Utilities
{
    // ignore naming convention pls

    using UnityEngine;

    public static class TransformUtilities
    {
        // Let’s say you’re looking for a component on a child GameObject in another object’s Prefab.
        // Transform found = FindTransform(“ShoulderBone”, soldierTransform);
        public static Transform FindTransform(string name, Transform parent)
        {
            // Depth-first, checking the parent before its children. Returns the first exact,
            // case-sensitive match in child order, or null.
            if (parent.name.Equals(name))
            {
                return parent;
            }

            foreach (Transform child in parent)
            {
                Transform foundChild = FindTransform(name, child);

                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
    }
}
