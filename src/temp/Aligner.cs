/*
 * Snaps a target transform onto the surface below it, in edit mode as well as play mode, while the
 * active flag is on. Each Update casts a line straight down through the root and moves the root to
 * the hit point raised by the vertical offset. When that changes the root's height, the root can
 * also get a random rotation and a random scale. Both randomizers can also be run by hand from the
 * context menu.
 */
using UnityEngine;
using Utilities;

namespace temp
{
[ExecuteInEditMode]
public class Aligner : MonoBehaviour
{
    [SerializeField] private Transform _root;
    [SerializeField] private LayerMask _layers;

    [SerializeField] private bool _active;
    
    [SerializeField] private bool _crazyRotation;
    [SerializeField] private bool _crazyScale;

    [SerializeField] private float _vOffset;
    
    [Header("Rotation")]
    [Range(0f, 180f)]
    [SerializeField] private float _maxRotationX;
    [Range(0f, 180f)]
    [SerializeField] private float _maxRotationY;
    [Range(0f, 180f)]
    [SerializeField] private float _maxRotationZ;
    
    [Header("Scale")]
    [SerializeField] private float _baseScale = 1f;
    [SerializeField] private float _scaleDelta;

    /// <summary>
    /// The cast starts 100 units above the root and ends 200 units below it. For a root at y = 5,
    /// it runs from y = 105 down to y = -195.
    /// </summary>
    private Vector3 _upVector = new Vector3(0, 100, 0);

    private void Update()
    {
        if (!_active) return;
        if (_root == null) return;

        // If nothing on the chosen layers is hit, the root is left where it is.
        if (!Physics.Linecast(
            _root.position + _upVector, 
            _root.position - _upVector * 2, 
            out var hit, _layers))  return;

        var point = hit.point + new Vector3(0, _vOffset, 0);

        // The randomizers only fire when the height actually moves, so a root that is already
        // resting on the surface keeps its look from frame to frame.
        if (!_root.position.y.Approx(point.y))
        {
            if (_crazyRotation) RandomizeRotation();
            if (_crazyScale) RandomizeScale();
        }

        _root.position = point;
    }

    [ContextMenu("Randomize Rotation")]
    private void RandomizeRotation()
        => _root.rotation = Quaternion.Euler(Random.Range(-_maxRotationX, _maxRotationX), 
                                              Random.Range(-_maxRotationY, _maxRotationY), 
                                              Random.Range(-_maxRotationZ, _maxRotationZ));

    [ContextMenu("Randomize Scale")]
    private void RandomizeScale()
        => _root.localScale = new Vector3(RandomScaleValue(), RandomScaleValue(), RandomScaleValue());

    /// <summary>
    /// Each axis is drawn on its own, so the scale is not uniform. For a base of 1 and a delta of
    /// 0.2, every axis lands somewhere between 0.8 and 1.2.
    /// </summary>
    private float RandomScaleValue() => Random.Range(_baseScale - _scaleDelta, _baseScale + _scaleDelta);
}
}
