/*
 * Hooks the background to the camera and sets the orthographic size so the view is 19.2 world
 * units wide; for example, 1920x1080 gives an aspect of 1.78 and a size of 5.4.
 */
using UnityEngine;

namespace IdleDefense
{
    public class TestEffectScene : MonoBehaviour
    {
        public Camera followCamera;
        public BackgroundController backgroundCtr;

        // Use this for initialization
        void Start()
        {
            backgroundCtr.setFollowCamera(followCamera);

            int a = Screen.width;
            int b = Screen.height;
            float c = (a * 1.0f) / b;
            followCamera.orthographicSize = 19.2f / (2 * c);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
