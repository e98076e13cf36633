/*
 * Holds power-up definitions loaded from a JSON resource, each with a persisted stock count, plus
 * a group that owns one timer per timed effect. PowerUpGroup creates four timer tasks under child
 * group 0 and fills child group 1 from the JSON rows. PowerUpData.use lowers stock, then either
 * passes the artifact-adjusted duration to onPowerUpUse, which starts or extends the matching
 * timer and raises events, or raises an offline-gold collection event. updatePowerUp maps which
 * timers are running to the speed, auto-play, damage and gold-drop settings in GameProperties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense{
	public class PowerUpData : DataGroup {
		public enum PowerUpType { BONUS_RUNE = 4 }

		public OnInfoChangedDelegate onInfoChanged;
		public delegate void OnInfoChangedDelegate();

		/// <summary>
		/// Definition fields are set once by init through create and are not persisted. Only
		/// mQuantityInStock, at child id 0, is stored.
		/// </summary>
		private int mPowerUpType;
		private int mBonusValue;
		private float mDuration;
		private int mGemPrice;
		private IntegerData mQuantityInStock;
		private Sprite mSprite;
		private string mIconName;
		private int mIdName;
		private bool mVisible;

		public PowerUpData(int pId) : base(pId) {
			mQuantityInStock = addData<IntegerData>(IntegerData.create(0, 0));
		}

		public int getPowerUpType(){
			return mPowerUpType;
		}

		public int getBonusValue()
		{
			return mBonusValue;
		}

		/// <summary>
		/// mDuration is treated as minutes and truncated to whole seconds, so 1.5 gives 90. Four
		/// types are scaled by the allies' artifact bonus for their own buff. GOLD and unlisted
		/// types keep the base value.
		/// </summary>
		public int getSecondsDuration() {
			GameData data = GameData.getInstance();
			int value = (int) (mDuration * 60);
			switch (mPowerUpType) {
				case (int) PowerUpTypes.GAME_SPEED:
					value = (int) LogicGeneral.calcBonusValue (value, data.getArtifactGroup ().getAlliesArtifactBonus(), BuffData.ZERO, new int[]{ (int)ArtifactBuff.TIME_POWER_SPEED });
					break;
				case (int) PowerUpTypes.AUTO_SKILL:
					value = (int) LogicGeneral.calcBonusValue (value, data.getArtifactGroup ().getAlliesArtifactBonus(), BuffData.ZERO, new int[]{ (int)ArtifactBuff.TIME_POWER_AUTO });
					break;
				case (int) PowerUpTypes.GOLD:
					break;
				case (int) PowerUpTypes.BOOST_GOLD:
					value = (int) LogicGeneral.calcBonusValue (value, data.getArtifactGroup ().getAlliesArtifactBonus(), BuffData.ZERO, new int[]{ (int)ArtifactBuff.TIME_POWER_GOLD });
					break;
				case (int) PowerUpTypes.BONUS_DAMAGE:
					value = (int) LogicGeneral.calcBonusValue (value, data.getArtifactGroup ().getAlliesArtifactBonus(), BuffData.ZERO, new int[]{ (int)ArtifactBuff.TIME_POWER_DAMAGE });
					break;
			}
			return value;
		}

		public string getDescription() {
			// The description is just the adjusted duration formatted as time.
			string strName = Utils.FormatTimeHMsFull(getSecondsDuration(),false);
			return strName;
		}

		public int getIdName()
		{
			return mIdName;
		}

		public string getDefaultName() {
			switch (mPowerUpType) {
				case (int)PowerUpTypes.GAME_SPEED:
					return "SPEED UP";
				case (int) PowerUpTypes.AUTO_SKILL :
					return "AUTO PLAY";
				case (int) PowerUpTypes.BONUS_DAMAGE :
					return "DMG UP";
				case (int) PowerUpTypes.GOLD :
					return "GOLD";
				case (int) PowerUpTypes.BOOST_GOLD :
					return "X2 GOLD DROP";
				default :
					return string.Empty;
			}
		}

		public bool isVisible()
		{
			return mVisible;
		}

		public int getGemPrice(){
			return mGemPrice;
		}

		/// <summary>
		/// Negative quantities subtract. The result is clamped at zero, saved, and then listeners
		/// are told. Stock 2 plus -5 gives 0.
		/// </summary>
		public void addToStock(int pQuantity) {
			mQuantityInStock.addValue(pQuantity);
			if (mQuantityInStock.getValue() < 0) {
				mQuantityInStock.setValue(0);
			}
			save();

			if (onInfoChanged != null) {
				onInfoChanged ();
			}
		}

		public int getQuantityInStock() {
			return mQuantityInStock.getValue();
		}

		/// <summary>
		/// Converts stock by total time: 3 units of 10 minutes into a 15-minute type gives 3 * 10 /
		/// 15 = 2, and 4 units give 2.67, rounded up to 3. The source is emptied. Unlike
		/// addToStock, nothing is saved or notified here. On a type mismatch, both stocks stay
		/// unchanged.
		/// </summary>
		public void transferPowerUp(PowerUpData pFrom) {
			if (pFrom.getType() != mPowerUpType) {
				Debug.Log ("Power up must be same type to be transfered");
				return;
			}

			float timeCalculator = pFrom.mQuantityInStock.getValue() * pFrom.mDuration / mDuration;
			mQuantityInStock.addValue(Mathf.CeilToInt(timeCalculator));
			pFrom.mQuantityInStock.setValue(0);
		}

		private void init(int pPowerType, int pBonusValue, float pDuration, int pGemPrice, string pIconName, int pIdName, bool pVisible){
			mPowerUpType = pPowerType;
			mBonusValue = pBonusValue;
			mDuration = pDuration;
			mGemPrice = pGemPrice;
			mIconName = pIconName;
			mIdName = pIdName;
			mVisible = pVisible;
		}

		/// <summary>
		/// Stock is lowered first without checking it against quantity, and addToStock clamps it at
		/// zero. onInfoChanged therefore fires once inside addToStock and again at the end. Types
		/// 0, 1, 2 and 4 go to the timer path and 3 to offline gold.
		/// </summary>
		public void use(int quantity, Transform pSource = null){
			addToStock(-quantity);
			switch(mPowerUpType){
			case 0:
			case 1:
			case 2:
			case 4:
				GameData.getInstance ().getPowerUpGroup ().onPowerUpUse (mPowerUpType, getSecondsDuration (), pSource);
				break;
			case 3:
				RGame.getInstance().getEventDispatcher().raise(new CollectOfflineGoldEvent{ offlineGold = getOfflineGold(), bonusWithAds = false });
				break;
			}
			if(onInfoChanged != null){
				onInfoChanged();
			}
		}

		/// <summary>
		/// Adds the gold the caller passes in, not the value from getOfflineGold.
		/// </summary>
		public void useOfflineGold(int quantity, BigNumberAlpha pGold)
		{
			addToStock(-quantity);
			GameData.getInstance().getCurrencyGroup().addGold(pGold);
		}

		internal BigNumberAlpha getOfflineGold() {
			return LogicGeneral.calcOfflineGold(getSecondsDuration(), -1, true);
		}

		public int getType(){
			return mPowerUpType;
		}

		/// <summary>
		/// Caches the icon on the first non-null result; a null lookup is retried on the next call.
		/// </summary>
		public Sprite getIcon() {
			if (mSprite != null) return mSprite;
			return mSprite = SpritesCollection.instance.GetPowerUpIcon(mIconName);
		}

		public static PowerUpData create(int pID, int pPowerType, int pBonusValue, float pDuration, int pGemPrice, string pIconName, int pIdName, bool pVisible) {
			PowerUpData data = new PowerUpData(pID);
			data.init(pPowerType, pBonusValue, pDuration, pGemPrice, pIconName, pIdName, pVisible);
			return data;
		}
	}

	[System.Serializable]
	public class PowerUpDataParse {
		public int id;
		public int type;
		public int bonusValue;
		public float duration;
		public int price;
		public string iconName;
		public int idName;
		public bool visible;
	}

	public class PowerUpGroup : DataGroup {
		private const string PATH = "Data/PowerUpData";

		private DataGroup mTaskGroup;
		private DataGroup mDataGroup;

		private TimerTask mGameSpeedTask;
		private TimerTask mAutoSkillTask;
		private TimerTask mBonusDamageTask;
		private TimerTask mBoostGoldTask;

		/// <summary>
		/// The task group takes child id 0 and the definitions take id 1, with timers 0 to 3 inside
		/// the task group.
		/// </summary>
		public PowerUpGroup(int pId) : base(pId) {
			mTaskGroup = addData<DataGroup>(DataGroup.create(0));
			TimerTaskManager taskManager = RGame.getInstance().getTimerTaskManager();
			mGameSpeedTask = mTaskGroup.addData<TimerTask>(new TimerTask(0, taskManager));
			mAutoSkillTask = mTaskGroup.addData<TimerTask>(new TimerTask(1, taskManager));
			mBonusDamageTask = mTaskGroup.addData<TimerTask>(new TimerTask(2, taskManager));
			mBoostGoldTask = mTaskGroup.addData<TimerTask>(new TimerTask(3, taskManager));

			mDataGroup = addData<DataGroup>(DataGroup.create(1));
			string jsonText = ParserUtils.getTextContent(PATH, true);

			PowerUpDataParse[] powerUps = JsonHelper.getJsonArray<PowerUpDataParse>(jsonText);
			for (int i = 0; i < powerUps.Length; i++) {
				mDataGroup.addData(PowerUpData.create(powerUps[i].id, powerUps[i].type, powerUps[i].bonusValue, powerUps[i].duration,
					powerUps[i].price, powerUps[i].iconName, powerUps[i].idName, powerUps[i].visible));
			}
		}

		public PowerUpData getPowerUpById(int pId) {
			return mDataGroup.getDataById<PowerUpData>(pId);
		}
		public PowerUpData getPowerUpByIndex(int pIndex) {
			return mDataGroup.getDataByIndex<PowerUpData>(pIndex);
		}

		/// <summary>
		/// Random.Range with ints excludes the upper bound, so the index is 0 to Count - 1. If no
		/// power-up is visible, indexing the empty list throws ArgumentOutOfRangeException.
		/// </summary>
		public PowerUpData getRandomPowerUp() {
			List<PowerUpData> powerUps = new List<PowerUpData>();
			foreach (PowerUpData data in mDataGroup.getChildDatas()) {
				if (data.isVisible())
					powerUps.Add(data);
			}
			return powerUps[UnityEngine.Random.Range(0 , powerUps.Count)];
		}

		/// <summary>
		/// Matches on type and on visibility equal to pVisible, so by default only visible entries
		/// are returned.
		/// </summary>
		public List<PowerUpData> getPowerupByType(int pType , bool pVisible = true)
		{
			List<PowerUpData> data = new List<PowerUpData>();
			foreach(PowerUpData powerData in mDataGroup.getChildDatas())
			{
				if(powerData.getType() == pType && powerData.isVisible() == pVisible)
					data.Add(powerData);
			}
			return data;
		}

		public int getTotalPowerUp() {
			return mDataGroup.size();
		}

		/// <summary>
		/// Returns null for GOLD and any other type without a timer.
		/// </summary>
		public TimerTask getTimerTaskByType(int pPowerUpType){
			switch(pPowerUpType){
				case (int) PowerUpTypes.GAME_SPEED:
				return mGameSpeedTask;
				case (int) PowerUpTypes.AUTO_SKILL:
				return mAutoSkillTask;
				case (int) PowerUpTypes.BONUS_DAMAGE:
				return mBonusDamageTask;
				case (int) PowerUpTypes.BOOST_GOLD:
				return mBoostGoldTask;
			}
			return null;
		}

		public override void postLoad() {
			base.postLoad();
		}

		/// <summary>
		/// While a timer runs, its effect is on: speed 2 (else 1), auto play on, bonus damage 200
		/// (else 0), gold drop 2 (else 1).
		/// </summary>
		public void updatePowerUp() {
			GameProperties.getInstance().setGameSpeed(mGameSpeedTask.isRunning() ? 2 : 1);
			GameProperties.getInstance().setAutoPlay(mAutoSkillTask.isRunning());
			GameProperties.getInstance().setBonusDamage(mBonusDamageTask.isRunning() ? 200 : 0);
			GameProperties.getInstance().setBoostGoldDrop(mBoostGoldTask.isRunning() ? 2 : 1);
		}

		/// <summary>
		/// A running timer is extended and an idle one is started, so two 300-second uses leave
		/// about 600 seconds. The event and the achievement count fire for every type, including
		/// ones with no timer.
		/// </summary>
		public void onPowerUpUse(int pType, int pSecondsDuration, Transform pSource){

			TimerTask task = null;
			if(pType == (int)PowerUpTypes.GAME_SPEED){
				task = mGameSpeedTask;
			}
			else if(pType == (int)PowerUpTypes.AUTO_SKILL){
				task = mAutoSkillTask;
			}
			else if(pType == (int)PowerUpTypes.BONUS_DAMAGE){
				task = mBonusDamageTask;
			}
			else if(pType == (int)PowerUpTypes.BOOST_GOLD){
				task = mBoostGoldTask;
			}

			if(task != null){
				if(task.isRunning()){
					task.addTimeSeconds(pSecondsDuration);
				}
				else{
					task.start(pSecondsDuration);
				}
				
			}

			EventDispatcher eventDispatcher = RGame.getInstance().getEventDispatcher();
			eventDispatcher.raise(new UsedPowerUpEvent{ powerUpType = pType,source = pSource});

			GameData.getInstance().getObjectiveGroup().addAchievementCount(ObjectiveData.AchivementType.UsedPowerUp, 1);
		}

	}
}
