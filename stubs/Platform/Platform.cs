// A plain replacement of the platform service (leaderboards and achievements): a singleton
// component that logs the score it would report and the achievement check it would run.
using UnityEngine;

public class Platform : MonoBehaviour
{
	public static Platform Instance { get; private set; }

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(this);
			return;
		}
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void CheckAndUpdateLeaderboardScore(int score)
	{
		Debug.Log("Platform: leaderboard score " + score);
	}

	public void CheckAchievementConditions()
	{
		Debug.Log("Platform: achievement conditions checked");
	}
}
