/*
 * Previews a skill's effect area by placing and scaling one of two sprites. A range at least 1000
 * wide counts as full screen. In that case the full view is centered on the main camera's x at y
 * -0.5, with an x scale derived from the camera width. Otherwise the normal view moves to the
 * rect's x and y and scales with its width and height. A null skill leaves both views as they
 * were.
 */
using IdleDefense;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class SkillRangeViewer : MonoBehaviour
    {
        public Transform normalRangeView;
        public Transform fullRangeView;

        public void showRange(SkillBehavior pSkillBehavior)
        {
            if (pSkillBehavior != null)
            {
                Rect lRect = pSkillBehavior.getEffectRange();

                bool lIsFullScreen = lRect.width >= 1000f;
                UIHelper.setVisible(normalRangeView, !lIsFullScreen);
                UIHelper.setVisible(fullRangeView, lIsFullScreen);

                if (lIsFullScreen)
                {
                    Camera lMainCamera = CameraRenderer.instance.getMainCamera();

                    fullRangeView.transform.position = new Vector3(lMainCamera.transform.position.x, -0.5f, 0f);
                    // With a camera width of 12.8 this gives an x scale of 5; the y scale is fixed
                    // at 1.92.
                    fullRangeView.transform.localScale = new Vector3(UIHelper.getCameraSize(lMainCamera).x / 2.56f, 1.92f,0f);
                }
                else
                {
                    normalRangeView.transform.position = new Vector3(lRect.x, lRect.y);
                    // A range 3 wide and 2 high gives a scale of 3 × 2 / 2.56 = 2.34375 by 1.5625.
                    normalRangeView.transform.localScale = new Vector3(lRect.width * 2f / 2.56f, lRect.height * 2f / 2.56f);
                }
            }

        }

        public void hideRange()
        {
            UIHelper.setVisible(normalRangeView, false);
            UIHelper.setVisible(fullRangeView, false);
        }
    }
}
