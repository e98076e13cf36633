/*
 * Drives a chest's Spine animation through a UI SkeletonGraphic, a world SkeletonAnimation or
 * both, using skins for four chest types and named open, continue and idle animations. Each open,
 * continue and close call is applied to every assigned skeleton. The open and continue sequences
 * settle into the opened idle loop before invoking the caller's callback. The int overload of
 * setType initializes skeletons that are not built yet, while the enum overload only works on an
 * already built UI skeleton.
 */
using Spine.Unity;
using ralderix;
using System;
using UnityEngine;

namespace IdleDefense
{
	[System.Serializable]
	public class ChestAnimation
	{
		/// <summary>
		/// setType(int) casts to these values; any other int gives a type that no case matches, so
		/// the skin stays unchanged.
		/// </summary>
		public enum ChestType
		{
			Wooden = 0,
			Silver = 1,
			Golden = 2,
			Item = 3
		}

		[Header("Chest animation")]
		public ChestType type;
		public SkeletonGraphic chestAnimation;
		public SkeletonAnimation chestAnimation2;
		[SpineSkin()]
		public string woodenSkin = "1";

		[SpineSkin()]
		public string silverSkin = "2";

		[SpineSkin()]
		public string goldenSkin = "3";

		[SpineSkin()]
		public string itemSkin = "4";

		[SpineAnimation()]
		public string mIdleOpened = "idleOpened";

		[SpineAnimation()]
		public string mIdleClose = "idleClose";

		[SpineAnimation()]
		public string mIdleStand = "idleStand";

		[SpineAnimation()]
		public string mOpenCont = "openCont";

		[SpineAnimation()]
		public string mOpenStart = "openStart";

        /// <summary>
        /// Prefers the UI skeleton's transform, falls back to the world one, and returns null when
        /// neither is assigned.
        /// </summary>
        public Transform transform
        {
            get
            {
                if (chestAnimation != null)
                {
                    return chestAnimation.transform;
                }
                else if (chestAnimation2 != null)
                {
                    return chestAnimation2.transform;
                }

                return null;
            }
        }

		public void setType(ChestType type)
		{
            // Returns without storing the type when the UI skeleton is not built yet; this
            // overload never touches chestAnimation2.
            if (chestAnimation.Skeleton == null)
            {
                return;
            }
			this.type = type;
			switch (type)
			{
				case ChestType.Wooden:
					chestAnimation.Skeleton.SetSkin(woodenSkin);
					break;
				case ChestType.Silver:
					chestAnimation.Skeleton.SetSkin(silverSkin);
					break;
				case ChestType.Golden:
					chestAnimation.Skeleton.SetSkin(goldenSkin);
					break;
				case ChestType.Item:
					chestAnimation.Skeleton.SetSkin(itemSkin);
					break;
			}
		}

		public void openChest(Action onOpened)
		{
			if (chestAnimation != null)
			{
				// Plays the start animation once, then loops the opened idle and calls back. With
				// both skeletons assigned, onOpened runs once per skeleton.
				chestAnimation.play(mOpenStart, false, null, delegate
				{
					chestAnimation.play(mIdleOpened, true);
					if (onOpened != null)
					{
						onOpened();
					}
				});
			}

            if(chestAnimation2 != null)
            {
				chestAnimation2.play(mOpenStart, false, null, delegate
				{
					chestAnimation2.play(mIdleOpened, true);
					if (onOpened != null)
					{
						onOpened();
					}
				});
			}
		}

		public void contChest(Action onFinished)
		{
			if (chestAnimation != null)
			{
				// Same pattern as openChest but with the continue animation, so onFinished can
				// also run twice.
				chestAnimation.play(mOpenCont, false, null, delegate
				{
					chestAnimation.play(mIdleOpened, true);
					if (onFinished != null)
					{
						onFinished();
					}
				});
			}

            if (chestAnimation2 != null)
            {
                chestAnimation2.play(mOpenCont, false, null, delegate
                {
                    chestAnimation2.play(mIdleOpened, true);
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                });
            }
        }

		public void close()
		{
			if (chestAnimation != null)
			{
				chestAnimation.play(mIdleClose, true);
			}

            if(chestAnimation2 != null)
            {
                chestAnimation2.play(mIdleClose, true);
            }
		}

		public void setType(int id)
		{
			// The type is stored before any skeleton check, so it is kept even when no skin can be
			// applied.
			type = (ChestType)id;
			if (chestAnimation != null)
			{
				if(chestAnimation.Skeleton == null)
				{
					// Builds the skeleton on demand so a skin can be set before the component has
					// initialized itself.
					chestAnimation.Initialize(true);
				}
				
				if(chestAnimation.Skeleton != null)
				{
					switch (type)
					{
						case ChestType.Wooden:
							chestAnimation.Skeleton.SetSkin(woodenSkin);
							break;
						case ChestType.Silver:
							chestAnimation.Skeleton.SetSkin(silverSkin);
							break;
						case ChestType.Golden:
							chestAnimation.Skeleton.SetSkin(goldenSkin);
							break;
						case ChestType.Item:
							chestAnimation.Skeleton.SetSkin(itemSkin);
							break;
					}
				}
				else
				{
					Debug.LogError("Chest animation skeleton is null!");
				}
			}

            if (chestAnimation2 != null)
            {
                if (chestAnimation2.Skeleton == null)
                {
                    chestAnimation2.Initialize(true);
                }

                if (chestAnimation2.Skeleton != null)
                {
                    switch (type)
                    {
                        case ChestType.Wooden:
                            chestAnimation2.Skeleton.SetSkin(woodenSkin);
                            break;
                        case ChestType.Silver:
                            chestAnimation2.Skeleton.SetSkin(silverSkin);
                            break;
                        case ChestType.Golden:
                            chestAnimation2.Skeleton.SetSkin(goldenSkin);
                            break;
                        case ChestType.Item:
                            chestAnimation2.Skeleton.SetSkin(itemSkin);
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Chest animation skeleton is null!");
                }
            }
        }
	}
}
