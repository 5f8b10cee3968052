using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one round: scrolls blocks, food, bars and the finish line down past the snake, spawns
/// lines by distance, and steers the snake from mouse drags.
/// </summary>
public class NewSnakeOperatingZone : MonoBehaviour
{
	[SerializeField]
	protected Image bgImage;

	[SerializeField]
	protected SnakeHead snake;

	[SerializeField]
	protected GameObject SnakeTargetJoint;

	[SerializeField]
	protected RectTransform blocksTransform;

	[SerializeField]
	protected NewSnakeSpawner spawner;

	[SerializeField]
	protected NewFoodSpawner foodSpawner;

	[SerializeField]
	protected BarSpawner barSpawner;

	[SerializeField]
	protected FinishLine finishLinePrefab;

	[SerializeField]
	protected GameObject finishPoint;

	protected FinishLine finishLine;

	protected Vector2 snakeOriginalPosition;

	protected Vector2 blocksOriginalPosition;

	protected float speed;

	protected float cellDistance;

	protected float totalDistance;

	protected int currentLineIndex;

	protected List<NewSnakeBlock> currentActiveBlocks = new List<NewSnakeBlock>();

	protected List<Food> foods = new List<Food>();

	protected List<Bar> bars = new List<Bar>();

	protected bool isPlaying;

	protected bool isPaused;

	protected bool isGameEnded;

	/// <summary>
	/// Number of block hits still waiting for "snakeCollisionCompleted"; while above zero the
	/// scroll speed stays at 0.
	/// </summary>
	private int cdAmount;

	protected int remainingCount;

	protected Vector2 viewSize;

	/// <summary>
	/// Items whose y falls to one view height plus 230 below the origin are returned to their
	/// pools.
	/// </summary>
	protected float finalPoint;

	private float originMouseX = float.MinValue;

	private float targetAnchorX = float.MinValue;

	private GameLevel levelInfo;

	private int levelIndex;

	private List<TimeDeltaAction> actions;

	public NewSnakeOperatingZone()
	{
	}

	public void Initialize()
	{
		this.viewSize = this.blocksTransform.rect.size;
		this.actions = new List<TimeDeltaAction>();
		this.snakeOriginalPosition = this.snake.myRectTransform.anchoredPosition;
		this.blocksOriginalPosition = this.blocksTransform.anchoredPosition;
		this.spawner.Initialize();
		this.spawner.SetParent(this.blocksTransform);
		this.foodSpawner.Initialize();
		this.foodSpawner.SetParent(this.blocksTransform);
		this.barSpawner.Initialize();
		this.barSpawner.SetParent(this.blocksTransform);
		this.snake.OnInit();
		// Each listener added here must be removed in Deinitialize with the same event name and
		// handler.
		Reg.EventDispatcher.AddEventListener<AppEvent<NewSnakeBlock>>("snakeCollision", new Action<AppEvent<NewSnakeBlock>>(this.OnSnakeCollision), false);
		Reg.EventDispatcher.AddEventListener<AppEvent<Food>>("foodCollision", new Action<AppEvent<Food>>(this.OnFoodCollision), false);
		Reg.EventDispatcher.AddEventListener<AppEvent>("snakeCollisionCompleted", new Action<AppEvent>(this.OnSnakeCollisionCompleted), false);
	}

	public void Deinitialize()
	{
		this.isPlaying = false;
		this.isPaused = true;
		this.isGameEnded = true;
		this.actions = null;
		Reg.EventDispatcher.RemoveEventListener<AppEvent>("snakeCollisionCompleted", new Action<AppEvent>(this.OnSnakeCollisionCompleted));
		Reg.EventDispatcher.RemoveEventListener<AppEvent<Food>>("foodCollision", new Action<AppEvent<Food>>(this.OnFoodCollision));
		Reg.EventDispatcher.RemoveEventListener<AppEvent<NewSnakeBlock>>("snakeCollision", new Action<AppEvent<NewSnakeBlock>>(this.OnSnakeCollision));
		// Pools get their items back before the spawners are disposed, as the Return calls still
		// need the pools.
		this.ReturnToPool();
		this.currentActiveBlocks = null;
		this.ReturnToFoodPool();
		this.foods = null;
		this.ReturnToBarPool();
		this.bars = null;
		this.spawner.Deinitialize();
		this.spawner = null;
		this.foodSpawner.Deinitialize();
		this.foodSpawner = null;
		this.barSpawner.Deinitialize();
		this.barSpawner = null;
		this.snake.OnDispose();
		this.snake = null;
		this.finishLine = null;
	}

	private void ReturnToPool()
	{
		this.spawner.Return(this.currentActiveBlocks);
		this.currentActiveBlocks.Clear();
	}

	private void ReturnToFoodPool()
	{
		this.foodSpawner.Return(this.foods);
		this.foods.Clear();
	}

	private void ReturnToBarPool()
	{
		this.barSpawner.Return(this.bars);
		this.bars.Clear();
	}

	/// <summary>
	/// A finish line left from an earlier round is destroyed so the new round starts without one.
	/// </summary>
	public void StartRun(GameLevel gameLevel, int remainingCount)
	{
		if (null != this.finishLine)
		{
			UnityEngine.Object.Destroy(this.finishLine.gameObject);
			this.finishLine = null;
		}
		this.levelInfo = gameLevel;
		this.levelIndex = 0;
		this.remainingCount = remainingCount;
		this.cdAmount = 0;
		this.isGameEnded = false;
		this.UpdateCurrentSpeed();
		this.cellDistance = 200f;
		this.totalDistance = 0f;
		this.currentLineIndex = 1;
		// For example, with a 1000-high view, items are recycled once they are below -1230.
		this.finalPoint = -this.viewSize.y - 230f;
		this.blocksTransform.anchoredPosition = this.blocksOriginalPosition;
		this.snake.myRectTransform.anchoredPosition = this.snakeOriginalPosition;
		this.snake.OnReset(this.levelInfo.InitLength);
		this.isPlaying = true;
		this.isPaused = false;
		// float.MinValue marks "no drag yet" and "target not taken from the snake yet".
		this.originMouseX = float.MinValue;
		this.targetAnchorX = float.MinValue;
		this.ReturnToPool();
		this.ReturnToFoodPool();
		this.ReturnToBarPool();
		this.SpawnBlocks(false);
	}

	/// <summary>
	/// Keeps positions and spawned lines, unlike StartRun; only counters and flags are reset.
	/// </summary>
	public void ContinuePlay(int remainingCount)
	{
		this.remainingCount = remainingCount;
		this.isPlaying = true;
		this.isPaused = false;
		this.cdAmount = 0;
		this.isGameEnded = false;
	}

	public void Pause()
	{
		if (this.isPlaying)
		{
			this.isPaused = true;
		}
	}

	public void Resume()
	{
		this.isPaused = false;
		this.UpdateCurrentSpeed();
	}

	protected void SpawnBlocks(bool shouldArrange = false)
	{
		// After the last line, only the finish line is spawned, and only once.
		if (this.levelIndex >= this.levelInfo.Lines.Count)
		{
			if (null == this.finishLine)
			{
				this.finishLine = UnityEngine.Object.Instantiate<FinishLine>(this.finishLinePrefab);
				this.finishLine.myRectTransform.SetParent(this.spawner.parentTransform, false);
			}
		}
		else
		{
			GameLine item = this.levelInfo.Lines[this.levelIndex++];
			int length = (int)item.Cells.Length;
			float single = 20f;
			// Cells share the width with 20-unit gaps, capped at 300 wide and the extra going into
			// the gaps; e.g. a 1000-wide view with 3 cells gives 320, so cells are 300 and gaps
			// 40.
			Vector2 vector2 = new Vector2((this.viewSize.x + single) / (float)length - single, 180f);
			if (vector2.x > 300f)
			{
				single += vector2.x - 300f;
				vector2.x = 300f;
			}
			// Left edge that centres the row; with the numbers above it is (40 - 3*340)/2 = -490.
			float single1 = (single - (float)length * (vector2.x + single)) * 0.5f;
			// This shuffled index list is never read; cells are placed in their data order.
			List<int> list = Enumerable.Range(0, length).ToList<int>();
			list.Shuffle<int>(new int?());
			for (int i = 0; i < length; i++)
			{
				GameCell cells = item.Cells[i];
				Vector2 vector21 = new Vector2(single1 + vector2.x * 0.5f + (float)i * (vector2.x + single), (vector2.y + 50f) * 0.5f);
				switch (cells.Type)
				{
					case GameCellType.Empty:
					{
						break;
					}
					case GameCellType.Answer:
					case GameCellType.Barrier:
					{
						NewSnakeBlock newSnakeBlock = this.spawner.Spawn();
						newSnakeBlock.myRectTransform.anchoredPosition = vector21;
						newSnakeBlock.SetSize(vector2);
						newSnakeBlock.SetData(cells);
						this.currentActiveBlocks.Add(newSnakeBlock);
						break;
					}
					case GameCellType.Food:
					{
						Food food = this.foodSpawner.Spawn();
						food.myRectTransform.anchoredPosition = vector21;
						food.SetSize(vector2);
						this.foods.Add(food);
						break;
					}
					case GameCellType.Bar:
					{
						Bar bar = this.barSpawner.Spawn();
						// A bar sits half a slot to the left, on the gap before its cell, and is
						// 30 wide.
						bar.myRectTransform.anchoredPosition = vector21 - new Vector2(0.5f * (vector2.x + single), 0f);
						bar.SetSize(new Vector2(30f, vector2.y));
						this.bars.Add(bar);
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}
	}

	private void OnSnakeCollision(NewSnakeBlock block)
	{
		if (block.cellInfo.IsAnswer)
		{
			block.Match();
			this.snake.AddParticles(true);
			Reg.EventDispatcher.DispatchEvent<AppEvent<bool, string>>(new AppEvent<bool, string>("roundWord", true, block.cellInfo.Word));
			Reg.EventDispatcher.DispatchEventWith<Vector3>("addDiamondsAction", this.snake.myRectTransform.position);
			return;
		}
		// A hit stops the scroll until the snake reports the hit done.
		this.cdAmount++;
		this.speed = 0f;
		this.snake.Remove(block.Collide(), true);
	}

	private void UpdateCurrentSpeed()
	{
		// The scroll speed is 500 units per second unless a hit is still pending.
		this.speed = (this.cdAmount > 0 ? 0f : 500f);
	}

	private void OnSnakeCollision(AppEvent<NewSnakeBlock> evt)
	{
		NewSnakeBlock newSnakeBlock = evt.data;
		this.OnSnakeCollision(newSnakeBlock);
	}

	private void OnFoodCollision(AppEvent<Food> evt)
	{
		Food food = evt.data;
		food.Disappear();
		this.snake.Add(1, false);
	}

	private void OnSnakeCollisionCompleted(AppEvent evt)
	{
		this.cdAmount--;
		this.UpdateCurrentSpeed();
		// Losing by length is checked only once a hit finishes, so the removal has played out
		// first.
		if (this.snake.Length <= 0)
		{
			this.EndGame(false);
		}
	}

	private void EndGame(bool success)
	{
		// Finishing can be reached from several paths in the same frame; only the first counts.
		if (this.isGameEnded)
		{
			return;
		}
		this.isGameEnded = true;
		this.isPlaying = false;
		if (success)
		{
			float single = this.snake.transform.localPosition.y;
			float single1 = this.finishPoint.transform.localPosition.y - single;
			this.snake.BreastTape(single1);
		}
		Reg.EventDispatcher.DispatchEventWith<bool>("roundWillFinish", success);
		Reg.EventDispatcher.DispatchEventWith<bool>("roundFinished", success);
	}

	private void UpdateTargetAnchorX(float targetX)
	{
		// Each drag step becomes a 0.15 s slide of the difference, so the snake eases toward the
		// finger.
		float single = targetX - this.targetAnchorX;
		this.targetAnchorX = targetX;
		this.actions.Add(new TimeDeltaAction(0.15f, single));
	}

	private float GetSnakeSwayDistance()
	{
		if (this.actions.Count <= 0)
		{
			return 0f;
		}
		float single = 0f;
		// All pending slides advance together and their outputs are summed, so quick drags stack.
		this.actions.ForEach((TimeDeltaAction x) => single += x.Advance(Time.deltaTime));
		this.actions.RemoveAll((TimeDeltaAction x) => x.IsEnded());
		return single;
	}

	private void Update()
	{
		if (this.isPlaying && !this.isPaused)
		{
			this.snake.DoActions(Time.deltaTime);
		}
	}

	private void FixedUpdate()
	{
		if (this.isPlaying && !this.isPaused)
		{
			Vector3 vector3 = Input.mousePosition;
			// The snake's x stays within half the view width minus half its own width, either side
			// of centre.
			float single = (this.viewSize.x - this.snake.myRectTransform.sizeDelta.x) * 0.5f;
			float single1 = -single;
			Vector2 vector2 = this.snake.myRectTransform.anchoredPosition;
			if (this.targetAnchorX == float.MinValue)
			{
				this.targetAnchorX = vector2.x;
			}
			if (Input.GetMouseButton(0))
			{
				// The first pressed frame only records the mouse x; movement starts from the
				// second.
				if (this.originMouseX != float.MinValue)
				{
					float single2 = vector3.x - this.originMouseX;
					float single3 = this.targetAnchorX + single2;
					single3 = Mathf.Clamp(single3, single1, single);
					this.UpdateTargetAnchorX(single3);
				}
				this.originMouseX = vector3.x;
			}
			if (!Input.GetMouseButton(0))
			{
				this.originMouseX = float.MinValue;
			}
			float snakeSwayDistance = this.GetSnakeSwayDistance();
			float single4 = this.speed * Time.deltaTime;
			this.snake.MoveBy(snakeSwayDistance, 0f, single4);
			// In-place compaction: kept items move forward, passed items go back to the pool, and
			// the tail is trimmed.
			int count = 0;
			int num = 0;
			int count1 = this.currentActiveBlocks.Count;
			while (num < count1)
			{
				NewSnakeBlock item = this.currentActiveBlocks[num];
				if (null != item)
				{
					vector2 = item.myRectTransform.anchoredPosition;
					vector2.y -= single4;
					item.myRectTransform.anchoredPosition = vector2;
					if (item.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (count < num)
						{
							this.currentActiveBlocks[count] = item;
						}
						count++;
					}
					else
					{
						this.spawner.Return(item);
						this.currentActiveBlocks[num] = null;
					}
				}
				num++;
			}
			if (count < num)
			{
				for (count1 = this.currentActiveBlocks.Count; num < count1; num++)
				{
					List<NewSnakeBlock> newSnakeBlocks = this.currentActiveBlocks;
					int count2 = count;
					count = count2 + 1;
					newSnakeBlocks[count2] = this.currentActiveBlocks[num];
				}
				this.currentActiveBlocks.RemoveRange(count, num - count);
			}
			count = 0;
			num = 0;
			int count3 = this.foods.Count;
			while (num < count3)
			{
				Food food = this.foods[num];
				if (null != food)
				{
					vector2 = food.myRectTransform.anchoredPosition;
					vector2.y -= single4;
					food.myRectTransform.anchoredPosition = vector2;
					if (food.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (count < num)
						{
							this.foods[count] = food;
						}
						count++;
					}
					else
					{
						this.foodSpawner.Return(food);
						this.foods[num] = null;
					}
				}
				num++;
			}
			if (count < num)
			{
				for (count3 = this.foods.Count; num < count3; num++)
				{
					List<Food> foods = this.foods;
					int count4 = count;
					count = count4 + 1;
					foods[count4] = this.foods[num];
				}
				this.foods.RemoveRange(count, num - count);
			}
			count = 0;
			num = 0;
			int count5 = this.bars.Count;
			while (num < count5)
			{
				Bar item1 = this.bars[num];
				if (null != item1)
				{
					vector2 = item1.myRectTransform.anchoredPosition;
					vector2.y -= single4;
					item1.myRectTransform.anchoredPosition = vector2;
					if (item1.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (count < num)
						{
							this.bars[count] = item1;
						}
						count++;
					}
					else
					{
						this.barSpawner.Return(item1);
						this.bars[num] = null;
					}
				}
				num++;
			}
			if (count < num)
			{
				for (count5 = this.bars.Count; num < count5; num++)
				{
					List<Bar> bars = this.bars;
					int num1 = count;
					count = num1 + 1;
					bars[num1] = this.bars[num];
				}
				this.bars.RemoveRange(count, num - count);
			}
			// One new line every 200 units scrolled; StartRun has already placed the first.
			float single5 = (float)this.currentLineIndex * this.cellDistance;
			this.totalDistance += single4;
			if (single5 < this.totalDistance)
			{
				this.currentLineIndex++;
				this.SpawnBlocks(false);
			}
			using (List<NewSnakeBlock>.Enumerator enumerator = this.currentActiveBlocks.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NewSnakeBlock current = enumerator.Current;
					// An answer block not yet hit that has passed fully below the snake's y counts
					// as a miss.
					if (current.isAlive() && current.cellInfo.IsAnswer && current.myRectTransform.anchoredPosition.y + current.myRectTransform.sizeDelta.y * 0.5f < this.snake.myRectTransform.anchoredPosition.y)
					{
						// With no tries left, play stops and the round ends as lost once the blink
						// finishes.
						if (this.remainingCount <= 0)
						{
							this.isPlaying = false;
							current.FadeOut(
								() =>
								{
									this.EndGame(false);
								});
							// Returns before the finish line check, so a miss and a win cannot
							// both end the same frame.
							return;
						}
						else
						{
							current.FadeOut(null);
							this.snake.Miss();
						}
					}
				}
			}
			if (null != this.finishLine)
			{
				vector2 = this.finishLine.myRectTransform.anchoredPosition;
				vector2.y -= single4;
				this.finishLine.myRectTransform.anchoredPosition = vector2;
				// The round is won once the finish line passes below the snake's y.
				if (vector2.y < this.snake.myRectTransform.anchoredPosition.y)
				{
					this.EndGame(true);
				}
			}
		}
	}
}
