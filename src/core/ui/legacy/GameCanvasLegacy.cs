/*
 * Drives a canvas's tile popup, habitat build button and habitat part selector. LegacyInit must
 * run before the other methods, because it looks up the named child transforms, the land map and
 * the prefabs they use. LegacyUpdate then keeps the popup over the chosen tile each frame.
 * Selecting a habitat part starts a coroutine that resizes two selector buttons, and a flag lets
 * only one such animation run at a time.
 */
using System.Collections;
using core;
using core.x.prop;
using general;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;

namespace core.ui.legacy
{
	[System.Serializable]
	public class GameCanvasLegacy
	{
		[SerializeField] public Transform tile;
		private RectTransform _tilePopup;
		private Land_Map_Script _landmap;
		private Transform _selectedObject;
		private Canvas _cnv;
		private GameObject _habitatObj;
		private GameObject _buildSettingsButton;
		private GameObject _habitatEditMenu;
		private GameObject _habBtn;
		private Transform _btnAnchor;
		private bool _sliceToggle;
		private bool _sbbAnimLock;
		private int _boxSwitchCount;

		private readonly Transform _tf;

		public bool tilePopupShown = false;

		private readonly Camera _cam;
		private RectTransform[] _hPartSelBtn = new RectTransform[5];
		private int _activeHPart = 1;


		public GameCanvasLegacy(Transform tf)
		{
			_tf = tf;
			_cam = Camera.main;
		}

		public void LegacyInit()
		{
			_landmap = Object.FindObjectOfType<Land_Map_Script>();
			_tilePopup = _tf.FindComponentChild<RectTransform>("Tile_Popup_Menu");
			_btnAnchor = _tf.FindTransform("Buttons_Anchor");
			_cnv = _tf.GetComponent<Canvas>();
			_habitatObj = Resources.Load("Habitat") as GameObject;
			_buildSettingsButton = Resources.Load("GUI/Buld_Settings_Button") as GameObject;
			_habitatEditMenu = _tf.FindTransform("Habitat_Edit_Menu").gameObject;
			var partSelectionGrid = _tf.FindTransform("Part_Selection_Grid");
			// Takes the first five children of the grid in order; a button's index is the part
			// code passed to _switchBoundBoxes.
			for (int i = 0; i < _hPartSelBtn.Length; i++)
			{
				_hPartSelBtn[i] = partSelectionGrid.GetChild(i).GetComponent<RectTransform>();
			}
		}

		public void LegacyUpdate()
		{
			if (tile != null&& tilePopupShown)
			{
				_tilePopup.anchoredPosition = _cam.WorldToScreenPoint(tile.position);
			}
			else
			{
				// With no tile, or with the popup hidden, the popup is moved to (-500, -500)
				// rather than deactivated.
				_tilePopup.anchoredPosition = Vector2.one * -500f;
			}
		}


		public void TilePopupMenu(Transform tf)
		{
			// Clicking the same tile again toggles the popup off; clicking a different tile while
			// the popup is shown also hides it, but that tile still becomes the current one.
			tilePopupShown = !tilePopupShown;
			tile = tf;
		}

		internal void ClearEvents()
		{
			tilePopupShown = false;
			if (_habBtn != null) Object.Destroy(_habBtn);
		}

		public void _revealTile(int radius)
		{
			// The world position is halved and truncated into a map cell, so a tile at x 7.4, z
			// 3.0 maps to cell (3, 1).
			_landmap.RevealSegment(new Vector2Int((int) (tile.position.x / 2), (int) (tile.position.z / 2)), radius);
		}

		public void _buildRoundHabitat()
		{
			MonoBehaviour.print("Inst Habitat");
			var hab = Object.Instantiate(_habitatObj);
			var pos = tile.position;
			hab.transform.position = pos;
			hab.name = $"Round_Habitat [{pos.x};{pos.z}]";
		}

		public void InstHabBtn(Transform selObj)
		{
			if (selObj == null)
			{
				if (_habBtn != null) Object.Destroy(_habBtn);
				return;
			}

			_selectedObject = selObj;
			// An existing button is destroyed first, so only the newest one is shown.
			if (_habBtn != null) Object.Destroy(_habBtn);
			_habBtn = Object.Instantiate(_buildSettingsButton, _btnAnchor);
			_habBtn.GetComponent<GuiSubScript>().setSettings(_selectedObject.transform, true);
			_landmap.roundHabitats.Add(_selectedObject.GetComponent<RoundHabitatScript>());
		}

		public void HabitatEdit(bool opn, Transform lRef)
		{
			_selectedObject = lRef;
			_selectedObject.GetComponent<RoundHabitatScript>().HideOverMesh(true);
			_showBuildEdit(opn);
			// The counter cycles through codes 0 to 4 on each call and advances even when the
			// switch is skipped; with part 1 active, the first call asks for part 0.
			_switchBoundBoxes(_boxSwitchCount++ % 5);
		}

		public void _sliceView()
		{
			_sliceToggle = !_sliceToggle;
			foreach (var habitat in _landmap.roundHabitats)
			{
				habitat.SliceView(_sliceToggle);
			}
		}

		public void _showBuildEdit(bool show)
		{
			if (show) _habitatEditMenu.SetActive(true);
			else _habitatEditMenu.SetActive(false);
		}

		public void _switchBoundBoxes(int code)
		{
			// A switch is ignored while an animation runs or when the part is already active, and
			// in that case the boxes are not changed either.
			if (_sbbAnimLock|| code==_activeHPart) return;

			Run.Start(SwitchBbAnim(code));
			_selectedObject.GetComponent<RoundHabitatScript>().ShowBoxes(code);
		}

		private IEnumerator SwitchBbAnim(int selectedButton)
		{
			var timeCounter = 0f;
			var speed = 0.1f;
			_sbbAnimLock = true;

			while (timeCounter <= 1f)
			{
				// Steps of 0.1 per frame; Clamp01 makes the counter land exactly on 1, so the
				// equality check below ends the loop after about ten frames.
				timeCounter = Mathf.Clamp01(timeCounter + speed);
				var leftParam = Mathf.Lerp(33, 100, timeCounter);
				var rightParam = Mathf.Lerp(100, 33, timeCounter);
				_hPartSelBtn[selectedButton].sizeDelta = new Vector2(leftParam, 60);
				_hPartSelBtn[_activeHPart].sizeDelta = new Vector2(rightParam, 60);

				if (timeCounter==1)
				{
					// The chosen part becomes active and the lock is released only when the
					// animation finishes.
					_activeHPart = selectedButton;
					_sbbAnimLock = false;
					break;
				}
				yield return null;
			}
		}
    }
}
