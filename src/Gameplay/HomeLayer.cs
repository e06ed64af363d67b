using System;
using System.Collections.Generic;
using App.Sync;
using AppUtilities;
using Audio;
using Clocks;
using DelayedCallbacks;
using Easing;
using Effects2;
using Events;
using ExtensionMethods;
using Levels;
using Grid;
using Rooms;
using Timing;

namespace Gameplay
{
	internal class HomeLayer : ViewSprite
	{
		private sealed class ScrollAnimation
		{
			public HomeLayer Owner;

			public float Offset;

			internal void Animate(float dt)
			{
				ViewSprite.RunAnimationCore(0.30000001192092896, 0.0, EaseType.EaseOut, new Action(MoveLayer), new Action<bool>(OnMoveFinished));
			}

			internal void MoveLayer()
			{
				Owner.SetLogicalPosition(new CocosSharp.CCPoint((float)(1024 * -Owner.SelectedItem.GetOffsetX() - Owner.GetPageIndex() * 512 + 512), -768 * -Owner.SelectedItem.GetOffsetY() + 384 - Offset));
			}

			internal void OnMoveFinished(bool finished)
			{
				Owner.SetAnimating(false);
				GameClock.GetInstance().Refresh();
			}
		}

		private sealed class RecenterAnimation
		{
			public HomeLayer Owner;

			public float Offset;

			internal void Animate(float dt)
			{
				ViewSprite.RunAnimationCore(0.30000001192092896, 0.0, EaseType.EaseOut, new Action(MoveLayer), new Action<bool>(OnMoveFinished));
			}

			internal void MoveLayer()
			{
				Owner.SetLogicalPosition(new CocosSharp.CCPoint((float)(1024 * -Owner.SelectedItem.GetOffsetX() - Owner.GetPageIndex() * 512 + 512), -768 * -Owner.SelectedItem.GetOffsetY() + 384 - Offset));
			}

			internal void OnMoveFinished(bool finished)
			{
				Owner.SetAnimating(false);
				GameClock.GetInstance().Refresh();
			}
		}

		private sealed class LayoutState
		{
			public float Progress;

			public PhysicsLayer ItemView;

			public Room2 Item;

			public Room2 Target;

			public HomeLayer Layer;

			public float Spacing;

			internal void MoveLayer()
			{
				Layer.SetLogicalPosition(new CocosSharp.CCPoint((float)(1024 * -Item.GetOffsetX() - Layer.GetPageIndex() * 512 + 512), -768 * -Item.GetOffsetY() + 384 - Spacing));
			}
		}

		private sealed class HighlightEffect
		{
			public PhysicsLayer Target;

			internal void Dim()
			{
				Target.SetUniformBaseScale(0.9f);
				Target.SetNormalizedOpacity(0.5f);
			}
		}

		private sealed class TransitionEffect
		{
			public PhysicsLayer View;

			public LayoutState State;

			internal void Start(float dt)
			{
				ViewSprite.RunAnimationCore(0.89999997615814209, (double)State.Progress + 0.1, EaseType.Linear, new Action(Grow), new Action<bool>(OnFinished));
			}

			internal void Grow()
			{
				State.ItemView.ResetTransform();
				State.ItemView.SetUniformBaseScale((float)State.Item.GetScale());
				if (View != null)
				{
					View.SetNormalizedOpacity(0f);
					if (State.Target.GetOffsetY() < State.Item.GetOffsetY())
					{
						View.SetUniformBaseScale(1.8f);
					}
					else
					{
						View.SetUniformBaseScale(0.7f);
					}
				}
			}

			internal void OnFinished(bool finished)
			{
				if (View != null)
				{
					View.RemoveFromSuperview();
					((CocosSharp.CCNode)View).Dispose();
				}
				State.Layer.SetAnimating(false);
				if (DeviceEnvironment.TryWriteLog())
				{
					DeviceEnvironment.ArchiveLogs();
					DeviceEnvironment.DeleteLog();
				}
			}
		}

		private sealed class RemoveSequence
		{
			public PhysicsLayer View;

			public LayoutState State;

			internal void Start(float dt)
			{
				ViewSprite.RunAnimationCore(0.5, (double)State.Progress, EaseType.Linear, new Action(State.MoveLayer), new Action<bool>(OnFinished));
			}

			internal void OnFinished(bool finished)
			{
				CocosSharp.CCRawList<Room2> keptItems = new CocosSharp.CCRawList<Room2>(false);
				CocosSharp.CCRawList<Room2> existingItems = new CocosSharp.CCRawList<Room2>(false);
				State.ItemView.SetUsesRenderTexture(false);
				View.SetUsesRenderTexture(false);
				foreach (ViewSprite child in State.Layer.GetSubviews())
				{
					if (child is PhysicsLayer)
					{
						existingItems.Add(((PhysicsLayer)child).Target);
					}
				}
				keptItems.Add(State.Item);
				for (int i = 0; i < State.Layer.GetSubviews().Count; i++)
				{
					ViewSprite child = State.Layer.GetSubviews()[i];
					if (child is PhysicsLayer && !keptItems.Contains(((PhysicsLayer)child).Target))
					{
						child.RemoveFromSuperview();
						((CocosSharp.CCNode)child).Dispose();
						i--;
					}
				}
				foreach (Room2 item in existingItems)
				{
					keptItems.Remove(item);
				}
				foreach (Room2 item in keptItems)
				{
					if (item != null)
					{
						State.Layer.AddItemView(item);
					}
				}
				State.Layer.SetAnimating(false);
				if (DeviceEnvironment.TryWriteLog())
				{
					DeviceEnvironment.ArchiveLogs();
					DeviceEnvironment.DeleteLog();
				}
			}
		}

		protected Room2 SelectedItem;

		protected SoundEffect2 CurrentEntry;

		private bool isAnimating;

		protected string PageKey;

		protected Dictionary<string, float> ProgressByKey;

		protected Dictionary<string, DateTime> TimestampByKey;

		private bool isRefreshing;

		private int pageIndex;

		private int maxIndex;

		protected HashSet<SoundEffect2> PendingEntries = new HashSet<SoundEffect2>();

		public bool IsAnimating()
		{
			return isAnimating;
		}

		private void SetAnimating(bool value)
		{
			isAnimating = value;
		}

		private bool UseDefaultSpacing()
		{
			return true;
		}

		public SoundEffect2 GetCurrentEntry()
		{
			return CurrentEntry;
		}

		public string GetPageKey()
		{
			return PageKey;
		}

		public int GetPageIndex()
		{
			return pageIndex;
		}

		private void SetPageIndex(int value)
		{
			pageIndex = value;
		}

		public int GetMaxIndex()
		{
			return maxIndex;
		}

		private void SetMaxIndex(int value)
		{
			maxIndex = value;
		}

		private void Initialize()
		{
			SetAnimating(false);
			ProgressByKey = new Dictionary<string, float>();
			TimestampByKey = new Dictionary<string, DateTime>();
			Schedule(UpdateRefresh);
		}

		public void UpdateRefresh(float dt)
		{
			if (!isRefreshing)
			{
				isRefreshing = true;
				GameClock.GetInstance().Tick(this, dt);
				isRefreshing = false;
			}
		}

		public HomeLayer(BriroVia.CGRect frame) : base(frame)
		{
			Initialize();
		}

		public void ClearViews()
		{
			foreach (ViewSprite item in GetSubviews())
			{
				if (item is PhysicsLayer)
				{
					foreach (ViewSprite child in item.CollectDescendants())
					{
						if (child is BriroVia.ObjectView)
						{
							((BriroVia.ObjectView)child).Object.PurgeStoredViews();
						}
					}
					item.RemoveFromSuperview();
					((CocosSharp.CCNode)item).Dispose();
				}
			}
			SelectedItem = null;
			SetAnimating(false);
		}

		public void ShowNextPage()
		{
			ScrollAnimation animation = new ScrollAnimation();
			animation.Owner = this;
			if (IsAnimating() || GetPageIndex() == GetMaxIndex())
			{
				return;
			}
			animation.Offset = 0f;
			if (SelectedItem.GetLayer() > 0)
			{
				animation.Offset = (SelectedItem.GetLayer() - DeviceEnvironment.TimeScale) / 2f;
			}
			if (animation.Offset < 0f)
			{
				animation.Offset = 0f;
			}
			SetPageIndex(GetPageIndex() + 1);
			SetAnimating(true);
			ScheduleOnce(animation.Animate, 0.1f);
		}

		public void ShowPreviousPage()
		{
			RecenterAnimation animation = new RecenterAnimation();
			animation.Owner = this;
			if (IsAnimating() || GetPageIndex() == 0)
			{
				return;
			}
			SetPageIndex(GetPageIndex() - 1);
			SetAnimating(true);
			animation.Offset = 0f;
			if (SelectedItem.GetLayer() > 0)
			{
				animation.Offset = (SelectedItem.GetLayer() - DeviceEnvironment.TimeScale) / 2f;
			}
			if (animation.Offset < 0f)
			{
				animation.Offset = 0f;
			}
			ScheduleOnce(animation.Animate, 0.1f);
		}

		private void LaunchLinkedApp(Room2 item)
		{
			DeviceEnvironment.StartBackgroundThread();
			DeviceEnvironment.GetProgressView()?.Dismiss();
			int mode = 0;
			if (item.GetTag().IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7046)))
			{
				mode = 1;
			}
			SlotPosition position = item.ReadPosition(item.GetTag());
			string packageName = "";
			if (item.GetTag().IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6976)))
			{
				packageName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7086);
			}
			if (item.GetTag().IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5138)))
			{
				packageName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7156);
			}
			if (item.GetTag().IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7010)))
			{
				packageName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7114);
			}
			if (item.GetTag().IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7046)))
			{
				packageName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7198);
			}
			if (packageName == null)
			{
				packageName = "";
			}
			string extras = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9388) + position.X.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4786) + position.Y.ToString() + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4786) + mode;
			AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9402) + packageName + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7524) + extras);
			ClearViews();
			ClearCurrentEntry();
			AppHelper.SetInt(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6588), 0);
			AppHelper.SetInt(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6568), 0);
			Android.Content.Intent intent = DeviceEnvironment.CurrentActivity.PackageManager.GetLaunchIntentForPackage(packageName);
			if (intent != null)
			{
				intent.PutExtra(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6628), extras);
				intent.AddFlags(Android.Content.ActivityFlags.SingleTop);
				DeviceEnvironment.CurrentActivity.StartActivity(intent);
			}
		}

		public PhysicsLayer GetItemView(Room2 item)
		{
			return GetItemViewAt(item, 0);
		}

		public PhysicsLayer GetItemViewAt(Room2 item, int index)
		{
			LayoutState state = new LayoutState();
			state.Item = item;
			state.Layer = this;
			if (IsAnimating())
			{
				return FindItemView(SelectedItem);
			}
			if (SelectedItem == null)
			{
				SetContentBounds(new BriroVia.CGRect(1024 * state.Item.GetOffsetX(), (float)(-768 * state.Item.GetOffsetY() + (state.Item.GetHeight() * state.Item.GetScale() - state.Item.GetHeight()) / 2.0), 1024f, 768f));
			}
			AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9426));
			AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9516) + state.Item.GetTitle());
			if (state.Item.GetTag() != null && !state.Item.GetTag().Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5138)))
			{
				HighlightEffect highlight = new HighlightEffect();
				highlight.Target = FindItemView(SelectedItem);
				if (highlight.Target != null)
				{
					RunAnimationCore(0.5, 0.0, EaseType.Linear, new Action(highlight.Dim), delegate(bool finished)
					{
					});
				}
				new DelayedCallback<Room2>(LaunchLinkedApp, state.Item, 0.5f);
				return FindItemView(SelectedItem);
			}
			SetAnimating(true);
			state.ItemView = null;
			int previousPageIndex = GetPageIndex();
			int previousMaxIndex = 0;
			if (SelectedItem != null)
			{
				previousMaxIndex = (int)((SelectedItem.GetWidth() * SelectedItem.GetScale() - 1024.0) / 512.0);
			}
			TouchEvent shownItems = new TouchEvent();
			foreach (ViewSprite child in GetSubviews())
			{
				if (child is PhysicsLayer)
				{
					shownItems.Add(((PhysicsLayer)child).Target);
				}
			}
			if (state.Item.GetTemplate() == null || (state.Item.GetTemplate().GetTime() - DateTime.Now).TotalSeconds < -30.0)
			{
				state.Item.RestoreHeldObjects();
			}
			if (SelectedItem != state.Item && !shownItems.Contains(state.Item))
			{
				AddItemView(state.Item);
			}
			state.Target = SelectedItem;
			if (SelectedItem != null)
			{
				SelectedItem.SetTemplate(new ClockSource(DateTime.Now));
			}
			SelectedItem = state.Item;
			SetMaxIndex((int)(SelectedItem.GetWidth() * SelectedItem.GetScale() - 1024.0) / 512);
			SetPageIndex(0);
			foreach (ViewSprite child in GetSubviews())
			{
				if (!(child is PhysicsLayer))
				{
					continue;
				}
				PhysicsLayer layer = (PhysicsLayer)child;
				if (layer.Target == SelectedItem)
				{
					layer.IsSuspended = true;
					layer.MarkLayoutDirty();
					state.ItemView = layer;
					layer.MarkSelected();
					layer.ApplyTimeScale(0.0);
				}
				else
				{
					layer.IsSuspended = false;
					layer.MarkUnselected();
					layer.ApplyTimeScale(0.8);
					foreach (ViewSprite descendant in layer.GetDescendantsList())
					{
						if (descendant is BriroVia.ObjectView)
						{
							((BriroVia.ObjectView)descendant).Object.PurgeStoredViews();
						}
					}
				}
			}
			state.Progress = 0f;
			if (UseDefaultSpacing() && DeviceEnvironment.GetOne() == 1)
			{
				state.Progress = 0.5f;
			}
			else
			{
				state.Progress = 0.25f;
			}
			SetPageIndex(index);
			if (GetPageIndex() > GetMaxIndex())
			{
				SetPageIndex(GetMaxIndex());
			}
			float itemOffset = 0f;
			float targetOffset = 0f;
			if (state.Item.GetLayer() > 0)
			{
				itemOffset = (state.Item.GetLayer() - DeviceEnvironment.TimeScale) / 2f;
			}
			if (itemOffset < 0f)
			{
				itemOffset = 0f;
			}
			if (state.Target != null && state.Target.GetLayer() > 0)
			{
				targetOffset = (state.Target.GetLayer() - DeviceEnvironment.TimeScale) / 2f;
			}
			if (targetOffset < 0f)
			{
				targetOffset = 0f;
			}
			state.Spacing = 0f;
			float targetSpacing = 0f;
			if (!UseDefaultSpacing() && state.Item.GetCapacity() != 0)
			{
				state.Spacing = state.Item.GetCapacity();
			}
			if (!UseDefaultSpacing() && state.Target.GetCapacity() != 0)
			{
				targetSpacing = state.Target.GetCapacity();
			}
			bool transitionScheduled = false;
			int rowDistance = 100;
			if (state.Target != null)
			{
				rowDistance = Math.Abs(state.Target.GetOffsetY() - SelectedItem.GetOffsetY());
			}
			int columnDistance = 100;
			if (state.Target != null)
			{
				columnDistance = Math.Abs(state.Target.GetOffsetX() - SelectedItem.GetOffsetX());
				if (columnDistance > 0 && (state.Target.GetWidth() * state.Target.GetScale() > 1024.0 || SelectedItem.GetWidth() * SelectedItem.GetScale() > 1024.0))
				{
					columnDistance--;
				}
			}
			if (state.ItemView != null && (columnDistance + rowDistance > 1 || state.Target.GetTag() != state.Item.GetTag() || (rowDistance != 0 && !SelectedItem.GetTag().Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6976)) && !SelectedItem.GetTag().Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9550)) && !SelectedItem.GetTag().Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9582)) && !SelectedItem.GetReversed())))
			{
				TransitionEffect transition = new TransitionEffect();
				transition.State = state;
				transitionScheduled = true;
				transition.View = FindItemView(transition.State.Target);
				if (transition.View != null)
				{
					transition.View.Presenter.ApplyAnchor(new CocosSharp.CCPoint((float)((previousPageIndex + 1) / (previousMaxIndex + 2.0)), 0.5f));
					transition.View.SetFrameRect(BriroVia.CGRect.Make(1024 * transition.State.Item.GetOffsetX() - (previousPageIndex - GetPageIndex()) * 512, -768 * transition.State.Item.GetOffsetY() - targetSpacing - targetOffset, (previousMaxIndex + 2) * 512, 768f));
					transition.View.SetUniformBaseScale(1f);
					transition.View.SetUsesRenderTexture(false);
				}
				transition.State.ItemView.SetUsesRenderTexture(false);
				SetLogicalPosition(new CocosSharp.CCPoint((float)(1024 * -transition.State.Item.GetOffsetX() - GetPageIndex() * 512 + 512), (float)(-768 * -transition.State.Item.GetOffsetY() + 384)));
				if (transition.View != null)
				{
					transition.View.Presenter.Index = 100;
				}
				transition.State.ItemView.Presenter.ApplyAnchor(new CocosSharp.CCPoint((float)((index + 1) / (GetMaxIndex() + 2.0)), 0.5f));
				transition.State.ItemView.SetFrameRect(BriroVia.CGRect.Make(1024 * transition.State.Item.GetOffsetX(), -768 * transition.State.Item.GetOffsetY() - transition.State.Spacing - itemOffset, (GetMaxIndex() + 2) * 512, 768f));
				if (transition.State.Target != null && transition.State.Target.GetOffsetY() > transition.State.Item.GetOffsetY())
				{
					transition.State.ItemView.SetUniformBaseScale((float)(1.8 * transition.State.Item.GetScale()));
				}
				else
				{
					transition.State.ItemView.SetUniformBaseScale((float)(0.7 * transition.State.Item.GetScale()));
				}
				ScheduleOnce(transition.Start, 0.1f);
			}
			if (!transitionScheduled)
			{
				RemoveSequence removal = new RemoveSequence();
				removal.State = state;
				removal.State.ItemView.SetLogicalPosition(new CocosSharp.CCPoint(removal.State.ItemView.GetLogicalPosition().X, removal.State.ItemView.GetLogicalPosition().Y - itemOffset));
				removal.View = FindItemView(removal.State.Target);
				ScheduleOnce(removal.Start, 0.1f);
			}
			return state.ItemView;
		}

		public PhysicsLayer FindItemView(Room2 item)
		{
			foreach (ViewSprite child in GetSubviews())
			{
				if (child is PhysicsLayer && ((PhysicsLayer)child).Target == item)
				{
					return (PhysicsLayer)child;
				}
			}
			return null;
		}

		public void AddItemView(Room2 item)
		{
			BriroVia.CGRect frame = BriroVia.CGRect.Make((float)(1024 * item.GetOffsetX() + (item.GetWidth() * item.GetScale() - item.GetWidth()) / 2.0), (float)(-768 * item.GetOffsetY() + (item.GetHeight() * item.GetScale() - item.GetHeight()) / 2.0), item.GetWidth(), item.GetHeight());
			PhysicsLayer layer = new PhysicsLayer(frame);
			layer.SetUniformBaseScale((float)item.GetScale());
			layer.IsSuspended = false;
			layer.SetTarget(item);
			AddSubview(layer);
		}

		private void FadeInCurrentEntry(float dt)
		{
			if (CurrentEntry != null)
			{
				CurrentEntry.SetVolume(CurrentEntry.GetVolume() + 0.02f);
				if (CurrentEntry.GetVolume() >= 1f)
				{
					Unschedule(FadeInCurrentEntry);
				}
			}
		}

		public void RemoveFinishedEntries(float dt)
		{
			HashSet<SoundEffect2> finishedEntries = new HashSet<SoundEffect2>();
			foreach (SoundEffect2 entry in PendingEntries)
			{
				entry.SetVolume(entry.GetVolume() - 0.02f);
				if (entry.GetVolume() <= 0f)
				{
					entry.Stop();
					entry.Release();
					finishedEntries.Add(entry);
				}
			}
			PendingEntries.ExceptWith(finishedEntries);
			if (PendingEntries.Count == 0)
			{
				Unschedule(RemoveFinishedEntries);
			}
		}

		public SoundEffect2 GetEntry(string key)
		{
			return GetEntryCached(key, false);
		}

		public SoundEffect2 GetEntryCached(string key, bool play)
		{
			if (PageKey != null)
			{
				ProgressByKey[PageKey] = CurrentEntry.GetCurrentTime();
				TimestampByKey[PageKey] = DateTime.Now;
			}
			if (CurrentEntry != null && key.IsEqualToString(PageKey))
			{
				return CurrentEntry;
			}
			if (CurrentEntry != null)
			{
				PendingEntries.Add(CurrentEntry);
				Schedule(RemoveFinishedEntries, 0f);
			}
			PageKey = key ?? "";
			CurrentEntry = new SoundEffect2();
			CurrentEntry.LoadFile(key);
			CurrentEntry.SetNumberOfLoops(-1f);
			CurrentEntry.Play();
			if (play)
			{
				CurrentEntry.SetReadyListener(OnEntryReady);
			}
			return CurrentEntry;
		}

		private void OnEntryReady(SoundEffect2 entry)
		{
			if (PageKey == null)
			{
				return;
			}
			float progress;
			DateTime timestamp;
			ProgressByKey.TryGetValue(PageKey, out progress);
			if (!TimestampByKey.TryGetValue(PageKey, out timestamp))
			{
				timestamp = DateTime.Now;
			}
			DateTime now = DateTime.Now;
			TimeSpan elapsed = now.Subtract(timestamp);
			if (entry.GetDuration() > 0f)
			{
				progress = (float)(progress + elapsed.TotalSeconds) % entry.GetDuration();
				entry.SetCurrentTime(progress);
			}
			CurrentEntry.SetVolume(0f);
			Schedule(FadeInCurrentEntry, 0f);
		}

		public void ClearCurrentEntry()
		{
			if (CurrentEntry != null)
			{
				CurrentEntry.Stop();
				CurrentEntry.Release();
				CurrentEntry = null;
				PageKey = null;
			}
		}
	}
}
