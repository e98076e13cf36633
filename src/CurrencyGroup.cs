/*
 * Keeps gold, gem and crystal balances as big numbers mirrored into persisted strings, plus a
 * float rune balance. load and resetData parse the strings into the big-number fields. Each later
 * add or pay changes the big number, then the matching change handler writes the string back,
 * saves it and raises a change event. load also copies a separate long rune entry into the float
 * rune entry when the long value is at least as large, then zeroes it.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class CurrencyGroup : DataGroup
    {
        /// <summary>
        /// Data ids of the persisted entries registered in the constructor.
        /// </summary>
        private const int ID_GOLD = 0;
        private const int ID_GEM = 1;
        private const int ID_RUNE_EX = 2;
        private const int ID_CRYSTAL = 3; //<! DiamondGem
        private const int ID_RUNE = 4;

        public CurrencyGroup(int pId)
            : base(pId)
        {
            mCurrentGold = (StringData)addData(StringData.create(ID_GOLD, "0"));
            mCurrentGem = (StringData)addData(StringData.create(ID_GEM, "0"));
            mCurrentRuneEx = (LongData)addData(LongData.create(ID_RUNE_EX));
            mCurrentCrystal = (StringData)addData(StringData.create(ID_CRYSTAL, "0")); //<! DiamondGem

            mCurrentRune = (FloatData)addData(FloatData.create(ID_RUNE));

            // These stay zero until load or resetData parses the stored strings, so calls made
            // earlier work on zero balances.
            mGoldValue = new BigNumberAlpha();
            mGemValue = new BigNumberAlpha();
            mCrystalValue = new BigNumberAlpha();
        }

        private StringData mCurrentGold;
        private StringData mCurrentGem;
        private StringData mCurrentCrystal;
        private FloatData mCurrentRune;

        private LongData mCurrentRuneEx;

        private BigNumberAlpha mGoldValue;
        private BigNumberAlpha mGemValue;
        private BigNumberAlpha mCrystalValue;

        public string getCurrentGold()
        {
            return mCurrentGold.getValue();
        }

        /// <summary>
        /// A null or empty stored value reads as "0", so updateValues gets a number string.
        /// </summary>
        public string getCurrentGem()
        {
            if (string.IsNullOrEmpty(mCurrentGem.getValue()))
                return "0";

            return mCurrentGem.getValue();
        }

        public string getCurrentCrystal() //<! DiamondGem
        {
            return mCurrentCrystal.getValue();
        }

        public string getGoldDistplay()
        {
            return mGoldValue.GetKKKString();
        }

        public string getGemDisplay()
        {
            return mGemValue.GetString(true);
        }

        public string getCrystalDisplay() //<! DiamondGem
        {
            return mCrystalValue.GetString(true);
        }

        /// <summary>
        /// A zero amount changes nothing and raises no event.
        /// </summary>
        public void addGold(BigNumberAlpha pGold)
        {
            if (pGold.CompareTo(0) != 0)
            {
                mGoldValue.Add(pGold);
                onGoldChange(pGold);
            }
        }

        public void addGem(BigNumberAlpha pGem)
        {
            if (pGem.CompareTo(0) != 0)
            {
                mGemValue.Add(pGem);
                onGemChange(pGem);
            }
        }

        public void addCrystal(BigNumberAlpha pCrystal) //<! DiamondGem
        {
            if (pCrystal.CompareTo(0) != 0)
            {
                mCrystalValue.Add(pCrystal);
                onCrystalChange(pCrystal);
            }
        }

        /// <summary>
        /// A balance equal to the price counts as affordable.
        /// </summary>
        public bool canPayGold(BigNumberAlpha pGold)
        {
            return mGoldValue.CompareTo(pGold) >= 0;
        }

        public bool canPayGem(BigNumberAlpha pGem)
        {
            return mGemValue.CompareTo(pGem) >= 0;
        }

        public bool canPayCrystal(BigNumberAlpha pGem) //<! DiamondGem
        {
            return mCrystalValue.CompareTo(pGem) >= 0;
        }

        /// <summary>
        /// With a zero price this returns whether the balance covers zero, without saving or
        /// raising an event. A nonzero price is subtracted only when it is affordable.
        /// </summary>
        public bool payGold(BigNumberAlpha pGold)
        {
            if (canPayGold(pGold))
            {
                if (pGold.CompareTo(0) != 0)
                {
                    mGoldValue.Subtract(pGold);
                    onGoldChange();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike payGold, a zero price returns true immediately. A shortfall logs a message and
        /// leaves the balance unchanged.
        /// </summary>
        public bool payGem(BigNumberAlpha pGem)
        {
            if (pGem.CompareTo(0) != 0)
            {
                if (mGemValue.CompareTo(pGem) >= 0)
                {
                    mGemValue.Subtract(pGem);
                    onGemChange();
                    return true;
                }

                Debug.Log("Not enough money!");

                return false;
            }

            return true;
        }

        public bool payCrystal(BigNumberAlpha pGem) //<! DiamondGem
        {
            if (pGem.CompareTo(0) != 0)
            {
                if (mCrystalValue.CompareTo(pGem) >= 0)
                {
                    mCrystalValue.Subtract(pGem);
                    onCrystalChange();
                    return true;
                }

                Debug.Log("Not enough money!");

                return false;
            }

            return true;
        }

        public float getCurrentRune()
        {
            return mCurrentRune.getValue();
        }

        /// <summary>
        /// Saves immediately and raises a rune event; payRune deducts by passing a negative amount
        /// here.
        /// </summary>
        public void addRune(float pRune)
        {
            mCurrentRune.addValue(pRune);
            mCurrentRune.save();

            onRuneChanged();
        }

        /// <summary>
        /// Same zero-price and shortfall handling as payGem, deducting through addRune with the
        /// amount negated.
        /// </summary>
        public bool payRune(float pRune)
        {
            if (pRune != 0)
            {
                if (getCurrentRune() >= pRune)
                {
                    addRune(-pRune);
                    return true;
                }

                Debug.Log("Not enough money!");

                return false;
            }

            return true;
        }

        public override void load()
        {
            base.load();

            var runeEx = mCurrentRuneEx.getValue();
            // This also runs when both entries are 0, and then writes 0 to each.
            if (runeEx >= getCurrentRune())
            {
                // Convert from 32bit to 64bit successfully --> remove runeEx
                mCurrentRuneEx.setValue(0);

                mCurrentRune.setValue(runeEx);
                mCurrentRune.save();
                mCurrentRuneEx.save();
            }

            // Must follow base.load so the big-number balances reflect the loaded strings.
            updateValues();
        }

        public override void resetData()
        {
            base.resetData();
            updateValues();
        }

        /// <summary>
        /// The added amount is passed on in the event. Payments pass null, so only positive
        /// additions count toward the gold achievement.
        /// </summary>
        private void onGoldChange(BigNumberAlpha pAddedGold = null)
        {
            mCurrentGold.setValue(mGoldValue.GetString(true));
            mCurrentGold.save();
            RGame.getInstance().getEventDispatcher().raise(new GoldChangeEvent(pAddedGold));

            if (pAddedGold != null && pAddedGold.CompareTo(0) > 0)
                GameData.getInstance().getObjectiveGroup().addAchievementGoldCount(pAddedGold);
        }

        private void onGemChange(BigNumberAlpha pAddedGem = null)
        {
            mCurrentGem.setValue(mGemValue.GetString(true));
            mCurrentGem.save();
            RGame.getInstance().getEventDispatcher().raise(new GemChangeEvent(pAddedGem));
        }

        private void onCrystalChange(BigNumberAlpha pAddCrystal = null) //<! DiamondGem
        {
            mCurrentCrystal.setValue(mCrystalValue.GetString(true));
            mCurrentCrystal.save();
            RGame.getInstance().getEventDispatcher().raise(new CrystalChangeEvent(pAddCrystal));
        }

        private void onRuneChanged()
        {
            RGame.getInstance().getEventDispatcher().raise(new RuneChangeEvent());
        }

        private void updateValues()
        {
            mGoldValue = BigNumberAlpha.Create(getCurrentGold());
            mGemValue = BigNumberAlpha.Create(getCurrentGem());
            mCrystalValue = BigNumberAlpha.Create(getCurrentCrystal());
        }

        /// <summary>
        /// Only gold is reset; gems, crystals and runes are kept. The zero balance is saved and
        /// announced with a null added amount.
        /// </summary>
        public void prestige()
        {
            mGoldValue = new BigNumberAlpha();

            onGoldChange();
        }
    }
}
