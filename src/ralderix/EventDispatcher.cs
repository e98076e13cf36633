using System;
using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// Calls the listeners of an event's exact class at once, in the order they were added.
    /// Listeners added or removed during a raise take effect from the next raise.
    /// </summary>
    public class EventDispatcher
    {
        public delegate void EventDelegate<T>(T pEvent) where T : GameEvent;

        private abstract class Channel
        {
            public abstract void raise(GameEvent pEvent);
        }

        private class Channel<T> : Channel where T : GameEvent
        {
            public EventDelegate<T> listeners;

            public override void raise(GameEvent pEvent)
            {
                EventDelegate<T> lListeners = listeners;
                if (lListeners != null)
                {
                    lListeners((T)pEvent);
                }
            }
        }

        private Dictionary<Type, Channel> mChannels = new Dictionary<Type, Channel>();

        public void addListener<T>(EventDelegate<T> pListener) where T : GameEvent
        {
            getChannel<T>().listeners += pListener;
        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public void removeListener<T>(EventDelegate<T> pListener) where T : GameEvent
        {
            getChannel<T>().listeners -= pListener;
        }

        public void raise(GameEvent pEvent)
        {
            Channel channel;
            if (mChannels.TryGetValue(pEvent.GetType(), out channel))
            {
                channel.raise(pEvent);
            }
        }

        private Channel<T> getChannel<T>() where T : GameEvent
        {
            Channel channel;
            if (!mChannels.TryGetValue(typeof(T), out channel))
            {
                channel = new Channel<T>();
                mChannels.Add(typeof(T), channel);
            }
            return (Channel<T>)channel;
        }
    }
}
