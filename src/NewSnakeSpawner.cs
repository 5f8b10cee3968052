/*
 * Pools NewSnakeBlock instances and parents each spawned block under parentTransform. Initialize
 * must come before Spawn or Return. Deinitialize disposes the pool and drops the parent, so the
 * spawner needs Initialize and SetParent again before reuse. The list and array Return overloads
 * hand every element back but leave the caller's collection unchanged, which is why the zone
 * clears its lists itself.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewSnakeSpawner : MonoBehaviour
{
	[SerializeField]
	protected GameObject blockPrefab;

	public RectTransform parentTransform;

	protected MonoPooler<NewSnakeBlock> blocksPooler;

	public NewSnakeSpawner()
	{
	}

	public void Initialize()
	{
		this.blocksPooler = new MonoPooler<NewSnakeBlock>(this.blockPrefab, 4, 4);
	}

	public void Deinitialize()
	{
		this.blocksPooler.Dispose();
		this.blocksPooler = null;
		this.parentTransform = null;
	}

	public void SetParent(RectTransform transform)
	{
		this.parentTransform = transform;
	}

	public NewSnakeBlock Spawn()
	{
		NewSnakeBlock newSnakeBlock = this.blocksPooler.NextAvailableObject(true);
		newSnakeBlock.SetParent(this.parentTransform);
		return newSnakeBlock;
	}

	/// <summary>
	/// Calls the single Spawn count times; a count of 0 yields an empty array.
	/// </summary>
	public NewSnakeBlock[] Spawn(int count)
	{
		NewSnakeBlock[] newSnakeBlockArray = new NewSnakeBlock[count];
		for (int i = 0; i < count; i++)
		{
			newSnakeBlockArray[i] = this.Spawn();
		}
		return newSnakeBlockArray;
	}

	public void Return(NewSnakeBlock block)
	{
		this.blocksPooler.AddObjectToPool(block);
	}

	public void Return(NewSnakeBlock[] blocks)
	{
		foreach (NewSnakeBlock newSnakeBlock in blocks)
		{
			this.blocksPooler.AddObjectToPool(newSnakeBlock);
		}
	}

	public void Return(List<NewSnakeBlock> blocks)
	{
		foreach (NewSnakeBlock newSnakeBlock in blocks)
		{
			this.blocksPooler.AddObjectToPool(newSnakeBlock);
		}
	}
}
