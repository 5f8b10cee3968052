// Stand-in for DOTween's Sequence (no Unity on .NET): tweens and callbacks placed on one timeline;
// the sequence drives its nested tweens, which no longer run on their own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        List<Item> items = new List<Item>();
        float lastInsert;

        internal Sequence() { }

        // As in DOTween, a nested tween's delay moves its place on the timeline, and it loops a
        // finite number of times.
        internal void Place(float at, Tween tween)
        {
            if (tween == null || !tween.active || tween.parent != null) return;
            TweenManager.Remove(tween);
            tween.parent = this;
            at += tween.delay;
            tween.delay = 0f;
            if (tween.loops < 0) tween.loops = 1;
            lastInsert = at;
            items.Add(new Item { at = at, tween = tween });
            duration = Math.Max(duration, at + tween.duration * Math.Max(1, tween.loops));
        }

        internal void PlaceJoined(Tween tween)
        {
            Place(lastInsert, tween);
        }

        internal void PlaceCallback(float at, TweenCallback callback)
        {
            lastInsert = at;
            items.Add(new Item { at = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void PlaceInterval(float interval)
        {
            lastInsert = duration;
            duration += interval;
        }

        internal override bool Begin()
        {
            items = items.OrderBy(i => i.at).ToList();
            return true;
        }

        // Each item runs once a loop, from the moment the timeline reaches it until it completes;
        // a nested tween that lost its target is dropped and the rest go on.
        internal override bool Cycle(float position)
        {
            foreach (Item item in items)
            {
                if (!active) break;
                if (item.done || item.at > position) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    TweenManager.Call(item.callback);
                }
                else
                {
                    item.done = !item.tween.Goto(position - item.at) || item.tween.complete;
                }
            }
            return active;
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].done = false;
                items[i].tween?.ResetLoops();
            }
        }

        internal override void Stop()
        {
            if (!active) return;
            base.Stop();
            foreach (Item item in items) item.tween?.Stop();
        }
    }
}
