/*
 * Holds a heart count and two timestamps, loaded once into a static instance from a cache file and
 * written back by Save; if loading yields null, the fallback is five hearts.
 */
using System;
using UnityEngine;

/// <summary>
/// 管理体力信息
/// </summary>
[System.Serializable]
public class HeartInfo
{
	private const string DATA_FILE = "/hi.dat";

	public int heartNum = 5;
	/// <summary>
	/// On a fresh instance, both times default to DateTime.MinValue.
	/// </summary>
	public DateTime startRecoverTime;
	public DateTime unlimitedEndTime;

	//体力信息
	public static HeartInfo info = HeartInfo.LoadInfo();
	/// <summary>
	/// 读取本地存储信息
	/// </summary>
	public static HeartInfo LoadInfo()
	{
		HeartInfo gameInfo = CacheUtil<HeartInfo>.Load(DATA_FILE);
		return gameInfo ?? new HeartInfo();
	}

	/// <summary>
	/// 存储信息
	/// </summary>
	public static void Save()
	{
		CacheUtil<HeartInfo>.Save(info, DATA_FILE);
	}
}
