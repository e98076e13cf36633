/*
 * In Awake, fits the orthographic camera and every listed CanvasScaler to the screen's aspect
 * ratio, once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameResolutionManager : MonoBehaviour
    {
        public Camera gameCamera;
        public List<CanvasScaler> canvasList;

        private void Awake()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            float ratio = screenWidth * 1.0f / screenHeight;
            float maxRatio = 16.0f / 9.0f;
            float matchValue = 0;
            if (ratio <= maxRatio)
            {
                // Visible width is 2 × size × ratio, so this holds the width at 19.2 units. A 4:3
                // screen gives a size of 7.2, and 16:9 gives 5.4, which matches the else branch.
                gameCamera.orthographicSize = 19.2f / (2 * ratio);
            }
            else
            {
                gameCamera.orthographicSize = 5.4f;
                // Wider screens keep a fixed height and set canvas matching halfway between width
                // and height.
                matchValue = 0.5f;
            }

            int canvasCount = this.canvasList.Count;
            for (int i = 0; i < canvasCount; i++)
            {
                canvasList[i].matchWidthOrHeight = matchValue;
            }
        }
    }
}
