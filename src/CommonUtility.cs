/*
 * Declares WWWCallback, a delegate that takes one WWW object and returns nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public delegate void WWWCallback(WWW www);
