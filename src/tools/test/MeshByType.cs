/*
 * Keeps exactly one child mesh visible, chosen at random on Start and again after each click on
 * this object.
 */
using UnityEngine;

namespace tools.test
{
public class MeshByType : MonoBehaviour
{
    private MeshRenderer[] _mrs;

    private void Start()
    {
        _mrs = GetComponentsInChildren<MeshRenderer>(true);
        SelectRandOther();
    }

    private void SelectRandOther()
    {
        foreach (var mr in _mrs) mr.gameObject.SetActive(false);
        // The integer overload excludes the maximum, so any index from 0 to Length - 1 can be
        // picked. At least one child MeshRenderer is needed.
        var i = Random.Range(0, _mrs.Length);
        
        _mrs[i].gameObject.SetActive(true);
    }
    
    private void Update()
    {
    }

    private void OnMouseUp()
    {
        SelectRandOther();
    }
}
}
