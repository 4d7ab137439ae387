/*
 * Holds a set of random branches and chooses one. RandomizeSelect selects a random branch
 * recursively and destroys the rest, and NonRandEnable then applies the stored flags to the scene.
 * TreeEnable and TreeDestroy chain these steps. RandomizeEnable instead picks by index and toggles
 * the branches directly.
 */
using System.Linq;
using UnityEngine;

namespace Utilities.random.tree {
    public class RandomBranchItem : MonoBehaviour {
        public bool selected;
        public RandBranch[] branches;
        //RUNTIME
        private int _bCount;
        
        /*
         * Runs once at initialization
         */
        void Awake() {
            // Until Awake runs, the count stays 0, so RandomizeEnable and NonRandEnable loop over
            // nothing.
            _bCount = branches.Length;
        }

        void Update() {
        }

        public void RandomizeEnable() {
            // The integer Range excludes the upper bound, so v is a valid index. With two
            // branches, it is 0 or 1.
            var v = Random.Range(0, _bCount);
            
            //Disable other branches
            for (var i = 0; i < _bCount; i++) {
                branches[i].selected = i == v;
                branches[i].enable(i == v);
            }
        }

        [ContextMenu("Non-random Enable")]
        public void NonRandEnable() {            
            // The item's own flag decides its visibility. Each branch then applies its own flag.
            gameObject.SetActive(selected);
            for (var i = 0; i < _bCount; i++) {
                branches[i].Enable();
            }
        }

        public void Destroy() {
            branches.ToList().ForEach(b => b.Destroy());
        }

        public void RandomizeSelect() {
            var branch = RandomUtilities.GetRandomElement(branches);
            branch.SelectBranch(true);
            // The unchosen branches lose their unselected main objects. The chosen branch is now
            // marked selected, so its main object is kept.
            branches.Where(v => v != branch).ToList().ForEach(b => b.Destroy());
        }

        public void TreeEnable() {
            RandomizeSelect();
            NonRandEnable();
        }

        public void TreeDestroy() {
            RandomizeSelect();
            // Destroy visits every branch, but only unselected main objects are removed, so the
            // random pick survives.
            Destroy();
        }

        public void disableAll() {
            gameObject.SetActive(false);
        }
    }
}
