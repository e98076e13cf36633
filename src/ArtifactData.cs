/*
 * Represents one unlocked artifact. Its name, description lines and icon come from the owning
 * ArtifactGroup's bonus list, matched by info id or attribute id. Its power is derived from the
 * rune cost through LogicGeneral, and its stars from that power.
 */
using System.Text;
using UnityEngine;

namespace IdleDefense
{
    public class ArtifactData : BaseItemData
    {
        public class DETAIL_ATTRIBUTES
        {
            public const int RUNE = ID.BUFF_PRESTIGE_REWARD;
        }

        /// <summary>
        /// The owning group, which supplies the bonus info list used by the name, info and icon
        /// lookups.
        /// </summary>
        ArtifactGroup mArtifactGroup;

        public ArtifactData(int pId, ArtifactGroup pArtifactGroup) : base(pId)
        {
            mArtifactGroup = pArtifactGroup;
        }

        public float getUpgradeCost()
        {
            return LogicGeneral.calcArtifactUpgradeCost(this);
        }

        public ArtifactGroup getArtifactGroup()
        {
            return mArtifactGroup;
        }

        /// <summary>
        /// Matches getInfoId against the bonus ids and returns "noname" when no bonus has that id.
        /// </summary>
        public override string getName()
        {
            var pAllArtifact = mArtifactGroup.getBonusInfoList();
            int pSize = pAllArtifact.Count;
            for (int i = 0; i < pSize; i++)
            {
                var pData = pAllArtifact[i];
                if (pData.getId() == getInfoId())
                {
                    return pData.getName();
                }
            }
            return "noname";
        }

        /// <summary>
        /// Builds one line per attribute whose value is positive and has matching bonus info,
        /// formatting the value with no decimals through formatUnit. Attributes at zero or without
        /// info are left out.
        /// </summary>
        public override string getInfo()
        {
            StringBuilder pBuilder = new StringBuilder();
            var pAllArtifact = mArtifactGroup.getBonusInfoList();
            var pBuff = getRealBuffData();
            var pAtts = pBuff.getAttIdList();
            int pAttSize = pAtts.Count;
            for (int i = 0; i < pAttSize; i++)
            {
                var pAttId = pAtts[i];
                float pValue = pBuff.getAttribute(pAttId);
                if (pValue > 0f)
                {
                    int pSize = pAllArtifact.Count;
                    for (int j = 0; j < pSize; j++)
                    {
                        var pData = pAllArtifact[j];
                        if (pData.getId() == pAttId)
                        {
                            pBuilder.Append(ralderix.Utils.formatString(Lang.get(pData.getTextId()), LogicGeneral.formatUnit(pValue.ToString("#"), 3)));
                            pBuilder.Append(System.Environment.NewLine);
                            break;
                        }
                    }
                }
            }
            return pBuilder.ToString();
        }


        public override Sprite getIcon()
        {
            var pAllArtifact = mArtifactGroup.getBonusInfoList();
            int pSize = pAllArtifact.Count;
            for (int i = 0; i < pSize; i++)
            {
                var pData = pAllArtifact[i];
                if (pData.getId() == getInfoId())
                {
                    return Utils.getArtifactIcon(pData.getImageId());
                }
            }
            return null;
        }

        /// <summary>
        /// Stars grow with power doubling from 200: power 200 or less is 1 star, 400 is 2; above
        /// the 15-star limit it stays at 15.
        /// </summary>
        public override int getStars()
        {
            // The thresholds are 100 times 2 to the i. A power of 500 fails 200 and 400 and passes
            // 800, so it returns 3.
            var pPower = getRealPower();
            for (int i = 1; i <= 15; i++)
            {
                if (pPower <= 100f * Mathf.Pow(2, i))
                {
                    return i;
                }
            }
            return 15;
        }

        public override void updateRealAtt(bool pForce = false)
        {
        }

        /// <summary>
        /// Only attributes this artifact holds above zero are checked; the limit flag comes from
        /// the bonus info in the global GameData artifact group, not from mArtifactGroup.
        /// </summary>
        public bool isMax(int pId)
        {
            float pBonus = mBuff.getAttribute(pId);
            if (pBonus > 0)
            {
                var pData = GameData.getInstance().getArtifactGroup().getBonusInfoList();
                for (int i = 0; i < pData.Count; i++)
                {
                    var pInfo = pData[i];
                    if (pInfo.getId() == pId)
                    {
                        return pInfo.isLimitReached();
                    }
                }
            }
            return false;
        }

        public void unlock(float pCost)
        {
            // The new base power is derived from the current base power and the rune cost paid.
            setBasePower(LogicGeneral.calcArtifactRunePower(getBasePower(), pCost));
        }

        /// <summary>
        /// This call pays the rune cost itself: true means payRune accepted the payment, and false
        /// means it refused.
        /// </summary>
        public bool checkUpgradeable(CurrencyGroup pCurrencyGroup, ArtifactGroup pArtifactGroup)
        {
            float pCost = getUpgradeCost();

            if (pCurrencyGroup.payRune(pCost))
            {
                return true;
            }

            return false;
        }
    }
}
