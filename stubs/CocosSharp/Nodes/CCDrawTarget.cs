// Stand-in for CocosSharp 1.6's renderer: no pixels are drawn; a draw pass records which sprites would be drawn, with their world transforms.
using System.Collections.Generic;

namespace CocosSharp
{
    internal struct CCDrawRecord
    {
        internal CCSprite Sprite;
        internal CCAffineTransform WorldTransform;
        internal byte Opacity;

        internal CCDrawRecord(CCSprite sprite, CCAffineTransform worldTransform)
        {
            Sprite = sprite;
            WorldTransform = worldTransform;
            Opacity = sprite.DisplayedOpacity;
        }
    }

    internal sealed class CCDrawTarget
    {
        private static CCDrawTarget current;

        private readonly bool keepsDraws;
        private CCDrawTarget previous;
        private bool active;

        internal CCDrawTarget(bool keepsDraws)
        {
            this.keepsDraws = keepsDraws;
            Draws = new List<CCDrawRecord>();
        }

        internal List<CCDrawRecord> Draws { get; private set; }

        // Set by a render texture: draws a visited sprite or draw node into its pixels.
        internal System.Action<CCNode, CCAffineTransform> Painter;

        internal static void Paint(CCNode node, CCAffineTransform worldTransform)
        {
            if (current != null && current.Painter != null)
            {
                current.Painter(node, worldTransform);
            }
        }

        internal static void Record(CCSprite sprite, CCAffineTransform worldTransform)
        {
            CCDrawTarget target = current;
            if (target == null)
            {
                return;
            }

            if (target.keepsDraws)
            {
                target.Draws.Add(new CCDrawRecord(sprite, worldTransform));
            }
        }

        internal void Begin(bool clear)
        {
            if (clear)
            {
                Draws.Clear();
            }

            if (active)
            {
                return;
            }

            active = true;
            previous = current;
            current = this;
        }

        internal void End()
        {
            if (!active)
            {
                return;
            }

            active = false;
            if (current == this)
            {
                current = previous;
            }

            previous = null;
        }
    }
}
