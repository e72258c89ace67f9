/*
 * Runs one stage of wave-based play. While the status is Playing, Update advances a wave timer,
 * spawns UFOs from the current wave's data until that wave's hp budget is spent, and keeps the row
 * of people filled to eight. UFOs and people are held in two arrays that are rebuilt on every add
 * or remove. Each UFO gets SuckReceiver and UfoCheckDie as callbacks when it is created; these
 * drain people, cost lives and pass a freed person on to another sucking UFO. Losing the last
 * life, or clearing every UFO in a wave ending in 0, sets ToBeEnd, and leaving ToBeEnd saves the
 * best wave and chooses Win or Lose. UfoHitListener and HoldSkillAtScreen are public entry points
 * for touch damage and for placing hold skills.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

using Plugins.GoogleAnalytics;

/// <summary>
/// Base controller that holds the camera; subclasses must react to status changes and may override
/// the per-frame Update.
/// </summary>
public abstract class GameController {
	protected Camera camera;

	public abstract void StatusChange(IngameManager.Status fromStatus, IngameManager.Status toStatus);

	public GameController(Camera camera) {
		this.camera = camera;
	}

	public virtual void Update() {
	}
}


public class NormalGameController : GameController {

	/// <summary>
	/// Seconds between two UFO spawns within a wave.
	/// </summary>
	const float generateInterval = 0.5f;
	/// <summary>
	/// Lives set when the Ready status is left; each person lost to a UFO takes one.
	/// </summary>
	const int lifeMax = 5;

	//Wave
	WaveData waveData;
	float generateTimer;
	/// <summary>
	/// Seconds left in the current wave; at zero the next wave starts, whether or not its UFOs are
	/// cleared.
	/// </summary>
	float respawnTimer;
	/// <summary>
	/// Hp still to be spawned in this wave. Each spawn subtracts its UFO's hp, and spawning goes on
	/// while this is zero or more, so the last UFO can overshoot the budget.
	/// </summary>
	float respawnHp;
	/// <summary>
	/// Starts at (stage - 1) * 10 and is raised before the first wave runs, so stage 2 opens at
	/// wave 11.
	/// </summary>
	int currentWave;
	int life;
	
	Dictionary<Type, Action<Models.Ufo>> skillDict;
	Models.Ufo[] _ufoArray;
	/// <summary>
	/// Replaces a null array with an empty one, so callers can read Length and iterate without null
	/// checks.
	/// </summary>
	Models.Ufo[] ufoArray {
		get {
			if(_ufoArray == null) _ufoArray = new Models.Ufo[0];
			return _ufoArray;
		} 
		set { _ufoArray = value; }
	}
	
	Models.Human[] _humanArray;
	Models.Human[] humanArray {
		get {
			if(_humanArray == null) _humanArray = new Models.Human[0];
			return _humanArray;
		} 
		set { _humanArray = value; }
	}

	float playingTime;

	/// <summary>
	/// Example: stage 3 gives currentWave 20, and since respawnTimer starts at 0, the first Playing
	/// frame moves to wave 21.
	/// </summary>
	public NormalGameController(Camera camera, int stage) : base(camera) {
		currentWave = (stage - 1) * 10;
		
		
	}

	public override void StatusChange(IngameManager.Status fromStatus, IngameManager.Status toStatus) {
		// Each case runs when its status is left: Ready sets the lives, and ToBeEnd (left once the
		// GUI has paid the coins) ends the analytics session, saves the best wave and turns to Win or Lose.
		switch (fromStatus) {
			case IngameManager.Status.Ready: {
				life = lifeMax;
				break;
			}
			// Leaving Playing for any status pushes the current life count to the GUI.
			case IngameManager.Status.Playing: {
				NormalIngameManager.instance.LifeCurrent(life, lifeMax);
				break;
			}
			case IngameManager.Status.ToBeEnd: {
				GATracking.TrackSession(false);
				// A loss records currentWave as the best wave and a win records currentWave + 1,
				// so winning at wave 20 stores 21 unless a higher value is already saved.
				if(life == 0){//lose
					if (Prefs.HasKey("maxwave")) {
						Prefs.SetInt("maxwave", Mathf.Max(currentWave, Prefs.GetInt("maxwave"))); //saveMaxWave
					} else {
						Prefs.SetInt("maxwave", currentWave);
					}
					Prefs.Save();

					SolroLor.LoseAtWave(currentWave);
					NormalIngameManager.instance.statusCurrent = IngameManager.Status.Lose; 
				}
				else{//win
					if (Prefs.HasKey("maxwave")) {
						Prefs.SetInt("maxwave", Mathf.Max(currentWave + 1, Prefs.GetInt("maxwave"))); //saveMaxWave
					} else {
						Prefs.SetInt("maxwave", currentWave + 1);
					}
					Prefs.Save(); 

					SolroLor.WinStage(NormalIngameManager.instance.stage, NormalIngameManager.instance.skillManager.SkillSelected());
					NormalIngameManager.instance.statusCurrent = IngameManager.Status.Win; 
				}
				break;
			}
		}

		// After the left status is handled, the entered status is handled.
		switch (toStatus) {
			case IngameManager.Status.Playing: {
				StatusChangeToPlaying(fromStatus);
				break;
			}
			case IngameManager.Status.SkillingToPlay: {
				// SkillingToPlay returns to Playing after half a second, through a coroutine run
				// on the manager instance.
				NormalIngameManager.instance.StartCoroutine(StatusChangeSkillingToPlay());
				break;
			}
		}
	}
	void StatusChangeToPlaying(IngameManager.Status fromStatus) {		
		switch (fromStatus) {
			// Only the first entry from Ready resets the playing time and opens the analytics
			// session, so returning from SkillingToPlay keeps the timer running.
			case IngameManager.Status.Ready: {
				playingTime = 0;				
				GATracking.TrackSession(true);
				break;
			}
		}
	}
	IEnumerator StatusChangeSkillingToPlay() {
		yield return new WaitForSeconds(0.5f);
		
		NormalIngameManager.instance.statusCurrent = IngameManager.Status.Playing;
	}
	public override void Update() {
		base.Update();
		// In any status other than Playing nothing advances, so the wave and spawn timers pause.
		switch (IngameManager.instance.statusCurrent) {
			case IngameManager.Status.Playing: {
				playingTime += Time.deltaTime;
				
				//wave timer
				{
					respawnTimer -= Time.deltaTime;
					// Starting a wave loads its data from the wave number and zeroes the spawn
					// timer, so the wave's first UFO appears on this same frame.
					if (respawnTimer <= 0) {
						currentWave += 1;
						waveData = new WaveData(currentWave);
						respawnTimer = waveData.interval;
						respawnHp = waveData.totalHp;
						generateTimer = 0;
						
						NormalIngameManager.instance.DisplayMessageWave(currentWave);
						SolroLor.WaveReach(currentWave);
					}
				}
				
				//generate UFO
				if (respawnHp >= 0) {
					if (generateTimer > 0) {
						generateTimer -= Time.deltaTime;
					}
					else {
						var target = FindHumanTarget();
						
						//get UfoType
						var types = Array.FindAll(waveData.ufoTypes, t => t.amount > 0);
						if (types.Length == 0)
							types = Array.FindAll(waveData.ufoTypes, t => t.amount < 0);
						var index = UnityEngine.Random.Range(0, types.Length);
							
						//get Data
						var data = Array.Find(Models.Ufo.GetDatas(), d => d.id == types[index].type);
						respawnHp -= data.hp;
						
						AddUfo(CreateUfo(data.id, target));
						
						types[index].amount --;
						
						generateTimer = generateInterval;
					}
				}
				
				//人凸地球
				if (humanArray.Length < 8) {
					AddHuman(CreateHuman());
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Places the new UFO at a random x on the top edge of the viewport, keeping the depth its
	/// spawn position had.
	/// </summary>
	Models.Ufo CreateUfo(int index, Models.Human target) {
		var ufo = Models.Ufo.Create(index, camera, SuckReceiver, UfoCheckDie);
		var pos = camera.WorldToViewportPoint(ufo.transform.position);
		pos.x = UnityEngine.Random.value;
		pos.y = 1;
		ufo.transform.position = camera.ViewportToWorldPoint(pos);
		
		// A UFO created in a wave ending in 1 while no other UFO is alive gets a finger hint.
		if (currentWave % 10 == 1 && ufoArray.Length == 0) {
			var fingerObj = ResourcesManager.Load<Transform>("Prefabs/Ingame/Finger");
			var finger = (UnityEngine.Object.Instantiate(fingerObj) as Transform);
			finger.parent = ufo.transform.Find("Body");
			finger.localPosition = Vector3.zero;
		} else if (currentWave % 10 == 0) {
			switch (index) {
				case 13: {
					NormalIngameManager.instance.DisplayBossNotice(index);
					break;
				}
				default: {
					break;
				}
			}
			
		}
		
		return ufo;
	}
	/// <summary>
	/// Both arrays are copied into a list, changed and turned back into a new array instead of
	/// being edited in place.
	/// </summary>
	void AddUfo(Models.Ufo newUfo) {
		var list = new List<Models.Ufo>(ufoArray);
		list.Add(newUfo);
		ufoArray = list.ToArray();
		list = null;
	}
	void RemoveUfo(Models.Ufo ufo) {
		var list = new List<Models.Ufo>(ufoArray);
		list.Remove(ufo);
		ufoArray = list.ToArray();
		list = null;
		
		// In a wave ending in 0, removing the last UFO ends the stage; any other wave ends only
		// when its timer runs out.
		if (currentWave % 10 == 0 && ufoArray.Length == 0) {
			NormalIngameManager.instance.statusCurrent = IngameManager.Status.ToBeEnd;
		}
	}

	/// <summary>
	/// Candidates are UFOs with a suck feature and no target. Without a person one is chosen at
	/// random; with a person, the candidate nearest to that person is chosen by sorting on
	/// distance.
	/// </summary>
	Models.Ufo FindUfoTarget(Models.Human human = null) {
		var list = new List<Models.Ufo>();
		foreach (var ufo in ufoArray) {
			var suck = ufo.getFeature<Models.UfoSuck>() as Models.UfoSuck;
			if (suck != null && suck.target == null) {
				list.Add(ufo);
			}
		}
		if (list.Count == 0) return null;
		if (human == null) {
			return list[UnityEngine.Random.Range(0, list.Count)];
		} else {
			list.Sort((Models.Ufo x, Models.Ufo y) => {
				return Vector3.Distance(human.transform.position, x.position).CompareTo(Vector3.Distance(human.transform.position, y.position));
			});
			return list[0];
		}
	}
	
	Models.Human CreateHuman() {
		var human = Models.Human.Create(camera);
		
		// Slots 1 to 9 stand for viewport x 0.1 to 0.9. Each existing person's x, rounded to
		// tenths, removes its slot: x 0.46 takes slot 5. If no slot is free, a random x between
		// 0.1 and 0.9 is used.
		var pos = camera.WorldToViewportPoint(human.transform.position);
		var freeSlots = new List<int>();
		for (var i = 1; i <= 9; i++)
			freeSlots.Add(i);
		foreach (var hu in humanArray) {
			var p = camera.WorldToViewportPoint(hu.transform.position);
			freeSlots.Remove(Mathf.RoundToInt(p.x * 10));
		}
		
		if (freeSlots.Count == 0) {
			pos.x = UnityEngine.Random.Range(0.1f, 0.9f);
		} else {
			pos.x = (freeSlots[UnityEngine.Random.Range(0, freeSlots.Count)]/10.0f);
		}
		
		
		// Same bottom edge of 0.11 that HoldSkillAtScreen uses for accepted presses.
		pos.y = 0.11f;
		human.transform.position = camera.ViewportToWorldPoint(pos);
		
		return human;
	}
	void AddHuman(Models.Human newHuman) {
		var list = new List<Models.Human>(humanArray);
		list.Add(newHuman);
		humanArray = list.ToArray();
		list = null;
	}
	void RemoveHuman(Models.Human human) {
		var list = new List<Models.Human>(humanArray);
		list.Remove(human);
		humanArray = list.ToArray();
		list = null;
		// Life is clamped at 0, and reaching 0 sets ToBeEnd; leaving ToBeEnd with zero lives
		// chooses Lose.
		life = Mathf.Max(life - 1, 0);
		NormalIngameManager.instance.LifeCurrent(life, lifeMax);		
		if(life <= 0){ NormalIngameManager.instance.statusCurrent = IngameManager.Status.ToBeEnd;}
	}


	/// <summary>
	/// People already targeted by a UfoNormalSuck are skipped. If every person is taken, any person
	/// is returned, and null only when there are no people. With a UFO given, the nearest
	/// untargeted person is found by a linear scan.
	/// </summary>
	Models.Human FindHumanTarget(Models.Ufo ufo = null) {
		var list = new List<Models.Human>(humanArray);
		foreach (var u in ufoArray) {
			var suck = u.getFeature<Models.UfoNormalSuck>() as Models.UfoNormalSuck;
			if (suck != null && suck.target != null) {
				list.Remove(suck.target);
			}
		}

		if (list.Count == 0) {
			if (humanArray.Length == 0) return null;
			return humanArray[UnityEngine.Random.Range(0, humanArray.Length)];
		}

		if (ufo == null) {
			return list[UnityEngine.Random.Range(0, list.Count)];
		} else {
			Models.Human target = list[0];
			for (int i = 1; i < list.Count; ++i)
			{
				if(Vector3.Distance(ufo.position, list[i].transform.position) < 
				   Vector3.Distance(ufo.position, target.transform.position))
				{
					target = list[i];
				}
			}
			return target;
		}
	}

	/// <summary>
	/// Callback passed to every UFO at creation and driven by its suck feature.
	/// </summary>
	void SuckReceiver(Models.UfoSuck sucker, Models.Human human, Models.UfoSuck.SuckStatus status) {
		switch (status) {
			// Enter swaps the person's movement for the sucked state and shows the warning.
			case Models.UfoSuck.SuckStatus.Enter: {
				human.RemoveFeature(typeof(Models.HumanMove));
				human.AddFeature(typeof(Models.HumanSuck), null);
				NormalIngameManager.instance.DisplayMessageWarning(true);
				break;
			}
			case Models.UfoSuck.SuckStatus.Exit: {
				human.RemoveFeature(typeof(Models.HumanSuck));
				NormalIngameManager.instance.DisplayMessageWarning(false);
				break;
			}
			case Models.UfoSuck.SuckStatus.Stay: {
				if (IngameManager.instance.statusCurrent == IngameManager.Status.Playing && human.hp > 0) {
					// Hp falls by 100 / suckTime per second, so a suckTime of 4 takes 25 hp each
					// second.
					human.hp -= Time.deltaTime * (100/sucker.suckTime);
					if (human.getFeature<Models.HumanMove>() != null) {
						human.RemoveFeature(typeof(Models.HumanMove));
						human.AddFeature(typeof(Models.HumanSuck), null);
					}
					// Drain applies only while Playing and to a person not yet lost, so each person
					// costs one life; the warning is shown in every status.
					if (human.hp <= 0) RemoveHuman(human);
				}
				NormalIngameManager.instance.DisplayMessageWarning(true);
				break;
			}
			// Find gives the UFO a new target, preferring the nearest person no other UFO holds.
			case Models.UfoSuck.SuckStatus.Find: {
				sucker.target = FindHumanTarget(sucker.ufo);
				break;
			}
		}
	}

	public void UfoHitListener(TouchPhase phase, Models.Ufo ufo)
	{
		// Touches outside Playing deal no damage.
		if(IngameManager.instance.statusCurrent != IngameManager.Status.Playing) {return;}
		switch (phase)
		{
			// A tap deals basic-attack damage once; a drag deals damage from each active
			// MachineGun skill, scaled by frame time.
			case TouchPhase.Began: {
					UfoHitAt(ufo.position);
					ufo.hp -= BasicAttackData.CurrentDamage();
					break;
				}
			case TouchPhase.Moved: {
					var skills = NormalIngameManager.instance.skillManager.CurrentActivatedSkill();
					foreach (var skill in skills) {
						switch (skill.type) {
							case SkillGroup.Skill.Type.MachineGun: {
								UfoHitAt(ufo.position);
								ufo.hp -= (skill as SkillGroup.ShootSkill).Damage(Time.deltaTime);
								break;
							}
						}
					}

					break;
				}
			default: {
					break;
				}
			
		}

	}
	void UfoHitAt(Vector3 position) {
	}
	/// <summary>
	/// Acts only once hp is at or below 0. It frees the UFO's victim, removes and destroys the UFO,
	/// then gives that victim to the nearest untargeted sucking UFO; if there was no victim, that
	/// UFO gets a fresh target instead.
	/// </summary>
	void UfoCheckDie(Models.Ufo ufo) {
		if (ufo.hp <= 0) {
			NormalIngameManager.instance.UfoDieAt(ufo, camera.WorldToViewportPoint(ufo.position));
			
			Models.Human human = null;
			var suck = ufo.getFeature<Models.UfoSuck>() as Models.UfoSuck;
			if (suck != null && suck.target != null) {
				var humanTarget = suck.target;
				humanTarget.RemoveFeature(typeof(Models.HumanSuck));
				human = humanTarget;
				NormalIngameManager.instance.DisplayMessageWarning(false);
			}
			
			// Removing the UFO first keeps FindUfoTarget from picking it, and in a wave ending in
			// 0 this removal can end the stage.
			RemoveUfo(ufo);
			ufo.Destroy();

			var newUfo = FindUfoTarget(human);
			if (newUfo != null) {
				var newFeature = newUfo.getFeature<Models.UfoSuck>() as Models.UfoSuck;
				if (newFeature != null) {
					if (human != null) {
						newFeature.target = human;
					} else {
						newFeature.target = FindHumanTarget(newUfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Presses outside the viewport or below viewport y 0.11 are ignored.
	/// </summary>
	public void HoldSkillAtScreen(Vector2 pos) {
		var viewPos = camera.ScreenToViewportPoint(pos);
		if (viewPos.x < 0 || viewPos.x > 1 || viewPos.y < 0.11f || viewPos.y > 1) return;
		var skills = NormalIngameManager.instance.skillManager.CurrentActivatedSkill();
		foreach (var skill in skills) {
			// Skill types are combined as bit flags, and the Holding bit marks skills that place
			// holders.
			if ((skill.type & SkillGroup.Skill.Type.Holding) > 0) {
				var holdSkill = skill as SkillGroup.HoldSkill;
				if (holdSkill.HoldersRemain() <= 0) continue;
				var position = Vector2.zero;
				switch (holdSkill.type) {
					case SkillGroup.Skill.Type.Sticker: {	//技能保護牌貼在監控器畫面的中心處
						position = camera.ViewportToScreenPoint(new Vector2(.5f, .5f));
						break;
					}
					case SkillGroup.Skill.Type.FlashLight: {  //強光棒貼在觸碰點
						position = pos;
						break;
					}
				}

				// The angle lies within 20 degrees of horizontal and is flipped by 180 degrees
				// half the time. position.y is then moved along the line at that angle through the
				// press point; for FlashLight, position.x equals pos.x, so y stays at pos.y.
				var angle = UnityEngine.Random.Range(-20f, 20f) + (UnityEngine.Random.value > 0.5f ? 0 : 180); 
				position.y = pos.y - (Mathf.Tan(angle * Mathf.Deg2Rad) * (pos.x - position.x)); //y = tan(a * Rand)*(x2 - x1)+ y2
				var holdersRemain = holdSkill.SetHolder(camera, 
				                                 camera.ScreenToWorldPoint(new Vector3(position.x, position.y, -camera.transform.position.z)), 
				                                //neg to ignore z in position and rest in angle
				                                 new Vector3(0, 0, angle));
				// Placing the last holder sets SkillingToPlay, which returns to Playing after half
				// a second.
				if(holdersRemain == 0) 
					NormalIngameManager.instance.statusCurrent = IngameManager.Status.SkillingToPlay;
				
			}
		}
	}
}
