/*
 * Shows one achievement as a slot in a wall: a gap image, plus a coffin image that appears once
 * the achievement is completed. The achievements menu creates these slots and calls
 * SetAchievementItem and then SetInWall. A click toggles the shared achievement display between
 * this item's details and hidden.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using Lantavik.ZombieGame;

namespace Lantavik.ZombieGame{
	public class AchievementVisualItem : MonoBehaviour{
		//Public atributes
		public Image gapImage;
		public Image coffinImage;

		public bool isRight = true;
		public bool debugWalls;

		[Header("DO NOT SET")]
		public AchievementItem achItem;
		public bool isSet;		
		public GameManager gameManager;

		void Awake(){
			gameManager = GameManager.instance;
		}

		//Public methods
		public void SetAchievementItem(AchievementItem achievement){
			achItem = achievement;
			coffinImage.sprite = achievement.coffinIcon;
			// The coffin stays hidden while the achievement is not yet completed.
			coffinImage.gameObject.SetActive(achItem.IsCompleted());
			isSet = true;
		}
		public void SetInWall(bool rightWall = true){
			isRight = rightWall;
			if(!isRight){
				// Left-wall slots are mirrored by a 180-degree turn about the Y axis, applied to
				// both images.
				gapImage.transform.rotation = Quaternion.Euler(0,180,0);
				coffinImage.transform.rotation = Quaternion.Euler(0,180,0);
			}else{
				gapImage.transform.rotation = Quaternion.Euler(0,0,0);
				coffinImage.transform.rotation = Quaternion.Euler(0,0,0);
			}
		}

		//OnGUI
		public void OnClick(){
			// Clicking the item that is already shown closes the display; clicking any other item
			// replaces the display's contents and shows it.
			if(achItem == gameManager.achievementsMenu.achievementDisplay.currentAchItem){
				gameManager.achievementsMenu.achievementDisplay.Hide();
			}else{
				gameManager.achievementsMenu.achievementDisplay.SetAchievementInfo(achItem);
				gameManager.achievementsMenu.achievementDisplay.Show();
			}
		}

		//DEBUG
		void Update(){
			// With debugWalls set, the wall side is reapplied every frame from isRight.
			if(debugWalls){
				SetInWall(isRight);
			}
		}
	}
}
