/*
 * Shows the boss arena: a row of three boss cards plus the player's ticket count and ticket refill
 * timer. Each enable builds the cards the first time the container is empty and pushes fresh fight
 * info from the boss fight manager into each card by index. It then starts a once-per-second loop
 * that ticks the card timers and, while a ticket cooldown is running, refreshes the ticket texts.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BossArenaScene : BasePanel
    {
        public Text textTicket;
        public Text textTicketTimer;
        public Transform bossCardList;
        public BossCard bossCardPrefab;

        List<BossCard> mBossCardList;

        /// <summary>
        /// Set on enable when a cooldown is pending; the update loop clears it once the cooldown
        /// reaches zero, so the ticket texts stop refreshing and stay on MAX.
        /// </summary>
        bool mUpdateTicketCoolDown;

        WaitForSeconds mUpdateDelay = new WaitForSeconds (1f);

        protected override void OnEnable ()
        {
            base.OnEnable ();

            TicketGroup ticketGross = GameData.getInstance ().getTicketGroup ();
            textTicket.setText (Utils.formatString ("{0}", new object[] { ticketGross.getTotalTickets () }));
            textTicketTimer.setText ("MAX");
            mUpdateTicketCoolDown = ticketGross.getTicketCooldownSeconds () > 0;

            int lBossQuantity = 3;

            if(bossCardList.childCount == 0)
            {
                mBossCardList = new List<BossCard> ();

                for (int i = 0; i < lBossQuantity; i++) {
                    BossCard lBossCard = bossCardPrefab.instantiate (bossCardList);
                    lBossCard.setScene (this);
                    mBossCardList.Add (lBossCard);

                    float lSpaceAmount = 440f;
                    // Cards are spaced 440 apart starting at -440, which gives x positions of
                    // -440, 0 and 440, with the middle card raised by 60.
                    lBossCard.transform.localPosition = (new Vector3 (-lSpaceAmount, 0f, 0f)) + new Vector3 (i * lSpaceAmount, i == 1 ? 60 : 0, 0f);
                }
            } 

            var lBossFightManager = GameData.getInstance ().getBossFightManager ();

            for (int i = 0; i < mBossCardList.Count; i++) {
                mBossCardList [i].setData (lBossFightManager.getBossFightInfoByIndex(i));
            }

            // A new loop starts on each enable; Unity stops a MonoBehaviour's coroutines when its
            // object is deactivated, so loops do not pile up across show and hide.
            StartCoroutine (onManagedUpdate ());
        }

        protected override void OnDisable ()
        {
            base.OnDisable ();
        }

        IEnumerator onManagedUpdate()
        {
            while (true) {

                for (int i = 0; i < mBossCardList.Count; i++) {
                    mBossCardList [i].updateTimer ();
                }

                if (mUpdateTicketCoolDown) {

                    TicketGroup ticketGross = GameData.getInstance ().getTicketGroup ();
                    long pSecond = ticketGross.getTicketCooldownSeconds ();
                    textTicketTimer.setText (pSecond > 0 ? Utils.FormatTimeHHMMss (pSecond, true) : "MAX");
                    textTicket.setText (Utils.formatString ("{0}", new object[] { ticketGross.getTotalTickets () }));

                    if (pSecond <= 0) {
                        mUpdateTicketCoolDown = false;
                    }
                }
                yield return mUpdateDelay;
            }
        }

        public List<BossCard> getBossCards ()
        {
            return mBossCardList;
        }
    }
}
