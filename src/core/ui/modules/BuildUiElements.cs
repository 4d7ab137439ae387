/*
 * Manages the build footer and building catalogue panels on the UI canvas. OpenBuildFooter makes a
 * footer whose end-of-show callback also hides the catalogue, and ShowBuildCatalogue hides any
 * existing catalogue before creating a fresh one.
 */
using core.ui;
using general.managers;
using general.managers.prefabs;
using ui.building;
using UnityEngine;
using world.building.ui;

namespace core.ui.modules
{
    public class BuildUiElements
    {
        private BuildingCatalogueUi _buildCatalogue;
        private readonly Transform _uiCanvas;
        private BuildingFooterUi _bFooter;

        public BuildUiElements(Transform uiCanvas)
        {
            _uiCanvas = uiCanvas;
        }

        public BuildingFooterUi OpenBuildFooter(bool obj)
        {
            // A new footer is created on each call; _bFooter only remembers the latest.
            _bFooter = Object.Instantiate(PrefabManager.I.buildUi, _uiCanvas.position,
                _uiCanvas.rotation, _uiCanvas);
            _bFooter.SetFooter(null, b =>
            {
                Debug.Log($"Build Footer onEndShow: {b}");
                HideCatalogue();
                // A false value from the footer's show callback destroys the footer; true only
                // hides the catalogue.
                if (!b)
                {
                    Object.Destroy(_bFooter.gameObject);
                }
            });
            return _bFooter;
        }

        public void ShowBuildCatalogue()
        {
            HideBuildCatalogue();
            // The local catalogue keeps the callback bound to this instance even after a later
            // call replaces _buildCatalogue.
            var catalogue = _buildCatalogue = Object.Instantiate(PrefabManager.I.buildCatalogueUi, _uiCanvas.position,
                _uiCanvas.rotation, _uiCanvas);
            _buildCatalogue.SetHeader(null, b =>
            {
                Debug.Log($"Build Catalogue onEndShow: {b}");
                if (!b)
                {
                    Object.Destroy(catalogue.gameObject);
                }
            });
            _buildCatalogue.Offset(UiManager.I.PadT);
            _buildCatalogue.Appear();
        }

        public void HideBuildCatalogue()
        {
            if (_buildCatalogue)
            {
                _buildCatalogue.Hide();
            }
        }

        public void HideCatalogue()
        {
            if (_buildCatalogue)
            {
                _buildCatalogue.Hide();
            }
        }
    }
}
