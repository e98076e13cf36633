/*
 * Fills one reward row with a description, an icon and a quantity rounded by the "#" format and
 * passed through formatUnit.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ArtifactReward : MonoBehaviour
    {
        public RectTransform selfTransform;

        public Text description;
        public Text rewardQuantity;
        public Image icon;
    	
    	public void setReward(string pInfo, float pQuantity, Sprite pIcon)
        {
            description.text = pInfo;
            rewardQuantity.text = LogicGeneral.formatUnit(pQuantity.ToString("#"), 3);
            icon.sprite = pIcon;
        }
    }
}
