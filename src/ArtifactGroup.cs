/*
 * Owns the player's artifacts, the number of artifact slots and a per-slot cost state, and
 * combines the artifacts into ally and enemy bonus totals. load builds artifact objects up to the
 * stored child count. postLoad trims anything beyond 35 with a rune refund, repairs slot states
 * and broken artifacts, then calls updateBonusInfo. Unlocking spends runes and refreshes both unit
 * groups; buying a slot spends gems priced by how many slots were already bought.
 */
using ralderix;
using UnityEngine;
using System.Collections.Generic;

namespace IdleDefense
{
    public class ArtifactGroup : DataGroup
    {
        const int ID_GROUP = 0;
        const int ID_SLOT = 1;
        const int ID_SLOT_COST_STATE = 2;

        /// <summary>
        /// Per-slot states kept in mSlotCostState; only STATE_COST_PURCHASE entries are counted by
        /// getSlotGemCost.
        /// </summary>
        const int STATE_COST_UNVAIABLE = -1;
        const int STATE_COST_FREE = 0;
        const int STATE_COST_MILESTONE = 1;
        const int STATE_COST_PURCHASE = 2;

        const int DEFAULT_ARTIFACT_SLOT = 5;

        DataGroup mArtifactList;
        IntegerData mArtifactSlot;
        IntArrayString mSlotCostState;

        BuffData mAlliesArtifactBonus;
        BuffData mEnemiesArtifactBonus;

        List<ArtifactBonus> mBonusInfoList;

        public ArtifactGroup(int pId) : base(pId)
        {
            mBonusInfoList = new List<ArtifactBonus>();
            BuffDataParser.parserArtifactBonus("Data/ArtifactBonus", mBonusInfoList);

            mArtifactList = addData(DataGroup.create(ID_GROUP));
            mArtifactSlot = addData(IntegerData.create(ID_SLOT, DEFAULT_ARTIFACT_SLOT));
            // The array is created with STATE_COST_UNVAIABLE passed as its second argument, then
            // the five starting slots are marked free.
            mSlotCostState = addData(IntArrayString.create(ID_SLOT_COST_STATE, STATE_COST_UNVAIABLE));
            for (int i = 0; i < DEFAULT_ARTIFACT_SLOT; i++)
            {
                mSlotCostState.addValue(STATE_COST_FREE);
            }

            // Both totals are rebuilt from scratch in updateBonusInfo.
            mAlliesArtifactBonus = new BuffData(0);
            mEnemiesArtifactBonus = new BuffData(0);
        }

        public ArtifactData getArtifactByIndex(int pIndex)
        {
            return mArtifactList.getDataByIndex<ArtifactData>(pIndex);
        }

        public int getTotalSlots()
        {
            return mArtifactSlot.getValue();
        }

        public int getTotalArtifactUnlocked()
        {
            return mArtifactList.size();
        }

        public BuffData getAlliesArtifactBonus()
        {
            return mAlliesArtifactBonus;
        }

        public BuffData getEnemiesArtifactBonus()
        {
            return mEnemiesArtifactBonus;
        }

        public List<ArtifactBonus> getBonusInfoList()
        {
            return mBonusInfoList;
        }

        public float getNextArtifactCost()
        {
            return LogicGeneral.calcArtifactUnlockCost(getTotalArtifactUnlocked());
        }

        public int getMaxArtifactSlot()
        {
            return 35;
        }

        public long getSlotGemCost()
        {
            // The price rises by 20 gems per slot already bought: none bought costs 20, three cost
            // 80, and four or more cost 100. Free and milestone slots are not counted.
            List<int> pList = mSlotCostState.listValues();
            int pCount = pList.Count;
            int pTotalPurchase = 0;
            for (int i = 0; i < pCount; i++)
            {
                if (pList[i] == STATE_COST_PURCHASE)
                {
                    pTotalPurchase++;
                }
            }
            switch (pTotalPurchase)
            {
                case 0:
                    return 20;
                case 1:
                    return 40;
                case 2:
                    return 60;
                case 3:
                    return 80;
                default:
                    return 100;
            }
        }

        public override void load()
        {
            base.load();
            // Artifact objects are created for each index from the present count up to
            // getLastChildAdded, so that mArtifactList.load runs with a child at each of those
            // indices.
            int pSize = mArtifactList.getLastChildAdded();
            int pLoaded = mArtifactList.size();
            for (int i = pLoaded; i < pSize; i++)
            {
                mArtifactList.addData<ArtifactData>(createArtifact(i));
            }
            mArtifactList.load();
        }

        public override void resetData()
        {
            base.resetData();
            // Artifacts are dropped outright, and both bonus totals are cleared with them.
            mArtifactList.getChildDatas().Clear();
            mAlliesArtifactBonus.resetData();
            mEnemiesArtifactBonus.resetData();
        }

        public override void postLoad()
        {
            base.postLoad();

            int pMaxSlot = getMaxArtifactSlot();
            int pTotalData = getTotalArtifactUnlocked();
            // Trims artifacts past the 35 cap, starting from the last index so that earlier
            // indices stay valid while deleting, and refunds each removed artifact's unlock cost
            // in runes. For example, 37 artifacts lose indices 36 and 35, and the refund is the
            // unlock cost computed for those two indices.
            if (pTotalData > pMaxSlot)
            {
                float payback = 0;
                for (int i = pTotalData - 1; i >= pMaxSlot; i--)
                {
                    payback += LogicGeneral.calcArtifactUnlockCost(i);
                    mArtifactList.deleteDataByIndex(i);
                }
                if (payback > 0)
                {
                    GameData.getInstance().getCurrencyGroup().addRune(payback);
                }
            }

            int pSlots = mArtifactList.size();
            // The slot count never stays below the number of artifacts held.
            if (mArtifactSlot.getValue() < pSlots)
            {
                mArtifactSlot.setValue(pSlots);
            }
            for (int i = 0; i < mArtifactSlot.getValue(); i++)
            {
                // Any slot within the count still marked STATE_COST_UNVAIABLE becomes a bought
                // slot, which also makes it count toward the next gem price.
                if (mSlotCostState.getValueAt(i) == STATE_COST_UNVAIABLE)
                {
                    mSlotCostState.setValueAt(i, STATE_COST_PURCHASE);
                }
            }

            int pTotalArtifact = getTotalArtifactUnlocked();
            for (int i = 0; i < pTotalArtifact; i++)
            {
                var pData = getArtifactByIndex(i);
                int pInfoID = pData.getInfoId();
                bool pVisible = true;
                List<ArtifactBonus> biList = getBonusInfoList();
                foreach (var bi in biList)
                {
                    if (bi.getId() == pInfoID)
                    {
                        pVisible = bi.isVisible();
                        break;
                    }
                }
                if (!pVisible) //update to new change in bonus table
                {
                    LogicGeneral.calcArtifactBonus(pData, this);
                }
            }

            // artifact upgrade cost is 0 when bug, recalc all artifact
            pTotalArtifact = getTotalArtifactUnlocked();
            for (int i = 0; i < pTotalArtifact; i++)
            {
                var pArtifactData = getArtifactByIndex(i);
                // An artifact is rebuilt when its base power is zero or less, its upgrade cost is
                // zero or less, or it has no buff effect; the checks stop at the first one that
                // applies.
                bool pNeedFixData = pArtifactData.getBasePower() <= 0f;
                if (!pNeedFixData)
                {
                    pNeedFixData = LogicGeneral.calcArtifactUpgradeCost(pArtifactData) <= 0f;
                    if (!pNeedFixData)
                    {
                        pNeedFixData = !pArtifactData.hasBuffEffect();
                    }
                }

                if (pNeedFixData) //reupdate all bonus to correct one by cost
                {
                    if (pArtifactData.getBasePower() <= 0)
                    {
                        // Missing power is regenerated from zero, as if the artifact had just been
                        // unlocked at index i.
                        pArtifactData.setBasePower(LogicGeneral.calcArtifactRunePower(0f, LogicGeneral.calcArtifactUnlockCost(i)));
                    }
                    LogicGeneral.calcArtifactBonus(pArtifactData, this);
                }
            }
            // Runs last so the totals reflect the repaired artifacts.
            updateBonusInfo();
        }

        public ArtifactData unlockNewArtifact(CurrencyGroup pCurrencyGroup)
        {
            // The new artifact gets an id equal to the current count, so ids line up with list
            // indices; on a failed payment nothing is added and null is returned.
            float cost = getNextArtifactCost();
            if (pCurrencyGroup.payRune(cost))
            {
                var pArtifactData = mArtifactList.addData<ArtifactData>(createArtifact(getTotalArtifactUnlocked()));
                pArtifactData.unlock(cost);
                LogicGeneral.calcArtifactBonus(pArtifactData, this);
                mArtifactList.save();
                // Refreshes ally and enemy attributes so the new bonus takes effect.
                onArtifactUnlockOrUpgrade();
                return pArtifactData;
            }
            return null;
        }

        public bool purchaseNewSlot(CurrencyGroup pCurrencyGroup)
        {
            BigNumberAlpha pCost = BigNumberAlpha.Create(getSlotGemCost());
            // The && short-circuits, so payGem is only attempted while the slot count is below the
            // 35 cap; the cost is read before the new slot changes the purchase count.
            if (getTotalSlots() < getMaxArtifactSlot() && pCurrencyGroup.payGem(pCost))
            {
                addNewSlot(false);
                return true;
            }
            return false;
        }

        public void onArtifactUnlockOrUpgrade()
        {
            var g = GameData.getInstance();
            g.getAlliesGroup().refreshAttributes();
            g.getEnemyGroup().refreshAttributes();
        }

        public bool checkUpgradeable(CurrencyGroup pCurrencyGroup, ArtifactData pArtifact)
        {
            return pArtifact.checkUpgradeable(pCurrencyGroup, this);
        }

        private ArtifactData createArtifact(int pId)
        {
            return new ArtifactData(pId, this);
        }

        public void updateBonusInfo()
        {
            mAlliesArtifactBonus.resetAllAtt();
            int pSize = mArtifactList.size();
            for (int i = 0; i < pSize; i++)
            {
                var artifactData = mArtifactList.getDataByIndex<ArtifactData>(i);
                artifactData.fillTo(mAlliesArtifactBonus);
            }
            // Only these three attributes of the ally total are mirrored to the enemy total.
            mEnemiesArtifactBonus.copyAttribulte(6, mAlliesArtifactBonus);
            mEnemiesArtifactBonus.copyAttribulte(1, mAlliesArtifactBonus);
            mEnemiesArtifactBonus.copyAttribulte(12, mAlliesArtifactBonus);

            // fill current value to artifact info
            for (int i = 0; i < mBonusInfoList.Count; i++)
            {
                ArtifactBonus pBonus = mBonusInfoList[i];
                pBonus.setCurrentAlloc(mAlliesArtifactBonus.getAttribute(pBonus.getId()));
            }

            // The pick-up gold buff is the bonus on a base of 100.
            int bonus = (int)LogicGeneral.calcBonusValue(100, this.mAlliesArtifactBonus, BuffData.ZERO, 24);
            GameProperties.getInstance().setPickUpGoldBuff(bonus);
        }

        public void addNewSlot(bool pFromMilestone)
        {
            if (mArtifactSlot.getValue() < getMaxArtifactSlot())
            {
                mArtifactSlot.addValue(1);
                mArtifactSlot.save();
                // The new slot takes the last index; milestone slots do not raise future gem
                // prices, but bought ones do.
                mSlotCostState.setValueAt(mArtifactSlot.getValue() - 1, pFromMilestone ? STATE_COST_MILESTONE : STATE_COST_PURCHASE);
            }
        }
    }
}
