/*
 * Wraps one CCSprite in a CCNode and keeps its own tree of SpriteNode children and parents
 * alongside the cocos node tree, so each tree link is made in both. Geometry is held three ways: a
 * local position, content bounds and a frame, whose setters rewrite one another and rescale the
 * sprite to the bounds. Opacity is stored raw per node. The drawn opacity multiplies it by the
 * opacity of the root node's ViewSprite and its parent views, then pushes the result down the
 * SpriteNode tree. Index maps to cocos z-order in steps of 200.
 */
using System;
using CocosSharp;
using Microsoft.Xna.Framework.Graphics;
using Rendering;
using BriroVia;
using Effects2;

namespace Counters
{
	internal class SpriteNode : CCNode
	{
		private object userData;

		private CCSprite sprite;

		private float opacity = 1f;

		private CCPoint localPosition;

		private ViewSprite view;

		private CGRect contentBounds;

		private CGRect frame;

		private int index;

		private bool disposed;

		private SpriteNode owner;

		private CCRawList<SpriteNode> children;

		private SpriteNode parent;

		private bool selected;

		public CCSprite Sprite
		{
			get
			{
				return sprite;
			}
			private set
			{
				sprite = value;
			}
		}

		public new object UserData
		{
			get
			{
				return userData;
			}
		}

		/// <summary>
		/// Keeps the old blend function, then disposes the current sprite and builds a new one from
		/// a sprite's texture, a sprite frame, an XNA texture or a cocos texture. It then reapplies
		/// the stored opacity and offsets the sprite by half the bounds, so bounds of 100x40 place
		/// it at (-50,-20).
		/// </summary>
		public void SetContent(object content)
		{
			CCBlendFunc blendFunc = Sprite.BlendFunc;
			Sprite.RemoveFromParent(true);
			Sprite.Dispose();
			if (content is CCSprite)
			{
				Sprite = new CCSprite(((CCSprite)content).Texture, null, false);
			}
			else if (content is CCSpriteFrame)
			{
				Sprite = new CCSprite((CCSpriteFrame)content);
			}
			else if (content is Texture2D)
			{
				Sprite = new CCSprite(new CCTexture2D((Texture2D)content), null, false);
			}
			else if (content is CCTexture2D)
			{
				Sprite = new CCSprite((CCTexture2D)content, null, false);
			}
			Sprite.BlendFunc = blendFunc;
			Sprite.IsAntialiased = true;
			Sprite.FlipY = true;
			base.AddChild(Sprite, 0);
			Sprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
			SetOpacity(Opacity);
			Sprite.IsOpacityCascaded = true;
			Sprite.Position = new CCPoint(-0.5f * ContentBounds.size.Width, -0.5f * ContentBounds.size.Height);
		}

		public new CCRawList<SpriteNode> Children
		{
			get
			{
				return children;
			}
			private set
			{
				children = value;
			}
		}

		public CGRect Frame
		{
			get
			{
				return frame;
			}
			set
			{
				// The position becomes the rectangle's midpoint, so a frame of (10,20,100,40)
				// gives (60,40). Only the size goes to ContentBounds. The frame field is assigned
				// last, replacing the value the ContentBounds setter derives.
				SetLocalPosition(new CCPoint(CGRect.GetMidX(value), CGRect.GetMidY(value)));
				ContentBounds = new CGRect(contentBounds.origin.X, contentBounds.origin.Y, value.size.Width, value.size.Height);
				frame = value;
			}
		}

		public CGRect ContentBounds
		{
			get
			{
				return contentBounds;
			}
			set
			{
				contentBounds = value;
				// Stretches the sprite's own size to the bounds, so a 64-wide sprite in bounds 128
				// wide gets ScaleX 2.
				Sprite.ScaleX = value.size.Width / Sprite.ContentSize.Width;
				Sprite.ScaleY = value.size.Height / Sprite.ContentSize.Height;
				// The frame origin is the position less the anchor share of the size: position
				// (60,40), size 100x40 and anchor 0.5 give origin (10,20).
				frame = CGRect.Make(LocalPosition.X - contentBounds.size.Width * base.AnchorPoint.X, LocalPosition.Y - contentBounds.size.Height * base.AnchorPoint.Y, contentBounds.size.Width, contentBounds.size.Height);
				if (view != null)
				{
					// With a view, the position is reset to the view's bounds size times the
					// view's anchor. It is not kept from before.
					SetLocalPosition(new CCPoint(view.GetContentBounds().size.Width * ((CCNode)view).AnchorPoint.X, view.GetContentBounds().size.Height * ((CCNode)view).AnchorPoint.Y));
				}
				else
				{
					SetLocalPosition(LocalPosition);
				}
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				// An unchanged index returns early, before anything is marked dirty or z-orders
				// are recomputed.
				if (index == value)
				{
					return;
				}
				index = value;
				if (base.Parent is ViewSprite && ((ViewSprite)base.Parent).FindParentView() != null)
				{
					((ViewSprite)base.Parent).MarkDirty();
					// Sibling views get the presenter index times 200 plus their place in the
					// subview list. The third subview with index 2 gets 402, so the index outranks
					// list order while fewer than 200 subviews follow.
					int order = 0;
					foreach (ViewSprite subview in ((ViewSprite)base.Parent).FindParentView().GetSubviews())
					{
						((CCNode)subview).ZOrder = subview.Presenter.index * 200 + order;
						order++;
					}
				}
				else
				{
					base.ZOrder = value * 200;
				}
			}
		}

		public bool Hidden
		{
			get
			{
				return !base.Visible;
			}
			set
			{
				base.Visible = !value;
			}
		}

		public new SpriteNode Parent
		{
			get
			{
				return parent;
			}
			private set
			{
				parent = value;
			}
		}

		public SpriteNode Owner
		{
			get
			{
				return owner;
			}
			set
			{
				// Requires a non-null value and a view, set only by the ViewSprite constructor.
				// The owner's opacity is forced to 1 before the view rebuilds its content sprite.
				owner = value;
				owner.SetOpacity(1f);
				view.RebuildContentSprite();
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public SpriteNode()
		{
			// The sprite must exist before ContentBounds is set, because that setter reads
			// Sprite.ContentSize.
			Sprite = new CCSprite();
			Sprite.BlendFunc = CCBlendFunc.NonPremultiplied;
			base.AddChild(Sprite, 0);
			frame = new CGRect(0f, 0f, 0f, 0f);
			ContentBounds = new CGRect(0f, 0f, 0f, 0f);
			IgnoreAnchorPointForPosition = false;
			base.AnchorPoint = new CCPoint(0.5f, 0.5f);
			SetLocalPosition(new CCPoint(0f, 0f));
			Children = new CCRawList<SpriteNode>(20, false);
			base.IsOpacityCascaded = true;
			Sprite.IsOpacityCascaded = true;
		}

		public static object CreateDefault()
		{
			return new SpriteNode();
		}

		public SpriteNode(ViewSprite view)
			: this()
		{
			this.view = view;
		}

		public void ApplyAnchor(CCPoint anchor)
		{
			// Inside a ViewSprite the anchor goes to that view and the sprite is not moved.
			if (base.Parent is ViewSprite)
			{
				base.Parent.AnchorPoint = anchor;
				return;
			}
			base.AnchorPoint = anchor;
			// Offsets the sprite against the anchor: anchor (0,0) with bounds 100x40 puts it at
			// (50,20).
			Sprite.Position = new CCPoint((0.5f - anchor.X) * ContentBounds.size.Width, (0.5f - anchor.Y) * ContentBounds.size.Height);
		}

		public CCPoint EffectiveAnchorPoint
		{
			get
			{
				if (!(base.Parent is ViewSprite))
				{
					return base.AnchorPoint;
				}
				return base.Parent.AnchorPoint;
			}
		}

		public void SetLocalPosition(CCPoint position)
		{
			localPosition = position;
			base.Position = localPosition;
		}

		public CCPoint LocalPosition
		{
			get
			{
				return localPosition;
			}
		}

		public void SetOpacity(float value)
		{
			// The stored value is not clamped. Only the effective value is clamped to 0..1 before
			// conversion to a byte, so 0.5 gives 127.
			opacity = value;
			float effective = GetEffectiveOpacity();
			if (effective > 1f)
			{
				effective = 1f;
			}
			else if (effective < 0f)
			{
				effective = 0f;
			}
			if (base.Children != null)
			{
				// Every non-SpriteNode cocos child is cast to CCSprite. Tree children then
				// recompute from their own stored opacity.
				foreach (CCNode child in base.Children)
				{
					if (child is SpriteNode)
					{
						continue;
					}
					((CCSprite)child).Opacity = (byte)(effective * 255f);
				}
			}
			foreach (SpriteNode child in Children)
			{
				child.SetOpacity(child.opacity);
			}
		}

		public new float Opacity
		{
			get
			{
				return opacity;
			}
		}

		private float GetEffectiveOpacity()
		{
			// Climbs to the topmost ancestor. A node with no parent returns its own opacity with
			// no view factors.
			SpriteNode root = Parent;
			while (root != null && root.Parent != null)
			{
				root = root.Parent;
			}
			if (root == null)
			{
				return opacity;
			}
			float result = opacity;
			// Only the root's view chain counts: opacity 0.8, root view 0.5 and a parent view of 1
			// give 0.4.
			for (ViewSprite current = root.view; current != null; current = current.FindParentView())
			{
				result *= current.GetNormalizedOpacity();
			}
			return result;
		}

		private void InsertChildNode(SpriteNode node, int position)
		{
			// The node is appended first, then moved within the Children list. Cocos child order
			// stays as added.
			AddChildNode(node);
			node.MoveToIndex(position);
		}

		private void MoveToIndex(int position)
		{
			SpriteNode parentNode = Parent;
			if (parentNode != null)
			{
				parentNode.Children.Remove(this);
				parentNode.Children.Insert(position, this);
			}
		}

		public void AddChildNode(SpriteNode node)
		{
			base.AddChild(node, 0);
			Children.Add(node);
			node.Parent = this;
			node.SetLocalPosition(node.LocalPosition);
			// Children draw one z-order step above this node.
			node.ZOrder = base.ZOrder + 1;
		}

		public void RemoveFromTree()
		{
			base.RemoveFromParent(true);
			// Requires a tree parent. The node leaves the cocos tree before the Children list.
			Parent.Children.Remove(this);
		}

		public Tint CreateWhiteTint()
		{
			Tint result = default(Tint);
			result.R = (result.G = (result.B = (result.A = 1f)));
			return result;
		}

		public Tint GetDefaultTint(Tint tint)
		{
			Tint result = default(Tint);
			result.R = (result.G = (result.B = (result.A = 1f)));
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes explicit disposal and the finalizer run the teardown once.
			if (!disposed)
			{
				base.Dispose(disposing);
				Children = null;
				disposed = true;
			}
		}

		~SpriteNode()
		{
			Dispose(false);
		}

		// The node's transform, as UIView.transform is copied from one view to another.
		public CCAffineTransform GetTransform()
		{
			return AffineLocalTransform;
		}

		// Takes the rotation and scale of a transform (the position stays the node's own).
		public void SetTransform(CCAffineTransform transform)
		{
			// Maps the origin and both unit axes through the transform. The axis lengths become
			// the scales, and only the x axis angle sets the rotation, negated. A 90° turn with
			// scale 2 sends the x axis to (0,2), giving ScaleX 2 and Rotation -90.
			CCPoint origin = transform.Transform(CCPoint.Zero);
			CCPoint xAxis = transform.Transform(new CCPoint(1f, 0f));
			CCPoint yAxis = transform.Transform(new CCPoint(0f, 1f));
			float ax = xAxis.X - origin.X;
			float ay = xAxis.Y - origin.Y;
			float bx = yAxis.X - origin.X;
			float by = yAxis.Y - origin.Y;
			ScaleX = (float)Math.Sqrt(ax * ax + ay * ay);
			ScaleY = (float)Math.Sqrt(bx * bx + by * by);
			Rotation = -(float)(Math.Atan2(ay, ax) * 180.0 / Math.PI);
		}
	}
}
