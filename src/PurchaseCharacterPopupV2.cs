/*
 * Variant of the card purchase popup that shows the character as a Spine avatar instead of a
 * static icon. It swaps the avatar's skin to match the character's rank. setInfo replaces any
 * earlier avatar with a fresh instance of the character's UI prefab and binds the collection's
 * fill material to it. The overridden rank-up effect flashes that material to white, changes the
 * skin while flashed, fades back and then plays a one-shot idle2 before looping idle. Everything
 * else, including purchases and the progress loop, comes from the base popup.
 */
using ralderix;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace IdleDefense
{
    public class PurchaseCharacterPopupV2 : PurchaseCharacterPopup
    {

        #region DECLARE

        /// <summary>
        /// Parent transform for the spawned avatar; its position also anchors the rank-up particle
        /// effect.
        /// </summary>
        [SerializeField] Transform mCharacterShow;
        SkeletonGraphic mCharacterAnim;
        GameObject mCurrentCharacterShow;
        /// <summary>
        /// Holds the PrefabCollection's own material object, so each _FillPhase change is made on
        /// that one shared material.
        /// </summary>
        Material mFillableWhiteMat;

        #endregion DECLARE

        #region PRIVATE_METHOD
        /// <summary>
        /// Skins whose names parse as integers are treated as ranks, and the requested rank is
        /// clamped into their range: with skins 1 to 3, rank 5 shows skin 3 and rank 0 shows skin
        /// 1. At least one such skin must exist, since Max on an empty list throws.
        /// </summary>
        public void setSkin(int pRank)
        {
            List<int> skins = new List<int>();
            foreach (var skin in mCharacterAnim.Skeleton.Data.Skins)
            {
                int temp = 0;
                bool isParsed = int.TryParse(skin.name, out temp);
                if (isParsed) skins.Add(temp);
            }
            int heighestRank = skins.Max();
            int lowestRank = skins.Min();
            if (pRank >= heighestRank)
            {
                pRank = heighestRank;
            }
            else if (pRank <= lowestRank)
            {
                pRank = lowestRank;
            }

            mCharacterAnim.Skeleton.SetSkin(pRank.ToString());
        }
        #endregion PRIVATE_METHOD

        #region OVERRIDE

        internal override void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            base.setInfo(pCharacterData, pDailyOfferIndex);
            PrefabCollection lPrefabCollection = PrefabCollection.instance;
            Transform characterAnimPrefab = lPrefabCollection.getAlliesAvatarUIPrefab(pCharacterData.getId());
            // With no avatar prefab for this id, the previous avatar, animation and material stay
            // in place.
            if (characterAnimPrefab != null)
            {
                if (mCurrentCharacterShow != null)
                {
                    // The old avatar is destroyed first so only one instance lives under
                    // mCharacterShow.
                    Destroy(mCurrentCharacterShow.gameObject);
                }
                mCurrentCharacterShow = Instantiate(characterAnimPrefab.gameObject, mCharacterShow);
                mCurrentCharacterShow.transform.localPosition = Vector3.zero;
                mCharacterAnim = mCurrentCharacterShow.GetComponentInChildren<SkeletonGraphic>();
                mCharacterAnim.material = lPrefabCollection.fillableWhiteMat;
                mFillableWhiteMat = lPrefabCollection.fillableWhiteMat;
                // Fill phase 0 starts the avatar uncoloured; the rank-up effect animates it toward
                // 1 for a white flash.
                mFillableWhiteMat.SetFloat("_FillPhase", 0);
                mCharacterAnim.play("idle", true);
                // The skeleton is initialized if needed because setSkin reads skin data from
                // Skeleton.
                if (mCharacterAnim.Skeleton == null)
                {
                    mCharacterAnim.Initialize(true);
                }
                setSkin(pCharacterData.getCurrentRank());
            }
        }

        /// <summary>
        /// Replaces the base effect without calling it: the waits total 2.4 seconds, during which
        /// iEProcess holds the bar still before the next rank.
        /// </summary>
        protected override System.Collections.IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            // A 0.3-second white flash starts; its id is stored so a new run can cancel it.
            int leanId = LeanTween.value(0, 1f, 0.3f).setOnUpdate((float val) =>
            {
                mFillableWhiteMat.SetFloat("_FillPhase", val);
            }).id;
            mLeanIds.Add(leanId);
            yield return new WaitForSeconds(0.2f);


            CanvasFX.playRankUpFX(mCharacterShow.transform.position);
            yield return new WaitForSeconds(0.2f);
            if (mCharacterAnim.Skeleton == null)
            {
                mCharacterAnim.Initialize(true);
            }
            // The skin changes while the avatar is flashed white, so the swap is hidden by the
            // flash.
            setSkin(pRank);
            showRankUpAuraFX(true);
            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            SkillData newSkill = getNewSkill(pRank);
            if (newSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
            }
            else
            {
                mImgSkillIcon.transform.parent.SetActive(false);
            }
            CanvasFX.playStarFX(mRankUpAuraFX.transform.position);
            // Fades the white fill back out over 2 seconds while the rank-up info shows.
            leanId = LeanTween.value(1, 0, 2f).setOnUpdate((float val) => {
                mFillableWhiteMat.SetFloat("_FillPhase", val);
            }).id;
            mLeanIds.Add(leanId);
            int lLeanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
            mLeanIds.Add(lLeanId);
            yield return new WaitForSeconds(0.35f);
            int lNextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(lNextTarget, lNextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, lNextTarget);
            yield return new WaitForSeconds(1.15f);
            // idle2 plays once; its completion callback returns to looping idle and fades the aura
            // out.
            mCharacterAnim.play("idle2", false, null, (e) =>
            {
                mCharacterAnim.play("idle", true);
                showRankUpAuraFX(false);

            });
            yield return new WaitForSeconds(0.5f);
            if (mCharacterAnim.Skeleton == null)
            {
                mCharacterAnim.Initialize(true);
            }
            // The rank skin is applied again after idle2 starts, and the skeleton is
            // re-initialized first if it has none.
            setSkin(pRank);
        }

        #endregion OVERRIDE
    }
}
