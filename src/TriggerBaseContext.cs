/*
 * Empty base context passed through trigger conditions and actions; subclasses add fields.
 */
using UnityEngine;

public class TriggerBaseContext
{
    public TriggerBaseContext()
    {
    }
}
