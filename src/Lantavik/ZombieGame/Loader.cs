/*
 * Shows a loading screen while a scene loads. Awake registers this loader as the static instance,
 * hides the content and subscribes to sceneLoaded. Show makes the content visible and starts an
 * asynchronous load after one real-time second. The sceneLoaded handler hides the content once any
 * scene has finished loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 
namespace Lantavik.ZombieGame{
	public class Loader: MonoBehaviour{
		public GameObject content;

		public static Loader instance;

		private Animator animator;

   		void Awake(){
			instance = this;
			   animator = GetComponent<Animator>();
			Hide();
			// Unsubscribed in OnDestroy, so a destroyed loader's handler is not left attached.
			SceneManager.sceneLoaded += OnSceneFinishedLoading;
   		}

		void OnDestroy(){
			SceneManager.sceneLoaded -= OnSceneFinishedLoading;
		}
		
		public void Show(string nextSceneName){
			content.SetActive(true);
			StartCoroutine(LoadSceneAsync(nextSceneName));
		}
		public void Hide(){
			content.SetActive(false);
		}

       	IEnumerator LoadSceneAsync(string sceneName){
           // The wait uses unscaled time, so Time.timeScale does not affect it.
           yield return new WaitForSecondsRealtime(1);
           AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
           while (!asyncLoad.isDone) {
               // Polls every quarter second; hiding the screen is left to the sceneLoaded handler.
               yield return new WaitForSecondsRealtime(0.25f);
           }
       	}

		private void OnSceneFinishedLoading(Scene scene, LoadSceneMode mode){
			Hide();
		}

		void Update(){
			// Each frame sets the animator's "random" parameter to a value from 0 to 3, because
			// the int overload of Random.Range excludes its upper bound.
			animator.SetInteger("random", Random.Range(0, 4));
		}
	}
}
