/*
 * Lists every boss from the boss fight manager along with the ticket count and refill timer. Each
 * enable reuses the pooled BossInfoShow entries, obtaining one per boss under the first entry's
 * parent and initializing it by index. It then starts a once-per-second loop that refreshes each
 * entry's timer and, while a ticket cooldown runs, the ticket texts.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BossIntroductionPanel : BasePanel
    {
        [SerializeField] List<BossInfoShow> mBossesInfo;

        [SerializeField] Text mTxtTicketQuantity;

        [SerializeField] Text mTxtTicketTime;

        bool mUpdateTicketCooldown;

        WaitForSeconds mUpdateDelay = new WaitForSeconds (1f);

        /// <summary>
        /// Read through GameData on every access instead of being cached, so it reflects the
        /// current data instance.
        /// </summary>
        private TicketGroup mTicketGroup {
            get {
                return GameData.getInstance ().getTicketGroup ();
            }
        }

        private BossFightManager mBossFightManager {
            get {
                return GameData.getInstance ().getBossFightManager ();
            }
        }

        protected override void OnEnable ()
        {
            base.OnEnable ();

            mTxtTicketQuantity.text = mTicketGroup.getTotalTickets().ToString ();

            mTxtTicketTime.text = "MAX";

            mUpdateTicketCooldown = mTicketGroup.getTicketCooldownSeconds () > 0;

            mBossesInfo.free ();

            int lTotal = mBossFightManager.getTotalUnits ();

            for (int i = 0; i < lTotal; i++) {

                // mBossesInfo must hold at least one serialized entry, whose parent is where each
                // obtained entry is placed.
                BossInfoShow lBossInfo = mBossesInfo.obtain (mBossesInfo[0].transform.parent);

                BossFightInfo lData = mBossFightManager.getBossFightInfoByIndex (i);

                lBossInfo.initialize (lData);

                lBossInfo.SetActive (true);
            }

            StartCoroutine (iEUpdateTimer ());
        }

        public override void initialize ()
        {
            base.initialize ();
        }

        internal List<BossInfoShow> getBossShows ()
        {
            return mBossesInfo;
        }

        IEnumerator iEUpdateTimer ()
        {
            while (true) {

                for (int i = 0; i < mBossesInfo.Count; i++) {
                    mBossesInfo [i].updateTimer ();
                }

                if (mUpdateTicketCooldown) {

                    TicketGroup ticketGross = GameData.getInstance ().getTicketGroup ();

                    long pSecond = ticketGross.getTicketCooldownSeconds ();

                    mTxtTicketTime.text = pSecond > 0 ? Utils.FormatTimeHHMMss (pSecond, true) : "MAX";

                    mTxtTicketQuantity.text = string.Format ("{0}", ticketGross.getTotalTickets ());

                    if (pSecond <= 0) {
                        // Once the cooldown has run out, the texts stay on MAX and the full count
                        // until the next enable checks the cooldown again.
                        mUpdateTicketCooldown = false;
                    }
                }

                yield return mUpdateDelay;
            }
        }
    }
}
