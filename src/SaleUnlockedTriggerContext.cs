/*
 * Context for the sale-unlock trigger, with a flag telling checks to ignore the unlocked-level
 * requirement.
 */
using UnityEngine;
public class SaleUnlockedTriggerContext : TriggerBaseContext
{
    public bool ignoreUnlockedLevel;
}
