/*
 * Draws a star rating as child images of this transform. formatStar deals the count round-robin
 * over five slots and keeps only the slots holding the highest value. showStar gives each non-zero
 * slot a child image, reusing existing children or cloning firstStar, picks the sprite by the
 * slot's value, and hides the remaining children. The static overload creates the viewer from a
 * prefab on first use and reuses it through the ref argument.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

public class StarViewer : MonoBehaviour
{
    public Image firstStar;

    /// <summary>
    /// Counts visible children, which matches the last shown star count because showStar hides the
    /// rest.
    /// </summary>
    public int getStarVisible()
    {
        int lReturn = 0;
        for (int i = 0, m = transform.childCount; i < m; i++)
        {
            if (UIHelper.isVisible(transform.GetChild(i)))
            {
                lReturn++;
            }
        }
        return lReturn;
    }

    public StarViewer showStar(int pStar)
    {
        byte[] lStarData = formatStar(pStar);

        int lCountExistChild = transform.childCount;
        int lCountNeedShow = 0;

        // Non-zero slots always form a leading run, because dealing starts at slot 0, so child j
        // lines up with slot j.
        for (int j = 0, m = lStarData.Length; j < m; j++)
        {
            int lValue = lStarData[j];
            if (lValue > 0)
            {
                Transform lChild = null;
                if (j < lCountExistChild)
                {
                    lChild = transform.GetChild(j);
                }
                else
                {
                    // A clone is needed only when there are more stars to show than existing
                    // children.
                    lChild = UIHelper.instantiate(firstStar, transform).transform;
                }

                lChild.GetComponent<Image>().sprite = SpritesCollection.instance.getStarSprite(lStarData[j]);

                UIHelper.setVisible(lChild, true);

                lCountNeedShow++;
            }
        }

        if (lCountExistChild > lCountNeedShow)
        {
            for (int j = lCountNeedShow; j < lCountExistChild; j++)
            {
                UIHelper.setVisible(transform.GetChild(j), false);
            }
        }
        return this;
    }

    public static StarViewer showStar(ref StarViewer pInstance, int pStar, StarViewer pPrefab, Transform pParent, float pScale = 1f)
    {
        // A missing prefab returns the instance unchanged, which may still be null.
        if (pPrefab)
        {
            if (pInstance == null)
            {
                pInstance = UIHelper.instantiate(pPrefab, pParent);
                // The position is reset only on creation; the scale is applied on every call.
                pInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            }
            pInstance.transform.localScale = Vector3.one * pScale;
            return pInstance.showStar(pStar);
        }
        return pInstance;
    }

    /// <summary>
    /// Examples: 7 deals [2,2,1,1,1], max 2, giving [2,2,0,0,0]; 5 gives [1,1,1,1,1]; 0 or negative
    /// gives all zeros.
    /// </summary>
    public static byte[] formatStar(int pStar)
    {
        int lStar = pStar;
        byte[] lData = new byte[5];
        int lLineIndex = 0;
        int lMax = 0;
        while (lStar > 0)
        {
            lStar--;
            lData[lLineIndex]++;
            if (lMax < lData[lLineIndex])
            {
                lMax = lData[lLineIndex];
            }
            lLineIndex++;
            if (lLineIndex >= lData.Length)
            {
                lLineIndex = 0;
            }
        }

        // Slots below the maximum are dropped, so only the slots at the top level are shown.
        for (int i = 0; i < lData.Length; i++)
        {
            if (lData[i] < lMax)
            {
                lData[i] = 0;
            }
        }
        return lData;
    }
}
