/*
 * Shows the endless-mode leaderboard state through Unity's Social API and Google Play Games. Awake
 * swaps the logged-out/logged-in panels by authentication and, if signed in, loads the world and
 * social ranks. LogIn authenticates, and its callback does the same swap and load. PostScore
 * reports the endless kill count and, when not signed in, also stores it in SecurePlayerPrefs. A
 * later FetchScore uploads that stored count if it beats the server score.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// Contains functions related to leaderboard and highscores.
/// </summary>
public class LeaderboardHighscore : MonoBehaviour
{

    /// <summary>
    /// Properties on leaderboard script.
    /// </summary>
    public string LeaderboardID;
    /// <summary>
    /// Always set to opposite states.
    /// </summary>
    public GameObject NotLoggedInState, LoggedInState;
    public Text WorldRank, SocialRank;

    /// <summary>
    /// Post the highscore on start?
    /// </summary>
    public bool PostScoreOnStart = false;

    private void Awake()
    {
        bool authenticated = Social.localUser.authenticated;
        NotLoggedInState.SetActive(!authenticated);
        LoggedInState.SetActive(authenticated);
        if (authenticated)
            FetchScore();
    }

    private void Start()
    {
        if (PostScoreOnStart)
        {
            PostScore();
        }
    }

    public void LogIn()
    {
        Social.localUser.Authenticate(LoggedIn);
    }

    /// <summary>
    /// On a failed sign-in, nothing changes and the logged-out panel stays visible.
    /// </summary>
    void LoggedIn(bool state)
    {
        if (state)
        {
            NotLoggedInState.SetActive(false);
            LoggedInState.SetActive(true);
            FetchScore();
        }
    }

    /// <summary>
    /// Opens the leaderboard window.
    /// </summary>
    public void ShowLeaderboard()
    {
        Debug.Log("SHOW");
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Posts the endless wave highscore.
    /// </summary>
    void PostScore()
    {
        if (!Social.localUser.authenticated)
        {
            // Overwrites any earlier stored count with this run's kills.
            SecurePlayerPrefs.SetInt("EndlessKills", EndlessManager.Instance.TotalWaveStats.Kills);
        }

        if (string.IsNullOrEmpty(LeaderboardID))
            Debug.LogError("Leaderboard ID is empty!");

        Social.ReportScore(EndlessManager.Instance.TotalWaveStats.Kills, LeaderboardID, (success) =>
        {
            Debug.Log("Post score success: " + success);
        });
    }
    private void FetchScore()
    {
        // Player-centred, up to 100 rows, public, all-time. A rank of 0 is shown as "-".
        PlayGamesPlatform.Instance.LoadScores(LeaderboardID, LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (data) =>
        {
            WorldRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();
            Debug.Log("Load global rank success");
            int localScore = SecurePlayerPrefs.GetInt("EndlessKills", 0);
            // Syncs an offline score. For example, a stored 40 against a server value of 25
            // reports 40.
            if (localScore > data.PlayerScore.value)
            {
                Social.ReportScore(localScore, LeaderboardID, (success) => Debug.Log("Post score success: " + success));
            }
        });

        // Only fills the social rank. No local score is reported from here.
        PlayGamesPlatform.Instance.LoadScores(LeaderboardID, LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, (data) =>
        {
            SocialRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();
            Debug.Log("Load social rank success");
        });
    }

}
