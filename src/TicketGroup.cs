/*
 * Tracks a capped ticket count that refills one ticket every two hours (7200 seconds) through a
 * TimerTask. The count and the timer are child data of this group, with ids 0 and 1. When the
 * timer finishes, its listener turns secondsRemain into a number of tickets to add and a time for
 * the next countdown. Using a ticket restarts the countdown if it is idle and the count is below
 * the cap.
 */
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class TicketGroup : DataGroup
    {
        private const int ID_TICKET_QUANTITY = 0;

        private const int ID_TICKET_TIMER = 1;

        private IntegerData mTicketQuantity;

        private TimerTask mTicketCountdown;

        public TicketGroup(int pId)
            : base(pId)
        {
            int maxTicket = GameConstants.MAXIMUM_TICKET, secondPerTicket = 2 * 3600;

            // The child ids 0 and 1 match ID_TICKET_QUANTITY and ID_TICKET_TIMER.
            mTicketQuantity = addData(IntegerData.create(0, maxTicket));
            mTicketCountdown = addData(new TimerTask(1, RGame.getInstance().getTimerTaskManager()));
            mTicketCountdown.setTaskFinishListener(delegate (TimerTask task, long secondsRemain)
            {
                #region add ticket after secondsOffline
                // Key is the number of tickets earned and Value is the time used for the next
                // countdown.
                KeyValuePair<int, long> secondCalc = Utils.calcModSeconds(secondPerTicket, secondsRemain);
                int ticketResult = secondCalc.Key;
                long timeReset = secondCalc.Value;

                int totalTicketNeedToAdd = getTotalTickets() + ticketResult;
                // Clamp so offline time can never push the count past the cap; a count already above
                // it is kept.
                if (totalTicketNeedToAdd > maxTicket)
                {
                    totalTicketNeedToAdd = System.Math.Max(getTotalTickets(), maxTicket);
                }
                mTicketQuantity.setValue(totalTicketNeedToAdd);
                #endregion
                // Once the count reaches the cap, the timer is left stopped; useTicket restarts it
                // later.
                bool isNotMaxTicket = totalTicketNeedToAdd < maxTicket;
                if (isNotMaxTicket)
                {
                    // A reset time of zero or less falls back to a full countdown, e.g. timeReset
                    // 0 gives 7200 seconds.
                    mTicketCountdown.start(timeReset <= 0 ? secondPerTicket : timeReset);
                }
            });
        }

        public int getTotalTickets()
        {
            return mTicketQuantity.getValue();
        }

        public long getTicketCooldownSeconds()
        {
            return mTicketCountdown.getRemainSeconds();
        }

        public bool isMaxTicket()
        {
            // Reads the same cap, GameConstants.MAXIMUM_TICKET, as maxTicket in the constructor.
            return getTotalTickets() >= GameConstants.MAXIMUM_TICKET;
        }

        public bool useTicket()
        {
            if (canUseTicket())
            {
                mTicketQuantity.addValue(-1);
                // The countdown restarts only when the count is below the cap and the timer is
                // idle, so spending several tickets in a row does not reset a countdown already in
                // progress.
                if (getTotalTickets() < GameConstants.MAXIMUM_TICKET && !mTicketCountdown.isRunning())
                {
                    mTicketCountdown.start(2 * 3600);
                }
                return true;
            }
            return false;
        }

        public bool canUseTicket()
        {
            return getTotalTickets() > 0;
        }

        public void addTicket(int pQuantity)
        {
            // Adds without checking the cap and without starting the countdown.
            mTicketQuantity.addValue(pQuantity);
        }
    }
}
