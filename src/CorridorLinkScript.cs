/*
 * Draws a dashed guide between two hallway markers and builds a chain of hallway pieces joining
 * the two objects `ref1` and `ref2`. It runs in edit mode as well as play mode. `CalculateLink`
 * first resets and clears the two markers under each ref. It then picks the closest pair of
 * markers, one from each ref, aims and tilts the start marker at the end marker, and instantiates
 * `hallwayElement` copies, each nested under the previous copy's "Hallway_Anchor", with arcs on
 * the first and last piece. The fields `_startPoint`, `_endPoint`, `_hallEl` and `s1Angle` carry
 * state from one run to the next.
 */
using UnityEngine;
using Utilities;

[ExecuteInEditMode]
public class CorridorLinkScript : MonoBehaviour
{
    public Transform ref1;
    public Transform ref2;


    private Transform _startPoint;
    private Transform _endPoint;
    private Transform _hallwayAnchor;

    public GameObject hallwayElement;
    public GameObject hallwayArc;


    public float elementWidth = 0.6f;

    public float s1Angle;
    private GameObject _hallEl;
    public bool autoCalculate;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Both points are null until `CalculateLink` has run once, so nothing is drawn before
        // then; with `autoCalculate` on, the whole hallway is torn down and rebuilt every frame.
        if (_startPoint != _endPoint)
        {
            UtilityOne.DashLiner(_startPoint.position, _endPoint.position, Color.green);
            if (autoCalculate) { CalculateLink(); }
        }
    }

    [ContextMenu("Calculate Link")]
    public void CalculateLink()
    {
        Transform[] Marker_1 = new Transform[2];
        Transform[] Marker_2 = new Transform[2];

        // Each ref is expected to hold children named "Hallway_Marker_1" and "Hallway_Marker_2",
        // and each marker to hold a "Hallway_Anchor".
        Marker_1[0] = ref1.FindTransform("Hallway_Marker_1");
        Marker_1[1] = ref1.FindTransform("Hallway_Marker_2");
        Marker_2[0] = ref2.FindTransform("Hallway_Marker_1");
        Marker_2[1] = ref2.FindTransform("Hallway_Marker_2");
        #region Reset Markers

        for (int i = 0; i < 2; i++)
        {
            // The rotation is reset before any pairing or `LookAt`, so each run starts from the
            // same marker pose rather than the previous run's aim.
            Marker_1[i].localEulerAngles = new Vector3(90, 270, 270);
            Transform anchor = Marker_1[i].FindTransform("Hallway_Anchor");
            if (anchor.childCount > 0)
            {
                // Edit mode refuses Destroy, so there the children go at once; walking back from the
                // last child reaches every one either way.
                for (int j = anchor.childCount - 1; j >= 0; j--)
                {
                    if (Application.isPlaying) Destroy(anchor.GetChild(j).gameObject);
                    else DestroyImmediate(anchor.GetChild(j).gameObject);
                }
            }
        }
        // Read after the reset, so the value reflects `ref1`'s own orientation and not an earlier
        // aim.
        s1Angle = Marker_1[0].eulerAngles.y;

        for (int i = 0; i < 2; i++)
        {
            Marker_2[i].localEulerAngles = new Vector3(90, 270, 270);
            Transform anchor = Marker_2[i].FindTransform("Hallway_Anchor");
            if (anchor.childCount > 0)
            {
                for (int j = anchor.childCount - 1; j >= 0; j--)
                {
                    if (Application.isPlaying) Destroy(anchor.GetChild(j).gameObject);
                    else DestroyImmediate(anchor.GetChild(j).gameObject);
                }
            }
        }


        #endregion

        #region Find Pair

        // Squared distances are compared, so the starting bound means only pairs closer than 100
        // units can be chosen; on a tie the pair met first in loop order is kept.
        float dist = 10000;
        int m_I = -1;
        int m2_I = -1;

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                float _dist = (Marker_1[i].position - Marker_2[j].position).sqrMagnitude;

                if (_dist < dist)
                {
                    dist = _dist;
                    _startPoint = Marker_1[i];
                    _endPoint = Marker_2[j];
                    m_I = i;
                    m2_I = j;
                }
            }
        }
        #endregion


        #region Get Points Angle
        // Each angle is taken between a marker's right axis and the direction to the other marker.
        // For example, 120° and 110° are both above 90, so `invR` is set; 60° and 120° are mixed,
        // so neither flag is set.
        float _a_1 = Vector3.Angle(_startPoint.right, _endPoint.position - _startPoint.position);
        float _a_2 = Vector3.Angle(_endPoint.right, _startPoint.position - _endPoint.position);

        bool invR = false;
        bool invL = false;

        invR = ((_a_1 > 90 && _a_2 > 90));
        invL = ((_a_1 < 90 && _a_2 < 90));

        float d_2 = Mathf.Sqrt(dist);

        // In the inverted cases the length is treated as one leg of a right triangle with
        // hypotenuse `sqrt(dist)` and other leg 0.51; e.g. `dist` = 25 gives `sqrt(24.7399)` ≈
        // 4.974 instead of 5.
        if (invR || invL) { d_2 = Mathf.Sqrt(dist - Mathf.Pow(0.51f, 2)); }


        #endregion

        Debug.LogFormat("Angle 1: {0}, Angle 2: {1}, inverted R: {2}, inverted L: {3}, distance: {4}", _a_1, _a_2, invR, invL, d_2);

        #region Calculate Hallway Length
        // Later pieces are nested under the first one, so destroying `_hallEl` removes the whole
        // previous chain.
        if (_hallEl != null) { if (Application.isPlaying) Destroy(_hallEl); else DestroyImmediate(_hallEl); }
        _hallwayAnchor = _startPoint.FindTransform("Hallway_Anchor");


        #endregion


        #region Calculate Look and Positions
        // This is the tilt that matches the 0.51 side offset; at a distance of 5 it is
        // `asin(0.102)` ≈ 5.85°, subtracted from the start marker's local x angle after `LookAt`.
        float _localRotation = Mathf.Asin(0.51f / Mathf.Sqrt(dist)) * Mathf.Rad2Deg;

        if (!invR && !invL) { _localRotation = 0; }
        _startPoint.LookAt(_endPoint);
        _startPoint.localEulerAngles -= _localRotation * Vector3.right;


        #endregion


        #region Create the Thingys
        // The piece count rounds the length up, and the offset spreads the gap across all pieces;
        // e.g. 4.974 gives 5 pieces and (4.974 − 3.335) / 5 ≈ 0.328 per piece.
        int _hallEls = Mathf.CeilToInt(d_2);
        float _hallOff = (d_2 - (0.667f * _hallEls)) / _hallEls;

        Debug.LogFormat("Hallway Elements: {0}, hallway Offset {1}", _hallEls, _hallOff);

        for (int i = 0; i < _hallEls; i++)
        {
            GameObject newHallEl = Instantiate(hallwayElement, _hallwayAnchor);

            newHallEl.name += "_" + i;
            if (i == 0) { _hallEl = newHallEl; }

            float arcRot = 0;
            Transform hawIndTransform = newHallEl.transform;

            // When there is only one piece, both this block and the last-piece block run on it.
            // The arc is turned 180° about z when the start marker is index 0.
            if (i == 0 && hallwayArc != null)
            {
                float startRot = _startPoint.localEulerAngles.x;
                GameObject newArc = Instantiate(hallwayArc, hawIndTransform.FindTransform("Arc_Anchor"));
                if (m_I == 0) { arcRot = 180; }
                newArc.transform.localEulerAngles = Vector3.forward * arcRot;


                _hallEl.transform.FindTransform("Rotation_Anchor").localEulerAngles = new Vector3(0, 0, startRot);
            }

            if (i == _hallEls - 1 && hallwayArc != null)
            {
                float endRot = _startPoint.localEulerAngles.x - (s1Angle - (Mathf.Abs(180 - _endPoint.eulerAngles.y)));
                Debug.LogFormat("startPoint.localEulerAngles.x: {0}, startPoint.eulerAngles.y: {1}, endPoint.eulerAngles.y {2}", _startPoint.localEulerAngles.x, s1Angle, 180 - _endPoint.eulerAngles.y);

                // The end marker is aimed at one of two look targets on the start marker, or at
                // the marker itself; its resulting local x pitch becomes `endRot`, replacing the
                // value computed above.
                if (invL)
                {
                    _endPoint.LookAt(_startPoint.FindTransform("Hallway_Look_1"));
                }
                else if (invR)
                {
                    _endPoint.LookAt(_startPoint.FindTransform("Hallway_Look_2"));
                }
                else
                {
                    _endPoint.LookAt(_startPoint);
                }
                endRot = _endPoint.localEulerAngles.x;
                // The end arc is flipped when the end marker is index 1, mirroring the start-arc
                // rule. It is placed under this piece's "Hallway_Anchor" rather than its
                // "Arc_Anchor".
                if (m2_I == 1) { arcRot = 180; }
                else { arcRot = 0; }

                GameObject newArc = Instantiate(hallwayArc, hawIndTransform.FindTransform("Hallway_Anchor"));
                newArc.transform.localEulerAngles = Vector3.forward * arcRot;

                hawIndTransform.FindTransform("Rotation_Anchor").localEulerAngles = new Vector3(0, 0, endRot);
            }

            _hallwayAnchor = hawIndTransform.FindTransform("Hallway_Anchor");
            // Every piece's "End_Offset" is pushed forward by the shared gap share.
            hawIndTransform.FindTransform("End_Offset").localPosition = Vector3.forward * _hallOff;

        }


        #endregion
    }

}
