/*
 * Swaps two sibling transforms in their parent's child order. The transform overload finds their
 * indices and hands the work to the index overload.
 */
using UnityEngine;

namespace CardCreator.Utils
{
    public static class TransformUtils
    {
        public static void SwitchChildrens(Transform childA, Transform childB)
        {
            // Children of different parents are left untouched.
            if (childA.parent == childB.parent)
            {
                SwitchChildrens(childA.parent, childA.GetSiblingIndex(), childB.GetSiblingIndex());
            }
        }

        public static void SwitchChildrens(Transform root, int childAIndex, int childBIndex)
        {
            if (childBIndex < childAIndex)
            {
                int origChildAIndex = childAIndex;
                childAIndex = childBIndex;
                childBIndex = origChildAIndex;
            }

            Transform childA = root.GetChild(childAIndex);
            Transform childB = root.GetChild(childBIndex);

            // For children [P,Q,R,S] and indices 0 and 2, P moves to index 2, giving [Q,R,P,S],
            // then R moves to index 0, giving [R,Q,P,S].
            childA.SetSiblingIndex(childBIndex);
            childB.SetSiblingIndex(childAIndex);
        }
    }
}
