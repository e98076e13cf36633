/*
 * Holds the stored attributes of an item (base buff, power, info id, a legacy long power and a
 * power distribution) as child data of one group, plus a runtime "real" power and buff that
 * override the base ones when set. Subclasses fill the real values through setRealData; every base
 * setter here clears them back to zero and null, so reads fall back to the stored base values
 * until they are set again.
 */
namespace IdleDefense {
  using ralderix;

  using UnityEngine;

  public abstract class BaseItemData : DataGroup {
    const int ID_BUFF = 0;
    const int ID_POWER_EX = 1;
    const int ID_INFO_ID = 2;
    const int ID_POWER_DISTRIBUTION = 3;
    const int ID_POWER = 4;
    
    protected BuffData mBuff;
    FloatData mPower;
    LongData mPowerEx;
    IntegerData mInfoId;
    protected BuffData mRealBuffData;
    float mRealPower;

    public abstract string getName();
    public abstract string getInfo();
    public abstract Sprite getIcon();
    public abstract int getStars();
    public abstract void updateRealAtt(bool pForce = false);

    public BaseItemData(int pId):base(pId) {
          mBuff = addData(new BuffData(ID_BUFF));
          mPowerEx = addData(LongData.create(ID_POWER_EX));
          mInfoId = addData(IntegerData.create(ID_INFO_ID));
          mPower = addData(FloatData.create(ID_POWER));
          FloatArrayString powerDistribution = addData(FloatArrayString.create(ID_POWER_DISTRIBUTION, 0.0f));
        }

    public float getBasePower() {
      return mPower.getValue();
    }

    public float getRealPower() {
      // Returns whichever is larger, so a real power below the stored base power (including the
      // cleared value 0) never lowers the result.
      return mRealPower > mPower.getValue() ? mRealPower : mPower.getValue();
    }

    public string getRarity() {
      return "unknown";
    }

    public BuffData getBaseBuffData() {
      return mBuff;
    }

    public BaseItemData setInfoId(int pInfoId) {
      mInfoId.setValue(pInfoId);
      return this;
    }
    
    public int getInfoId() {
      return mInfoId.getValue();
    }

    public BaseItemData setBasePower(float pRune) {
      mPower.setValue(pRune);
      return this;
    }
    
    /// <summary>
    /// Copies the other item's base buff, power and info id, persists them, then drops the cached
    /// real values, which no longer match the copied data.
    /// </summary>
    public void replace(BaseItemData pItemData) {
      mBuff.resetAllAtt();
      mBuff.copyAllAttributes(pItemData.getBaseBuffData());
      mPower.setValue(pItemData.getBasePower());
      mInfoId.setValue(pItemData.getInfoId());
      save();
      setRealData(0.0f, null);
    }
    
    public bool hasBuffEffect() {
      return getRealBuffData().hasBuffEffect();
    }
    
    public BaseItemData setAttribute(int pId, float pValue) {
      getBaseBuffData().setAttribute(pId, pValue);
      setRealData(0.0f, null);
      return this;
    }
    
    protected BaseItemData setRealData(float pPower, BuffData pBuffData) {
      mRealPower = pPower;
      mRealBuffData = pBuffData;
      return this;
    }
    
    protected BuffData getRealBuffData() {
      // A null real buff means none has been set since the last reset, so the stored base buff is
      // used.
      return mRealBuffData != null ? mRealBuffData : mBuff;
    }
    
    public override void load() {
      base.load();

      // Migrates an older save: if the long field is at least the float power (e.g. 500 vs 0), 500
      // moves into the float power and the long field is zeroed so this runs once.
      long legacyPowerEx = mPowerEx.getValue();
      if (legacyPowerEx >= mPower.getValue()) {
        mPowerEx.setValue(0L);
        mPower.setValue(legacyPowerEx);
      }
    }
    
    public BaseItemData resetAllAtt() {
      getBaseBuffData().resetAllAtt();
      setRealData(0.0f, null);
      return this;
    }

    public BaseItemData fillTo(BuffData pBuffData) {
      pBuffData.addAllAttributes(getRealBuffData());
      return this;
    }

    public void prestige() {
      resetAllAtt();
      setBasePower(0f);
      setInfoId(-1);
    }
  }
}
