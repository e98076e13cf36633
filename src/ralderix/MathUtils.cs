using System;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    public static class MathUtils
    {
        /// <summary>
        /// Both bounds included: random(0, 99) gives one of 100 values.
        /// </summary>
        public static int random(int pMin, int pMax)
        {
            return UnityEngine.Random.Range(pMin, pMax + 1);
        }

        public static float random(float pMin, float pMax)
        {
            return UnityEngine.Random.Range(pMin, pMax);
        }

        public static T random<T>(List<T> pList)
        {
            return pList[UnityEngine.Random.Range(0, pList.Count)];
        }

        public static bool randomBoolean()
        {
            return UnityEngine.Random.Range(0, 2) == 0;
        }

        /// <summary>
        /// True with the odds pChance out of pTotal, e.g. (35, 100) is a 35% chance.
        /// </summary>
        public static bool randomChance(float pChance, float pTotal)
        {
            return UnityEngine.Random.Range(0f, pTotal) < pChance;
        }

        public static float abs(float pValue)
        {
            return Math.Abs(pValue);
        }

        public static int max(int pA, int pB)
        {
            return Math.Max(pA, pB);
        }

        public static float max(float pA, float pB)
        {
            return Math.Max(pA, pB);
        }

        public static float pow(float pValue, float pPower)
        {
            return (float)Math.Pow(pValue, pPower);
        }

        public static float sqrt(float pValue)
        {
            return (float)Math.Sqrt(pValue);
        }

        public static int floorToInt(float pValue)
        {
            return (int)Math.Floor(pValue);
        }

        public static bool approximately(float pA, float pB)
        {
            return Mathf.Approximately(pA, pB);
        }

        public static float distance(Vector3 pA, Vector3 pB)
        {
            return Vector3.Distance(pA, pB);
        }

        public static float sinDeg(float pDegrees)
        {
            return (float)Math.Sin(pDegrees * Mathf.Deg2Rad);
        }

        public static float cosDeg(float pDegrees)
        {
            return (float)Math.Cos(pDegrees * Mathf.Deg2Rad);
        }

        public static float sinRad(float pRadians)
        {
            return (float)Math.Sin(pRadians);
        }

        public static float cosRad(float pRadians)
        {
            return (float)Math.Cos(pRadians);
        }

        public static float atanRad(float pY, float pX)
        {
            return (float)Math.Atan2(pY, pX);
        }

        public static float atanDeg(float pY, float pX)
        {
            return atanRad(pY, pX) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// True when the whole rect lies inside the ellipse of radii pRx, pRy around pCenter; the
        /// ellipse is convex, so its four corners decide.
        /// </summary>
        public static bool rectInsideEllipse(Vector2 pCenter, float pRx, float pRy, Rect pRect)
        {
            return insideEllipse(pRect.xMin - pCenter.x, pRect.yMin - pCenter.y, pRx, pRy)
                && insideEllipse(pRect.xMax - pCenter.x, pRect.yMin - pCenter.y, pRx, pRy)
                && insideEllipse(pRect.xMin - pCenter.x, pRect.yMax - pCenter.y, pRx, pRy)
                && insideEllipse(pRect.xMax - pCenter.x, pRect.yMax - pCenter.y, pRx, pRy);
        }

        /// <summary>
        /// True when the rect touches the part of the ellipse between the angles pFromDeg and
        /// pToDeg (degrees, counter-clockwise from the right; a span of 360 or more is the whole
        /// ellipse). With pRightSide false the part is mirrored to face left. pDebug is not read.
        /// </summary>
        public static bool intersectOrOverlapEllipseRectangle(Vector2 pCenter, float pRx, float pRy, Rect pRect,
            float pFromDeg = 0f, float pToDeg = 360f, bool pRightSide = true, bool pDebug = false)
        {
            // Scaled by the radii, the ellipse becomes the unit circle at the origin and the rect
            // stays a rect; angles are still read in world units.
            float xMin = (pRect.xMin - pCenter.x) / pRx, xMax = (pRect.xMax - pCenter.x) / pRx;
            float yMin = (pRect.yMin - pCenter.y) / pRy, yMax = (pRect.yMax - pCenter.y) / pRy;
            if (!pRightSide)
            {
                float lXMin = xMin;
                xMin = -xMax;
                xMax = -lXMin;
            }
            float nearX = Mathf.Clamp(0f, xMin, xMax), nearY = Mathf.Clamp(0f, yMin, yMax);
            if (nearX * nearX + nearY * nearY > 1f)
            {
                return false;
            }
            if (pToDeg - pFromDeg >= 360f || (nearX == 0f && nearY == 0f))
            {
                return true;
            }
            float[] xs = { xMin, xMax }, ys = { yMin, yMax };
            foreach (float x in xs)
            {
                foreach (float y in ys)
                {
                    if (x * x + y * y <= 1f && inSector(x, y, pRx, pRy, pFromDeg, pToDeg))
                    {
                        return true;
                    }
                }
            }
            // The two straight edges of the part, from the centre to the ellipse.
            foreach (float deg in new float[] { pFromDeg, pToDeg })
            {
                float dx = cosDeg(deg) / pRx, dy = sinDeg(deg) / pRy;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                if (segmentHitsRect(dx / length, dy / length, xMin, xMax, yMin, yMax))
                {
                    return true;
                }
            }
            // The arc crossing an edge of the rect.
            for (int i = 0; i < 2; i++)
            {
                float x = xs[i], y = ys[i];
                if (x * x <= 1f)
                {
                    float h = (float)Math.Sqrt(1f - x * x);
                    if ((-h >= yMin && -h <= yMax && inSector(x, -h, pRx, pRy, pFromDeg, pToDeg))
                        || (h >= yMin && h <= yMax && inSector(x, h, pRx, pRy, pFromDeg, pToDeg)))
                    {
                        return true;
                    }
                }
                if (y * y <= 1f)
                {
                    float w = (float)Math.Sqrt(1f - y * y);
                    if ((-w >= xMin && -w <= xMax && inSector(-w, y, pRx, pRy, pFromDeg, pToDeg))
                        || (w >= xMin && w <= xMax && inSector(w, y, pRx, pRy, pFromDeg, pToDeg)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool insideEllipse(float pX, float pY, float pRx, float pRy)
        {
            return (pX * pX) / (pRx * pRx) + (pY * pY) / (pRy * pRy) <= 1f;
        }

        private static bool inSector(float pX, float pY, float pRx, float pRy, float pFromDeg, float pToDeg)
        {
            float deg = atanDeg(pY * pRy, pX * pRx);
            float offset = ((deg - pFromDeg) % 360f + 360f) % 360f;
            return offset <= pToDeg - pFromDeg;
        }

        /// <summary>
        /// Whether the segment from the origin to (pDx, pDy) meets the rect (Liang-Barsky).
        /// </summary>
        private static bool segmentHitsRect(float pDx, float pDy, float pXMin, float pXMax, float pYMin, float pYMax)
        {
            float t0 = 0f, t1 = 1f;
            float[] p = { -pDx, pDx, -pDy, pDy };
            float[] q = { -pXMin, pXMax, -pYMin, pYMax };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0f)
                {
                    if (q[i] < 0f)
                    {
                        return false;
                    }
                }
                else
                {
                    float t = q[i] / p[i];
                    if (p[i] < 0f)
                    {
                        t0 = Math.Max(t0, t);
                    }
                    else
                    {
                        t1 = Math.Min(t1, t);
                    }
                }
            }
            return t0 <= t1;
        }
    }
}
