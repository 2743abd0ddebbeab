/*
 * Runs the drink-slide round. It sets the crabs' starting difficulty and move time, tracks whether
 * play has started, and passes power-up effects on to every crab in crabArray. Friction also
 * raises the table material's dynamic friction for the length of the effect, and
 * CollectGlassWithDelay returns a scored glass to the drinks pool after a delay. Other scripts
 * reach it through the static instance. Shadows are switched off while it exists, and OnDestroy
 * puts the previous setting back.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrinkSlideGameController : MiniGameController {
    public static DrinkSlideGameController instance = null;

    public DrinkSlideCrab[] crabArray;

    public PhysicMaterial tablePhysicalMat;
    public float frictionAmount;
    private float initialFrictionAmount;

    public float crabMoveIntervalNormal;
    public float crabMoveIntervalHarder;
    public float crabMoveIntervalHardest;
    public float crabMoveTime;
    
    public ObjectPool drinks;
    public int currentDrinkIdx;
    
    public BoxCollider[] particleSideWallColliders;
    public bool isGameStarted;

    private Dictionary<int, float> difficultyLevels;
    private int currentDifficultyLevel;


    private ShadowQuality shadowsQuality;

    protected override void Awake()
    {
        base.Awake();

        if (!instance)
        {
            instance = this;
        }

        // The inspector friction value is stored so that Friction can restore it when its timer
        // ends.
        initialFrictionAmount = tablePhysicalMat.dynamicFriction;

        drinks = new ObjectPool();

        difficultyLevels = new Dictionary<int, float>()
        {
            {0,  crabMoveIntervalNormal},
            {1, crabMoveIntervalHarder}, 
            {2, crabMoveIntervalHardest}
        };

        // currentDifficultyLevel starts at 0, so this call keeps it at 0 and pushes the normal
        // interval to every crab.
        DecreaseDifficulty();
        SetCrabMoveTime(crabMoveTime);
        currentDrinkIdx = 0;

        shadowsQuality = QualitySettings.shadows;
        QualitySettings.shadows = ShadowQuality.Disable;
    }

    public override void StartGame()
    {
        base.StartGame();
        // The round's countdown runs for gameDuration, and the score multiplier is reset to x1 at
        // every start.
        TimeBar.StartCountDown(gameDuration);
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false);
        isGameStarted = true;
    }

    public override void EndGame(bool earlyExit = false)
    {
        base.EndGame(earlyExit);
        isGameStarted = false;
    }

    protected override void OnDestroy()
    {
        QualitySettings.shadows = shadowsQuality;

        base.OnDestroy();
        instance = null;
    }
    
    public void PauseCrabs(float time)
    {
        // These sounds play once per power-up, not once per crab.
        DrinkSlideAudioManager.instance.PlayIceCubeVoice();
        DrinkSlideAudioManager.instance.PlayIceCubeExplosion();

        foreach (DrinkSlideCrab crab in crabArray)
        {
            crab.Pause(time);
        }
    }

    public void SlowdownCrabs(float time)
    {
        foreach (DrinkSlideCrab crab in crabArray)
        {
            crab.SlowDown(time);
        }
    }

    public void Friction(float time)
    {
        foreach (DrinkSlideCrab crab in crabArray)
        {
            crab.Friction(time);
        }

        tablePhysicalMat.dynamicFriction = frictionAmount;

        this.WaitAndThen(time, () =>
        {
            tablePhysicalMat.dynamicFriction = initialFrictionAmount;
        });
    }

    public void IncreaseDifficulty()
    {
        // Levels are keys 0 to 2, so at level 2 the lookup fails and the call does nothing.
        if (difficultyLevels.ContainsKey(currentDifficultyLevel + 1))
        {
            currentDifficultyLevel++;

            foreach (DrinkSlideCrab crab in crabArray)
            {
                crab.SetMoveInterval(difficultyLevels[currentDifficultyLevel]);
            }

        }
    }

    public void DecreaseDifficulty()
    {
        // This steps down one level only from 2; from 1 or 0 it lands on 0, so repeated calls go
        // 2, 1, 0, 0.
        if (currentDifficultyLevel == 2)
        {
            currentDifficultyLevel--;
        }
        else
        {
            currentDifficultyLevel = 0;
        }

        foreach (DrinkSlideCrab crab in crabArray)
        {
            crab.SetMoveInterval(difficultyLevels[currentDifficultyLevel]);
        }
    }

    public void SetCrabMoveTime(float t)
    {
        foreach (DrinkSlideCrab crab in crabArray)
        {
            crab.SetMoveTime(t);
        }
    }

    public void CollectGlassWithDelay(DrinkSlideGlass glass, float delay)
    {
        this.WaitAndThen(delay, () =>
        {    
            // Glasses deactivated during the delay are skipped. Active ones get goal particles at
            // height 1 above their x and z, then leave the walrus list and return to the pool.
            if (glass.gameObject.activeInHierarchy)
            {
                Instantiate(Resources.Load("DrinkSlide/DrinkGoalParticles"), new Vector3(glass.transform.position.x, 1f, glass.transform.position.z), Quaternion.identity);
                
                DrinkSlideWalrus.instance.drinksToDrink.Remove(glass);
                drinks.AddObjectToPool(glass);
            }
        });
    }
}
