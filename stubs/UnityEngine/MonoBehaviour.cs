// Stand-in for the Unity engine (not the real engine): MonoBehaviour, the base of scripts.
// Its Awake / OnEnable / Start / Update / LateUpdate / OnDisable / OnDestroy are found by reflection and called
// in the engine's order by UnityEngine.Internal.Player, which the host drives frame by frame.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_onEnableCalled;
        internal bool m_started;

        public static void print(object message) { Debug.Log(message); }
    }
}
