/*
 * Fills one leaderboard row with a position, name and points, tinted by game mode.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace Lantavik.ZombieGame{
	public class UserTopPosition : MonoBehaviour{
		public Text userPosition;
		public Text userName;
		public Text userPoints;

		public Color normalModeColor;
		public Color survivalModeColor;
		
		[Header("DO NOT SET")]
		public GameManager gameManager;
		
		void Awake(){
			gameManager = GameManager.instance;
		}

		void Start(){
			
		}

		//Public methods
		public void Initialize(string position, string name, double points, bool isNormalMode = true){
			userName.text = name;
			// Zero points show as blank rather than "0".
			userPoints.text = points == 0 ? string.Empty : points.ToString();
			userPoints.color = isNormalMode ? normalModeColor : survivalModeColor; 
			// The position is shown only when both name and points are present. A row built from
			// "38", a name and 0 points therefore shows only the name.
			userPosition.text = (userPoints.text == string.Empty || userName.text == string.Empty) ? string.Empty : position;
		}
	}
}
