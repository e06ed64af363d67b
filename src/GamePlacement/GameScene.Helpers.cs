/*
 * Nested helper classes of GameScene hold captured state (the owning scene, a view, a sprite or a
 * data object) and expose small methods that adjust opacity, touch handling, scale, rotation and
 * position. The door sequence shows or hides each navigation button depending on whether a
 * neighbouring tile exists in that direction, on node flags and on inventory paging. The house
 * loader counts runs in app settings and tries to restore a house from a diff. If that does not
 * happen, it loads rooms from an asset. It then schedules delayed scene refreshes. The drag and
 * transform helpers rescale, rotate and reposition object views.
 */
using System;
using CocosSharp;
using App.Sync;
using AppUtilities;
using DelayedCallbacks;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Storage;
using Items;

namespace GamePlacement
{
    internal partial class GameScene
    {
        private sealed partial class DoorOpenSequence
        {
            /// <summary>
            /// Each button is shown with opacity 1 or hidden with opacity 0. Left needs a tile at
            /// offset (0, 1) and a node that is not dark. Right needs a tile at (0, -1) and a node
            /// that is not shaded.
            /// </summary>
            internal void Run()
            {
                if (DeviceEnvironment.GetInstance().FindNeighborTile(Node, 0, 1) != null && !Node.GetDark())
                {
                    Owner.ButtonLeft.SetNormalizedOpacity(1f);
                }
                else
                {
                    Owner.ButtonLeft.SetNormalizedOpacity(0f);
                }
                if (DeviceEnvironment.GetInstance().FindNeighborTile(Node, 0, -1) != null && !Node.GetShaded())
                {
                    Owner.ButtonRight.SetNormalizedOpacity(1f);
                }
                else
                {
                    Owner.ButtonRight.SetNormalizedOpacity(0f);
                }
                // Touch is enabled exactly when opacity is non-zero, so these lines must run after
                // the opacity assignments above.
                Owner.ButtonLeft.EnableTouch(!(Owner.ButtonLeft.GetNormalizedOpacity() == 0f));
                Owner.ButtonRight.EnableTouch(!(Owner.ButtonRight.GetNormalizedOpacity() == 0f));
                // Down hides only when both conditions hold: no tile at row offset 1 + maxIndex/2
                // (integer division), and the page index has reached the max index. For example,
                // maxIndex 4 checks offset 3, and on page 4 the button hides if that tile is
                // missing.
                if (DeviceEnvironment.GetInstance().FindNeighborTile(Node, 1 + Owner.Inventory.GetMaxIndex() / 2, 0) == null
                    && Owner.Inventory.GetPageIndex() >= Owner.Inventory.GetMaxIndex())
                {
                    Owner.ButtonDown.SetNormalizedOpacity(0f);
                    Owner.ButtonDown.EnableTouch(false);
                }
                else
                {
                    Owner.ButtonDown.SetNormalizedOpacity(1f);
                    Owner.ButtonDown.EnableTouch(true);
                }
                // Up stays available if a tile exists at (-1, 0) or the inventory is past its
                // first page.
                if (DeviceEnvironment.GetInstance().FindNeighborTile(Node, -1, 0) != null || Owner.Inventory.GetPageIndex() > 0)
                {
                    Owner.ButtonUp.SetNormalizedOpacity(1f);
                    Owner.ButtonUp.EnableTouch(true);
                }
                else
                {
                    Owner.ButtonUp.SetNormalizedOpacity(0f);
                    Owner.ButtonUp.EnableTouch(false);
                }
                if (Node.GetMuted())
                {
                    Owner.pendingSprite.SetNormalizedOpacity(0f);
                }
                else
                {
                    Owner.pendingSprite.SetNormalizedOpacity(1f);
                }
            }

            /// <summary>
            /// The argument is ignored, and the busy flag is cleared on every call.
            /// </summary>
            internal void ClearFlag(bool f)
            {
                Owner.IsBusy = false;
            }
        }

        /// <summary>
        /// Shows and enables only the subview that is the same instance as Selected, and hides all
        /// others.
        /// </summary>
        private sealed class ItemHighlightSequence
        {
            public GameScene Owner;
            public ItemData Selected;
            internal void HighlightSelected()
            {
                foreach (Effects2.ViewSprite sprite in Owner.pendingSprite.GetSubviews())
                {
                    // Compared as object references, so only the identical instance matches.
                    // Matched or not, every subview is moved to the zero point and scaled back to
                    // 1.
                    if ((object)sprite != Selected)
                    {
                        sprite.SetNormalizedOpacity(0f);
                        sprite.SetTouchEnabled(false);
                    }
                    else
                    {
                        sprite.SetNormalizedOpacity(1f);
                        sprite.SetTouchEnabled(true);
                    }
                    sprite.SetLogicalPosition(CCPoint.Zero);
                    sprite.SetUniformBaseScale(1f);
                }
            }
        }

        private sealed class HouseLoadSequence
        {
            public bool Loaded;
            public bool Ready;
            public GameScene Owner;
            public string HouseName;
            internal void Load()
            {
                bool flag = false;
                if (!Loaded)
                {
                    // The counter is incremented and written back, and the other flag is set only
                    // when the new value is exactly 3.
                    int num = AppHelper.GetInt(ResourceStrings.ReadResourceString(10290));
                    num++;
                    AppHelper.SetInt(ResourceStrings.ReadResourceString(10290), num);
                    if (num == 3)
                    {
                        AppHelper.SetBool(ResourceStrings.ReadResourceString(9286), true);
                    }
                    // A thrown exception is logged and leaves flag false, so failure takes the
                    // same path as a restore that returned false.
                    try
                    {
                        flag = DeviceEnvironment.RestoreHouseFromDiff();
                    }
                    catch (Exception exception)
                    {
                        AppHelper.InitLogging(ResourceStrings.ReadResourceString(42366) + exception.ToString());
                    }
                    // After a successful restore, Loaded stays false, the block below is skipped
                    // and the refresh waits 5 seconds. Otherwise Loaded and Ready are set, the
                    // scene refreshes at once, and execution falls into the block below in this
                    // same call.
                    if (flag)
                    {
                        new DelayedCallback<int>(new Action(() => Owner.Refresh(true)), 5f);
                    }
                    else
                    {
                        Loaded = true;
                        Ready = true;
                        Owner.Refresh(true);
                    }
                }
                // This block also runs when Loaded was already true on entry. If Ready is false in
                // that case, room contents are cleared against the asset's rooms instead of being
                // loaded.
                if (Loaded)
                {
                    PropertyBag rooms = (PropertyBag)DataSerializer.Deserialize(AppHelper.OpenAsset(HouseName));
                    AppHelper.InitLogging(ResourceStrings.ReadResourceString(36806));
                    if (Ready)
                    {
                        DeviceEnvironment.GetInstance().InitDefaultSettings();
                        DeviceEnvironment.GetInstance().LoadRoomsFromDictionary(rooms);
                    }
                    else
                    {
                        DeviceEnvironment.GetInstance().ClearRoomContents(ResourceStrings.ReadResourceString(5138), rooms);
                        Owner.Refresh(true);
                    }
                    AppHelper.SetInt(ResourceStrings.ReadResourceString(6588), 0);
                    AppHelper.SetInt(ResourceStrings.ReadResourceString(6568), 0);
                    DeviceEnvironment.IsMuted = true;
                    DeviceEnvironment.IsRecording = false;
                    DeviceEnvironment.IsDebug = false;
                }
                // Runs on every path, so after a successful restore two refreshes are pending: one
                // after 0.2 seconds and one after 5 seconds.
                new DelayedCallback<int>(new Action(() => Owner.Refresh(false)), 0.2f);
            }
        }

        private sealed class DragState
        {
            public GameScene Owner;
            public BriroVia.ObjectView View;
            public BriroVia.DHObject Data;
            public Input.TouchHandler Layout;
            public bool IsLocked;
            internal void RefreshTransform()
            {
                View.DoCocosDoorTransform();
            }

            /// <summary>
            /// Computes a scale factor. It is capped at 1.2, forced to 1 by one object flag, and
            /// then adjusted by the data's stored factor.
            /// </summary>
            internal void PositionNameplate()
            {
                float num;
                if (Owner.UseFastAnimation() || IsLocked)
                {
                    // Height 100 gives (100 + 20) / 100 = 1.2.
                    num = (View.Object.Height + 20f) / View.Object.Height;
                }
                else
                {
                    // Here 20 is divided by OffsetX first, so height 100 with OffsetX 2 gives 1.1.
                    // An OffsetX of 0 yields infinity in double arithmetic, which the cap below
                    // turns into 1.2.
                    num = (float)((View.Object.Height + 20d / Owner.OffsetX) / View.Object.Height);
                }
                if ((double)num > 1.2)
                {
                    num = 1.2f;
                }
                if (View.Object.BoolValue(ResourceStrings.ReadResourceString(8252)))
                {
                    num = 1f;
                }
                float factor = (float)Data.NumberValue(ResourceStrings.ReadResourceString(8220));
                // A stored factor of zero means no factor is applied. For the matching type, any
                // factor other than 1 replaces the scale with factor × 1.01. Otherwise the scale
                // is multiplied by the factor.
                if (factor != 0f)
                {
                    if (factor != 1d && Data.IsType(ResourceStrings.ReadResourceString(5042)))
                    {
                        num = factor * 1.01f;
                    }
                    else
                    {
                        num *= factor;
                    }
                }
                View.SetRotationAngle(0f);
                View.SetUniformBaseScale(num);
                // Small objects without the flag are lifted above the touch point. The new y is
                // the touch y minus 45 on tablets or 80 otherwise, minus half the height. For
                // example, touch y 500 on a phone with height 60 gives 390. The result is stored
                // in room coordinates.
                if (View.Object.Height < 100f && !View.Object.BoolValue(ResourceStrings.ReadResourceString(8252)))
                {
                    CCPoint position = View.GetLogicalPosition();
                    CCPoint p = new CCPoint(position.X, Layout.GetLocationInView(View.FindParentView()).Y - (DeviceEnvironment.IsTablet() ? 45 : 80) - View.Object.Height / 2f);
                    View.SetLogicalPosition(p);
                    View.Object.StoreMovingPosition(View.RoomView.ConvertPointFrom(View.GetLogicalPosition(), View.FindParentView()));
                }
            }
        }

        private sealed class DoorTransformUpdater
        {
            public BriroVia.ObjectView View;
            internal void ApplyTransform()
            {
                View.DoCocosDoorTransform();
            }
        }

        private sealed class DoorTransformRelay
        {
            public BriroVia.ObjectView View;
            /// <summary>
            /// Both methods make the same single call.
            /// </summary>
            internal void ApplyTransform()
            {
                View.DoCocosDoorTransform();
            }

            internal void ApplyTransformNow()
            {
                View.DoCocosDoorTransform();
            }
        }

        private sealed class ObjectFlagResetter
        {
            public BriroVia.ObjectView View;
            /// <summary>
            /// The completion argument is ignored. The call passes false for a resource-string key
            /// on the view's object.
            /// </summary>
            internal void ResetFlag(bool completed)
            {
                View.Object.BoolValue(ResourceStrings.ReadResourceString(11302), false);
            }
        }

        private sealed class RotationSync
        {
            public float Angle;
            public CCPoint Position;
            public GameScene.ObjectFlagResetter Owner;
            internal void SyncRotation()
            {
                // Converts radians to degrees, so π/2 becomes 90, then applies it together with
                // the stored position to the resetter's view.
                Owner.View.SetRotationAngle((float)((double)Angle * 180.0 / 3.1415926535897931));
                Owner.View.SetLogicalPosition(Position);
            }
        }

        private sealed class DragContext
        {
            public BriroVia.ObjectView View;
            public BriroVia.DHObject Data;
            /// <summary>
            /// Resets the view's transform first. A non-zero stored factor then becomes the uniform
            /// scale, and zero keeps the reset scale.
            /// </summary>
            internal void AnimateValue()
            {
                View.ResetTransform();
                float num = (float)Data.NumberValue(ResourceStrings.ReadResourceString(8220));
                if (num != 0f)
                {
                    View.SetUniformBaseScale(num);
                }
            }
        }

        private sealed class ScaleResetter
        {
            public Effects2.ViewSprite Node;
            /// <summary>
            /// Makes the node fully opaque and changes nothing else.
            /// </summary>
            internal void ResetScale()
            {
                Node.SetNormalizedOpacity(1f);
            }
        }

        private sealed class SelectionClearer
        {
            public Effects2.ViewSprite Node;
            internal void ClearScale()
            {
                // A null node is skipped; otherwise the node is hidden with opacity 0.
                if (Node != null)
                {
                    Node.SetNormalizedOpacity(0f);
                }
            }
        }
    }
}
