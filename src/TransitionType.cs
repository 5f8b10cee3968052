/*
 * An enum with a single value, Blind, which is also its default.
 */
using UnityEngine;

public enum TransitionType
{
    Blind
}
