/*
 * Keeps the streak state behind basketball scoring. Each goal raises the consecutive count, wakes
 * and cheers giraffes, and pays the base score plus at most one bonus. Misses break the streak
 * and, after repeated misses, send a giraffe away. Score ignores calls when the game is not
 * running.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasketballBoard : MonoBehaviour {
	public List<GameObject> giraffes;
	public Animator animator;
	public Animator netAnimator;

	/// <summary>
	/// Set when the last giraffe in the list is newly activated; it is consumed by a full-team
	/// payout and cleared when a giraffe exits.
	/// </summary>
	private bool fullTeamBonusEligible;
	private int inARow;
	private int missesInARow;

	private static int missesNeededForExit = 3;

	private static int goalScore = 2;

	private static int noBackboardBonus = 10;
	private static int fullTeamBonus = 25;
	private static int noRingBonus = 20;
	private static int rapidFireBonus = 25;

	private static Vector3 showScorePosition = new Vector3(0, 2.75f, 0);

	private void Start() {
		inARow = 0;
		missesInARow = 0;
	}

	public void Score( bool touchedRing, bool touchedBackboard, bool rapidFireShot ) {
		if (!MiniGameController.Current.GameIsRunning()) 
			return;
	
		inARow++;
		missesInARow = 0;

		// Goals one to three play the plain animation, and the third also switches to double
		// score; from the fourth goal on, only a rapid-fire shot plays the combo animation.
		if (inARow < 4) {
			animator.SetTrigger ("Goal");
			if ( inARow == 3 ) {
				ScoreCounter.SetMultiplier( ScoreMultiplier.x2, true, MessagePosition.Mid );
			}
		}

		if (inARow >= 4 && rapidFireShot) {
			animator.SetTrigger ("Goal_Combo_x4");
		}

		// One giraffe per two consecutive goals, capped at the list size: an inARow of 5 gives 2.
		int finalGiraffeCount = GetGiraffesToActive();
		for (int i = 0; i < giraffes.Count; i++) {
			if( giraffes[i].activeSelf ) {
				giraffes[i].GetComponent<Giraffe>().Cheer();
			}
			if( ! giraffes[i].activeSelf && i < finalGiraffeCount ) {
				giraffes[i].SetActive(true);
				
				if( i == giraffes.Count - 1 ) {
					fullTeamBonusEligible = true;
				}
			}
			// A giraffe that is still leaving but falls within the count is flagged, so
			// Giraffe.Update reactivates it when its exit ends.
			if( giraffes[i].GetComponent<Giraffe>().isLeaving && i < finalGiraffeCount ){
				giraffes[i].GetComponent<Giraffe>().shouldReEnter = true;
			}
		}

		netAnimator.SetTrigger ("Goal");

		ScoreCounter.UpdateCounter (goalScore, false);
		BasketBallerAudioManager.PlayGoalSound ();

		// Bonuses are exclusive in this order: rapid fire, full team, no rim, no backboard. A
		// rapid-fire goal leaves full-team eligibility standing for a later goal.
		if (rapidFireShot) {
			ScoreCounter.UpdateCounter (rapidFireBonus, true);
			ScoreCounter.ShowBonusNotification ("Rapid Fire!", MessagePosition.High);
			BasketBallerAudioManager.PlayRapidFireBonusSound ();
		} else if (fullTeamBonusEligible) {
			ScoreCounter.UpdateCounter (fullTeamBonus, true);
			ScoreCounter.ShowBonusNotification ("Full Team!", MessagePosition.High);
			BasketBallerAudioManager.PlayFullTeamBonusSound ();
			fullTeamBonusEligible = false;
		} else if (!touchedRing && !touchedBackboard) {
			ScoreCounter.UpdateCounter (noRingBonus, true);
			ScoreCounter.ShowBonusNotification ("No Rim!", MessagePosition.High);
		} else if (!touchedBackboard) {
			ScoreCounter.UpdateCounter (noBackboardBonus, true);
			ScoreCounter.ShowBonusNotification ("No Backboard!", MessagePosition.High);
		}

		ScoreCounter.ShowScoreNotificationAtPosition(showScorePosition, ScoreTextSize.Medium);
	}
	
	public void Miss() {
		if(inARow > 0)
			animator.SetTrigger ("ComboBreak");

		inARow = 0;
		missesInARow++;
		// Only Score resets missesInARow, so from the third miss on, each further miss sends away
		// the highest-index active giraffe.
		if (missesInARow >= missesNeededForExit) {
			for(int i = giraffes.Count - 1; i > -1; i--) {
				if( giraffes[i].activeSelf ) {
					giraffes[i].GetComponent<Giraffe>().Exit();
					fullTeamBonusEligible = false;
					break;
				}
			}
		}
		ScoreCounter.SetMultiplier (ScoreMultiplier.x1, false, MessagePosition.Mid);
	}
	
	private int GetGiraffesToActive() {
		// Integer division rounds down, so an odd streak adds nothing until the next goal.
		int  giraffesToShow = inARow / 2; 
		return Mathf.Min( giraffesToShow , giraffes.Count);
	}

}
