namespace Utilities
{

    // util for making shapes and things on terrain in runtime
    using System;
    using UnityEngine;

    /// <summary>
    /// Every brush edits the array it is given in place; nothing here writes to a TerrainData, so
    /// the caller applies the result. Centers, radii and road positions are in map cells.
    /// </summary>
    public static class TerrainDrawUtil
    {
        /// <summary>
        /// Draws a circle on heightMap to
        /// <br>use only if you know what you're doing because terrain.terrainData.SetHeights is expensive</br>
        /// </summary>
        /// <param name="localArray">input array, terrainData.GetHeights() probably, gets passed by reference</param>
        /// <param name="limit">terrain resolution</param>
        /// <param name="center">where it's placed</param>
        /// <param name="radius">of the circle</param>
        /// <param name="baseHeight">-1 to 1</param>
        public static void HeightBrush(ref float[,] localArray, int limit, Vector2 center, float radius, float baseHeight, float hardness, float curvative = 1f, int code = 0)
        {
            // first: precalcualte all center-related stuff
            float hardnessRadius = radius * hardness;
            // avoid recalcualtion all the time
            float nonHardRadius = radius * (1 - hardness);
            // loop through square-ish area for each row
            for (int x = -(int)radius; x < (int)radius; x++)
            {
                // get half of the row to circle interp
                int len = (int)Math.Round(Mathf.Cos(Mathf.Asin(x / radius)) * radius);
                // Row x spans sqrt(r² - x²) cells to each side, found as cos(asin(x / r)) * r. For
                // radius 10 and x = 6 that is 8, so y runs -8..7. A radius below 1 draws nothing.
                for (int y = -len; y < len; y++)
                {
                    // get that damn heightMap coord
                    int xHMap = Mathf.Clamp((int)(center.x + y), 0, limit - 1);
                    // Cells past the map edge are clamped onto the border row or column instead of
                    // throwing, so a brush hanging over the edge writes those border cells
                    // repeatedly. The first index follows center.x and the second follows
                    // center.y.
                    int yHMap = Mathf.Clamp((int)(center.y + x), 0, limit - 1);
                    // precalcualting distance for interpolation
                    float distCirc = Mathf.Sqrt(y * y + x * x);
                    // tInterp is 0 inside the hard core and reaches 1 at the rim. Radius 10 with
                    // hardness 0.25 gives a core of 2.5 and a fade of 7.5, so a cell at distance
                    // 6.25 gets 0.5.
                    float distHard = distCirc - hardnessRadius;
                    float tInterp = 0;
                    // Hardness must stay below 1, otherwise the fade width is zero and this
                    // divides by it.
                    if (hardnessRadius <= distCirc)
                        tInterp = distHard / nonHardRadius;
                    // we have code = 0 if we want to slope at center, code = 1 if we fill the hole, code = 2 if we fill collision
                    // tick
                    switch (code)
                    {
                        // Stamps baseHeight flat in the core and eases back to the existing height
                        // across the fade. Any code other than 0 to 5 leaves the map unchanged.
                        case 0:
                            localArray[xHMap, yHMap] = TransformHeight(hardnessRadius < distCirc, baseHeight, localArray[xHMap, yHMap], curvative, tInterp);
                            break;

                        // tock
                        case 1:
                            // Raise-only: cells already at or above baseHeight are left alone.
                            if (localArray[xHMap, yHMap] < baseHeight)
                                localArray[xHMap, yHMap] = TransformHeight(hardnessRadius < distCirc, baseHeight, localArray[xHMap, yHMap], curvative, tInterp);
                            break;

                        case 2:
                            // Lower-only: cells already at or below baseHeight are left alone.
                            if (localArray[xHMap, yHMap] > baseHeight)
                                localArray[xHMap, yHMap] = TransformHeight(hardnessRadius < distCirc, baseHeight, localArray[xHMap, yHMap], curvative, tInterp);
                            break;

                        case 3:
                            // Adds the full baseHeight at the center, falling to nothing at the
                            // rim. Curvative shapes the falloff.
                            localArray[xHMap, yHMap] = Mathf.Lerp(localArray[xHMap, yHMap] + baseHeight, localArray[xHMap, yHMap], Mathf.Pow(tInterp, curvative));
                            break;

                        case 4:
                            // Reverse of case 3: nothing is added at the center and the full
                            // baseHeight at the rim.
                            localArray[xHMap, yHMap] = Mathf.Lerp(localArray[xHMap, yHMap], localArray[xHMap, yHMap] + baseHeight, Mathf.Pow(tInterp, curvative));
                            break;

                        // Like case 0, but the target is offset by noise in -5..5. GetNoiseAtPoint
                        // picks a new random origin on every call, so neighbouring cells do not
                        // share one noise field.
                        case 5:
                            // apply some noise
                            float noise = GetNoiseAtPoint(new Vector2(xHMap, yHMap), -5f, 5f, 0.2f);
                            localArray[xHMap, yHMap] = TransformHeight(hardnessRadius < distCirc, baseHeight + noise, localArray[xHMap, yHMap], curvative, tInterp);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Paints spots
        /// </summary>
        /// <param name="localArray">paintMap (3d array)</param>
        /// <param name="limit">terrain resolution</param>
        /// <param name="center">where it's placed placed</param>
        /// <param name="radius">of circle (in terrain res)</param>
        /// <param name="baseId">which texture to paint</param>
        /// <param name="hardness">circle hardness</param>
        public static void PaintBrush(ref float[,,] localArray, int limit, Vector2 center, float radius, int baseId, float hardness, float curvative = 1f, int code = 0)
        {
            // The layer count comes from the array's third dimension, and baseId must be below it.
            int alayers = localArray.GetLength(2);
            // first: precalcualte all center-related stuff
            float hardnessRadius = radius * hardness;
            // avoid recalcualtion all the time
            float nonHardRadius = radius * (1 - hardness);
            // loop through square-ish area for each row
            for (int x = -(int)radius; x < (int)radius; x++)
            {
                // get half of the row to circle interp
                int len = (int)Math.Round(Mathf.Cos(Mathf.Asin(x / radius)) * radius);
                // Same row walk, edge clamping and fade factor as HeightBrush.
                for (int y = -len; y < len; y++)
                {
                    // get that damn heightMap coord
                    int xHMap = Mathf.Clamp((int)(center.x + y), 0, limit - 1);
                    int yHMap = Mathf.Clamp((int)(center.y + x), 0, limit - 1);
                    // precalcualting distance for interpolation
                    float distCirc = Mathf.Sqrt(y * y + x * x);
                    float distHard = distCirc - hardnessRadius;
                    float tInterp = 0;
                    if (hardnessRadius <= distCirc)
                        tInterp = distHard / nonHardRadius;

                    // base stuff
                    if (hardnessRadius > distCirc)
                    {
                        // just paint
                        for (int i = 0; i < alayers; i++)
                        {
                            // Inside the core the cell becomes pure baseId.
                            localArray[xHMap, yHMap, i] = (i == baseId) ? 1 : 0;
                        }
                    }
                    else
                    {
                        // The base weight w never drops: min(t, 1 - w) keeps the result at or
                        // above w, and the other layers are scaled by what is left. With w = 0.2
                        // and t = 0.5 the base becomes 0.5, the others (0.8 in total) shrink to
                        // 0.4, and the missing 0.1 is added back below.
                        float baseTexStrength = 1f - Mathf.Min(tInterp, 1f - localArray[xHMap, yHMap, baseId]);
                        float modTexStrength = 1f - baseTexStrength;
                        float sumTmp = 0;

                        for (int l = 0; l < alayers; l++)
                        {
                            float mTmp = 0;
                            if (l != baseId)
                            {
                                mTmp = localArray[xHMap, yHMap, l] *= modTexStrength;
                            }
                            else
                            {
                                mTmp = localArray[xHMap, yHMap, l] = baseTexStrength;
                            }
                            sumTmp += mTmp;
                        }

                        // Any shortfall goes back to the base layer so the weights sum to 1 again.
                        // Gaps under 0.0001 are ignored, and a sum above 1 is not reduced.
                        if (1f - sumTmp > 0.0001f)
                        {
                            localArray[xHMap, yHMap, baseId] += (1f - sumTmp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints spots
        /// </summary>
        /// <param name="localArray">paintMap but in one dimension</param>
        /// <param name="limit">terrain resolution</param>
        /// <param name="center">where it's placed placed</param>
        /// <param name="radius">of circle (in terrain res)</param>
        /// <param name="baseId">which texture to paint</param>
        /// <param name="hardness">circle hardness</param>
        public static void PaintBrush(ref float[] localArray, int limit, Vector2 center, float radius, int baseId, float hardness, int alx, int aly, int alz, float curvative = 1f, int code = 0)
        {
            // The sizes alx, aly and alz are passed explicitly because a flat array carries no
            // dimensions. Alz is the layer count.
            int alayers = alz;
            // first: precalcualte all center-related stuff
            float hardnessRadius = radius * hardness;
            // avoid recalcualtion all the time
            float nonHardRadius = radius * (1 - hardness);
            // loop through square-ish area for each row
            for (int x = -(int)radius; x < (int)radius; x++)
            {
                // get half of the row to circle interp
                int len = (int)Math.Round(Mathf.Cos(Mathf.Asin(x / radius)) * radius);
                // Same math as the 3D overload, with each (x, y, layer) turned into a flat index
                // by Util.Get3dCoord.
                for (int y = -len; y < len; y++)
                {
                    // get that damn heightMap coord
                    int xHMap = Mathf.Clamp((int)(center.x + y), 0, limit - 1);
                    int yHMap = Mathf.Clamp((int)(center.y + x), 0, limit - 1);
                    // precalcualting distance for interpolation
                    float distCirc = Mathf.Sqrt(y * y + x * x);
                    float distHard = distCirc - hardnessRadius;
                    float tInterp = 0;
                    if (hardnessRadius <= distCirc)
                        tInterp = distHard / nonHardRadius;

                    if (hardnessRadius > distCirc)
                    {
                        // just paint
                        for (int i = 0; i < alayers; i++)
                        {
                            localArray[Util.Get3dCoord(alx, aly, alz, xHMap, yHMap, i)] = (i == baseId) ? 1 : 0;
                        }
                    }
                    else
                    {
                        // The base layer's flat index is computed once and reused for the read and
                        // the final top-up.
                        int baseCoord = Util.Get3dCoord(alx, aly, alz, xHMap, yHMap, baseId);
                        float baseTexStrength = 1f - Mathf.Min(tInterp, 1f - localArray[baseCoord]);
                        float modTexStrength = 1f - baseTexStrength;
                        float sumTmp = 0;

                        for (int l = 0; l < alayers; l++)
                        {
                            float mTmp = 0;
                            if (l != baseId)
                            {
                                mTmp = localArray[Util.Get3dCoord(alx, aly, alz, xHMap, yHMap, l)] *= modTexStrength;
                            }
                            else
                            {
                                mTmp = localArray[Util.Get3dCoord(alx, aly, alz, xHMap, yHMap, l)] = baseTexStrength;
                            }

                            sumTmp += mTmp;
                        }

                        if (1f - sumTmp > 0.0001f)
                        {
                            localArray[baseCoord] += (1f - sumTmp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints spots on the given number of layers only
        /// </summary>
        /// <param name="localArray">paintMap (3d array)</param>
        /// <param name="limit">terrain resolution</param>
        /// <param name="center">where it's placed</param>
        /// <param name="radius">of circle (in terrain res)</param>
        /// <param name="baseId">which texture to paint</param>
        /// <param name="hardness">circle hardness</param>
        /// <param name="alz">number of layers to touch</param>
        public static void PaintBrush(ref float[,,] localArray, int limit, Vector2 center, float radius, int baseId, float hardness, int alz, float curvative = 1f, int code = 0)
        {
            // Only layers 0..alz-1 are read or written, and baseId must be among them. Any further
            // layers keep their weights, so the touched layers alone are topped up to 1.
            int layerCount = alz;
            float innerRadius = radius * hardness;
            float fadeWidth = radius * (1 - hardness);
            for (int row = -(int)radius; row < (int)radius; row++)
            {
                int halfRow = (int)Math.Round(Mathf.Cos(Mathf.Asin(row / radius)) * radius);
                for (int col = -halfRow; col < halfRow; col++)
                {
                    int mapX = Mathf.Clamp((int)(center.x + col), 0, limit - 1);
                    int mapY = Mathf.Clamp((int)(center.y + row), 0, limit - 1);
                    float distance = Mathf.Sqrt(col * col + row * row);
                    float fade = 0;
                    if (innerRadius <= distance)
                        fade = (distance - innerRadius) / fadeWidth;

                    if (innerRadius > distance)
                    {
                        // just paint
                        for (int layer = 0; layer < layerCount; layer++)
                        {
                            localArray[mapX, mapY, layer] = (layer == baseId) ? 1 : 0;
                        }
                    }
                    else
                    {
                        float baseStrength = 1f - Mathf.Min(fade, 1f - localArray[mapX, mapY, baseId]);
                        float otherStrength = 1f - baseStrength;
                        float total = 0;

                        for (int layer = 0; layer < layerCount; layer++)
                        {
                            if (layer != baseId)
                            {
                                total += localArray[mapX, mapY, layer] *= otherStrength;
                            }
                            else
                            {
                                total += localArray[mapX, mapY, layer] = baseStrength;
                            }
                        }

                        if (1f - total > 0.0001f)
                        {
                            localArray[mapX, mapY, baseId] += (1f - total);
                        }
                    }
                }
            }
        }

        // applies a road between two points, 2x terrain resolution
        public static void RoadLine(ref float[,] localArray, ref float[,,] paintArray, int limit, Vector3 startPos, Vector3 endPos, float heightScale, float width, int materialId = 0)
        {
            // 2) sample count
            int sampleCount = Mathf.CeilToInt(2 * Vector3.Distance(startPos, endPos) / width);
            // 3) get normal
            Vector2 normal = Vector2.Perpendicular((new Vector2(startPos.x, startPos.z) - new Vector2(endPos.x, endPos.z)));
            // Two samples per road width along the line, counting any height difference: 50 cells
            // at width 4 gives 25 stamps. Equal endpoints give no samples.
            normal = normal.normalized;
            // Random amplitude factor in 0.5..2.4 and 1 to 3 half-waves (the int maximum is
            // exclusive), so each call bends differently.
            float roadCurvative = UnityEngine.Random.Range(0.5f, 2.4f);
            int curveCount = UnityEngine.Random.Range(1, 4);

            for (int i = 0; i < sampleCount; i++)
            {
                // 1) get t-interpolation parameter
                float t = (float)i / Mathf.Max(1, sampleCount - 1);
                // 4) get width-based brush radius, but with the power of SIN! too much it was
                float brushRadius = (3f - Mathf.Sin(Mathf.Lerp(0f, 180f, t) * Mathf.Deg2Rad) * 1.5f) * width;
                // 5) get the point by lerping to destination, at the power of SIN! overshoot it then
                Vector3 newPos = Vector3.Lerp(startPos, endPos, t);
                // 6) finally, add a small oscilation orthodonal to the lerpless vector
                float oscEff = Mathf.Sin(Mathf.Lerp(0f, 180 * curveCount, t) * Mathf.Deg2Rad) * width * roadCurvative;
                // The radius is 3 × width at both ends and 1.5 × width at the midpoint. The
                // sideways offset is a sine over curveCount half-waves, zero at t = 0 and t = 1,
                // so the road still meets both endpoints. Height is stamped with hardness 0.25 to
                // y × heightScale.
                HeightBrush(ref localArray, limit, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius, newPos.y * heightScale, 0.25f, 1f);
                // Limit - 1 clamps the paint map one cell smaller than the height map. Half the
                // radius keeps the painted strip narrower than the flattened bed.
                PaintBrush(ref paintArray, limit - 1, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius * 0.5f, materialId, 0.8f, 1f);
            }
        }

        // applies a road between two points, 2x terrain resolution
        public static void RoadLine(ref float[,] localArray, ref float[,,] paintArray, int limit, Vector3 startPos, Vector3 endPos, float width, int materialId = 0)
        {
            // Endpoint y is treated as an offset above the ground cell under it, so both endpoints
            // must index inside the map. Fractions are truncated.
            startPos = startPos + Vector3.up * localArray[(int)startPos.x, (int)startPos.z];
            endPos = endPos + Vector3.up * localArray[(int)endPos.x, (int)endPos.z];
            // 2) sample count
            int sampleCount = Mathf.CeilToInt(2 * Vector3.Distance(startPos, endPos) / width);
            // 3) get normal
            Vector2 normal = Vector2.Perpendicular((new Vector2(startPos.x, startPos.z) - new Vector2(endPos.x, endPos.z)));
            normal = normal.normalized;
            float roadCurvative = UnityEngine.Random.Range(0.5f, 2.4f);
            int curveCount = UnityEngine.Random.Range(1, 4);
            for (int i = 0; i < sampleCount; i++)
            {
                // 1) get t-interpolation parameter
                float t = (float)i / Mathf.Max(1, sampleCount - 1);
                // 4) get width-based brush radius, but with the power of SIN! too much it was
                float brushRadius = (3f - Mathf.Sin(Mathf.Lerp(0f, 180f, t) * Mathf.Deg2Rad) * 1.5f) * width;
                // 5) get the point by lerping to destination, at the power of SIN! overshoot it then
                Vector3 newPos = Vector3.Lerp(startPos, endPos, t);
                // 6) finally, add a small oscilation orthodonal to the lerpless vector
                float oscEff = Mathf.Sin(Mathf.Lerp(0f, 180 * curveCount, t) * Mathf.Deg2Rad) * width * roadCurvative;
                // Unlike the overload above, the target height is y itself with no scale.
                HeightBrush(ref localArray, limit, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius, newPos.y, 0.25f, 1f);
                PaintBrush(ref paintArray, limit - 1, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius * 0.5f, materialId, 0.8f, 1f);
            }
        }

        // road line with arguments
        public static void RoadLineD(ref float[,] localArray, ref float[,,] paintArray, int limit, Vector3 startPos, Vector3 endPos, float width, int curves, float roadCurvative, int materialId = 0, bool invertPerp = false)
        {
            // 2) sample count
            int sampleCount = Mathf.CeilToInt(2 * Vector3.Distance(startPos, endPos) / width);
            // 3) get normal
            Vector2 normal = Vector2.Perpendicular((new Vector2(startPos.x, startPos.z) - new Vector2(endPos.x, endPos.z)));
            normal = normal.normalized;
            // InvertPerp bends the first wave to the other side.
            if (invertPerp)
                normal = -normal;
            for (int i = 0; i < sampleCount; i++)
            {
                // 1) get t-interpolation parameter
                float t = (float)i / Mathf.Max(1, sampleCount - 1);
                // 4) get width-based brush radius, but with the power of SIN! too much it was
                float brushRadius = width;
                brushRadius = (3f - Mathf.Sin(Mathf.Lerp(0f, 180f, t) * Mathf.Deg2Rad) * 1.5f) * width;
                // 5) get the point by lerping to destination, at the power of SIN! overshoot it then
                Vector3 newPos = Vector3.Lerp(startPos, endPos, t);

                // 6) finally, add a small oscilation orthodonal to the lerpless vector
                float oscEff = Mathf.Sin(Mathf.SmoothStep(0f, 180 * curves, t) * Mathf.Deg2Rad) * width * roadCurvative;
                // SmoothStep slows the phase near both ends, so the road leaves and joins the
                // endpoints straighter. Sin of 0 and of 180 × curves is still 0. Nothing is random
                // here, so the same arguments give the same road.
                HeightBrush(ref localArray, limit, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius, newPos.y, 0.25f, 1f);
                PaintBrush(ref paintArray, limit - 1, new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff), brushRadius * 0.5f, materialId, 0.8f, 1f);
            }
        }

        // road line with arguments
        public static Vector2[] GetRoadLinePoints(Vector3 startPos, Vector3 endPos, float width, int curves, float roadCurvative)
        {
            // 2) sample count
            int sampleCount = Mathf.CeilToInt(2 * Vector3.Distance(startPos, endPos) / width);
            // One point per stamp RoadLineD would make. The array is empty when the endpoints
            // coincide.
            Vector2[] result = new Vector2[sampleCount];

            // 3) get normal
            Vector2 normal = Vector2.Perpendicular((new Vector2(startPos.x, startPos.z) - new Vector2(endPos.x, endPos.z)));
            normal = normal.normalized;
            for (int i = 0; i < sampleCount; i++)
            {
                // 1) get t-interpolation parameter
                float t = (float)i / Mathf.Max(1, sampleCount - 1);
                // 5) get the point by lerping to destination, at the power of SIN! overshoot it then
                Vector3 newPos = Vector3.Lerp(startPos, endPos, t);

                // 6) finally, add a small oscilation orthodonal to the lerpless vector
                float oscEff = Mathf.Sin(Mathf.SmoothStep(0f, 180 * curves, t) * Mathf.Deg2Rad) * width * roadCurvative;
                // Same path as RoadLineD without invertPerp, as X/Z map coordinates.
                result[i] = new Vector2(newPos.x + normal.x * oscEff, newPos.z + normal.y * oscEff);
            }

            return result;
        }

        /// <summary>
        /// I didn't want to reprogram class with all the arguments
        /// </summary>
        /// <param name="curvative">curvature of the slope</param>
        private static float TransformHeight(bool isSlope, float baseHeight, float mapHeight, float curvative, float tInterp, int addition = 0)
        {
            float res = 0;

            // Core cells take baseHeight outright.
            if (!isSlope)
            {
                res = baseHeight;
            }
            else
            {
                // SmoothStep clamps its t, so cells past the rim keep mapHeight. Curvative above 1
                // widens the flat top: t = 0.5 with curvative 2 blends at 0.25.
                res = Mathf.SmoothStep(baseHeight, mapHeight, Mathf.Pow(tInterp, curvative));
            }

            return res;
        }

        /// <summary>
        /// an interesting way of generating noise using mather
        /// </summary>
        /// <param name="HeightMap">heightmap to modify</param>
        /// <param name="resolution">terrain res</param>
        /// <param name="heightMin">min height of noise (0 to 1)</param>
        /// <param name="heightMax">max height of noise (0 to 1)</param>
        /// <param name="scale">precision of noise (0.02 to 0.2)</param>
        public static void buildNoise(ref float[,] HeightMap, int resolution, float heightMin, float heightMax, float scale, bool randomizeOrigin = true)
        {
            Vector2 origin;

            // The random origin shifts the sample point by under one noise unit.
            if (randomizeOrigin)
            {
                origin = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            }
            else
            {
                origin = Vector2.zero;
            }

            for (int i = 0; i < resolution; i++)
            {
                for (int j = 0; j < resolution; j++)
                {
                    // Adds to the existing height rather than replacing it. Mathf.Lerp clamps, so
                    // each cell gains between heightMin and heightMax. Only the first resolution ×
                    // resolution cells are touched.
                    HeightMap[i, j] += Mathf.Lerp(heightMin, heightMax, Mathf.PerlinNoise(i * scale + origin.x, j * scale + origin.y));
                }
            }
        }

        public static float GetNoiseAtPoint(Vector2 pos, float heightMin, float heightMax, float scale, bool randomizeOrigin = true)
        {
            Vector2 origin;

            // With randomizeOrigin on, every call draws its own origin, so repeated calls do not
            // form one coherent field. Pass false for that.
            if (randomizeOrigin)
            {
                origin = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            }
            else
            {
                origin = Vector2.zero;
            }

            return Mathf.Lerp(heightMin, heightMax, Mathf.PerlinNoise(pos.x * scale + origin.x, pos.y * scale + origin.y));
        }
    }
}
