/*
 * Keeps a 201×201 grid of tile objects for coordinates −100..100 on each axis, stored at index
 * coordinate + 100. `RevealSegment_C` collects cells in rings of growing radius around a centre,
 * counts the new cells per ring in `rIterator`, logs them, and then spawns them ring by ring. Each
 * tile rises into place in its own `SpawnTileAnimated` coroutine. `remTiles` destroys every stored
 * tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class Land_Map_Script : MonoBehaviour
{
    GameObject[,] landTiles = new GameObject[201, 201];

    public GameObject basicTile;

    public int viewRadius = 1;

    public Vector2Int centerPosition;

    public List<RoundHabitatScript> roundHabitats = new List<RoundHabitatScript>();
    // Start is called before the first frame update


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("Remove Tiles")]
    public void remTiles()
    {
        // Entries are not cleared; Unity's null check reports destroyed objects as null, so later
        // reveals treat those cells as free.
        GameObject[,] tls = landTiles;
        int bound0 = tls.GetUpperBound(0);
        int bound1 = tls.GetUpperBound(1);

        for (int i = tls.GetLowerBound(0); i <= bound0; i++)
        {
            for (int j = tls.GetLowerBound(1); j <= bound1; j++)
            {
                GameObject loc = tls[i, j];
                if (loc != null)
                {
                    Destroy(loc);
                }
            }
        }
    }

    [ContextMenu("Get Test Data")]
    public void td()
    {
        StartCoroutine(RevealSegment_C(centerPosition));
    }

    public void RevealSegment(Vector2Int cPos, int lRad)
    {
        print("RevSegment, cpos: " + cPos);
        StartCoroutine(RevealSegment_C(cPos, lRad));
    }

    public IEnumerator RevealSegment_C(Vector2Int locCentPos, int vRad = -5)
    {
        // The default −5 keeps the current `viewRadius`; any positive radius replaces it
        // permanently.
        if (vRad > 0) { viewRadius = vRad; }

        int[] rIterator = new int[viewRadius + 1];
        List<Vector2Int> locList = new List<Vector2Int>();
        rIterator[0] = 1;
        locList.Add(locCentPos);
        for (int i = 1; i < viewRadius + 1; i++)
        {
            print("Radius Iter [i]: " + i);
            // x axis
            for (int j = -i; j <= i; j++)
            {
                // This gives the half-width of row `j` in a disc of radius `i`, i.e. `sqrt(i² −
                // j²)` truncated; for `i` = 2, `j` = 1 it is `sqrt(3)` → 1, so `k` runs −1..1.
                // Cells already listed from smaller rings are rejected below, so `rIterator[i]`
                // counts only the new cells in ring `i`.
                int x = (int)(Mathf.Cos(Mathf.Asin((float)j / (float)i)) * (float)i);

                for (int k = -x; k <= x; k++)
                {
                    int posX = k + locCentPos.x;
                    int PosY = j + locCentPos.y;
                    Vector2Int loc = new Vector2Int(posX, PosY);

                    bool allowed = true;

                    // The bounds and occupancy checks sit inside this loop. They still run at
                    // least once because the centre is always in the list.
                    foreach (Vector2Int item in locList)
                    {
                        if (Mathf.Abs(loc.x) > 100 || Mathf.Abs(loc.y) > 100) { allowed = false; break; }
                        if (landTiles[loc.x + 100, loc.y + 100] != null) { allowed = false; break; }
                        if (item.x == loc.x && item.y == loc.y) { allowed = false; break; }
                    }
                    if (allowed) { locList.Add(loc); rIterator[i]++; }
                }
            }
        }
        // An occupied or off-grid centre is not spawned; it stayed in the list for the rings' checks.
        if (Mathf.Abs(locCentPos.x) > 100 || Mathf.Abs(locCentPos.y) > 100 || landTiles[locCentPos.x + 100, locCentPos.y + 100] != null) { locList.RemoveAt(0); rIterator[0] = 0; }
        string str = "Tiles Data:";
        int tmpI = 0;
        int tmpC = 0;
        for (int i = 0; i < rIterator.GetLength(0); i++)
        {
            tmpC = 0;
            str += "\nTile [" + i + "]: " + rIterator[i];
            try
            {
                while (tmpC < rIterator[i])
                {
                    str += "     \nCoords [" + tmpC + "]: " + locList[tmpI];


                    tmpI++;
                    tmpC++;
                }

            }
            catch
            {
            }
        }

        print(str);
        tmpI = 0;
        tmpC = 0;

        #region Tile Spawner
        // Ring by ring, tiles start 0.02 s apart, with one extra frame between rings; each tile's
        // animation runs as its own coroutine, so they overlap.
        for (int i = 0; i < viewRadius + 1; i++)
        {
            str = "";
            while (tmpC < rIterator[i])
            {
                str += "     \nCoords [" + tmpC + "] qeqe: " + locList[tmpI];
                StartCoroutine(SpawnTileAnimated(locList[tmpI]));
                yield return new WaitForSeconds(0.02f);
                tmpI++;
                tmpC++;
            }

            tmpC = 0;
            print(str);
            yield return null;
        }
        #endregion
    }

    IEnumerator SpawnTileAnimated(Vector2Int lpos)
    {
        GameObject newTile = Instantiate(basicTile);
        newTile.name += lpos;
        // The tile is recorded before its animation ends, so an overlapping reveal already sees
        // the cell as occupied.
        landTiles[lpos.x + 100, lpos.y + 100] = newTile;

        // With steps of 0.025 the rise from y −3 to 0 takes about 40 frames; tiles sit 2 units
        // apart in x and z.
        float delta = 0.025f;
        float i = 0;
        while (i < 1f)
        {
            i += delta;
            i = Mathf.Clamp01(i);

            newTile.transform.position = new Vector3(lpos.x * 2, Mathf.Lerp(-3, 0, i), lpos.y * 2);
            yield return null;
        }
        yield return null;
    }
}
