/*
 * An enum of play modes; Play is 0, the default, and Unknown is the last value.
 */
using UnityEngine;

public enum PlayMode
{
    Play,
    Time,      
    Mole,
    Daily,
    NailIt,
    Tooth,
    Snake,
    Emoji,
    Find,
    Lenovo,
    Unknown
}
