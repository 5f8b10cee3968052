/*
 * Runs one round of the word-snake game. StartRun resets state and lays out the first line of a
 * GameLevel; each FixedUpdate then turns mouse drag into sideways sway, scrolls blocks, food and
 * bars down by speed times time, recycles those past finalPoint and spawns further lines.
 * Collisions arrive as dispatcher events: answer blocks fade and raise word and diamond events,
 * other blocks halt scrolling until snakeCollisionCompleted arrives. The round ends through
 * EndGame when the finish line reaches the snake, the snake's length reaches zero, or an answer
 * slips past with no remaining count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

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

	/// <summary>
	/// Scroll speed in units per second: 500 while no collision is pending, 0 otherwise.
	/// </summary>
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
	/// Non-answer collisions whose snakeCollisionCompleted event has not yet arrived; scrolling
	/// stays halted while this is above zero.
	/// </summary>
	private int cdAmount;

	protected int remainingCount;

	protected Vector2 viewSize;

	/// <summary>
	/// Y below which scrolled objects go back to their pools; set per run to one view height plus
	/// 230 below the origin.
	/// </summary>
	protected float finalPoint;

	/// <summary>
	/// Screen X of the mouse on the previous physics step while the button is held; float.MinValue
	/// means no earlier sample, so the first pressed step only records a position.
	/// </summary>
	private float originMouseX = float.MinValue;

	/// <summary>
	/// X position the snake is steering toward; float.MinValue until the first playing step copies
	/// the snake's current X.
	/// </summary>
	private float targetAnchorX = float.MinValue;

	private GameLevel levelInfo;

	private int levelIndex;

	/// <summary>
	/// Pending sway moves; each spreads one drag delta over 0.15 s, and all are summed and pruned
	/// every physics step.
	/// </summary>
	private List<TimeDeltaAction> actions;

	/// <summary>
	/// Must run before StartRun: it captures the view size and start positions that each run
	/// restores, and readies the three spawners under the block container.
	/// </summary>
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
		// Objects go back to their spawners before those spawners are deinitialized, since Return
		// goes through the pool that Deinitialize disposes.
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
	/// Starts a fresh run. A finish line left from a previous run is destroyed, because it is
	/// instantiated rather than pooled; every pooled object is returned and only the first line is
	/// placed, the rest follow from FixedUpdate.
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
		this.finalPoint = -this.viewSize.y - 230f;
		this.blocksTransform.anchoredPosition = this.blocksOriginalPosition;
		this.snake.myRectTransform.anchoredPosition = this.snakeOriginalPosition;
		this.snake.OnReset(this.levelInfo.InitLength);
		this.isPlaying = true;
		this.isPaused = false;
		this.originMouseX = float.MinValue;
		this.targetAnchorX = float.MinValue;
		this.ReturnToPool();
		this.ReturnToFoodPool();
		this.ReturnToBarPool();
		this.SpawnBlocks(false);
	}

	/// <summary>
	/// Restarts a stopped round without resetting positions or lines, clearing pending collisions
	/// and the ended flag so EndGame can fire again.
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

	/// <summary>
	/// Also recomputes speed from cdAmount, restoring 500 if no collision is pending.
	/// </summary>
	public void Resume()
	{
		this.isPaused = false;
		this.UpdateCurrentSpeed();
	}

	/// <summary>
	/// Places the next line of levelInfo across the view, or, once every line is used, creates the
	/// finish line a single time.
	/// </summary>
	protected void SpawnBlocks(bool shouldArrange = false)
	{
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
			GameLine line = this.levelInfo.Lines[this.levelIndex++];
			int length = line.Cells.Length;
			float gap = 20f;
			// Cells share the view width with 20-unit gaps, capped at 300 wide, with extra width
			// moved into the gaps. For a view 1060 wide and 5 cells: 1080/5 - 20 = 196. For 2
			// cells: 520 is capped to 300 and the gap grows to 240.
			Vector2 cellSize = new Vector2((this.viewSize.x + gap) / length - gap, 180f);
			if (cellSize.x > 300f)
			{
				gap += cellSize.x - 300f;
				cellSize.x = 300f;
			}
			// Left edge that centres the row on x = 0: for 5 cells of 196, (20 - 5*216)/2 = -530,
			// giving centres from -432 to 432; for 2 cells of 300 with gap 240, centres fall at
			// -270 and 270.
			float left = (gap - length * (cellSize.x + gap)) * 0.5f;
			List<int> list = Enumerable.Range(0, length).ToList<int>();
			list.Shuffle<int>(new int?());
			for (int i = 0; i < length; i++)
			{
				GameCell cell = line.Cells[i];
				// Every cell of a line gets y = (180 + 50) / 2 = 115.
				Vector2 cellPosition = new Vector2(left + cellSize.x * 0.5f + i * (cellSize.x + gap), (cellSize.y + 50f) * 0.5f);
				switch (cell.Type)
				{
					case GameCellType.Empty:
					{
						break;
					}
					case GameCellType.Answer:
					case GameCellType.Barrier:
					{
						NewSnakeBlock newSnakeBlock = this.spawner.Spawn();
						newSnakeBlock.myRectTransform.anchoredPosition = cellPosition;
						newSnakeBlock.SetSize(cellSize);
						newSnakeBlock.SetData(cell);
						this.currentActiveBlocks.Add(newSnakeBlock);
						break;
					}
					case GameCellType.Food:
					{
						Food food = this.foodSpawner.Spawn();
						food.myRectTransform.anchoredPosition = cellPosition;
						food.SetSize(cellSize);
						this.foods.Add(food);
						break;
					}
					case GameCellType.Bar:
					{
						Bar bar = this.barSpawner.Spawn();
						// A bar is 30 wide and sits in the gap to the left of its cell, shifted by
						// half a cell pitch.
						bar.myRectTransform.anchoredPosition = cellPosition - new Vector2(0.5f * (cellSize.x + gap), 0f);
						bar.SetSize(new Vector2(30f, cellSize.y));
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

	/// <summary>
	/// Answer blocks fade and raise roundWord and addDiamondsAction without slowing the snake. Any
	/// other block halts scrolling at once and shortens the snake by what Collide returns; the
	/// later snakeCollisionCompleted event decrements cdAmount.
	/// </summary>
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
		this.cdAmount++;
		this.speed = 0f;
		this.snake.Remove(block.Collide(), true);
	}

	private void UpdateCurrentSpeed()
	{
		this.speed = (this.cdAmount > 0 ? 0f : 500f);
	}

	private void OnSnakeCollision(AppEvent<NewSnakeBlock> evt)
	{
		this.OnSnakeCollision(evt.data);
	}

	private void OnFoodCollision(AppEvent<Food> evt)
	{
		Food food = evt.data;
		food.Disappear();
		this.snake.Add(1, false);
	}

	/// <summary>
	/// Ends the round as a loss once the snake has no length left after a collision settles.
	/// </summary>
	private void OnSnakeCollisionCompleted(AppEvent evt)
	{
		this.cdAmount--;
		this.UpdateCurrentSpeed();
		if (this.snake.Length <= 0)
		{
			this.EndGame(false);
		}
	}

	/// <summary>
	/// Runs at most once per run because of isGameEnded. On success the snake gets the vertical
	/// distance from itself to finishPoint; roundWillFinish is dispatched before roundFinished.
	/// </summary>
	private void EndGame(bool success)
	{
		if (this.isGameEnded)
		{
			return;
		}
		this.isGameEnded = true;
		this.isPlaying = false;
		if (success)
		{
			float snakeY = this.snake.transform.localPosition.y;
			float distanceToFinish = this.finishPoint.transform.localPosition.y - snakeY;
			this.snake.BreastTape(distanceToFinish);
		}
		Reg.EventDispatcher.DispatchEventWith<bool>("roundWillFinish", success);
		Reg.EventDispatcher.DispatchEventWith<bool>("roundFinished", success);
	}

	/// <summary>
	/// Queues the change from the last target rather than an absolute position, so queued moves add
	/// up to the drag. E.g. a target of 100 dragged by 50 with maxX 120 clamps to 120 and queues
	/// +20.
	/// </summary>
	private void UpdateTargetAnchorX(float targetX)
	{
		float deltaX = targetX - this.targetAnchorX;
		this.targetAnchorX = targetX;
		this.actions.Add(new TimeDeltaAction(0.15f, deltaX));
	}

	/// <summary>
	/// Advances every queued move by this step, returns their summed horizontal displacement and
	/// drops those whose duration has run out.
	/// </summary>
	private float GetSnakeSwayDistance()
	{
		if (this.actions.Count <= 0)
		{
			return 0f;
		}
		float sway = 0f;
		this.actions.ForEach((TimeDeltaAction x) => sway += x.Advance(Time.deltaTime));
		this.actions.RemoveAll((TimeDeltaAction x) => x.IsEnded());
		return sway;
	}

	private void Update()
	{
		if (this.isPlaying && !this.isPaused)
		{
			this.snake.DoActions(Time.deltaTime);
		}
	}

	/// <summary>
	/// Gameplay runs at physics rate; inside FixedUpdate, Time.deltaTime reports the fixed step.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.isPlaying && !this.isPaused)
		{
			Vector3 mousePosition = Input.mousePosition;
			// Limits for the snake's centre that keep its whole width inside the view.
			float maxX = (this.viewSize.x - this.snake.myRectTransform.sizeDelta.x) * 0.5f;
			float minX = -maxX;
			Vector2 position = this.snake.myRectTransform.anchoredPosition;
			if (this.targetAnchorX == float.MinValue)
			{
				this.targetAnchorX = position.x;
			}
			if (Input.GetMouseButton(0))
			{
				if (this.originMouseX != float.MinValue)
				{
					float dragX = mousePosition.x - this.originMouseX;
					float targetX = this.targetAnchorX + dragX;
					targetX = Mathf.Clamp(targetX, minX, maxX);
					this.UpdateTargetAnchorX(targetX);
				}
				this.originMouseX = mousePosition.x;
			}
			// Releasing the button clears the previous sample, so the next press does not jump by
			// the distance moved between presses.
			if (!Input.GetMouseButton(0))
			{
				this.originMouseX = float.MinValue;
			}
			float snakeSwayDistance = this.GetSnakeSwayDistance();
			float scrollDistance = this.speed * Time.deltaTime;
			this.snake.MoveBy(snakeSwayDistance, 0f, scrollDistance);
			// Moves each block down by scrollDistance and compacts the list in place: survivors
			// are copied forward to slot kept, blocks at or below finalPoint return to the pool,
			// null slots are skipped, and the tail is removed with one RemoveRange. Foods and bars
			// follow the same pattern.
			int kept = 0;
			int index = 0;
			int blockCount = this.currentActiveBlocks.Count;
			while (index < blockCount)
			{
				NewSnakeBlock block = this.currentActiveBlocks[index];
				if (null != block)
				{
					position = block.myRectTransform.anchoredPosition;
					position.y -= scrollDistance;
					block.myRectTransform.anchoredPosition = position;
					if (block.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (kept < index)
						{
							this.currentActiveBlocks[kept] = block;
						}
						kept++;
					}
					else
					{
						this.spawner.Return(block);
						this.currentActiveBlocks[index] = null;
					}
				}
				index++;
			}
			// Shifts any entries beyond the scanned count down before trimming the list to the
			// kept ones.
			if (kept < index)
			{
				for (blockCount = this.currentActiveBlocks.Count; index < blockCount; index++)
				{
					this.currentActiveBlocks[kept++] = this.currentActiveBlocks[index];
				}
				this.currentActiveBlocks.RemoveRange(kept, index - kept);
			}
			kept = 0;
			index = 0;
			int foodCount = this.foods.Count;
			while (index < foodCount)
			{
				Food food = this.foods[index];
				if (null != food)
				{
					position = food.myRectTransform.anchoredPosition;
					position.y -= scrollDistance;
					food.myRectTransform.anchoredPosition = position;
					if (food.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (kept < index)
						{
							this.foods[kept] = food;
						}
						kept++;
					}
					else
					{
						this.foodSpawner.Return(food);
						this.foods[index] = null;
					}
				}
				index++;
			}
			if (kept < index)
			{
				for (foodCount = this.foods.Count; index < foodCount; index++)
				{
					this.foods[kept++] = this.foods[index];
				}
				this.foods.RemoveRange(kept, index - kept);
			}
			kept = 0;
			index = 0;
			int barCount = this.bars.Count;
			while (index < barCount)
			{
				Bar bar = this.bars[index];
				if (null != bar)
				{
					position = bar.myRectTransform.anchoredPosition;
					position.y -= scrollDistance;
					bar.myRectTransform.anchoredPosition = position;
					if (bar.myRectTransform.anchoredPosition.y > this.finalPoint)
					{
						if (kept < index)
						{
							this.bars[kept] = bar;
						}
						kept++;
					}
					else
					{
						this.barSpawner.Return(bar);
						this.bars[index] = null;
					}
				}
				index++;
			}
			if (kept < index)
			{
				for (barCount = this.bars.Count; index < barCount; index++)
				{
					this.bars[kept++] = this.bars[index];
				}
				this.bars.RemoveRange(kept, index - kept);
			}
			// One new line every 200 units scrolled; StartRun has already placed the first.
			float nextLineDistance = this.currentLineIndex * this.cellDistance;
			// At most one line is spawned per step, even if a single step crosses more than one
			// threshold.
			this.totalDistance += scrollDistance;
			if (nextLineDistance < this.totalDistance)
			{
				this.currentLineIndex++;
				this.SpawnBlocks(false);
			}
			using (List<NewSnakeBlock>.Enumerator enumerator = this.currentActiveBlocks.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					NewSnakeBlock current = enumerator.Current;
					// A live answer block counts as missed once its top edge (centre y plus half
					// its height) is below the snake's y. FadeOut sets its count to -1, so the
					// same block is never counted as missed twice.
					if (current.isAlive() && current.cellInfo.IsAnswer && current.myRectTransform.anchoredPosition.y + current.myRectTransform.sizeDelta.y * 0.5f < this.snake.myRectTransform.anchoredPosition.y)
					{
						// With no remaining count the run stops at once and EndGame(false) waits
						// for the fade to finish; returning skips the finish-line check for this
						// step.
						if (this.remainingCount <= 0)
						{
							this.isPlaying = false;
							current.FadeOut(
								() =>
								{
									this.EndGame(false);
								});
							return;
						}
						else
						{
							// Otherwise the miss is shown, the snake is notified and play
							// continues.
							current.FadeOut(null);
							this.snake.Miss();
						}
					}
				}
			}
			// The finish line scrolls like the blocks; once it passes the snake's y, the round
			// ends as a win.
			if (null != this.finishLine)
			{
				position = this.finishLine.myRectTransform.anchoredPosition;
				position.y -= scrollDistance;
				this.finishLine.myRectTransform.anchoredPosition = position;
				if (position.y < this.snake.myRectTransform.anchoredPosition.y)
				{
					this.EndGame(true);
				}
			}
		}
	}
}
