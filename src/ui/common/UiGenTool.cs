/*
 * Builds layout containers in code. AdjustHdiv and AdjustVdiv each create a new RectTransform
 * child of parent with a horizontal or vertical layout group, optional padding and spacing. A
 * ContentSizeFitter sizes its width to the preferred size, and the layout is marked for a rebuild.
 * Offset holds four integer margins.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ui.common
{
    public static class UiGenTool
    {
        public static RectTransform AdjustHdiv(RectTransform parent, string name = "HDiv"
            , int spacing = 0, RectOffset offsets = null, bool controlChildW = false)
        {
            var go = new GameObject(name);
            var tf = go.AddComponent<RectTransform>();
            // Setting parent this way keeps the world position, so the scale is reset to one on
            // the next line.
            tf.parent = parent;
            tf.localScale = Vector3.one;
            // Starts the box at 100 by 100; the width then follows the content through the fitter.
            tf.sizeDelta = new Vector2(100, 100);

            var layout = tf.gameObject.AddComponent<HorizontalLayoutGroup>();
            // Children spread across the width, but height is left to each child because the
            // layout controls neither height option.
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;
            // Only with controlChildW set does the group resize child widths; otherwise children
            // keep their own.
            layout.childControlWidth = controlChildW;
            layout.childControlHeight = false;

            // With null offsets the layout group's default padding remains.
            if (offsets != null)
            {
                layout.padding = offsets;
            }

            layout.spacing = spacing;

            // Only the width follows the content; the height keeps whatever the RectTransform has.
            tf.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            LayoutRebuilder.MarkLayoutForRebuild(tf);
            
            return tf;
        }

        public static RectTransform AdjustVdiv(RectTransform parent, string name = "VDiv",
            int spacing = 0, RectOffset offsets = null)
        {
            var go = new GameObject(name);
            var tf = go.AddComponent<RectTransform>();
            tf.parent = parent;
            tf.localScale = Vector3.one;
            tf.sizeDelta = new Vector2(100, 100);

            var layout = tf.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.childForceExpandWidth = true;
            // Unlike AdjustHdiv, the vertical group controls and expands both axes and centers its
            // children.
            layout.childForceExpandHeight = true;
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childAlignment = TextAnchor.MiddleCenter;

            if (offsets != null)
            {
                layout.padding = offsets;
            }

            layout.spacing = spacing;

            tf.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            LayoutRebuilder.MarkLayoutForRebuild(tf);
            
            return tf;
        }

        

        public struct Offset
        {
            public int top, bottom, left, right;

            /// <summary>
            /// A new Offset with all four margins zero on each access.
            /// </summary>
            public static Offset zero => new Offset(0, 0, 0, 0);

            public Offset(int top, int bottom, int left, int right)
            {
                this.top = top;
                this.bottom = bottom;
                this.left = left;
                this.right = right;
            }
        }
    }
}
