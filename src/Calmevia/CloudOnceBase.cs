using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calmevia {
    public class CloudOnceBase {
        static bool initStarted = false, initialized = false;
        static List<Action> OnInitCallbacks = new List<Action>();

        /// <summary>
        /// Callbacks are queued until CloudOnce is initialized, which starts only on the first call;
        /// after that they run at once.
        /// </summary>
        protected static void InitCloud(Action onComplete) {
            if (onComplete != null) {
                if (initialized) onComplete(); else OnInitCallbacks.Add(onComplete);
            }

            if (initStarted) return;
            initStarted = true;
            CloudOnce.Cloud.OnInitializeComplete += OnCloudInit;
            CloudOnce.Cloud.Initialize(false, true, false);
        }

        /// <summary>
        /// The callback list is never cleared, so another completion would run every callback
        /// again.
        /// </summary>
        static void OnCloudInit() {
            initialized = true;
            foreach(var onInitCallback in OnInitCallbacks) {
                onInitCallback();
            };
        }
    }
}
