/*
 * Checks one object view against the other interaction views in its room and either performs an
 * interaction or only previews it, depending on the moving flag. A candidate list is built from
 * the room's interaction views, leaving out this view's own descendants. Each candidate is then
 * tested in a fixed order until one matches: seat fitting, dragon holds, hat, paper, glasses and
 * hand holds, plant picking, and finally data-driven entries whose names are turned into static
 * Interactions methods through reflection and cached in Interactions.DelegateCache. With moving
 * false, matches call Wear, Hold, Sit or the resolved method. With moving true, they mostly set
 * poses or call InteractingWithInteraction, and InteractingWith is cleared whenever nothing is
 * previewed.
 */
using System;
using System.Collections.Generic;
using Actions;
using Attachments;
using Behaviors;
using CocosSharp;
using Collections2;
using Effects2;
using ExtensionMethods;
using Keys2;
using Rooms;
using Slots;
using Storage;

namespace BriroVia {
    partial class ObjectView : ViewSprite {

		/// <summary>
		/// Returns true as soon as the first candidate produces an interaction or preview, so later
		/// candidates are never examined. Several branches change Position_state or InteractingWith
		/// before they return.
		/// </summary>
		public bool DoInteractions(Boolean moving) {
            if (InteractionsDisabled)
                return false;
            // A destroyed object, or a view not attached to a room, has nothing to interact with.
            if (Object.Destroyed || RoomView == null) {
				return false;
			}
			ObjectView oView = this;
			// A hidden object also clears InteractingWith, so a preview left from an earlier call
			// is dropped.
			if (oView.Object.Hidden) {
				oView.InteractingWith = null;
				return false;
			}
			ObjectView interacteewWithView;
			ObjectView interacterWithView;
			// Every frame rect is converted into this room view's coordinate space before the
			// bounding-box tests.
			PhysicsLayer myRoomView = RoomView;
            // A Vector_squared above 500 (a magnitude of about 22.4) skips all interactions unless
            // the call is for a moving object.
            if (oView.Object.Vector_squared > 500 && !moving) {
                oView.InteractingWith = null;
                return false;
            }
            var objectViews = new CCRawList<ObjectView>((IList<ObjectView>)RoomView.GetInteractionViews(), false);
			// The view's own descendants are removed so an object is never tested against
			// something nested inside it.
			foreach (var child in CollectDescendants()) {
				if (!(child is ObjectView sprite)) {
					continue;
				}
				objectViews.FastRemove(sprite);
			}
			var interacted = false;
            // When this view is nested in another parent, its frame is converted into room
            // coordinates so it compares in the same space as the candidates.
            CGRect rect = GetFrameRect();
            if (FindParentView() != myRoomView) {
                rect = FindParentView().ComputeConvertedRect(GetFrameRect(), myRoomView);
            }
			foreach (var interacteeView in objectViews) {
				var interactee = interacteeView.Object;
				if (interactee.Hidden) { continue; }
				interacteewWithView = interacteeView;
				interacterWithView = oView;
				// The data-driven interaction entries for this pair; their count decides whether a
				// moving object tests this candidate at all.
				var interactedViewObjects = interacteewWithView.Object.InteractsWithWhileMoving(interacterWithView.Object, moving);
				bool skip = false;
				// While moving, a candidate with no entries is skipped unless the mover has a
				// Person bag, the candidate has a PlantType, or the mover is a Dragon, because the
				// seat, picking and dragon branches below handle those cases.
				if (moving && interactedViewObjects.Count == 0) {
					skip = true;
					if (interacterWithView.Object.ObjectValue("Person") is PropertyBag) {
						skip = false;
					} else if (interacteeView.Object.StringValue("PlantType") != null) {
						skip = false;
					} else if(interacterWithView.Object.IsType("Dragon")) {
                        skip = false;
					}
				}
                CGRect interactee1Rect = interacteeView.GetFrameRect();
                if (skip) {
                    continue;
                }
                if (interacteeView.FindParentView() != myRoomView) {
                    interactee1Rect = interacteeView.FindParentView().ComputeConvertedRect(interacteeView.GetFrameRect(), myRoomView);
                }
				// Only a coarse overlap of bounding rects in room space; the finer IntersectsWith
				// test comes later.
				if (!CGRect.IntersectsRect(interactee1Rect, rect)) {
					continue;
				}
				// Open candidates, seated candidates that are not animals, the mover's own parent
				// and a hidden mover are all excluded.
				if (interacteeView.Object.Open) {
					continue;
				}
				if (interacteeView.Object.Position_state.IsEqualToString("Seat") && !interacteeView.Object.PersonType.IsEqualToString("Animal")) {
					continue;
				}
				if (interacterWithView.FindParentView() == interacteeView) {
					continue;
				}
				if (interacterWithView.Object.Hidden) {
					continue;
				}
				// Seat fitting: a mover carrying a Person bag can be worn by a Person candidate
				// whose PersonType appears in the bag's SeatFits.
				var me = interacterWithView.Object.ObjectValue("Person") as PropertyBag;
				if (me != null && interacteeView.Object.IsType("Person")) {
					if (interacteewWithView.IntersectsWith(interacterWithView)) {
						// SeatFits is either a single ItemValue or an ObjectList of them, and any
						// matching entry makes it fit.
						var seatFits = me.ObjectForKey("SeatFits");
						bool fits = false;
						if (seatFits is ItemValue) {
							fits = interacteeView.Object.PersonType.IsEqualToString(seatFits.ToString());
						} else {
							foreach (ItemValue seat in (ObjectList)seatFits) {
								if (interacteeView.Object.PersonType.IsEqualToString(seat.ToString())) {
									fits = true;
								}
							}
						}
                        // A Child mover never fits a Plus candidate, even when the types match.
                        if (fits && interacterWithView.Object.Bool("Child") && interacteeView.Object.Bool("Plus")) {
                            fits = false;
                        }
						if (fits) {
							// The squared distance from the mover's position to the candidate's
							// content center, both in the candidate's space, must be under 2500.
							// For example, a center at (40,60) and a point at (70,100) give
							// 900+1600=2500, which is not under the limit, so there is no fit.
							CCPoint center1 = interacterWithView.FindParentView().ComputeConvertedPoint(interacterWithView.GetLogicalPosition(), interacteeView);
							double dist = Math.Pow(interacteeView.GetContentBounds().size.Width / 2f - center1.X, 2) + Math.Pow(interacteeView.GetContentBounds().size.Height / 2f - center1.Y, 2);
							if (dist < 50 * 50) {
								// When the object is dropped, Wear attaches the mover. While
								// moving, TryOn is skipped if InteractingWith already points at
								// this seat, and the FitToSeat preview is set.
								if (!moving) {
									interacteeView.Wear(interacterWithView);
									return true;
								}
								if (interacterWithView.Object.Moving) {
									if (interacterWithView.InteractingWith != interacteeView) {
										interacteeView.TryOn(interacterWithView);
									}
									interacterWithView.InteractingWithInteraction(interacteeView, ConfigData.CreateFromString("FitToSeat"));
									return true;
								}
							}
						}
					}
				}
				var interactee1 = interacteeView.Object;
				// Dragon branch: an unheld Dragon over a Person that is not the Player, not an
				// animal, not flying and has a HoldLeft rect takes a pose from the hold area it
				// overlaps.
				if (interacterWithView.Object.IsType("Dragon") && !interacterWithView.Object.IsHeld && interactee1.IsType("Person") && !interactee1.IsType("Player") && interactee1.GetRectFor("HoldLeft") != null) {
					if (!interactee1.Bool("Flying") && interacteeView.IntersectsWith(interacterWithView) && !interactee1.PersonType.IsEqualToString("Animal")) {
						ObjectView dragonView = interacterWithView;
                        // The dragon's frame is converted into the person's space so it can be
                        // compared with the rects GetRectFor returns.
                        CGRect intersection = dragonView.FindParentView().ComputeConvertedRect(dragonView.GetFrameRect(), interacteeView);
                        string type = interactee1.PersonType;
						// Keyed by the DragonHoldPart of each object on the person's Hat part;
						// each area test below also looks up its part name here.
						var personObjectsOn = new PropertyBag();
                        if (interactee1.GetObjectsOn("Hat") is ObjectList hats) {
                            foreach (DHObject hat in hats) {
                                personObjectsOn[hat.StringValue("DragonHoldPart")] = new DiffEntry(true);
                            }
                        }
                        // The areas are tried in order: HoldLeft shifted by (25,-25), then
                        // HoldRight shifted by (-25,-25), then Hat. The first match sets the pose,
                        // so a PersonType T gives T+"Dragon1" or T+"Dragon2".
                        if (interactee1.GetRectFor("HoldLeft") != null &&
                            CGRect.IntersectsRect(CGRect.Offset(interactee1.GetRectFor("HoldLeft").GetRect(), 25, -25), intersection)
                            && personObjectsOn["DragonHold1In"] is ObjectMarker) {
                            dragonView.Object.Position_state = type + "Dragon1";
                            // Only a drop records the hold part and calls Hold under "Hat"; while
                            // moving, only the pose changes.
                            if (!moving) {
                                dragonView.Object.StringValue("DragonHoldPart", "DragonHold1In");
                                interacteeView.Hold(dragonView, "Hat");
                                return true;
                            }
                        } else if (interactee1.GetRectFor("HoldRight") != null &&
                                   CGRect.IntersectsRect(CGRect.Offset(interactee1.GetRectFor("HoldRight").GetRect(), -25, -25), intersection)
                                   && personObjectsOn["DragonHold1Out"] is ObjectMarker) {
                            dragonView.Object.Position_state = type + "Dragon2";
                            if (!moving) {
                                dragonView.Object.StringValue("DragonHoldPart", "DragonHold1Out");
                                interacteeView.Hold(dragonView, "Hat");
                                return true;
                            }
                        } else if (interactee1.GetRectFor("Hat") != null 
                            && CGRect.IntersectsRect(interactee1.GetRectFor("Hat").GetRect(), intersection)
                            && personObjectsOn["Hat"] is ObjectMarker) {
                            dragonView.Object.Position_state = "DragonOverPerson";
                            if (!moving) {
                                dragonView.Object.StringValue("DragonHoldPart", "Hat");
                                interacteeView.Hold(dragonView, "Hat");
                                return true;
                            }
						} else if (moving) {
							dragonView.Object.Position_state = "DragonInAir";
						} else {
							dragonView.Object.Position_state = "";
                            dragonView.Object.StringValue("DragonHoldPart", "");
                        }
						dragonView.UpdateImage();
                    }
				}
                // Person or Animal candidates other than the Player take accessories, but only
                // when the mover has no Person bag or no current target.
                if ((interacteeView.Object.IsType("Person") || interacteeView.Object.IsType("Animal")) && !interacteeView.Object.IsType("Player")
                    && (me == null || interacterWithView.InteractingWith == null)) {
                    if (!moving) {
                        if (interacterWithView.Object.Hat || interacterWithView.Object.IsType("Paper")) {
                            CGRect rect1 = interacteeView.Object.GetRectFor("Hat")?.GetRect() ?? default(CGRect);
                            if (rect1 != null) {
                                // The Hat rect moved 20 units up in Y. The mover's frame must
                                // overlap it, and IsFrontmostAt must confirm the candidate is
                                // frontmost there, so a hat is not given to a person behind
                                // another.
                                CGRect holderPart = CGRect.Make(rect1.origin.X, rect1.origin.Y + 20f, CGRect.GetWidth(rect1), CGRect.GetHeight(rect1));
                                CGRect hatIntersection = interacterWithView.FindParentView().ComputeConvertedRect(interacterWithView.GetFrameRect(), interacteeView);
                                if (CGRect.IntersectsRect(holderPart, hatIntersection)) {
                                    if (interacteeView.RoomView.IsFrontmostAt(interacteeView, interacteeView.ComputeConvertedRect(holderPart, interacteeView.RoomView), interacterWithView)) {
                                        // A hat goes on the Hat part, and paper goes on the Paper
                                        // part if the candidate has one; both clear this view's
                                        // target.
                                        if (interacteeView.Object.HasPart("Hat") && interacterWithView.Object.Hat) {
                                            interacteeView.Hold(interacterWithView, "Hat");
                                            this.InteractingWith = null;
                                            return true;
                                        }

                                        if (interacteeView.Object.HasPart("Paper") && interacterWithView.Object.IsType("Paper")) {
                                            // hold paper
                                            interacteeView.Hold(interacterWithView, "Paper");
                                            this.InteractingWith = null;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }

                        // Paper that did not land on the hat area can still be held by overlapping
                        // the Paper rect directly.
                        if (!moving && interacterWithView.Object.IsType("Paper")) {
                            CGRect paperRect = interacteeView.Object.GetRectFor("Paper")?.GetRect() ?? default(CGRect);
                            CGRect interaction = interacterWithView.FindParentView().ComputeConvertedRect(interacterWithView.GetFrameRect(), interacteeView);
                            if (interacteeView.Object.HasPart("Paper") && CGRect.IntersectsRect(paperRect, interaction)) {
                                if (interacteeView.RoomView.IsFrontmostAt(interacteeView, interacteeView.ComputeConvertedRect(paperRect, interacteeView.RoomView), interacterWithView)) {
                                    interacteeView.Hold(interacterWithView, "Paper");
                                    this.InteractingWith = null;
                                    return true;
                                }
                            }
                        }
                    }

                    // Glasses are only placed on a drop, with the same overlap and frontmost rules
                    // on the Glasses rect.
                    if (moving) {
                    } else if (interacterWithView.Object.Glasses) {
                        CGRect glassesRect = interacteeView.Object.GetRectFor("Glasses")?.GetRect() ?? default(CGRect);
                        CGRect interaction = interacterWithView.FindParentView().ComputeConvertedRect(interacterWithView.GetFrameRect(), interacteeView);
                        if (interacteeView.Object.HasPart("Glasses") && CGRect.IntersectsRect(glassesRect, interaction)) {
                            if (interacteeView.RoomView.IsFrontmostAt(interacteeView, interacteeView.ComputeConvertedRect(glassesRect, interacteeView.RoomView), interacterWithView)) {
                                interacteeView.Hold(interacterWithView, "Glasses");
                                this.InteractingWith = null;
                                return true;
                            }
                        }
                    }

                    // A Holdable mover tries HoldLeft before HoldRight, and the first overlapping,
                    // frontmost hand wins.
                    if (!moving && interacterWithView.Object.Holdable) {
						CGRect rect2 = interacteeView.Object.GetRectFor("HoldLeft")?.GetRect() ?? default(CGRect);
						CGRect interaction2 = interacterWithView.FindParentView().ComputeConvertedRect(interacterWithView.GetFrameRect(), interacteeView);
						if (interacteeView.Object.HasPart("HoldLeft") && CGRect.IntersectsRect(rect2, interaction2)) {
                            if (interacteeView.RoomView.IsFrontmostAt(interacteeView, interacteeView.ComputeConvertedRect(rect2, interacteeView.RoomView), interacterWithView)) {
                                interacteeView.Hold(interacterWithView, "HoldLeft");
								this.InteractingWith = null;
								return true;
							}
						}
						rect2 = interacteeView.Object.GetRectFor("HoldRight")?.GetRect() ?? default(CGRect);
						interaction2 = interacterWithView.FindParentView().ComputeConvertedRect(interacterWithView.GetFrameRect(), interacteeView);
						if (interacteeView.Object.HasPart("HoldRight") && CGRect.IntersectsRect(rect2, interaction2)) {
                            if (interacteeView.RoomView.IsFrontmostAt(interacteeView, interacteeView.ComputeConvertedRect(rect2, interacteeView.RoomView), interacterWithView)) {
                                interacteeView.Hold(interacterWithView, "HoldRight");
								this.InteractingWith = null;
								return true;
							}
						}
					}
				}
				// Everything below needs the precise IntersectsWith overlap, not just the bounding
				// rects.
				if (!interacteewWithView.IntersectsWith(interacterWithView)) {
                    continue;
                }


                // Plant picking needs a mover with a nonzero Y value that is not held, over a
                // candidate with a PlantType.
                if (interacterWithView.Object.NumberValue("Y") != 0
					&& interacteewWithView.Object.StringValue("PlantType") != null
					&& !interacterWithView.Object.IsHeld) {
					var canHarvest = true;
					// When PlantRequirements is a bag, the entry for the mover's PersonType
					// decides. An Animal that fails can still pick if "Animal" is allowed and it
					// has an object on its PlantType part. An ObjectMarker instead lets anyone
					// except animals pick.
					var dict = interacteewWithView.Object.ObjectValue("PlantRequirements");
                    if (!(dict is ObjectMarker)) {
                        canHarvest = ((PropertyBag)dict).ObjectForKey(interacterWithView.Object.PersonType).BoolValue();
                        if (!canHarvest && interacterWithView.Object.IsType("Animal") && ((PropertyBag)dict)["Animal"].BoolValue()) {
                            canHarvest = interacterWithView.Object.GetObjectOn("PlantType") != null;
                        }
                    } else if (interacterWithView.Object.IsType("Animal")) {
						canHarvest = false;
					}
					if (canHarvest) {
						// gardenerPoint is the plant's X/Y. humanPoint is the mover's hand, at
						// half width plus HandX and half height plus Y, converted into the plant's
						// space.
						var gardenerPoint = new CCPoint((float)interacteewWithView.Object.NumberValue("X"), (float)interacteewWithView.Object.NumberValue("Y"));
                        var humanPoint = new CCPoint(
                            (float)(interacterWithView.Object.Width / 2f + interacterWithView.Object.NumberValue("HandX")),
                            (float)(interacterWithView.Object.Height / 2f + interacterWithView.Object.NumberValue("Y"))
                        );
                        var center2 = interacterWithView.ComputeConvertedPoint(humanPoint, interacteewWithView);
						var dist = Math.Pow(gardenerPoint.X - center2.X, 2) + Math.Pow(gardenerPoint.Y - center2.Y, 2);
						var termPosiOldState = interacterWithView.Object.Position_state.Copy();
						// Edible is the pick radius, and 0 defaults to 35. Offsets of 20 and 25
						// give 400+625=1025, which is under 1225, so the plant is picked.
						var edible = (int)interacteewWithView.Object.NumberValue("Edible");
						if (edible == 0) {
							edible = 35;
						}
						if (dist < edible*edible) {
							// The pose becomes "Pick" plus the PlantType. A drop makes the mover
							// Sit on the plant, while moving sets Presenter.Index to 400000. The
							// image is redrawn only if the pose really changed.
							interacterWithView.Object.Position_state = "Pick" + interacteewWithView.Object.StringValue("PlantType");
							if (moving) {
							} else {
								interacterWithView.Sit(interacteewWithView);
							}
							if (moving) {
								interacterWithView.Presenter.Index = 400000;
							}
							interacterWithView.InteractingWithInteraction(interacteewWithView, ConfigData.CreateFromString("Pick"));
							if (!interacterWithView.Object.Position_state.IsEqualToString(termPosiOldState)) {
								interacterWithView.UpdateImage();
							}
							return true;
						}
					}
				}
				// Without data-driven entries, nothing more applies to this candidate.
				if (interactedViewObjects.Count <= 0) {
					continue;
				}
                foreach (var interaction2 in interactedViewObjects) {
					// Dirty entries are skipped. A visible entry swaps the two roles for its
					// evaluation, and the swap at the end restores them so the next entry sees the
					// original roles.
					if (interaction2.GetIsDirty()) continue;
					if (interaction2.GetIsVisible()) {
						var tmp = interacterWithView;
						interacterWithView = interacteewWithView;
						interacteewWithView = tmp;
					}
					// The sync values of each side's Person holder are saved first, so that a
					// change made by the interaction triggers ObjectPager selection of that
					// holder.
					var firstHolder = interacteewWithView.Object.GetHolderOfType("Person");
					var secondHolder = interacterWithView.Object.GetHolderOfType("Person");
					var syncVal1 = firstHolder == null ? 0 : firstHolder.ObjectSyncVal;
					var syncVal2 = secondHolder == null ? 0 : secondHolder.ObjectSyncVal;
					var overlaps = true;
                    // Description and Caption each name a pose. The candidate is put in that pose,
                    // the overlap is tested again, and then the old pose and image are restored,
                    // so the test reflects the posed shape without leaving the state changed. Any
                    // failed test cancels the entry.
                    if (interaction2.GetDescription() != null) {
                        string oldPosiState = interacteewWithView.Object.Position_state.Copy();
                        interacteewWithView.Object.Position_state = interaction2.GetDescription();
                        interacteewWithView.UpdateImage();
                        CGRect point = CGRect.Make(
                            interacteewWithView.GetLogicalPosition().X - interacteewWithView.Object.Width / 2f,
                            interacteewWithView.GetLogicalPosition().Y - interacteewWithView.Object.Height / 2f,
                            interacteewWithView.Object.Width,
                            interacteewWithView.Object.Height);
                        interactee1Rect = interacteewWithView.FindParentView().ComputeConvertedRect(point, myRoomView);
						if (!interacteewWithView.IntersectsWith(interacterWithView)) {
							overlaps = false;
						}
						interacteewWithView.Object.Position_state = oldPosiState;
                        interacteewWithView.UpdateImage();
                    }
                    if (interaction2.GetCaption() != null) {
                        string oldPosiState = interacteewWithView.Object.Position_state.Copy();
                        interacteewWithView.Object.Position_state = interaction2.GetCaption();
                        interacteewWithView.UpdateImage();
                        CGRect point = CGRect.Make(
                            interacteewWithView.GetLogicalPosition().X - interacteewWithView.Object.Width / 2f,
                            interacteewWithView.GetLogicalPosition().Y - interacteewWithView.Object.Height / 2f,
                            interacteewWithView.Object.Width,
                            interacteewWithView.Object.Height);
                        interactee1Rect = interacteewWithView.FindParentView().ComputeConvertedRect(point, myRoomView);
						if (!interacteewWithView.IntersectsWith(interacterWithView)) {
							overlaps = false;
						}
                        interacteewWithView.Object.Position_state = oldPosiState;
                        interacteewWithView.UpdateImage();
                    }
					if (overlaps) {
						Func<ObjectView, ObjectView, bool> m = null;
						// The name, with its first letter uppercased (for example "feed" becomes
						// "Feed"), is looked up as a static Interactions method taking two
						// ObjectViews and returning bool. A null result is cached too, so a name
						// with no method is looked up only once.
						if (interaction2.GetName() != null) {
							if (!Interactions.DelegateCache.TryGetValue(interaction2.GetName(), out m)) {
								var info = typeof(Interactions).GetMethod(interaction2.GetName().Substring(0, 1).ToUpper() + interaction2.GetName().Substring(1), new Type[] { typeof(ObjectView), typeof(ObjectView) });
								if (info != null)
									m = (Func<ObjectView, ObjectView, bool>)Delegate.CreateDelegate(typeof(Func<ObjectView, ObjectView, bool>), info);
								Interactions.DelegateCache[interaction2.GetName()] = m;
							}
						}
						// Only a true result from the method commits the interaction; false moves
						// on to the next entry.
						if (m != null && m(interacteewWithView, interacterWithView)) {
							if (firstHolder?.ObjectSyncVal != syncVal1) {
								ObjectPager.Instance.SelectObject(firstHolder);
							}
							// The second holder is selected only when it differs from the first,
							// so one holder is not selected twice.
							if (firstHolder != secondHolder) {
								if (secondHolder?.ObjectSyncVal != syncVal2) {
									ObjectPager.Instance.SelectObject(secondHolder);
								}
							}
                            // A drop stops the candidate moving and clears the preview target.
                            // While moving, the frame lock is set and oView previews the
                            // interaction with whichever view of the pair is not itself.
                            if (!moving) {
                                interacteewWithView.Object.StopMoving();
                            }
							if (moving) {
								interacted = true;
                                InteractingWithFrameLock = true;
                            }
							if (moving) {
								if (interacteewWithView == oView) {
									oView.InteractingWithInteraction(interacterWithView, interaction2);
								} else {
									oView.InteractingWithInteraction(interacteewWithView, interaction2);
								}
							} else {
								oView.InteractingWith = null;
							}
							return true;
						}
					}
					if (interaction2.GetIsVisible()) {
						var tmp = interacterWithView;
						interacterWithView = interacteewWithView;
						interacteewWithView = tmp;
					}
				}
            }
			// No candidate produced an interaction, so any previous preview target is cleared.
			if (!interacted) {
				oView.InteractingWith = null;
			}
			return interacted;
		}
	}
}
