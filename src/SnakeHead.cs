using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's snake: a head and a trail of pooled body segments that follow the head's past
/// positions while the level scrolls down. Length is the number of units left; each Remove plays
/// out one segment at a time in DoActions and ends with one "snakeCollisionCompleted".
/// </summary>
public class SnakeHead : MonoPoolObject
{
    [SerializeField]
    protected GameObject bodyPrefab;

    [SerializeField]
    protected Text lengthText;

    [SerializeField]
    protected ParticleSystem matchParticles;

    [SerializeField]
    protected ParticleSystem hitParticles;

    /// <summary>
    /// Distance between two segment centres along the trail.
    /// </summary>
    [SerializeField]
    protected float spacing = 36f;

    /// <summary>
    /// Seconds between two segments lost to the same hit.
    /// </summary>
    [SerializeField]
    protected float removeInterval = 0.08f;

    /// <summary>
    /// Longer snakes draw only this many segments; the number on the head tells the rest.
    /// </summary>
    [SerializeField]
    protected int maxVisibleBodies = 30;

    protected MonoPooler<MonoPoolObject> bodyPooler;

    protected List<MonoPoolObject> bodies = new List<MonoPoolObject>();

    /// <summary>
    /// Head positions, newest first, moved down with the scroll so they stay where the head was.
    /// </summary>
    protected List<Vector2> trail = new List<Vector2>();

    protected Queue<int> removals = new Queue<int>();

    protected int removingLeft;

    protected float removeTime;

    protected Tweener tweener;

    public int Length { get; protected set; }

    public override void OnInit()
    {
        base.OnInit();
        bodyPooler = new MonoPooler<MonoPoolObject>(bodyPrefab, 8, 4);
    }

    public override void OnDispose()
    {
        KillTween();
        removals.Clear();
        ReturnBodies(0);
        bodyPooler.Dispose();
        bodyPooler = null;
        base.OnDispose();
    }

    /// <summary>
    /// Starts a run with the given length. Hits still playing out are dropped with their
    /// completion events; the zone resets its own count of them when it starts a run.
    /// </summary>
    public void OnReset(int length)
    {
        KillTween();
        removals.Clear();
        removingLeft = 0;
        myRectTransform.localScale = Vector3.one;
        trail.Clear();
        trail.Add(myRectTransform.anchoredPosition);
        ReturnBodies(0);
        Length = 0;
        Add(length, false);
    }

    public void Add(int count, bool animated)
    {
        Length += count;
        UpdateBodies();
        if (animated)
        {
            Pulse(1.2f);
        }
    }

    /// <summary>
    /// Without animation the segments go at once and the hit completes right away; otherwise the
    /// hit waits for the ones before it and loses a segment every removeInterval.
    /// </summary>
    public void Remove(int count, bool animated)
    {
        if (animated)
        {
            removals.Enqueue(count);
            return;
        }
        Length = Mathf.Max(0, Length - count);
        UpdateBodies();
        Reg.EventDispatcher.DispatchEvent("snakeCollisionCompleted");
    }

    public void DoActions(float deltaTime)
    {
        if (removingLeft <= 0)
        {
            if (removals.Count == 0)
            {
                return;
            }
            removingLeft = removals.Dequeue();
            removeTime = 0f;
            AddParticles(false);
        }

        removeTime -= deltaTime;
        while (removingLeft > 0 && removeTime <= 0f)
        {
            removeTime += removeInterval;
            --removingLeft;
            if (Length > 0)
            {
                --Length;
                UpdateBodies();
                SoundHelper.PlaySoundEffect("Hit");
            }
            // An empty snake has nothing more to lose, so the hit ends here.
            if (Length <= 0)
            {
                removingLeft = 0;
            }
        }

        if (removingLeft <= 0)
        {
            Reg.EventDispatcher.DispatchEvent("snakeCollisionCompleted");
        }
    }

    public void AddParticles(bool isMatch)
    {
        ParticleSystem system = isMatch ? matchParticles : hitParticles;
        if (null != system)
        {
            system.Play();
        }
    }

    /// <summary>
    /// An answer block slipped past: the head shrinks for a moment.
    /// </summary>
    public void Miss()
    {
        SoundHelper.Error();
        Pulse(0.8f);
    }

    /// <summary>
    /// Moves the head by (dx, dy) after the level scrolled down by scroll; the segments follow
    /// the trail.
    /// </summary>
    public void MoveBy(float dx, float dy, float scroll)
    {
        if (dx == 0f && dy == 0f && scroll == 0f)
        {
            return;
        }
        for (int i = 0; i < trail.Count; i++)
        {
            trail[i] -= new Vector2(0f, scroll);
        }
        Vector2 pos = myRectTransform.anchoredPosition + new Vector2(dx, dy);
        myRectTransform.anchoredPosition = pos;
        trail.Insert(0, pos);
        LayoutBodies();
    }

    /// <summary>
    /// Runs the head up through the finish tape, distance being the tape's height above it.
    /// </summary>
    public void BreastTape(float distance)
    {
        KillTween();
        float y = 0f;
        tweener = DOTween.To(() => y, x =>
        {
            float delta = x - y;
            y = x;
            MoveBy(0f, delta, 0f);
        }, distance, 0.4f);
        SoundHelper.PlaySound("Clear");
    }

    private void Pulse(float scale)
    {
        KillTween();
        myRectTransform.localScale = new Vector3(scale, scale, 1f);
        tweener = myRectTransform.DOScale(Vector3.one, 0.15f);
    }

    /// <summary>
    /// One segment per unit after the head, capped at maxVisibleBodies.
    /// </summary>
    private void UpdateBodies()
    {
        if (null != lengthText)
        {
            lengthText.text = Length.ToString();
        }
        int visible = Mathf.Clamp(Length - 1, 0, maxVisibleBodies);
        if (bodies.Count > visible)
        {
            ReturnBodies(visible);
        }
        while (bodies.Count < visible)
        {
            var body = bodyPooler.NextAvailableObject(true);
            body.myRectTransform.SetParent(myRectTransform.parent, false);
            bodies.Add(body);
        }
        // The head is drawn over its segments.
        myRectTransform.SetAsLastSibling();
        LayoutBodies();
    }

    private void ReturnBodies(int keep)
    {
        for (int i = bodies.Count - 1; i >= keep; i--)
        {
            bodyPooler.AddObjectToPool(bodies[i]);
            bodies.RemoveAt(i);
        }
    }

    /// <summary>
    /// Places segment n at n+1 spacings along the trail; segments past the trail's end hang
    /// straight below it. Trail points no segment needs are dropped.
    /// </summary>
    private void LayoutBodies()
    {
        if (bodies.Count == 0)
        {
            trail.RemoveRange(1, trail.Count - 1);
            return;
        }
        int seg = 0;
        float need = spacing;
        float walked = 0f;
        for (int i = 1; i < trail.Count && seg < bodies.Count; i++)
        {
            Vector2 a = trail[i - 1];
            Vector2 b = trail[i];
            float len = (b - a).magnitude;
            while (seg < bodies.Count && walked + len >= need)
            {
                float t = len > 0f ? (need - walked) / len : 0f;
                bodies[seg++].myRectTransform.anchoredPosition = Vector2.LerpUnclamped(a, b, t);
                need += spacing;
            }
            walked += len;
            if (seg >= bodies.Count)
            {
                trail.RemoveRange(i + 1, trail.Count - i - 1);
            }
        }
        Vector2 end = trail[trail.Count - 1];
        for (; seg < bodies.Count; seg++)
        {
            bodies[seg].myRectTransform.anchoredPosition = end - new Vector2(0f, need - walked);
            need += spacing;
        }
    }

    private void KillTween()
    {
        tweener.Kill(false);
        tweener = null;
    }
}
