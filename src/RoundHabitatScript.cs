/*
 * Looks up the named child parts of a round habitat model once in `Awake`, then switches their
 * visibility for viewing modes. `ShowBoxes` shows one bounding-box set chosen by a code.
 * `HideOverMesh` toggles the over mesh. `SliceView` hides the wall parts at indices 4–6 to open
 * the model. `Autorename` is an editor menu action that renames posts and beams by sibling index.
 */
using UnityEngine;
using Utilities;


public class RoundHabitatScript : MonoBehaviour
{
    Transform _innerBoxAnch;
    Transform _outerBoxAnch;
    Transform _wallBoxAnch;


    Transform _floorAnchor;

    Transform _roofAnchor;
    Material _blueprintMaterial;

    private Transform[] _wallPanelAnchors = new Transform[8];
    private GameObject[] _innerBoxes = new GameObject[8];
    private GameObject[] _outerBoxes = new GameObject[8];
    private GameObject[] _wallBoxes = new GameObject[8];

    GameObject _wallPack;
    GameObject _floorBox;
    GameObject _roofBox;

    GameObject _overMesh;

    private GameObject[] _vertPosts = new GameObject[8];
    private GameObject[] _beams1 = new GameObject[8];
    private GameObject[] _beams2 = new GameObject[8];

    Transform _tf;
    // Start is called before the first frame update
    void Awake()
    {
        _tf = transform;

        Transform wallp_a = _tf.FindTransform("Wall_Frame_Anchors");
        Transform inner_b = _tf.FindTransform("Inner_Bound_Boxes");
        Transform wall_b = _tf.FindTransform("Wall_Bound_Boxes");
        Transform outer_b = _tf.FindTransform("Outer_Bound_Boxes");

        Transform vert_p = _tf.FindTransform("Vertical_Posts");
        Transform beams_1 = _tf.FindTransform("Beams_1");
        Transform beams_2 = _tf.FindTransform("Beams_2");

        _floorBox = _tf.FindTransform("FloorBB").gameObject;
        _roofBox = _tf.FindTransform("RoofBB").gameObject;

        _overMesh = _tf.FindTransform("OverMesh").gameObject;

        Debug.Log(string.Format("Overmesh: {0}", _overMesh));

        // The first eight children of each group are taken in sibling order, so the same index
        // means the same wall slot in every array; `SliceView` relies on this. A group with fewer
        // than eight children makes `GetChild` fail.
        for (int i = 0; i < 8; i++)
        {
            _wallPanelAnchors[i] = wallp_a.GetChild(i);
            _wallBoxes[i] = wall_b.GetChild(i).gameObject;
            _innerBoxes[i] = inner_b.GetChild(i).gameObject;
            _outerBoxes[i] = outer_b.GetChild(i).gameObject;
            _vertPosts[i] = vert_p.GetChild(i).gameObject;
            _beams1[i] = beams_1.GetChild(i).gameObject;
            _beams2[i] = beams_2.GetChild(i).gameObject;
        }

        _roofAnchor = _tf.FindTransform("Habitat_Roof_Anchor");
        _floorAnchor = _tf.FindTransform("Habitat_Floor_Anchor");
    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Autorename Bound Boxes")]
    public void Autorename()
    {
        // These fields only hold the parents being renamed. This action does not depend on
        // `Awake`, so it also works from the editor context menu.
        _innerBoxAnch = transform.FindTransform("Vertical_Posts");
        _wallBoxAnch = transform.FindTransform("Beams_1");
        _outerBoxAnch = transform.FindTransform("Beams_2");

        ARen(_innerBoxAnch, "Vert_Post_");
        ARen(_wallBoxAnch, "Beam_1_");
        ARen(_outerBoxAnch, "Beam_2_");
    }

    void ARen(Transform parentTransform, string basicName)
    {
        for (int i = 0; i < parentTransform.childCount; i++)
        {
            // For example, the third child of "Beams_1" becomes "Beam_1_[2]".
            parentTransform.GetChild(i).name = basicName + "[" + i + "]";
        };
    }

    public void ShowBoxes(int code)
    {
        // At most one set is active afterwards. Codes 0–4 pick floor, roof, wall, inner or outer;
        // −1 and any other value hide everything, e.g. code 3 shows only the inner boxes.
        switch (code)
        {
            case 0: // floor
            _floorBox.SetActive(true);
            _roofBox.SetActive(false);
            SetWbxActive(false, _innerBoxes);
            SetWbxActive(false, _wallBoxes);
            SetWbxActive(false, _outerBoxes);
            break;
            case 1: // roof

            _floorBox.SetActive(false);
            _roofBox.SetActive(true);
            SetWbxActive(false, _innerBoxes);
            SetWbxActive(false, _wallBoxes);
            SetWbxActive(false, _outerBoxes);
            break;
            case 2: // wallbox
            _floorBox.SetActive(false);
            _roofBox.SetActive(false);
            SetWbxActive(false, _innerBoxes);
            SetWbxActive(true, _wallBoxes);
            SetWbxActive(false, _outerBoxes);
            break;
            case 3: // inner
            _floorBox.SetActive(false);
            _roofBox.SetActive(false);
            SetWbxActive(true, _innerBoxes);
            SetWbxActive(false, _wallBoxes);
            SetWbxActive(false, _outerBoxes);
            break;
            case 4: // outer
            _floorBox.SetActive(false);
            _roofBox.SetActive(false);
            SetWbxActive(false, _innerBoxes);
            SetWbxActive(false, _wallBoxes);
            SetWbxActive(true, _outerBoxes);
            break;
            case -1:
            default: // none
            _floorBox.SetActive(false);
            _roofBox.SetActive(false);
            SetWbxActive(false, _innerBoxes);
            SetWbxActive(false, _wallBoxes);
            SetWbxActive(false, _outerBoxes);
            break;
        }
    }

    internal void HideOverMesh(bool v)
    {
        // Passing true hides the mesh and false shows it.
        _overMesh.SetActive(!v);
    }

    void SetWbxActive(bool cd, GameObject[] array)
    {
        foreach (GameObject go in array)
        {
            // Every element must be non-null, which `Awake`'s lookup provides.
            go.SetActive(cd);
        }
    }

    public void SliceView(bool enabled)
    {
        // This touches slots 4, 5 and 6: beams and wall panels in all three, vertical posts only
        // in 4 and 5. Passing false shows them again.
        for (int i = 4; i <= 6; i++)
        {
            if (i < 6)
            {
                _vertPosts[i].SetActive(!enabled);

            }
            _beams1[i].SetActive(!enabled);
            _beams2[i].SetActive(!enabled);
            _wallPanelAnchors[i].gameObject.SetActive(!enabled);

        }
    }
}
