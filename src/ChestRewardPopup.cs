/*
 * Plays the chest-opening sequence: setInfo slides the chest into place and opens it, and each
 * press of the get-reward button then reveals the next entry of the reward list. When the list
 * runs out, the panel hides. Each reward is routed by type to a coroutine that shows a currency
 * effect, an item or power-up card, or a hero card whose progress bar fills and ranks up step by
 * step. The gate flag, counter, tween ids and running coroutine below are shared between the
 * button handler, the chest animation callbacks and these coroutines, so the next reward can
 * cancel the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ralderix;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IdleDefense
{
  public class ChestRewardPopup: BasePanel
  {
    [Header("* Config")]
    [SerializeField]
    AnimatedRewardView mRewardCardPrefab;
    [SerializeField]
    GameObject mInfoBox;

    [Header("* Reward info (Hero)")]
    [SerializeField]
    GameObject mHeroInfoBox;
    [SerializeField]
    Text mTxtRewardName;
    [SerializeField]
    Text mTxtBarValue;
    [SerializeField]
    Image mImgProcessBorder;
    [SerializeField]
    Image mImgProcessValue;
    [SerializeField]
    Text mTxtProcessValue;
    [SerializeField]
    Transform mChest;
    [SerializeField]
    Button mBtnGetReward;
    [SerializeField]
    Sprite normalBarSprite;
    [SerializeField]
    Sprite rareBarSprite;
    [SerializeField]
    Sprite epicBarSprite;
    [SerializeField]
    GameObject mCharacterShow;
    [SerializeField]
    Transform mCharacterAnimContainer;
    [SerializeField]
    AnimationCurve mHighlightCurve;
    [SerializeField]
    Text mTxtRankUpHP;
    [SerializeField]
    Text mTxtRankUpAtk;
    [SerializeField]
    Image mImgSkillIcon;

    [Header("* Reward info (Currency)")]
    [SerializeField]
    GameObject mCurrencyInfoBox;

    [Header("* Reward info (Power Up/Item)")]
    [SerializeField]
    GameObject mOtherInfoBox;

    [Header("* FX")]
    [SerializeField]
    Transform mChestPoint1;
    [SerializeField]
    Transform mChestPoint2;
    [SerializeField]
    ChestAnimation mChestAnimation;
    [SerializeField]
    Image mImgProcessBarBloom;

    /// <summary>
    /// Gate for openChest; the chest animation callbacks set it, and it is cleared as soon as a
    /// reward starts, so presses during an animation are ignored.
    /// </summary>
    bool mCanGetNextReward = false;
    /// <summary>
    /// Index of the next reward to show; reset in setInfo and incremented on every accepted
    /// openChest, including the call that closes the panel.
    /// </summary>
    int mRewardsCount = 0;
    AnimatedRewardView mRewardCard = null;
    Coroutine mProcessCoroutine = null;
    /// <summary>
    /// Ids of the LeanTweens started for the current hero reward, cancelled together when
    /// showReward moves on.
    /// </summary>
    List<int> leanIds = new List<int>();
    CustomFX mCustomFX;
    /// <summary>
    /// Holds the bar's integer value; its onValueChange callback plays the bar-run sound while a
    /// tween moves the number.
    /// </summary>
    ObservedValue<int> mObservedProgress;

    List<RewardWillShow> mRewardsWillShow;
    int mChestType;
    bool mIsFree;

    /// <summary>
    /// Resets the chest to its closed look before onDidShow runs.
    /// </summary>
    protected override void OnEnable()
    {
      mChestAnimation.close();
      onDidShow();
    }

    /// <summary>
    /// Hides the card, stops any currency effect and destroys the hero avatars spawned by
    /// iEPlayRankUpFX, so a reopened popup starts empty.
    /// </summary>
    protected override void OnDisable()
    {
      if (mRewardCard != null)
      {
        mRewardCard.gameObject.SetActive(false);
      }
      if (mCustomFX != null)
      {
        mCustomFX.stop();
        mCustomFX.enabled = false;
      }
      foreach (Transform child in mCharacterAnimContainer.transform)
      {
        Destroy(child.gameObject);
      }
      base.OnDisable();
    }

    /// <summary>
    /// Wires the button to openChest and creates the reward card only when none exists yet, under
    /// mInfoBox, hidden until a reward needs it.
    /// </summary>
    public override void initialize()
    {
      base.initialize();
      mType = PanelType.Popup;
      mBtnGetReward.onClick.AddListener(openChest);

      if (mRewardCard == null)
      {
        mRewardCard = Instantiate(mRewardCardPrefab, mInfoBox.transform).GetComponent<AnimatedRewardView>();
        mRewardCard.transform.localPosition = Vector2.zero;
        mRewardCard.transform.rotation = Quaternion.identity;
        mRewardCard.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Must be called with the reward list before any reward can show. It hides every info box,
    /// resets the counter and places the chest at pStartChestPoint, or at mChestPoint1 when none is
    /// given.
    /// </summary>
    public void setInfo(List<RewardWillShow> pRewardsWillShows, int pChestType, bool pIsFree, Transform pStartChestPoint)
    {
      mInfoBox.SetActive(false);
      mHeroInfoBox.SetActive(false);
      mCurrencyInfoBox.SetActive(false);
      mOtherInfoBox.SetActive(false);

      mRewardsWillShow = pRewardsWillShows;
      mRewardsCount = 0;
      mIsFree = pIsFree;
      mChestType = pChestType;

      mChestAnimation.setType(pChestType);
      mChestAnimation.close();

      if (pStartChestPoint != null)
      {
        mChest.transform.position = pStartChestPoint.transform.position;
      }
      else
      {
        mChest.transform.position = mChestPoint1.transform.position;
      }

      // After the 0.25 move to mChestPoint2, the open-chest sound plays; the opening animation's
      // callback then opens the gate and calls openChest directly, so the first reward appears
      // without a press.
      LeanTween.move(mChest.gameObject, mChestPoint2, 0.25f).setOnComplete(() => {
        SoundManager.PlayUISFX(SoundsCollection.KEY.open_chest);
        mChestAnimation.openChest(() => {
          {
            mCanGetNextReward = true;
            openChest();
          }
        });
      }
      );
    }

    /// <summary>
    /// Runs for both the automatic first reveal and button presses. It does nothing until the gate
    /// is open and the card reports it is available. It then shows reward mRewardsCount, or closes
    /// the chest and hides the panel once every reward has been shown. Example with two rewards:
    /// the calls at counts 0 and 1 show rewards, and the call at count 2 hides.
    /// </summary>
    void openChest()
    {
      if (!mCanGetNextReward || !mRewardCard.isAvailable())
      {
        return;
      }
      // Stops the previous currency effect before anything new is shown.
      if (mCustomFX != null)
      {
        mCustomFX.stop();
        mCustomFX.enabled = false;
      }
      mCanGetNextReward = false;
      if (mRewardsCount >= mRewardsWillShow.Count)
      {
        mChestAnimation.close();
        hidePanel();
      }
      else
      {
        showReward();
        // The gate reopens only when the chest's continue animation reports completion.
        mChestAnimation.contChest(() => {
          {
            {
              mCanGetNextReward = true;
            }
          }
        });
      }
      mRewardsCount++;
    }

    /// <summary>
    /// Shows the reward at mRewardsCount in the info box matching its type, after tearing down the
    /// previous reward's work.
    /// </summary>
    void showReward()
    {
      // A previous reward was started: cancel its tweens, make the bloom image active but fully
      // transparent, and stop its coroutine before the next one begins.
      if (mProcessCoroutine != null)
      {
        foreach (int i in leanIds)
        {
          LeanTween.cancel(i);
        }
        leanIds.Clear();
        mImgProcessBarBloom.SetActive(true);
        Color color = Color.white;
        color.a = 0;
        mImgProcessBarBloom.color = color;
        StopCoroutine(mProcessCoroutine);
      }
      mInfoBox.SetActive(true);
      mHeroInfoBox.SetActive(false);
      mCurrencyInfoBox.SetActive(false);
      mOtherInfoBox.SetActive(false);

      RewardWillShow tempRewardData = mRewardsWillShow[mRewardsCount];
      // Currency types hide the card and rely on a screen effect; hero, power-up and item types
      // show the card. Any other type leaves the info box empty.
      switch (tempRewardData.rewardType)
      {
      case RankingReward.GOLD:
      case RankingReward.HP:
      case RankingReward.CRYSTAL:
      case RankingReward.GEM:
        mRewardCard.SetActive(false);
        mProcessCoroutine = StartCoroutine(iEProcessCurrencyReward(tempRewardData));
        break;
      case RankingReward.HERO_COMMON:
      case RankingReward.HERO_RARE:
      case RankingReward.HERO_EPIC:
      case RankingReward.HERO_LEGEND:
        mRewardCard.SetActive(true);
        mProcessCoroutine = StartCoroutine(iEProcessRewardHero(tempRewardData));
        break;
      case RankingReward.POWER_UP:
      case RankingReward.ITEM:
        mRewardCard.SetActive(true);
        mProcessCoroutine = StartCoroutine(iEProcessRewardItemOrPowerUp(tempRewardData));
        break;
      }
    }

    /// <summary>
    /// Shows the hero card with the reward amount and colours the bar by rarity. It then animates
    /// the collected count toward each rank target in turn, playing the rank-up sequence every time
    /// a target is reached, and finally fills the remainder.
    /// </summary>
    IEnumerator iEProcessRewardHero(RewardWillShow reward)
    {
      SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
      mHeroInfoBox.SetActive(true);

      AlliesGroup alliesGroup = GameData.getInstance().getAlliesGroup();
      CharacterData characterData = alliesGroup.getUnitById(reward.rewardId);

      mRewardCard.transform.localPosition = Vector2.zero;
      mRewardCard.transform.rotation = Quaternion.identity;
      mRewardCard.show(characterData.getUnlockedIcon(), (int)reward.rewardAmount);

      // Rarities not listed keep whatever bar colour and border the previous reward left.
      switch (characterData.getRarity())
      {
      case CardRarity.COMMON:
        mImgProcessValue.color = Utils.hexToColor("57D2FFFF");
        mImgProcessBorder.sprite = normalBarSprite;
        break;
      case CardRarity.RARE:
        mImgProcessValue.color = Utils.hexToColor("E84FFFFF");
        mImgProcessBorder.sprite = rareBarSprite;
        break;
      case CardRarity.EPIC:
        mImgProcessValue.color = Utils.hexToColor("F6C547FF");
        mImgProcessBorder.sprite = epicBarSprite;
        break;
      }

      int currentRank = reward.preLevel;
      // preAmountStr must hold an integer, since int.Parse throws otherwise.
      int currentCollected = int.Parse(reward.preAmountStr);
      int nextTarget = characterData.getNextTargetOfRank(currentRank);

      // Rank 0 is displayed as rank 1, and the first rank-up in the loop adds this extra step, so
      // a hero at 0 moves to 2.
      int offsetRank = currentRank == 0 ? 1 : 0;
      mTxtBarValue.text = formatRank(currentRank + offsetRank);

      // Starting fill, e.g. 3 of 5 collected gives 0.6.
      mImgProcessValue.fillAmount = (float)currentCollected / nextTarget;
      mTxtProcessValue.text = string.Format("{0}/{1}", currentCollected, nextTarget);
      mTxtRewardName.text = characterData.getName();
      mObservedProgress = new ObservedValue<int>(currentCollected);
      mObservedProgress.onValueChange = () =>
      {
        SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade_bar_run);
      };
      int rewardQuantity = (int)reward.rewardAmount;

      // Example: 3 collected, target 5, reward 10, next target 10. First pass: 13 >= 5, the bar
      // runs 3 to 5, the rank rises, quantity becomes 8 and collected 0. Then 8 < 10 ends the
      // loop, and the tail below runs the bar from 0 to 8.
      while (rewardQuantity + currentCollected >= nextTarget)
      {
        bool wait = true;
        int leanId = LeanTween.value(currentCollected, nextTarget, GetTimeTween(nextTarget - currentCollected)).setOnUpdate((float increaseValue) =>
        {
          updateProgress(increaseValue, nextTarget);
        }).setOnComplete(() =>
        {
          wait = false;
        }).id;
        leanIds.Add(leanId);

        // Polls each frame until the tween's completion callback clears wait.
        while (wait)
        {
          yield return null;
        }

        ++currentRank;
        currentRank += offsetRank;
        offsetRank = 0;
        mTxtBarValue.text = formatRank(currentRank);
        // The bar does not continue until the rank-up sequence, including the player's tap, has
        // finished.
        yield return StartCoroutine(iEPlayRankUpFX(characterData, currentRank));
        rewardQuantity -= nextTarget - currentCollected;
        currentCollected = 0;
        nextTarget = characterData.getNextTargetOfRank(currentRank);
        mTxtProcessValue.text = string.Format("{0}/{1}", 0, nextTarget);
      }

      // Fills the leftover amount that does not reach the next target; nothing runs when the
      // reward landed exactly on a target.
      if (rewardQuantity > 0)
      {
        bool wait = true;
        int leanId = LeanTween.value(currentCollected, (currentCollected + rewardQuantity), GetTimeTween(rewardQuantity)).setOnUpdate((float increaseValue) =>
        {
          updateProgress(increaseValue, nextTarget);
        }).setOnComplete(() =>
        {
          wait = false;
        }).id;
        leanIds.Add(leanId);

        while (wait)
        {
          yield return null;
        }
      }
    }

    /// <summary>
    /// Shared by the tweens and the rank-up reset: writes the truncated value as text, the fraction
    /// as fill, and the observed value that triggers the bar sound.
    /// </summary>
    void updateProgress(double value, long target)
    {
      mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
      mImgProcessValue.fillAmount = (float)value / target;
      mObservedProgress.Value = (int)value;
    }

    /// <summary>
    /// 0.1 per unit, capped at 0.7: a gap of 2 takes 0.2, and any gap of 7 or more takes 0.7.
    /// </summary>
    float GetTimeTween(long value)
    {
      float time = (value) * 0.1f;
      return time > 0.7f ? 0.7f : time;
    }

    /// <summary>
    /// For gold, gem or crystal, plays a screen effect carrying the formatted amount and keeps it
    /// in mCustomFX, so openChest and OnDisable can stop it; the other cases only log.
    /// </summary>
    IEnumerator iEProcessCurrencyReward(RewardWillShow reward)
    {
      mCurrencyInfoBox.SetActive(true);

      switch (reward.rewardType)
      {
      case RankingReward.HP:
        Debug.Log("Gold not available yet!");
        break;
      case RankingReward.GOLD:
        mCustomFX = CanvasFX.playGoldFX(transform.position, reward.rewardAmountStr.formatUnit());
        break;
      case RankingReward.GEM:
        mCustomFX = CanvasFX.playGemFX(transform.position, reward.rewardAmountStr.formatUnit());
        break;
      case RankingReward.CRYSTAL:
        mCustomFX = CanvasFX.playCrytalFX(transform.position, reward.rewardAmountStr.formatUnit());
        break;
      case 9:
        Debug.Log("Rune not available yet!");
        break;
      }

      yield return null;
    }

    /// <summary>
    /// Shows the power-up or item icon on the card with the amount; items also raise the menu's
    /// new-item notification with the reward's item dictionary.
    /// </summary>
    IEnumerator iEProcessRewardItemOrPowerUp(RewardWillShow reward)
    {
      mOtherInfoBox.SetActive(true);

      if (reward.rewardType == RankingReward.POWER_UP)
      {
        PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();
        PowerUpData powerUpData = powerUpGroup.getPowerUpById(reward.rewardId);

        mRewardCard.transform.localPosition = Vector2.zero;
        mRewardCard.transform.rotation = Quaternion.identity;
        mRewardCard.show(powerUpData.getIcon(), (int)reward.rewardAmount);
      }
      else if (reward.rewardType == RankingReward.ITEM)
      {
        ItemAtt itemAtt = GameData.getInstance().getItemAtt(reward.rewardId);
        MenuScene.instance.showNewItemsNotification(reward.itemDic, null);

        mRewardCard.transform.localPosition = Vector2.zero;
        mRewardCard.transform.rotation = Quaternion.identity;
        mRewardCard.show(itemAtt.getIcon(), (int)reward.rewardAmount);
      }
      yield return null;
    }

    /// <summary>
    /// The rank is passed through max(1) before formatting, so rank 0 shows as 1.
    /// </summary>
    string formatRank(int rank)
    {
      return Utils.formatString("{0}", rank.max(1));
    }

    /// <summary>
    /// Rank-up sequence: sound and bar bloom, then the card's rank-up effect and bonus texts, with
    /// the skill badge shown only when a skill unlocks at this rank. A hero avatar then plays its
    /// intro with a white flash shaped by mHighlightCurve over 0.8. After 1.25 the sequence waits
    /// for a touch, removes the avatar, resets the bar to 0 of the new target and pauses 0.35.
    /// </summary>
    IEnumerator iEPlayRankUpFX(CharacterData pData, int pRank)
    {
      SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
      int leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
      leanIds.Add(leanId);
      yield return new WaitForSeconds(0.35f);//show for up effect
      mRewardCard.playRankUpFx();
      mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
      mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));

      SkillData newSkill = getNewSkill(pData, pRank);
      if (newSkill != null)
      {
        mImgSkillIcon.transform.parent.SetActive(true);
        mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
      }
      else
      {
        mImgSkillIcon.transform.parent.SetActive(false);
      }

      yield return new WaitForSeconds(0.15f);//wait for animation

      mCharacterShow.SetActive(true);

      var prefabCollection = PrefabCollection.instance;
      Transform prefab = prefabCollection.getAlliesAvatarUIPrefab(pData.getId());
      GameObject tempCharacterUI = Instantiate(prefab.gameObject, mCharacterAnimContainer) as GameObject;
      tempCharacterUI.transform.localPosition = Vector3.zero;
      SkeletonGraphic tempCharacterAnim = tempCharacterUI.GetComponentInChildren<SkeletonGraphic>();
      tempCharacterAnim.material = prefabCollection.fillableWhiteMat;
      Material fillableWhiteMat = prefabCollection.fillableWhiteMat;
      fillableWhiteMat.SetFloat("_FillPhase", 0);
      tempCharacterAnim.play("idle2", false,null, (e)=>
        {
          tempCharacterAnim.play("idle",true);
        });

      leanId = LeanTween.value(0, 1, 0.8f).setOnUpdate((float val) =>
      {
        float highlight = mHighlightCurve.Evaluate(val);
        fillableWhiteMat.SetFloat("_FillPhase", highlight);
      }).id;
      setSkin(pRank, tempCharacterAnim);

      yield return new WaitForSeconds(1.25f);

      // Only touch input counts, since checkTap reads no mouse state.
      while (!checkTap())
        yield return null;

      mCharacterShow.SetActive(false);
      Destroy(tempCharacterUI);

      int nextTarget = pData.getNextTargetOfRank(pRank);
      mTxtBarValue.text = formatRank(pRank);
      updateProgress(0, nextTarget);

      yield return new WaitForSeconds(0.35f);//wait for ui hide
    }

    /// <summary>
    /// Chooses the skin whose name is the rank number, clamped to the lowest and highest numeric
    /// skin names; e.g. with numeric skins 1 to 5, rank 7 gets skin 5 and rank 0 gets skin 1.
    /// Non-numeric skin names are ignored, and at least one numeric name is required because Max on
    /// an empty list throws.
    /// </summary>
    public void setSkin(int pRank, SkeletonGraphic pAnim)
    {
      List<int> skinIndices = new List<int>();
      foreach (Spine.Skin skin in pAnim.Skeleton.Data.Skins)
      {
        int index = 0;
        if (int.TryParse(skin.name, out index))
        {
          skinIndices.Add(index);
        }
      }
      int maxIndex = skinIndices.Max();
      int minIndex = skinIndices.Min();

      if (pRank >= maxIndex)
      {
        pRank = maxIndex;
      }
      else if (pRank <= minIndex)
      {
        pRank = minIndex;
      }
      pAnim.Skeleton.SetSkin(pRank.ToString());
    }

    /// <summary>
    /// True when any touch began this frame.
    /// </summary>
    internal bool checkTap()
    {
      bool touch = false;
      for (int i = 0; i < Input.touchCount; i++)
      {
        if (Input.GetTouch(i).phase == TouchPhase.Began)
        {
          touch = true;
        }
      }
      return touch;
    }

    /// <summary>
    /// The cast to int happens before multiplying by 100: rank 1 gives 100, rank 2 gives 1.5
    /// truncated to 1, so 100, and rank 3 gives 2.25 truncated to 2, so 200.
    /// </summary>
    protected string getRankUpValue(int pRank)
    {
      return ((int)Mathf.Pow(1.5f, pRank - 1) * 100).ToString().formatUnit();
    }

    /// <summary>
    /// Checks skill slots 0 to 2 and returns the first whose unlock rank equals pRank, or null.
    /// </summary>
    protected SkillData getNewSkill(CharacterData pCharacterData, int pRank)
    {
      HeroSkill skillData = pCharacterData.getSkillData();
      for (int i = 0; i < 3; i++)
      {
        SkillData data = skillData.getSkillByIndex(i);
        int unlockRank = data.getRankToUnlock();
        if (unlockRank == pRank)
          return data;
      }
      return null;
    }

    /// <summary>
    /// Does not call base.showPanel; only onDidShow runs.
    /// </summary>
    protected override void showPanel()
    {
      onDidShow();
    }

    public override void hidePanel()
    {
      mChestAnimation.close();
      base.hidePanel();
    }

    /// <summary>
    /// After hiding, a free chest of type 0 opens the review request popup when ShouldShowReivew
    /// returns false.
    /// </summary>
    protected override void onDidHide()
    {
      base.onDidHide();
      if (mChestType == 0
          && mIsFree
          && !GameData.getInstance().getPlayTrackingGroup().ShouldShowReivew()
      )
      {
        MenuScene.instance.showReviewRequestPopup();
      }
    }
  }
}
