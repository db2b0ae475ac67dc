using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calmevia {
    public class CloudOnceBase {
        static bool initStarted = false, initialized = false;
        static List<Action> OnInitCallbacks = new List<Action>();

        /// <summary>
        /// Callbacks are queued on every call, but CloudOnce is initialized only on the first.
        /// </summary>
        protected static void InitCloud(Action onComplete) {
            if (onComplete != null) {
                OnInitCallbacks.Add(onComplete);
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
            foreach(var onInitCallback in OnInitCallbacks) {
                onInitCallback();
            };
        }
    }
}
