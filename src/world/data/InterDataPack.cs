/*
 * Bundles an interaction object with a virtual backpack and an animator so the three travel
 * together as one value.
 */
using logic;
using UnityEngine;
using world.land.environment;

namespace world.data
{
    public struct InterDataPack
    {
        public InterObject interObj;
        public VirtualBackpackBase vBackPack;
        public Animator figAni;

        public InterDataPack(InterObject interObj, VirtualBackpackBase vBackPack, Animator figAni)
        {
            this.interObj = interObj;
            this.vBackPack = vBackPack;
            this.figAni = figAni;
        }

        /// <summary>
        /// Reuses the backpack and animator of an existing pack and swaps only the interaction
        /// object.
        /// </summary>
        public InterDataPack(InterDataPack dataPack, InterObject interObj)
        {
            vBackPack = dataPack.vBackPack;
            figAni = dataPack.figAni;

            this.interObj = interObj;
        }
    }
}
