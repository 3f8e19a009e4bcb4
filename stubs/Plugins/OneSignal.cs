// Stand-in for Com.OneSignal (OneSignal SDK): registers the phone for push and hands out its player id.
using System;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public interface IOneSignal
    {
        OneSignal.Builder StartInit(string appId);

        void IdsAvailable(IdsAvailableCallback callback);
    }
}

namespace Com.OneSignal
{
    public class OneSignal : IOneSignal
    {
        string playerId, pushToken;
        IdsAvailableCallback waiting;

        public static IOneSignal Current { get; } = new OneSignal();

        /// <summary>
        /// appId is ignored.
        /// </summary>
        public Builder StartInit(string appId) => new Builder(this);

        // Ids exist once registration ends; a callback given earlier gets them then.
        public void IdsAvailable(IdsAvailableCallback callback)
        {
            if (playerId == null)
                waiting += callback;
            else
                callback(playerId, pushToken);
        }

        public class Builder
        {
            readonly OneSignal oneSignal;

            internal Builder(OneSignal oneSignal)
            {
                this.oneSignal = oneSignal;
            }

            public void EndInit()
            {
                // The ids are new GUIDs made here, with no registration at the OneSignal service;
                // a second EndInit keeps them.
                oneSignal.playerId = oneSignal.playerId ?? Guid.NewGuid().ToString();
                oneSignal.pushToken = oneSignal.pushToken ?? Guid.NewGuid().ToString("N");
                var callback = oneSignal.waiting;
                oneSignal.waiting = null;
                callback?.Invoke(oneSignal.playerId, oneSignal.pushToken);
            }
        }
    }
}
