/*
 * Creates a transition effect chosen by type from a list of type-to-prefab pairs set in the
 * inspector.
 */
using UnityEngine;


using Object = UnityEngine.Object;

public class TransController : MonoSingleton<TransController>
{
    public Pair[] transitions;

    /// <summary>
    /// Linear search for the first pair with this type; it instantiates, initializes and enters a
    /// new transition, or returns null if none match.
    /// </summary>
    public TransitionBase OnTransition(TransitionType type)
    {
        for (int i = 0; i < transitions.Length; ++i)
        {
            Pair pair = transitions[i];
            if (pair.type == type)
            {
                var obj = Instantiate<TransitionBase>(pair.transition);
                obj.Initialize();
                obj.OnEnter();

                return obj;
            }
        }

        return null;
    }

    [System.Serializable]
    public class Pair
    {
        public TransitionType type;
        public TransitionBase transition;
    }
}
