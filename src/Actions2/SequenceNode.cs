/*
 * Plays a list of sprite frames as a looping flipbook in place of a still image. SetCurrentItem
 * builds the still content target, and SetItems adds one hidden SpriteNode per item to Presenter.
 * Play hides the still target and schedules OnTick, whose AdvanceItem calls hide the shown frame
 * and reveal the next. Stop unschedules and shows the still target again.
 */
using System.Collections.Generic;
using CocosSharp;
using BriroVia;
using Frames;
using Counters;
using Effects2;
using Game.Sprites;

namespace Actions2
{
    internal class SequenceNode : ViewSprite
    {
        SpriteCache currentItem;

        public bool IsPlaying;

        List<SpriteCache> items;

        int length;

        float interval;

        int index = 0;

        public int GetLength()
        {
            return length;
        }

        public void SetLength(int a)
        {
            length = a;
        }

        public float GetInterval()
        {
            return interval;
        }

        public void SetInterval(float a)
        {
            interval = a;
        }

        public SequenceNode()
            : base()
        {
        }

        public SequenceNode(CGRect a)
            : base(a)
        {
        }

        public SequenceNode(SpriteCache a)
        {
            if (a != null)
            {
                SetCurrentItem(a);
            }
        }

        public SpriteCache GetCurrentItem()
        {
            return currentItem;
        }

        /// <summary>
        /// Removes any earlier content target from its parent first, then sizes the content bounds
        /// to the new sprite.
        /// </summary>
        public void SetCurrentItem(SpriteCache a)
        {
            currentItem = a;
            if (GetContentTarget() != null)
            {
                GetContentTarget().RemoveFromParent(true);
            }
            SetContentTarget(new ShearSprite(a.GetImageName()));
            GetContentTarget().Name = a.GetImageName();
            GetContentTarget().AnchorPoint = new CCPoint(0.5f, 0.5f);
            GetContentTarget().ZOrder = -2;
            GetContentTarget().FlipY = true;
            AttachContentNode(GetContentTarget());
            SetContentBounds(CGRect.Make(0, 0, GetContentTarget().ContentSize.Width, GetContentTarget().ContentSize.Height));
        }

        public List<SpriteCache> GetItems()
        {
            return items;
        }

        /// <summary>
        /// Resets index and copies the current content bounds to each node, so call SetCurrentItem
        /// first. AdvanceItem indexes Presenter.Children by item position, so those children must
        /// line up with items.
        /// </summary>
        public void SetItems(List<SpriteCache> a)
        {
            items = a;

            index = 0;

            foreach (var item in items)
            {
                SpriteNode node = new SpriteNode();

                node.ContentBounds = GetContentBounds();
                node.SetContent(item.GetOrLoadSprite());
                node.Hidden = true;

                Presenter.AddChildNode(node);

                node.SetLocalPosition(new CCPoint(0, 0));
            }
        }

        public void Play()
        {
            // Play does nothing while already playing, so OnTick is never scheduled twice.
            if (IsPlaying)
            {
                return;
            }

            IsPlaying = true;
            AdvanceItem();
            // Splits the interval across the items: an interval of 1.0 with 4 items ticks every
            // 0.25, so one full loop takes one interval.
            base.Schedule(OnTick, GetInterval() / GetItems().Count);
            GetContentTarget().Visible = false;
        }

        public void Stop()
        {
            IsPlaying = false;
            // index is kept, so playing again resumes after the last frame shown.
            base.Unschedule(OnTick);
            GetContentTarget().Visible = true;
        }

        public void OnTick(float a)
        {
            AdvanceItem();
        }

        public void AdvanceItem()
        {
            if (!IsPlaying)
            {
                return;
            }

            MarkDirty();
            // With 3 items, frames are shown in the order 1, 2, 0, 1, and so on.
            Presenter.Children[index].Hidden = true;
            index++;
            if (index >= GetItems().Count)
            {
                index = 0;
            }
            Presenter.Children[index].Hidden = false;
        }
    }
}
