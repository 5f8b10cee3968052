/*
 * Two serializable enums with implicit values from zero, so Locked and None are the default
 * values.
 */
using System;

[Serializable]
public enum WordStat
{
	Locked,
	Unskilled,
	Skilled,
}

[Serializable]
public enum ShowType
{
	None,
	Answer,
	Placeholder,
	Hint,
	Hidden,
}
