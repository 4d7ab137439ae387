/*
 * Builds a disc of grid positions around centerPosition, ring by ring out to viewRadius, then
 * spawns a tile for each position with a staggered delay and slides each tile downward. Td is run
 * from the context menu: it stops any running reveal and starts RevealSegment. RevealSegment
 * clears old tiles through RemTiles, fills yIter with positions in ring order and yArr with each
 * ring's count, prints them, and starts one SpawnTileAnimated coroutine per position. _mapTiles
 * collects every spawned tile so RemTiles can destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileRevealScript : MonoBehaviour
{
    public GameObject basicTile;

    public int viewRadius = 1;
    public Vector2 centerPosition;
    /// <summary>
    /// Filled by SpawnTileAnimated and emptied by RemTiles.
    /// </summary>
    List<GameObject> _mapTiles = new();
    
    void Start()
    {
        // Each slide advances a fixed step per frame, so how long it takes depends on this frame
        // rate.
        Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {
    }

    [ContextMenu("Remove Tiles")]
    public void RemTiles()
    {
        foreach (var tile in _mapTiles)
        {
            // DestroyImmediate also works when this is called from the context menu outside play
            // mode.
            DestroyImmediate(tile);
        }
        _mapTiles.Clear();
    }
    
    [ContextMenu("Get Test Data")]
    public void Td()
    {
        // A reveal still running is stopped, with its tiles' slides, before the new one starts.
        StopAllCoroutines();
        StartCoroutine(RevealSegment());
    }

    IEnumerator RevealSegment()
    {
        int[] yArr;
        List<Vector2Int> yIter;
        string data;

        RemTiles();
        
        # region Iterate tiles from selected position, and compute which tiles should be initially revealed and add them to yIter
        
        // yArr[i] counts the positions first added at ring i. yIter keeps them in ring order, and
        // both later loops rely on that order when they walk it using these counts.
        yArr = new int[viewRadius + 1];
        yIter = new List<Vector2Int>();
        
        yArr[0] = 1;
        
        yIter.Add(new Vector2Int(0, 0));
        for (int i = 1; i < viewRadius + 1; i++)
        {
            print("Radius Iter [i]: " + (i).ToString());
            
            for (int j = -i; j <= i; j++)
            {
                // Row j of ring i spans x from -distX to distX, the chord half-width
                // i*cos(asin(j/i)). For example, i=1 and j=0 give distX 1, so k runs from -1 to 1;
                // j=±1 gives distX near 0, so only k=0.
                float angle = Mathf.Asin(j/(float)i);
                float distX = Mathf.Cos(angle) * i;

                for (int k = (int)-distX; k <= (int)distX; k++)
                {
                    int x = (int)(centerPosition.x + k);
                    int y = (int)(centerPosition.y + j);

                    var pos = new Vector2Int(x, y);
                    
                    var canAdd = true;
                    // Positions already added by inner rings are skipped, so each position appears
                    // once.
                    foreach (var v in yIter)
                    {
                        if (v.x == pos.x && v.y == pos.y)
                        {
                            canAdd = false;
                            break;
                        }
                    }

                    if (canAdd)
                    {
                        yIter.Add(pos);
                        yArr[i]++;
                    }
                }
            }
        }
        #endregion

        #region Generate a string of all the positions contained, for debugging
       
        data = "Tiles Data:";
        var jy = 0;
        var jz = 0;
        
        for (int i = 0; i < yArr.GetLength(0); i++)
        {
            jz = 0;
            data += "\nTile [" + i + "]: " + yArr[i].ToString();
            try
            {
                // jy keeps counting across rings, so row i reads the next yArr[i] entries.
                while (jz < yArr[i])
                {
                    data += "     \nCoords [" + jz + "]: " + yIter[jy].ToString();
                    jy++;
                    jz++;
                }
            } 
            catch
            {}
        }
        print(data);
        
        #endregion
        
        // iterate again, but animate.
        
        
        # region Animated spawning
        
        jy = 0;
        jz = 0;
        var iLayer = 0;
        for (int i = 0; i < viewRadius + 1; i++)
        {
            data = "";
            while (jz < yArr[iLayer])
            {
                data += "     \nCoords [" + jz + "]: " + yIter[jy].ToString();

                StartCoroutine(SpawnTileAnimated(yIter[jy]));
                // Spawns are spaced 0.02 s apart, and each tile's slide runs in its own coroutine.
                yield return new WaitForSeconds(0.02f);
                
                jy++;
                jz++;
            }

            jz = 0;
            iLayer++;

            print(data);
            // Waits one frame between rings.
            yield return null;
        }
        
        #endregion
        
        
    }

    IEnumerator SpawnTileAnimated(Vector2 lpos)
    {
        var newTile = Instantiate(basicTile);
        newTile.name += lpos.ToString();
        _mapTiles.Add(newTile);

        float velo = 0.001f;
        float perc = 0;
        Transform trans = newTile.transform;
        
        yield return null;
        // perc rises by 0.001 per frame, so the drop from y 0 to -10 takes about 1000 frames,
        // roughly 17 s at 60 fps. Clamping makes the slide end exactly at -10.
        while (perc < 1)
        {
            perc += velo;
            perc = Mathf.Clamp01(perc);
            // Grid coordinates are placed 2 units apart on x and z.
            trans.position = new Vector3(lpos.x * 2, Mathf.Lerp(0, -10, perc), lpos.y * 2);
            yield return null;
        }
    }
}
