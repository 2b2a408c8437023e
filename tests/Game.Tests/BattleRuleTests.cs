using System;
using System.Collections.Generic;
using System.Reflection;
using App;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the battles rest on, through the game's own classes on the engine stand-in: damage and life,
	/// stamina, scoring and the "p,c,d" result string, award conditions, respawn points.
	/// </summary>
	public class BattleRuleTests : IDisposable
	{
		/// <summary>
		/// The tests reach private instance members through reflection with these flags. A renamed
		/// member makes GetField or GetMethod return null, so the test fails with a
		/// NullReferenceException rather than a compile error.
		/// </summary>
		const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// xUnit builds a new instance for every test. Resetting the loop and PUN state here and in
		/// Dispose keeps static state from one test out of the next.
		/// </summary>
		public BattleRuleTests()
		{
			EngineLoop.Reset();
			PUNUtil.CleanUp();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			PUNUtil.CleanUp();
		}

		/// <summary>
		/// Every test that makes characters calls this first, because NewChr registers them through
		/// LocalSystem&lt;CharacterManager&gt;.Instance.
		/// </summary>
		static CharacterManager NewCharacterManager()
		{
			return new GameObject("CharacterManager").AddComponent<CharacterManager>();
		}

		/// <summary>A character registered with the character manager, as CharacterCore.Initialize does.</summary>
		static Character NewChr(int id, int team, Vector3 pos = default(Vector3))
		{
			var go = new GameObject("chr" + id);
			go.transform.position = pos;
			var chr = go.AddComponent<Character>();
			chr.TeamId = team;
			LocalSystem<CharacterManager>.Instance.AddCharacter(chr, id);
			return chr;
		}

		/// <summary>
		/// The battle parameters CharacterCore.Initialize hands to the character and its life and stamina
		/// controls (Initialize reads them from the localparam "cmn" table, which is not here).
		/// </summary>
		static void GiveBattleParam(CharacterCore chr, BattleParam param)
		{
			// The field names must match CharacterCore's private fields exactly.
			typeof(CharacterCore).GetField("m_BattleParam", Own).SetValue(chr, param);
			((LifeCtrl)typeof(CharacterCore).GetField("m_LifeCtrl", Own).GetValue(chr)).SetLifeBase(param);
			((StaminaCtrl)typeof(CharacterCore).GetField("m_StaminaCtrl", Own).GetValue(chr)).SetStaminaBase(param);
		}

		/// <summary>Runs the characters' Start (their ScoreCtrl, movement and network parts), as their first frame does.</summary>
		static void StartChrs(params Character[] chrs)
		{
			// Both components are added before the frame, so they already exist when Start runs on
			// it.
			foreach (var c in chrs)
			{
				c.gameObject.AddComponent<Animator>();
				c.gameObject.AddComponent<CharacterController>();
			}
			EngineLoop.RunFrame();
		}

		/// <summary>The battle step of the game flow (its flow coroutine gets there only in a whole battle).</summary>
		static GameFlowManager BattleStep()
		{
			var flow = new GameObject("GameFlowManager").AddComponent<GameFlowManager>();
			// SetStep is private. Damage only counts once the step is BATTLE, as the damage test
			// shows.
			typeof(GameFlowManager).GetMethod("SetStep", Own).Invoke(flow, new object[] { GameFlowManager.eGameStep.BATTLE });
			return flow;
		}

		// ---------------------------------------------------------------- attacks

		[Fact]
		public void AttackIsActiveOnlyBetweenItsDelayAndTheEndOfItsDuration()
		{
			var attack = new AttackCtrl();
			// With no AttackParam the attack never becomes active.
			attack.Start(null, null, null);
			Assert.False(attack.IsEnable());

			attack.Start(null, new AttackParam { delay = 0.2f, duration = 0.5f }, null);
			// Update times add up. 0.1 is still inside the 0.2 delay, 0.3 is past it, and 0.8 is
			// past the delay plus the duration (0.7).
			attack.Update(0.1f);
			Assert.False(attack.IsEnable());
			// An inactive attack refuses every target.
			Assert.False(attack.SetTarget(null));
			attack.Update(0.2f);
			Assert.True(attack.IsEnable());
			attack.Update(0.5f);
			Assert.False(attack.IsEnable());

			// No duration: active until reset.
			attack.Start(null, new AttackParam { delay = 0f, duration = 0f }, null);
			attack.Update(100f);
			Assert.True(attack.IsEnable());
			attack.Reset();
			Assert.False(attack.IsEnable());
		}

		[Fact]
		public void AttackSparesOwnerAndTeamAndHitsATargetUpToMaxComboSpacedByInterval()
		{
			NewCharacterManager();
			Character owner = NewChr(0, 1), mate = NewChr(1, 1), enemy = NewChr(2, 2);
			var attack = new AttackCtrl();
			attack.Start(owner.gameObject, new AttackParam { isNoDamageSelf = true, isNoDamageTeam = true, maxCombo = 2, interval = 0.5f }, owner);

			Assert.False(attack.SetTarget(owner));
			Assert.False(attack.SetTarget(mate));
			// A null target is accepted, since there is no side for it to be spared by.
			Assert.True(attack.SetTarget(null));
			Assert.True(attack.SetTarget(enemy));
			// The interval counts from the last accepted hit. 0.3 s after it is too soon, while
			// 0.6 s meets the 0.5 interval.
			attack.Update(0.3f);
			Assert.False(attack.SetTarget(enemy));	// interval not passed
			attack.Update(0.3f);
			Assert.True(attack.SetTarget(enemy));
			attack.Update(1f);
			Assert.False(attack.SetTarget(enemy));	// maxCombo reached

			// Without the flags the owner's side can be struck.
			attack.Start(owner.gameObject, new AttackParam(), owner);
			Assert.True(attack.SetTarget(mate));
			Assert.True(attack.SetTarget(owner));
		}

		// ---------------------------------------------------------------- damage and life

		[Fact]
		public void DamageCountsOnlyInTheBattleStepRoundedAfterBimResistAndKillsOnce()
		{
			NewCharacterManager();
			Character victim = NewChr(0, 0);
			GiveBattleParam(victim, new BattleParam());
			StartChrs(victim);
			// This is not yet the battle step, so the hit is ignored and life stays at its base of
			// 100.
			Assert.False(victim.AddDamage(30f, null));
			Assert.Equal(100f, victim.Status.Life);

			BattleStep();
			victim.ParamCurrent.BimResist = 0.9f;
			victim.ParamCurrent.BimCrackerResist = 0.5f;
			// 33.4 * 0.9 * 0.5 = 15.03 -> 15
			Assert.False(victim.AddDamage(33.4f, null, new BimParam { bimType = "CRACKER" }));
			Assert.Equal(85f, victim.Status.Life);
			// The record keeps the rounded amount, not 15.03.
			Assert.Equal(15f, victim.BattleRecord.UsedLife);
			// A hit that rounds to 0 changes nothing.
			Assert.False(victim.AddDamage(0.4f, null));
			Assert.Equal(85f, victim.Status.Life);

			// The killing hit (more than is left) kills; life stops at 0; only that hit says so.
			Assert.True(victim.AddDamage(200f, null));
			Assert.Equal(0f, victim.Status.Life);
			Assert.True(victim.IsDead());
			Assert.False(victim.AddDamage(10f, null));
		}

		[Fact]
		public void DamageFillsTheAttackersGaugeOnlyAcrossTeamsAndOnlyByTheLifeThatWasLeft()
		{
			NewCharacterManager();
			Character victim = NewChr(0, 1), mate = NewChr(1, 1), enemy = NewChr(2, 2);
			// A gauge max of 1000 keeps the cap from limiting anything in this test.
			foreach (var c in new[] { victim, mate, enemy }) GiveBattleParam(c, new BattleParam { cdataGaugeMax = 1000 });
			StartChrs(victim, mate, enemy);	// each character gets its ScoreCtrl
			Assert.NotNull(enemy.scoreCtrl);
			BattleStep();

			// A hit from the same team still costs life but adds nothing to the gauge.
			victim.AddDamage(40f, mate);
			Assert.Equal(0, mate.scoreCtrl.m_Info.DataGauge);
			Assert.Equal(60f, victim.Status.Life);

			// Across teams the gauge gains one point per point of damage.
			victim.AddDamage(25f, enemy);
			Assert.Equal(25, enemy.scoreCtrl.m_Info.DataGauge);
			// 35 left, a 50 hit: the gauge gets 35.
			victim.AddDamage(50f, enemy);
			// 25 + 35 = 60.
			Assert.Equal(60, enemy.scoreCtrl.m_Info.DataGauge);
			Assert.True(victim.IsDead());
			Assert.Equal(1, victim.scoreCtrl.m_Info.DeathCount);
		}

		[Fact]
		public void AHitDealsPowerLessDefenceAtLeastOneHalfPowerOnADownedTargetAndNothingWhileUndamageable()
		{
			NewCharacterManager();
			Character attacker = NewChr(0, 1), target = NewChr(1, 2);
			foreach (var c in new[] { attacker, target }) GiveBattleParam(c, new BattleParam());
			StartChrs(attacker, target);
			BattleStep();
			target.ParamCurrent.Defence = 10;

			// Each hit gets a fresh AttackCtrl, so no combo or interval state carries over between
			// hits.
			Action<float> hit = power =>
			{
				var attack = new AttackCtrl();
				attack.Start(attacker.gameObject, new AttackParam { power = power }, attacker);
				attacker.OnAtkExec(new HitInfo
				{
					mAtkColInfo = new CollisionInfo { m_Owner = attacker.gameObject, m_AtkCtrl = attack },
					mDefColInfo = new CollisionInfo { m_Owner = target.gameObject },
				});
			};

			// 40 power less 10 defence leaves 30 damage.
			hit(40f);
			Assert.Equal(70f, target.Status.Life);
			// 5 - 10 is below 1, so the hit deals the minimum of 1.
			hit(5f);
			Assert.Equal(69f, target.Status.Life);
			target.m_AnmF |= 0x40000u;	// down
			// A downed target takes half power less defence: 20 - 10 = 10.
			hit(40f);
			Assert.Equal(59f, target.Status.Life);
			target.m_AnmF &= ~0x40000u;

			// The no-damage timer makes AtkCheck fail, so the hit changes nothing.
			target.SET_NDMGTIMER(1f);
			Assert.False(attacker.AtkCheck(new AttackCtrl(), target));
			hit(40f);
			Assert.Equal(59f, target.Status.Life);
		}

		[Fact]
		public void LifeRecoversOnlyAfterTheDelayDrainsAtTheStanceRateAndStopsAtMax()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			var life = new LifeCtrl();
			life.SetOwner(chr);
			// The delay drains at 1 per second standing and 0.5 moving. Once it is gone, life
			// gains 10 per second standing and 4 per second moving.
			life.SetLifeBase(new BattleParam { lifeTimeByRec = 2f, lifeRecover = 1f, lifeMoveByRecover = 0.5f, lifeRecoverRatio = 10f, lifeMoveRecoverRatio = 4f });
			chr.Status.Life = 50f;
			chr.m_CurrentAnim = new AnimIDLE();

			life.GetDamage();
			life.Update(1f);	// delay 2 -> 1
			Assert.Equal(50f, chr.Status.Life);
			chr.m_CurrentAnim = new AnimJUMP();
			life.Update(5f);	// other stances freeze the delay
			Assert.Equal(50f, chr.Status.Life);
			chr.m_CurrentAnim = new AnimMOVE_NORMAL();
			life.Update(1f);	// 1 -> 0.5
			Assert.Equal(50f, chr.Status.Life);
			life.Update(1f);	// 0.5 -> 0, then +4 while moving
			Assert.Equal(54f, chr.Status.Life, 3);
			chr.m_CurrentAnim = new AnimIDLE();
			chr.ParamCurrent.LifeRecoverRate = 0.5f;
			life.Update(1f);	// +10 * 0.5 standing
			Assert.Equal(59f, chr.Status.Life, 3);

			// A new hit restarts the whole delay.
			life.GetDamage();
			life.Update(1f);
			Assert.Equal(59f, chr.Status.Life, 3);

			// Reset clears the delay. 98 plus the standing gain (10 × 0.5) would pass 100, so life
			// stops at the max.
			life.Reset();
			chr.Status.Life = 98f;
			life.Update(1f);
			Assert.Equal(100f, chr.Status.Life);

			// Nothing comes back at 0 life.
			chr.Status.Life = 0f;
			life.Update(1f);
			Assert.Equal(0f, chr.Status.Life);
		}

		// ---------------------------------------------------------------- stamina

		static BattleParam StaminaParam()
		{
			// Levels 2 to 4 are switched off with -1, so only penalty level 1 (45 %, half rate)
			// applies. With an indication recovery of 0 the indicator never drains by itself.
			return new BattleParam
			{
				staminaRecoverFirst = 10f, staminaRecoverAccl = 20f, staminaMoveRecoverFirst = 2f, staminaMoveRecoverAccl = 0f,
				penaltyLv1Per = 0.45f, penaltyLv1RecRate = 0.5f, penaltyLv2Per = -1f, penaltyLv3Per = -1f, penaltyLv4Per = -1f,
				emptyRecoverPer = 0.25f, indicationRecover = 0f,
				indicationLv1Th = 10f, indicationLv2Th = 20f, indicationLv3Th = 30f, indicationLv4Th = 40f,
			};
		}

		[Fact]
		public void StaminaRecoveryAcceleratesIsCutByThePenaltyLevelRestartsOffStanceAndStopsAtMax()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			var stamina = new StaminaCtrl();
			stamina.SetOwner(chr);
			stamina.SetStaminaBase(StaminaParam());
			chr.m_CurrentAnim = new AnimIDLE();
			chr.Status.Stamina = 60f;

			stamina.Update(0.5f);	// speed 10 + 20*0.5 = 20 -> +10
			Assert.Equal(70f, chr.Status.Stamina, 3);
			stamina.Update(0.5f);	// speed kept and accelerated: 30 -> +15
			Assert.Equal(85f, chr.Status.Stamina, 3);

			chr.Status.Stamina = 40f;	// 40 % <= penalty level 1 (45 %): half rate
			Assert.Equal(StaminaCtrl.eLv.LEVEL_1, stamina.CalcPenaltyLv());
			stamina.Update(0.5f);	// speed 40 -> 40*0.5*0.5 = +10
			Assert.Equal(50f, chr.Status.Stamina, 3);

			chr.m_CurrentAnim = new AnimJUMP();	// no recovery, speed reset
			stamina.Update(0.5f);
			Assert.Equal(50f, chr.Status.Stamina, 3);
			chr.m_CurrentAnim = new AnimIDLE();
			stamina.Update(0.5f);	// from the first speed again: 20 -> +10
			Assert.Equal(60f, chr.Status.Stamina, 3);

			// The speed resumes from 20: 20 + 10 = 30, halved by nothing at 95 %, gives +15. That
			// would reach 110, so stamina stops at 100.
			chr.Status.Stamina = 95f;
			stamina.Update(0.5f);
			Assert.Equal(100f, chr.Status.Stamina);
		}

		[Fact]
		public void OngoingUseBlocksRecoveryAndEmptyStaminaTiresUntilTheRecoverShareAndRanksFour()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			var stamina = new StaminaCtrl();
			stamina.SetOwner(chr);
			stamina.SetStaminaBase(StaminaParam());
			chr.m_CurrentAnim = new AnimMOVE_NORMAL();
			chr.Status.Stamina = 30f;

			chr.ParamCurrent.StaminaUseRate = 2f;
			stamina.SetUseStaminaOverTime(25f);
			stamina.Update(0.5f);	// 25 * 0.5 * 2, no recovery while using
			Assert.Equal(5f, chr.Status.Stamina, 3);
			Assert.False(chr.Status.EmptyTired);
			// The record counts the stamina actually spent, including the use-rate factor.
			Assert.Equal(25f, chr.BattleRecord.UsedStamina, 3);
			// The next half-second wants 25 more but only 5 are left, so stamina hits 0, the
			// character is tired and the rank is 4.
			stamina.Update(0.5f);
			Assert.Equal(0f, chr.Status.Stamina);
			Assert.True(chr.Status.EmptyTired);
			Assert.Equal(4, chr.Status.IndicationRank);

			// Tired: the indicator gains nothing.
			chr.Status.Indication = 0f;
			stamina.SetUseIndicationOverTime(10f);
			stamina.Update(1f);
			Assert.Equal(0f, chr.Status.Indication);

			stamina.AnmReset();	// the using animation ended
			chr.m_CurrentAnim = new AnimIDLE();
			stamina.Update(1f);	// speed 10 + 20 = 30, penalty half: +15, 15 % < 25 %
			Assert.Equal(15f, chr.Status.Stamina, 3);
			Assert.True(chr.Status.EmptyTired);
			stamina.Update(1f);	// speed 50, half: +25, 40 % >= 25 %
			Assert.Equal(40f, chr.Status.Stamina, 3);
			Assert.False(chr.Status.EmptyTired);

			// Rank from the indicator's share above stamina: 30 above -> 3; forced max -> 4.
			chr.Status.Indication = 70f;
			Assert.Equal(3, stamina.CalcIndicationRank());
			chr.Status.Indication = 45f;
			// Only 5 above the stamina of 40 is under the first threshold of 10, so the rank is 0.
			Assert.Equal(0, stamina.CalcIndicationRank());
			stamina.ForceIndicationMax = true;
			Assert.Equal(4, stamina.CalcIndicationRank());
		}

		[Fact]
		public void AFixedCostBeyondStaminaIsTakenFromLifeButLeavesOneLife()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			GiveBattleParam(chr, StaminaParam());
			BattleStep();
			var stamina = new StaminaCtrl();
			stamina.SetOwner(chr);
			stamina.SetStaminaBase(StaminaParam());
			// A life max of 150 scales the overdraft: each point of stamina short costs 1.5 life.
			chr.Status.InitLife(150f);
			chr.Status.Stamina = 10f;

			stamina.SetupStaminaFromValue(30f, 0f);	// 20 over, times life max / 100 = 30 damage
			Assert.Equal(0f, chr.Status.Stamina);
			Assert.True(chr.Status.EmptyTired);
			Assert.Equal(120f, chr.Status.Life);

			chr.Status.Life = 20f;
			stamina.SetupStaminaFromValue(30f, 0f);	// 45 due, 19 taken
			Assert.Equal(1f, chr.Status.Life);
			// At 1 life nothing more is taken and the character stays alive.
			stamina.SetupStaminaFromValue(30f, 0f);
			Assert.Equal(1f, chr.Status.Life);
			Assert.False(chr.IsDead());

			// Within stamina nothing is taken from life.
			chr.Status.Stamina = 50f;
			stamina.SetupStaminaFromValue(30f, 0f);
			Assert.Equal(20f, chr.Status.Stamina, 3);
			Assert.Equal(1f, chr.Status.Life);
		}

		[Fact]
		public void StandingStillAfterTheFirstMoveHidesAndANormalMoveCancelsTheHideButACrouchingOneDoesNot()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			GiveBattleParam(chr, new BattleParam { hideTime = 1f });
			BattleStep();
			var hide = new HideStateCtrl();
			hide.SetOwner(chr);
			// Hiding only starts once the first-move flag is set.
			chr.m_ChrF |= ChrDefine.CHRF.FIRST_MOVE;
			chr.m_CurrentAnim = new AnimIDLE();

			// 0.6 s is short of the 1 s hide time. After the next update the total of 1.2 s
			// reaches it.
			hide.Update(0.6f);
			Assert.False(hide.IsHide);
			hide.Update(0.6f);
			Assert.True(hide.IsHide);
			chr.m_CurrentAnim = new AnimMOVE_CROUCH();
			hide.Update(0.1f);
			Assert.True(hide.IsHide);
			chr.m_CurrentAnim = new AnimMOVE_NORMAL();
			hide.Update(0.1f);
			Assert.False(hide.IsHide);
		}

		// ---------------------------------------------------------------- scoring and the result

		[Fact]
		public void ScoreKillPointsFollowTheVictimsDefeatsGaugeIsCappedAndTheResultStringIsPointsCDataDeaths()
		{
			NewCharacterManager();
			var points = new GameObject("PointManager").AddComponent<PointManager>();
			Character chr = NewChr(3, 3);
			// Kill points come from the damageNum/damagePoint pairs: a victim defeated once is
			// worth 2, and one defeated 3 times is worth 5. The gauge is capped at 50.
			GiveBattleParam(chr, new BattleParam { damageNum = new[] { 1, 3 }, damagePoint = new[] { 2, 5 }, cdataGaugeMax = 50 });
			// The point manager needs this entry before the score can sync to it.
			points.AddCharacter(3, 0);
			var score = chr.gameObject.AddComponent<ScoreCtrl>();
			Character victim = NewChr(10, 4);
			StartChrs(victim);

			// A kill is worth the points for how many times the victim has been defeated.
			victim.scoreCtrl.AddDeath(3);
			score.AddKillPoint(10, Vector3.zero);	// defeated once: 2
			victim.scoreCtrl.AddDeath(3);
			victim.scoreCtrl.AddDeath(3);
			score.AddKillPoint(10, Vector3.zero);	// defeated 3 times: 5
			// 30.4 + 40 would exceed the cap of 50, so the gauge stays at 50.
			score.AddDamagePoint(30.4f, Vector3.zero);
			score.AddDamagePoint(40f, Vector3.zero);
			score.AddDeath(10);
			// 2 + 5 = 7 points, 50 cdata, 1 death.
			Assert.Equal("7,50,1", score.CalcResultPoint());
			// Synced to the point manager.
			Assert.Equal(7, points.GetDynamicPoint(3));
			Assert.Equal(50, points.GetDataValue(3));
			Assert.Equal(1, points.GetDeathCnt(3));

			// 7 - 20 stops at 0 points, and the chips also stop at 0.
			score.AddPoint(-20);
			score.AddChip(-5);
			Assert.Equal("0,50,1", score.CalcResultPoint());
			Assert.Equal(0, score.m_Info.Chip);
		}

		[Fact]
		public void PointManagerKeepsKnownPlayersNotBelowZeroAndRanksByPointsThenFewerDeathsThenCData()
		{
			var chars = NewCharacterManager();
			new GameObject("GameFlowManager").AddComponent<GameFlowManager>();
			var points = new GameObject("PointManager").AddComponent<PointManager>();
			for (int id = 0; id < 5; id++)
			{
				NewChr(id, id);
				points.AddCharacter(id, 0);
			}
			// MyRank follows this character, id 2.
			chars.MainCharacter = chars.GetCharacter(2).gameObject;

			points.SendPointToMaster(9, 4, 4, 4);	// not in the battle: ignored
			Assert.Equal(0, points.GetDynamicPoint(9));
			Assert.False(points.PointDataDic.ContainsKey(9));
			// A negative point total is held at 0.
			points.SendPointToMaster(3, -4, 0, 0);
			Assert.Equal(0, points.GetDynamicPoint(3));

			// The values after the id are points, cdata and deaths, in that order, as the result
			// string for id 1 shows.
			points.SendPointToMaster(0, 5, 3, 1);
			points.SendPointToMaster(1, 5, 9, 2);
			points.SendPointToMaster(2, 5, 1, 1);
			points.SendPointToMaster(4, 5, 3, 1);
			points.SendResultScore();
			Assert.Equal("5,9,2", points.ResultDataDic[1]);
			// Id 3 sent only a negative total, which was held at 0.
			Assert.Equal("0,0,0", points.ResultDataDic[3]);

			var ranking = points.GetRankingList();
			var order = ranking.ConvertAll(r => r.Key);
			// Ids 0 and 4 tie on every key (5 points, 1 death, 3 cdata), so only their set is
			// checked, not their order. Id 2 is next (fewer cdata), then id 1 (2 deaths), then id
			// 3 (0 points).
			Assert.Equal(new[] { 2, 1, 3 }, order.GetRange(2, 3));
			Assert.Equal(new HashSet<int> { 0, 4 }, new HashSet<int>(order.GetRange(0, 2)));
			// Tied players share the lower place of the two.
			Assert.Equal(new[] { 1, 1, 2, 3, 4 }, ranking.ConvertAll(r => r.Value.rank));
			Assert.Equal(1, ranking[4].Value.resultScore);	// 0 points are shown as 1
			Assert.Equal(2, points.MyRank);
			// The in-battle rank (1-based) follows the same order.
			Assert.Equal(4, points.GetCharaRank(1));
			Assert.Equal(2, points.GetCharaRank(0));
		}

		// ---------------------------------------------------------------- awards

		[Fact]
		public void AwardRowKeepsOnlyKnownSlotsAndNeedsEveryConditionWithIntegerThresholdsTruncated()
		{
			// The unknown category, the unknown operator and the empty category are all dropped.
			var bad = AwardUtil.CreateCondInfo(new AwardInfo { category1 = "NO_SUCH", opeType1 = "EQUAL", category2 = "USED_LIFE", opeType2 = "ABOUT", category3 = "" });
			Assert.Empty(bad.m_CondList);
			Assert.Null(AwardUtil.CreateCondInfo(null));

			NewCharacterManager();
			Character chr = NewChr(0, 0);
			StartChrs(chr);
			var score = chr.scoreCtrl;
			var cond = AwardUtil.CreateCondInfo(new AwardInfo
			{
				category1 = "KILL_COUNT", param1 = 2.9f, opeType1 = "G_EQUAL",
				category2 = "used_life", param2 = 30f, opeType2 = "L_EQUAL",
				category3 = "RESPAWN_COUNT", param3 = 0f, opeType3 = "NONE",
			});
			// The lower-case category still counts, as the used-life check below shows. The NONE
			// slot is dropped.
			Assert.Equal(2, cond.m_CondList.Count);

			score.m_Info.mKillList.Add(5);
			chr.BattleRecord.AddUsedLife(20f);
			Assert.False(AwardUtil.CheckCondInfo(chr, cond));	// 1 kill
			score.m_Info.mKillList.Add(6);
			Assert.True(AwardUtil.CheckCondInfo(chr, cond));	// 2 kills >= (int)2.9
			chr.BattleRecord.AddUsedLife(15f);
			Assert.False(AwardUtil.CheckCondInfo(chr, cond));	// 35 life used > 30
		}

		[Fact]
		public void TheNextBattlesAwardsCountItsOwnPickedUpItemsOnly()
		{
			NewCharacterManager();
			Character chr = NewChr(0, 0);
			StartChrs(chr);
			var cond = AwardUtil.CreateCondInfo(new AwardInfo { category1 = "GET_PW_ITEM", param1 = 1f, opeType1 = "G_EQUAL" });
			chr.BattleRecord.GetPwItemCount++;	// a power-up picked up, as FieldItem counts it
			Assert.True(AwardUtil.CheckCondInfo(chr, cond));
			chr.BattleRecord.Reset();	// the next battle's start (Character.ResetAt)
			Assert.False(AwardUtil.CheckCondInfo(chr, cond));
		}

		// ---------------------------------------------------------------- respawn

		static PosPoint Point(Transform group, int no, Vector3 pos, bool solo, int team = -1, bool appearance = false)
		{
			var go = new GameObject("Point_" + no);
			go.transform.SetParent(group);
			go.transform.position = pos;
			var p = go.AddComponent<PosPoint>();
			p.PosType = PosPoint.ePosType.RESPAWN;
			p.UseSolo = solo;
			p.UseTeam = team >= 0;
			p.TeamId = team;
			p.RespawnType = appearance ? PosPoint.RespawnTagType.CHARACTER_APPERANCE : PosPoint.RespawnTagType.NONE;
			return p;
		}

		static RespawnPointManager Stage()
		{
			var stage = new GameObject("Stage").AddComponent<StageObjectManager>();
			var area = new GameObject("Area_cmn");
			area.transform.SetParent(stage.transform);
			var group = new GameObject("Group_1");
			group.transform.SetParent(area.transform);
			// Points 0 and 1 are solo, and only point 1 is tagged for appearance. Points 2 and 3
			// belong to teams 1 and 2.
			Point(group.transform, 0, new Vector3(0, 0, 0), true);
			Point(group.transform, 1, new Vector3(20, 0, 0), true, -1, true);
			Point(group.transform, 2, new Vector3(0, 0, 50), false, 1);
			Point(group.transform, 3, new Vector3(0, 0, -50), false, 2);
			stage.SetAreaGroupIds(new Dictionary<string, int> { { "cmn", 1 } });
			stage.BuildStage();
			var respawn = new GameObject("RespawnPointManager").AddComponent<RespawnPointManager>();
			respawn.Init();
			return respawn;
		}

		[Fact]
		public void RespawnPicksByTeamAndFirstSpawnAndAPointIsFullUntilItsCooldownEndsOnTheMaster()
		{
			NewCharacterManager();
			var respawn = Stage();
			var first = respawn.GetMatchingPoint(0);	// first spawn, solo: point 0 only
			Assert.Equal(Vector3.zero, first.m_Pos);
			Assert.Equal(0, first.m_Count);

			// The pick fills point 0 and starts its 5 s cooldown.
			Assert.Equal(0, respawn.GetRandomPointIndex(-1, true));
			Assert.Equal(1, first.m_Count);
			Assert.Equal(5f, first.m_Timer[0]);
			Assert.Equal(1, respawn.GetRandomPointIndex(-1, false));	// 0 is full; 1 is allowed after the first spawn
			Assert.Equal(2, respawn.GetRandomPointIndex(1));
			Assert.Equal(3, respawn.GetRandomPointIndex(2));

			// The cooldown only runs on the master.
			for (int i = 0; i < 180; i++) EngineLoop.RunFrame();
			Assert.Equal(1, first.m_Count);

			var pun = new GameObject("PUN").AddComponent<PUNManager>();
			pun.enabled = false;
			PUNUtil.CleanUp();
			Assert.True(PUNUtil.IsMaster());
			for (int i = 0; i < 140; i++) EngineLoop.RunFrame();	// 4.7 s: still cooling
			Assert.Equal(1, first.m_Count);
			// 160 frames, about 5.3 s, pass the 5 s cooldown, so point 0 frees up again.
			for (int i = 0; i < 20; i++) EngineLoop.RunFrame();
			Assert.Equal(0, first.m_Count);
			Assert.Equal(0f, first.m_Timer[0]);
			Assert.Equal(0, respawn.GetRandomPointIndex(-1, true));
		}

		[Fact]
		public void VacantRespawnPicksThePointFarthestFromTheNearestLivingCharacter()
		{
			NewCharacterManager();
			var respawn = Stage();
			NewChr(0, 0, new Vector3(18, 0, 0));	// 18 from point 0, 2 from point 1
			Character dead = NewChr(1, 1, new Vector3(-1, 0, 0));
			dead.m_ChrF |= 0x10u;	// ExecDead's death flag
			Assert.True(dead.IsDead());
			// With team -1 only solo points 0 and 1 compete. Team points 2 and 3 are about 53 away
			// yet are not chosen. The dead character 1 away from point 0 does not count.
			Assert.Equal(0, respawn.GetVacantPointIndex(-1));
			// The first pick filled point 0, so point 1 is the only choice left.
			Assert.Equal(1, respawn.GetVacantPointIndex(-1));	// 0 is now full
		}
	}
}
