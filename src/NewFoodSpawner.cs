/*
 * Hands out Food objects from a pool and places each spawned one under a shared parent
 * RectTransform. Initialize must run before any Spawn or Return. SetParent must come before
 * spawning, or items are parented to null. Deinitialize disposes the pool and clears both
 * references, so the spawner needs Initialize and SetParent again before reuse. The collection
 * Return overloads leave the caller's collection unchanged.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewFoodSpawner : MonoBehaviour
{
	[SerializeField]
	protected GameObject foodPrefab;

	public RectTransform parentTransform;

	protected MonoPooler<Food> foodsPooler;

	public NewFoodSpawner()
	{
	}

	public void Initialize()
	{
		this.foodsPooler = new MonoPooler<Food>(this.foodPrefab, 4, 4);
	}

	public void Deinitialize()
	{
		this.foodsPooler.Dispose();
		this.foodsPooler = null;
		this.parentTransform = null;
	}

	public void SetParent(RectTransform transform)
	{
		this.parentTransform = transform;
	}

	public Food Spawn()
	{
		Food food = this.foodsPooler.NextAvailableObject(true);
		food.SetParent(this.parentTransform);
		return food;
	}

	/// <summary>
	/// Calls the single Spawn count times, so each item is parented the same way; a count of 0
	/// yields an empty array.
	/// </summary>
	public Food[] Spawn(int count)
	{
		Food[] foodArray = new Food[count];
		for (int i = 0; i < count; i++)
		{
			foodArray[i] = this.Spawn();
		}
		return foodArray;
	}

	public void Return(Food food)
	{
		this.foodsPooler.AddObjectToPool(food);
	}

	public void Return(Food[] foods)
	{
		foreach (Food food in foods)
		{
			this.foodsPooler.AddObjectToPool(food);
		}
	}

	public void Return(List<Food> foods)
	{
		foreach (Food food in foods)
		{
			this.foodsPooler.AddObjectToPool(food);
		}
	}
}
