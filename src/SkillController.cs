/*
 * Holds the skills equipped on one character and passes game events on to them. A caller sets the
 * character and optionally the aura, then calls init to store the animation controller and
 * subscribe to character death and spawn events. It then equips skills, each set up with that
 * character and controller. Each managed update ticks the enabled skills, reports active-skill
 * fill progress and counts down a cast timer that onDoSkill starts and onSkillCastFinished ends.
 * Attack, hit, damage and effect queries go to the enabled skills in equip order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ralderix;

namespace IdleDefense
{
	/// <summary>
	/// Manage the skill of person who equip skills.
	/// </summary>
	public abstract class SkillController : MonoBehaviour
	{
		/// <summary>
		/// Invoked by doSkillManual just before a skill is triggered.
		/// </summary>
		public UnityAction onJustActived = null;
		private GameCharacterController mCharacter = null;
		private AnimationController mAnimationController = null;
		private List<SkillBehavior> mSkillList = null;
		/// <summary>
		/// Receives the fill percentage of each enabled active-type skill every update, in list
		/// order.
		/// </summary>
		private Action<float> mSkillProgressUpdate = null;
		private SkillAura mSkillAura = null;
		/// <summary>
		/// Seconds left in the current cast; onSkillCastFinished fires when this reaches zero or
		/// below.
		/// </summary>
		private float mCastingSkillSecondRemain = 0;

		public abstract void refreshEquip(CharacterData pCharacterData);

		public SkillController setCharacter(GameCharacterController pCharacter)
		{
			this.mCharacter = pCharacter;
			return this;
		}

		public GameCharacterController getCharacter()
		{
			return this.mCharacter;
		}

		public void setSkillProgressUpdate(Action<float> pSkillProgressUpdate)
		{
			this.mSkillProgressUpdate = pSkillProgressUpdate;
		}

		public SkillController setSkillAura(SkillAura pSkillAura)
		{
			this.mSkillAura = pSkillAura;
			return this;
		}

		public T getSkill<T>() where T : SkillBehavior
		{
			if (this.mSkillList != null)
			{
				int mSkillCount = this.mSkillList.Count;
				for (int i = 0; i < mSkillCount; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill is T)
					{
						// Returns the first equipped skill of type T or a subclass of it, or null
						// when there is none or nothing is equipped.
						return skill as T;
					}
				}
			}
			return null;
		}

		public SkillBehavior getActiveSkill()
		{
			if (this.mSkillList != null && this.mSkillList.Count > 0)
			{
				// The first equipped skill counts as the active one, whatever its type.
				return this.mSkillList[0];
			}

			return null;
		}

		/// <summary>
		/// Gets the skill effect value.
		/// </summary>
		/// <returns>The skill effect value.</returns>
		public long getEffectValue(int pId, bool pUseSkill)
		{
			long addValue = 0;
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						// Sums the contributions of enabled skills only; with no skills the result
						// is 0.
						addValue += skill.getEffectValue(pId, pUseSkill);
					}
				}
			}
			return addValue;
		}

		public void resetGame()
		{
			UIHelper.setVisible(this.mSkillAura, false);
		}

		public void resetAllSkills()
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					this.mSkillList[i].resetSkill();
				}
			}
		}

		private void OnDestroy()
		{
			// The game instance may already be gone during shutdown, in which case listener
			// removal is skipped.
			RGame app = RGame.getInstance();
			if (app != null)
			{
				app.getEventDispatcher().removeListener<GameCharacterDeath>(onAnCharacterDeath);
				app.getEventDispatcher().removeListener<GameCharacterSpawn>(onAnCharacterSpawn);
			}
		}

		public virtual void onManagedUpdate(float pSecondsElapsed)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						skill.onManagedUpdate(pSecondsElapsed);
						if (skill.getSkillData().isActiveType())
						{
							updateSkillProgress(skill.getFillPercentage());
						}
					}
				}
				// Counts down only while positive, so the finish callback fires once. For example,
				// 0.5 left with 0.3 elapsed, twice, goes to 0.2 and then to -0.1, and fires. The
				// countdown is skipped while no skill list exists.
				if (this.mCastingSkillSecondRemain > 0)
				{
					this.mCastingSkillSecondRemain -= pSecondsElapsed;
					if (this.mCastingSkillSecondRemain <= 0)
					{
						onSkillCastFinished();
					}
				}
			}

			// Unity object test: a destroyed aura also counts as false.
			if (mSkillAura)
			{
				mSkillAura.onManagedUpdate(pSecondsElapsed);
			}
		}

		public void equipSkill(SkillBehavior pSkill)
		{
			if (this.mSkillList == null)
			{
				this.mSkillList = new List<SkillBehavior>();
			}
			// setUp receives the character and animation controller stored earlier, so
			// setCharacter and init must run before equipping.
			this.mSkillList.Add(pSkill.setUp(this.mCharacter, this.mAnimationController));
		}

		public void clearAllSkills()
		{
			if (this.mSkillList != null)
			{
				int skillCount = this.mSkillList.Count;
				for (int i = 0; i < skillCount; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					// Animation event hooks are removed before the list is emptied. The cast timer
					// is then zeroed, so no pending finish callback fires.
					skill.unRegisterAnimationEvent();
				}
				this.mSkillList.Clear();
			}
			this.mCastingSkillSecondRemain = 0;
		}

		public bool doSkillManual(bool pActiveOnly)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					// Only the first skill that qualifies and can fire is triggered; the rest are
					// not tried.
					bool canDoSkill = pActiveOnly ? skill.getSkillData().isActiveType() : true;
					canDoSkill = canDoSkill && skill.canDoSkill();
					if (canDoSkill)
					{
						if (onJustActived != null)
						{
							onJustActived.Invoke();
						}
						skill.doSkillManual();
						return true;
					}
				}
			}
			return false;
		}

		private void updateSkillProgress(float pFillPercentage)
		{
			if (this.mSkillProgressUpdate != null)
			{
				this.mSkillProgressUpdate(pFillPercentage);
			}
		}

		public void onCharacterDeath()
		{
			if (mSkillAura)
			{
				mSkillAura.disappear();
			}
		}

		public void onDoSkill(SkillData pSkillData, float pCastSkillSeconds)
		{
			if (this.mSkillAura == null)
			{
				// When no aura was set, it is fetched lazily from the character's info on the
				// first cast.
				this.mSkillAura = this.mCharacter.getGameCharacterInfo().activeSkillAura(this.mCharacter.getCharacterType());
			}
			if (mSkillAura)
			{
				this.mSkillAura.appear(pSkillData);
				// The aura stays for the cast time, or for the skill's duration when the cast time
				// is zero or less.
				this.mSkillAura.disappearDelay(pCastSkillSeconds <= 0 ? pSkillData.getDuration() : pCastSkillSeconds);
			}
			this.mCastingSkillSecondRemain = pCastSkillSeconds;
			// A zero or negative cast time finishes at once instead of waiting for an update.
			if (mCastingSkillSecondRemain <= 0)
			{
				onSkillCastFinished();
			}
		}

		public virtual void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			this.mAnimationController = pAnimationController;

			EventDispatcher mEventDispatcher = RGame.getInstance().getEventDispatcher();
			// Each call to init adds these listeners; OnDestroy removes them.
			mEventDispatcher.addListener<GameCharacterDeath>(onAnCharacterDeath);
			mEventDispatcher.addListener<GameCharacterSpawn>(onAnCharacterSpawn);
		}

		private void onAnCharacterDeath(GameCharacterDeath pEvent)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						skill.onAnCharacterDeath(pEvent);
					}
				}
			}
		}

		private void onAnCharacterSpawn(GameCharacterSpawn pEvent)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						skill.onAnCharacterSpawn(pEvent);
					}
				}
			}
		}

		public bool onAttack(AttackTactics pAttackTactics)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					// Stops at the first enabled skill that handles the attack and returns true;
					// later skills are not asked.
					if (skill.isEnable() && skill.onAttack(pAttackTactics))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void onCharacterGetHit(GameCharacterController pKiller)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						skill.onCharacterGetHit(pKiller);
					}
				}
			}
		}

		public void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList[i];
					if (skill.isEnable())
					{
						// Damage is passed by reference, so each enabled skill sees the changes
						// made by the skills before it.
						skill.onReleaseDamage(pAttackTactics, pCrit, ref pDamage);
					}
				}
			}
		}

		void onSkillCastFinished()
		{
			if (this.mSkillList != null)
			{
				int length = this.mSkillList.Count;
				for (int i = 0; i < length; i++)
				{
					SkillBehavior skill = this.mSkillList [i];
					if (skill.isEnable())
					{
						skill.onSkillCastFinished ();
					}
				}
			}
		}
	}
}
