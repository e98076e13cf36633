/*
 * Shows one currency amount with its icon and text color, kept current by the game's event
 * dispatcher. A hub stays idle until one of the create methods sets its type code; that code then
 * decides which change event OnEnable subscribes to and which value updateInfo reads from
 * GameData. Change events, enabling and create all go through refresh, which either updates the
 * text at once or waits for the configured delay. The type code has to stay fixed while a listener
 * is registered, because OnDisable and OnDestroy choose the listener to remove from it.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CurrencyHub : MonoBehaviour
    {
        public Image currencyIcon;
        public Text currencyText;

        /// <summary>
        /// Delay in seconds before a refresh reaches the text; zero or less updates immediately. It
        /// is set only through setDelayUpdate.
        /// </summary>
        private float mDelayUpdate;

        /// <summary>
        /// Stays -1 until a create method runs. Codes 2 (rune) and 4 (crystal) are handled too; any
        /// other value subscribes to nothing and shows an empty amount.
        /// </summary>
        private int mCurrencyType = -1; //0 gold
        //1 gem

        RGame mRGame { get { return RGame.getInstance(); } }

        void OnEnable()
        {
            // A hub that has not been created yet neither subscribes nor refreshes, so its text
            // stays as it was laid out.
            if (mCurrencyType == -1)
                return;
            if (mCurrencyType == 0) mRGame.getEventDispatcher().addListener<GoldChangeEvent>(this.onGoldChange);
            if (mCurrencyType == 1) mRGame.getEventDispatcher().addListener<GemChangeEvent>(this.onGemChange);
            if (mCurrencyType == 2) mRGame.getEventDispatcher().addListener<RuneChangeEvent>(this.onRuneChange);
            if (mCurrencyType == 4) mRGame.getEventDispatcher().addListener<CrystalChangeEvent>(this.onCrystalChange);
            // Refreshing on enable picks up any change that happened while the hub was disabled
            // and not listening.
            this.refresh();
        }

        void OnDisable()
        {
            // Which listener is removed depends on the current mCurrencyType, so the type must not
            // change while subscribed except through create.
            if (mCurrencyType == 0) mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(this.onGoldChange);
            if (mCurrencyType == 1) mRGame.getEventDispatcher().removeListener<GemChangeEvent>(this.onGemChange);
            if (mCurrencyType == 2) mRGame.getEventDispatcher().removeListener<RuneChangeEvent>(this.onRuneChange);
            if (mCurrencyType == 4) mRGame.getEventDispatcher().removeListener<CrystalChangeEvent>(this.onCrystalChange);
        }

        void OnDestroy()
        {
            // Repeats the OnDisable removal when the object is destroyed.
            if (mCurrencyType == 0) mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(this.onGoldChange);
            if (mCurrencyType == 1) mRGame.getEventDispatcher().removeListener<GemChangeEvent>(this.onGemChange);
            if (mCurrencyType == 2) mRGame.getEventDispatcher().removeListener<RuneChangeEvent>(this.onRuneChange);
            if (mCurrencyType == 4) mRGame.getEventDispatcher().removeListener<CrystalChangeEvent>(this.onCrystalChange);
        }

        public void createGold()
        {
            // Each create method passes create a type code, an icon looked up by key, and a text
            // color.
            this.create(0, SpritesCollection.instance.GetOtherIcon("iconGold"), Utils.hexToColor("FFB800FF"));
        }

        public void createGem()
        {
            this.create(1, SpritesCollection.instance.GetOtherIcon("iconGem"), Utils.hexToColor("E880FFFF"));
        }

        public void createRune()
        {
            this.create(2, SpritesCollection.instance.GetOtherIcon("iconFood"), Utils.hexToColor("67E8FBFF"));
        }

        public void createCrystal()
        {
            this.create(4, SpritesCollection.instance.GetOtherIcon("iconEmeraldSmall"), Utils.hexToColor("33FF00FF"));
        }

        private void create(int pCurrencyType, Sprite pIcon, Color pTextColor)
        {
            UIHelper.setSprite(this.currencyIcon, pIcon);
            this.currencyIcon.SetNativeSize();
            this.currencyText.color = pTextColor;
            // The type is set after the visuals; a hub created while already enabled swaps its
            // listener here, since OnEnable will not run again until it is next enabled.
            bool subscribed = this.isActiveAndEnabled;
            // OnDisable has to run while the old code is still set, because it chooses which
            // listener to remove from mCurrencyType.
            if (subscribed) this.OnDisable();
            this.mCurrencyType = pCurrencyType;
            if (subscribed) this.OnEnable();
            else this.refresh();
        }

        private void onGoldChange(GoldChangeEvent pEvent)
        {
            // All four handlers ignore the event payload and just re-read the current amount
            // through refresh.
            this.refresh();
        }

        private void onGemChange(GemChangeEvent pEvent)
        {
            this.refresh();
        }

        private void onRuneChange(RuneChangeEvent pEvent)
        {
            this.refresh();
        }

        private void onCrystalChange(CrystalChangeEvent pEvent)
        {
            this.refresh();
        }

        public void refresh()
        {
            // Each call cancels any pending update and restarts the wait, so a burst of events
            // ends in one update. Example: with a delay of 0.5, events at 0.0 and 0.3 give a
            // single update at 0.8.
            if (this.mDelayUpdate > 0)
            {
                this.CancelInvoke("updateInfo");
                this.Invoke("updateInfo", this.mDelayUpdate);
            }
            else
            {
                this.updateInfo();
            }
        }

        private void updateInfo()
        {
            // Stays empty when the type code matches none of the branches below.
            string amount = string.Empty;
            CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();
            if (this.mCurrencyType == 0)
            {
                amount = currency.getGoldDistplay();
            }
            else if (this.mCurrencyType == 1)
            {
                amount = currency.getGemDisplay();
            }
            else if (this.mCurrencyType == 2)
            {
                // The rune count is formatted with no decimal digits, then passed through
                // formatUnit with 3.
                amount = LogicGeneral.formatUnit(currency.getCurrentRune().ToString("#"), 3);
            }
            else if (this.mCurrencyType == 4)
            {
                amount = currency.getCrystalDisplay();
            }
            UIHelper.setText(this.currencyText, amount);
        }

        public void setDelayUpdate(float pDelayUpdate)
        {
            // An update that is already pending keeps its old delay; the new value applies from
            // the next refresh.
            this.mDelayUpdate = pDelayUpdate;
        }

    }
}
