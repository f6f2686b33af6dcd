/*
 * Drives the end-of-game panel. Set stores the scores, sends play and score stats to the LeChuck
 * API when it is ready, and picks the ending music. Show opens the animator in either the submit
 * state or the menu state, and the click handlers submit a name, open the leaderboard, restart, or
 * go home. Leaderboard, restart and home each go through an interstitial ad when one is loaded,
 * and continue from the ad's callback. A submit upper-cases the name, clips it to 15 characters
 * and saves it on the player. A coroutine then posts the score and waits for the leaderboard
 * callback before returning the animator to the menu. InitializeGame must run before Set, because
 * Set reads gamePlayStrategy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LeChuckAPI;
using LeChuckAPI.Api;

namespace Lantavik.ZombieGame
{
    public class NormalEndGame : MonoBehaviour {

        [Header("References --------")]
        public Animator animator;
        public Text playerScore1;
        public Text playerScore2;
        public InputField nameField;
        public Button submitButton;

        [Header("Do not set --------")]
        public GamePlayStrategy gamePlayStrategy;
        public bool initialized = false;
        public bool awake = false;
        public PlayerScore playerScore;
        public PlayerScore bestPlayerScore;
        public string leaderboardName;
        /// <summary>
        /// Makes ShowLeaderboard open the leaderboard only once per Show. Show clears it and is
        /// also the callback handed to the leaderboard menu.
        /// </summary>
        private bool leaderBoardCalled = false;

        [Header("Debug --------")]

        [Header("Settings --------")]        
        public string nameFieldDefaultText = "ENTER YOUR NAME...";
        public bool isNormalMode = true;
        
        public void Awake() {
            
        }

        public void InitializeGame(GamePlayStrategy gamePlayStrategy) {

            if(awake == false) {
                Awake();
            }

            this.gamePlayStrategy = gamePlayStrategy;            
            initialized = true;
            // Closing during initialization makes each game begin with the panel hidden.
            Close();
        }
  
        public void Close() {            
            // Pending Show triggers are reset before Close is set, so a trigger queued earlier
            // cannot fire after the panel hides. Animator parameters are only touched while the
            // panel is active and enabled.
            if(isActiveAndEnabled) {
                animator.ResetTrigger("ShowSubmit");
                animator.ResetTrigger("ShowSubmitted");
                animator.ResetTrigger("ShowMenu");
                animator.SetBool("Visible", false);                
                animator.SetTrigger("Close");
            }
        }

        public void Set(PlayerScore playerScore, PlayerScore bestPlayerScore, string leaderboardName) {

            // An unsubmitted best replaces a run that is not a new best. For example, with an
            // unsubmitted best of 500 and a run of 300, the panel displays 500 and that is the
            // score a later submit would post.
            if(bestPlayerScore.submittedToLeaderboard == false && playerScore.isBestScore == false) {
                playerScore = bestPlayerScore;
            }

            this.playerScore = playerScore;
            this.bestPlayerScore = bestPlayerScore;
            this.leaderboardName = leaderboardName;
                                    
            // Stats are sent only when the API is ready, and their empty callbacks ignore the
            // result. The best-score stat gets the displayed score, while the mode and total play
            // counters each get 1. Any strategy type other than Normal counts as survival.
            if(gamePlayStrategy.gameManager.IsLechuckApiReady()) {                
                if(gamePlayStrategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Normal) {                    
                    gamePlayStrategy.gameManager.lechuck.api.putStat(put => {}, gamePlayStrategy.gameManager.gameConfig.lechuckStatBestScoreNormal, this.playerScore.score, true);
                    gamePlayStrategy.gameManager.lechuck.api.putStat(put => {}, gamePlayStrategy.gameManager.gameConfig.lechuckStatPlaysNormal, 1, true);
                }
                else {
                    gamePlayStrategy.gameManager.lechuck.api.putStat(put => {}, gamePlayStrategy.gameManager.gameConfig.lechuckStatBestScoreSurvival, this.playerScore.score, true);
                    gamePlayStrategy.gameManager.lechuck.api.putStat(put => {}, gamePlayStrategy.gameManager.gameConfig.lechuckStatPlaysSurvival, 1, true);
                }

                gamePlayStrategy.gameManager.lechuck.api.putStat(put => {}, gamePlayStrategy.gameManager.gameConfig.lechuckStatPlaysTotal, 1, true);
            }            

            playerScore1.text = playerScore.score.ToString();
            playerScore2.text = playerScore.score.ToString();

            // Prefills the saved player name and re-enables submit, which a previous submission
            // left disabled.
            nameField.text = gamePlayStrategy.gameManager.gamePlayerPrefs.player.name;
            submitButton.interactable = true;

            // Clears triggers left from a previous game without firing Close. Visibility is left
            // for Show to set.
            if(isActiveAndEnabled) {
                animator.ResetTrigger("ShowSubmit");
                animator.ResetTrigger("ShowSubmitted");            
                animator.ResetTrigger("ShowMenu");
                animator.ResetTrigger("Close");
            }

            if(playerScore.isBestScore) {
                gamePlayStrategy.gameManager.audioManager.PlayThemeInChannel("music_loose_best");
            }
            else {
                gamePlayStrategy.gameManager.audioManager.PlayThemeInChannel("music_loose_nobest");
            }            
        }

        public void Show() {
            // Resets the guard so the leaderboard can be opened again each time the panel is
            // shown.
            leaderBoardCalled = false;
            // Starts loading an interstitial now, so one may be ready when a button is pressed.
            if(Ads.IsInterstitialAdLoaded() == false) {
                Ads.LoadInterstitialAd();
            }
            if(isActiveAndEnabled) {
                animator.ResetTrigger("Close");
                animator.ResetTrigger("ShowSubmit");
                animator.ResetTrigger("ShowSubmitted");            
                animator.ResetTrigger("ShowMenu");
                animator.SetBool("Visible", true);
                animator.SetBool("IsBestScore", playerScore.isBestScore);

                // Submit is offered only for a new best that has not reached the leaderboard. Any
                // other case goes straight to the menu buttons.
                if(playerScore.isBestScore && playerScore.submittedToLeaderboard == false) {
                    animator.SetTrigger("ShowSubmit");
                }
                else {
                    animator.SetTrigger("ShowMenu");
                }
            }
        }

        public void DoClickSubmitScore() {                        
            GameManager.instance.audioManager.PlaySoundButton();

            // Filtering first means the checks below see upper-case text of at most 15 characters.
            FilterSubmitName();

            // An empty field gets a random upper-case two-word name, which must still pass the
            // checks below.
            if(nameField.text.Length == 0) {
                nameField.text = RandomNameGenerator.Generate2WordName().ToUpper();
            }

            // Names under 4 characters, or equal to the default prompt (as the filter leaves it)
            // or the hint text, are rejected.
            if(nameField.text.Length >= 4 && nameField.text != nameFieldDefaultText.Substring(0, System.Math.Min(15, nameFieldDefaultText.Length)) && nameField.text != "4 LETTERS MIN") {

                // The button is disabled before the coroutine starts, so a second click cannot
                // submit again. Set enables it for the next game.
                submitButton.interactable = false;               

                Player player = gamePlayStrategy.gameManager.gamePlayerPrefs.player;
                player.name = nameField.text;
                player.Save();

                StartCoroutine("SubmitScoreCoroutine");
            }
            else {
                // On rejection, the field is cleared so the placeholder shows the minimum-length
                // hint. This only happens when the placeholder has a Text component.
                Graphic placeHolder = nameField.placeholder;
                if(placeHolder.gameObject.GetComponent<Text>() != null) {
                    nameField.text = string.Empty;
                    placeHolder.gameObject.GetComponent<Text>().text = "4 LETTERS MIN";
                }       
            }
        }

        public void DoClickLeaderboard() {
            GameManager.instance.audioManager.PlaySoundButton();

            // With an ad loaded, the leaderboard opens from the ad's callback; otherwise it opens
            // immediately. Restart and home follow the same pattern.
            if(Ads.IsInterstitialAdLoaded()) {
                Ads.ShowInterstitialAd(false, ShowLeaderboard);                
            }
            else {
                ShowLeaderboard();
            }            
        }

        private void ShowLeaderboard() {

            // Only the first call after Show opens the leaderboard, and later clicks do nothing
            // until Show runs again. The flag tells the leaderboard menu whether the mode is
            // Normal.
            if(leaderBoardCalled == false) {
                leaderBoardCalled = true;
                
                GameManager.instance.leaderboardMenu.Show(Show, gamePlayStrategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Normal);
            }
        }

        public void DoClickReset() {
            GameManager.instance.audioManager.PlaySoundButton();

            if(Ads.IsInterstitialAdLoaded()) {
                Ads.ShowInterstitialAd(false, RestartGame);                
            }
            else {
                RestartGame();
            }
        }

        private void RestartGame() {
            gamePlayStrategy.gamePlayManager.RestartGame();
        }

        public void DoClickHome() {            
            GameManager.instance.audioManager.PlaySoundButton();

            if(Ads.IsInterstitialAdLoaded()) {
                Ads.ShowInterstitialAd(false, GoToMenu);                
            }
            else {
                GoToMenu();
            }
        }

        private void GoToMenu() {
            Loader.instance.Show("MainMenuScene");
        }        

        /// <summary>
        /// The change and end-edit events both run the same filter, so the text stays upper-case
        /// and clipped while typing and after editing. For example, a 17-character entry keeps its
        /// first 15 characters.
        /// </summary>
        public void DoFormSubmitNameChange() {
            FilterSubmitName();
        }

        public void DoFormSubmitNameEnd() {
            FilterSubmitName();
        }

        private void FilterSubmitName() {
            nameField.text = nameField.text.ToUpper();
            if(nameField.text.Length > 15) {
                nameField.text = nameField.text.Substring(0, 15);
            }            
        }

        private IEnumerator SubmitScoreCoroutine() {

            // Switches to the submitted state, then waits one second of real time. Real-time waits
            // keep running even when Time.timeScale is zero.
            animator.SetTrigger("ShowSubmitted");

            yield return new WaitForSecondsRealtime(1f);            

            // When offline, it only waits another second and returns to the menu, leaving
            // submittedToLeaderboard false.
            if(gamePlayStrategy.gameManager.isNetworkConnected) {                
                bool completed = false;
                // Both callbacks set completed, which ends the polling loop. On success the score
                // is marked as submitted and stored as the best for the matching mode, so later
                // Set and Show calls no longer offer it for submission.
                gamePlayStrategy.gameManager.leaderboardsManager.SubmitPlayerScore(leaderboardName,
                                    gamePlayStrategy.gameManager.gamePlayerPrefs.player,
                                    playerScore, 
                    game => {
                        if(gamePlayStrategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Normal) {
                            Debug.Log("Normal score sent to " + leaderboardName + "! gameName is " + game.GetName());
                            playerScore.submittedToLeaderboard = true;
                            gamePlayStrategy.gameManager.gamePlayerPrefs.playerBestScoreNormal = playerScore;
                        }

                        if(gamePlayStrategy.strategyType == GamePlayStrategy.GamePlayStrategyType.Survival) {
                            Debug.Log("Survival score sent to " + leaderboardName + "! gameName is " + game.GetName());
                            playerScore.submittedToLeaderboard = true;
                            gamePlayStrategy.gameManager.gamePlayerPrefs.playerBestScoreSurvival = playerScore;
                        }

                        if(playerScore.submittedToLeaderboard == false) {
                            Debug.Log("Unable to submit score to " + leaderboardName + "! Check strategy type");
                        }

                        completed = true;
                    },
                    exception => {
                        Debug.Log("Unable to send score to " + leaderboardName + ": " + exception.Message);
                        completed = true;
                    }
                );
                // Polls every half second of real time and stays here until one of the callbacks
                // runs.
                while(completed == false) {            
                    yield return new WaitForSecondsRealtime(.5f);            
                }                
            }
            else {
                yield return new WaitForSecondsRealtime(1f);            
            }
            
            animator.SetTrigger("ShowMenu");

            yield return null;
        }
    }
}
