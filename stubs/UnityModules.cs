// Stand-ins for Unity's modules: Analytics, which prints each event; Unity Ads, an ad service: no ad is shown,
// a video ends at once as Finished; SceneManagement, over the host's scene builders; Events; UI (state only).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) =>
            Debug.Log("[analytics] " + customEventName + string.Concat(eventData?.Select(p => $" {p.Key}={p.Value}") ?? []));
    }
}

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        /// How the next video ends: Finished, unless a test's own call sets another.
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions showOptions = null) {
            Debug.Log("[ad] " + placementId);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// The host registers a builder for each scene, as Unity has a scene file.
        public static readonly Dictionary<string, Action> scenes = new();

        public static void LoadScene(string sceneName) => Engine.loading = new AsyncOperation { scene = sceneName, progress = 0.9f };
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.loading = new AsyncOperation { scene = sceneName };
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) {
                call();
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour {
        float fill = 1;
        public Sprite sprite;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
    }

    public class Button : Behaviour {
        public readonly UnityEvent onClick = new();
    }
}
