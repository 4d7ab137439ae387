/*
 * Pops up a tracker, then arranges one button per config around it. A single config goes straight
 * onto the inner pivot. With more, up to five go on a circle of radius 75 around "Pivot Point",
 * and the rest go on a circle of radius 200 around "Pivot Point 2". The buttons are created only
 * after the show animation has finished, through Show's callback.
 */
using System.Linq;
using core.ui;
using UnityEngine;
using Utilities;
using world.building.scene;
using world.data;
using world.land.environment;

namespace ui.trackers {
    public class ConfigurableTracker : UiTransformTracker {
        Transform _nodesPivot;
        Transform _nodesPivot2;

        /// <summary>
        /// Both pivots are found by name on first use and then cached.
        /// </summary>
        Transform nodesPivot => _nodesPivot ?? (_nodesPivot = transform.FindTransform("Pivot Point"));
        Transform nodesPivot2 => _nodesPivot2 ??  (_nodesPivot2 = transform.FindTransform("Pivot Point 2"));

        protected override void ClassInit() {
            // With no delay, the hide animation starts at once.
            DelayBeforeHide = 0;
            // This fills the field directly, and the single-config path in MakeBranches relies on
            // it.
            _nodesPivot = rtf.FindTransform("Pivot Point");
        }

        protected override void PostAddChildRoutine() {
        }

        public void HideTracker() {
            // While an animation runs, the object is destroyed straight away rather than after
            // it.
            if (!inProgress) {
                Hide(() => { Destroy(this.gameObject); });
            }
            else {
                Destroy(this.gameObject);
            }
        }

        public void SetupTracker(InterDataPack dataPack, params InterObject[] configs) {
            Debug.Log($"[BRANCH] Nodes Pivot: {nodesPivot.IsNull()}, configs: {configs.Length}");
            Show(() => {
                MakeBranches(dataPack, configs);
            });   
        }

        void MakeBranches(InterDataPack dataPack, InterObject[] configs) {
            if (configs.Length == 1) {
                configs[0].AddButtonToPivot(_nodesPivot, dataPack);
            }
            else {
                // These are the first five configs, or all of them if there are fewer.
                var innerConfigs = configs.Take(Mathf.Min(5, configs.Length)).ToArray();
                var firstGridLength = innerConfigs.Length;
                
                InstBranchCircle(innerConfigs, firstGridLength, 75, nodesPivot, dataPack);

                if (configs.Length <= 5)
                    return;
                
                //Second, if more then 5 configs
                var outerConfigs = configs.Skip(5).Take(configs.Length - 5).ToArray();
                InstBranchCircle(outerConfigs, outerConfigs.Length, 200, nodesPivot2, dataPack);
            }
        }

        private void InstBranchCircle(InterObject[] configs, int count, int radius, Transform pivot, InterDataPack dataPack) {
            
            for (var i = 0; i < count; i++) {
                // Each node is spawned as a child of the pivot, at the pivot's position and
                // rotation.
                var node = Instantiate(general.managers.prefabs.PrefabManager.I.confNodeBranch, pivot.position, pivot.rotation, pivot);
                var angleOffset = 360f / count;
                // With an even count, the ring is rotated back by half a step. With 4 nodes the
                // step is 90, giving -45, 45, 135 and 225. With 3 nodes the angles are 0, 120 and
                // 240.
                var targetAngle = (i * 360f / count) - ((count % 2 == 0)? angleOffset / 2 : 0);
                Debug.Log($"[BRANCH] Target Angle: {targetAngle}, configs: {configs.Length}");
                
                node.SetUpBranch(targetAngle, radius);
                node.AddButton(configs[i], dataPack);
            }
        }
    }
}
