/*
 * Forms one level of a random tree. A branch owns an optional main object and child items, each of
 * which holds further branches. SelectBranch pushes selection down the tree, enable and Enable
 * apply the selected flags to the scene objects, and Destroy walks down the tree, removing the
 * main objects of branches that were not selected.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Utilities.random.tree {
    [Serializable]
    public class RandBranch {

        public GameObject mainObject;
        public RandomBranchItem[] branchedObjects;

        //RUNTIME
        public bool selected;

        /// <summary>
        /// Enabling runs NonRandEnable on each item, which applies that item's own selected flag;
        /// disabling hides each item through disableAll.
        /// </summary>
        public void enable(bool value) {

            //Enabling/Disabling main object
            if (mainObject != null) {
                mainObject.SetActive(value);
                Debug.Log((value ? "Enabling " : "Disabling ") + mainObject.name);
            }

            //Enabling/Disabling branches
            foreach (var branchedObject in branchedObjects) {
                // Enabling does not force the items on. Each item shows or hides itself from its
                // own selected flag.
                if (value) 
                    branchedObject.NonRandEnable();
                else
                    branchedObject.disableAll();
            }
            
        }

        public void Enable() {
            // This applies the stored selection, so it should run after SelectBranch.
            enable(selected);
        }

        public void SelectBranch(bool value) {
            selected = value;
            foreach (var branchedObject in branchedObjects) {
                if (selected) {
                    branchedObject.selected = true;
                    // Each child item picks one of its own branches at random and selects it,
                    // which recurses down the tree.
                    branchedObject.RandomizeSelect();
                }
                else {
                    // Deselecting only clears the item flags. It does not descend any further.
                    branchedObject.selected = false;
                }
            }
        }

        internal void Destroy() {
            // Items are processed before this branch's own main object.
            foreach (var branchedObject in this.branchedObjects) {
                branchedObject.Destroy();
            }

            if (mainObject != null && !selected) {
                // The main object of a selected branch survives. Others are destroyed after 0.1
                // seconds.
                UnityEngine.Object.Destroy(mainObject, .1f);
            } 
                
        }
    }
}
