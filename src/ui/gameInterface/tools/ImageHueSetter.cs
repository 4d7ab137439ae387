/*
 * Recolors a set of images to a shared hue while keeping each one's own saturation, value and
 * alpha.
 */
using System.Collections.Generic;
using Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace ui.gameInterface.tools
{
    public class ImageHueSetter
    {
        private Image[] _images;

        private readonly Dictionary<Image,(float,float,float)> _svaDict = 
            new Dictionary<Image, (float, float, float)>();
        
        public ImageHueSetter(params Image[] images)
        {
            _images = images;

            SetDictionary();
        }

        public ImageHueSetter(Transform tf, params string[] imageNames)
        {
            _images = Ext.FindComponents<Image>(tf, imageNames);
            SetDictionary();
        }

        /// <summary>
        /// Captures saturation, value and alpha at construction; SetImageHue always reuses these,
        /// so color changes made later by other code are replaced on the next call.
        /// </summary>
        private void SetDictionary()
        {
            foreach (var i in _images)
            {
                var c = i.color;
                Color.RGBToHSV(c, out _, out var s, out var v);
                var a = c.a;

                _svaDict[i] = (s, v, a);
            }
        }
        
        public void SetImageHue(float hue)
        {
            foreach (var i in _images)
            {
                var c = Color.HSVToRGB(hue, _svaDict[i].Item1, _svaDict[i].Item2);

                // Alpha is restored separately because HSVToRGB returns an opaque color.
                i.color = new Color(c.r, c.g, c.b, _svaDict[i].Item3);
            }
        }
    }
}
