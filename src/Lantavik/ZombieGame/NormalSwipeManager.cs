using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class NormalSwipeManager : MonoBehaviour { 

        public bool debug = false;

        [Header("Do not set --------")]        
        public bool isSwipping = false;
        public GamePlayStrategy gamePlayStrategy;
        public GameManager gameManager;
        private Vector2 touchOrigin = -Vector2.one; //Used to store location of screen touch origin for mobile controls

        public void InitializeGame(GamePlayStrategy gamePlayStrategy) {
            
            this.gamePlayStrategy = gamePlayStrategy;
            this.gameManager = gamePlayStrategy.gamePlayManager.gameManager;
        }

        public void Update() {            

            int horizontal = 0;     //Used to store the horizontal move direction.
            int vertical = 0;       //Used to store the vertical move direction.            

            if(Time.timeScale == 0f) {
                isSwipping = false;
                touchOrigin = -Vector2.one;
            }

            //TOUCH RESPONSES-------------------------------------------------------------------------------
            //Check if we are running on iOS, Android, Windows Phone 8 or Unity iPhone
    #if UNITY_IOS || UNITY_ANDROID || UNITY_WP8 || UNITY_IPHONE
                //Check if Input has registered more than zero touches
                if(Input.touchCount > 0) {
                    //Store the first touch detected.
                    Touch myTouch = Input.touches[0];                                                         

                    //Check if the phase of that touch equals Began
                    if(isSwipping == false && myTouch.phase == TouchPhase.Began) {
                        Log("Touch begin");                        
                        //If so, set touchOrigin to the position of that touch
                        touchOrigin = myTouch.position;
                    }
                    else if(isSwipping == false && myTouch.phase == TouchPhase.Moved) {

                        Vector2 touchEnd = myTouch.position;

                        //Calculate the difference between the beginning and end of the touch on the x axis.
                        float distanceX = (touchEnd.x - touchOrigin.x);

                        //Calculate the difference between the beginning and end of the touch on the y axis.
                        float distanceY = (touchEnd.y - touchOrigin.y);
                        
                        if (Mathf.Abs (distanceX) >= 10f || Mathf.Abs (distanceY) >= 10f) {
                            isSwipping = true;
                            Log("Touch swiping");
                        }
                    }
                    
                    else if(isSwipping == true && myTouch.phase == TouchPhase.Ended && touchOrigin.x >= 0) {
                        isSwipping = false;

                        //Set touchEnd to equal the position of this touch
                        Vector2 touchEnd = myTouch.position;

                        //Calculate the difference between the beginning and end of the touch on the x axis.
                        float distanceX = (touchEnd.x - touchOrigin.x);

                        //Calculate the difference between the beginning and end of the touch on the y axis.
                        float distanceY = (touchEnd.y - touchOrigin.y);

                        //Set touchOrigin.x to -1 so that our else if statement will evaluate false and not repeat immediately.
                        touchOrigin.x = -1;

                        horizontal = 0;
                        vertical = 0;                        

                        Log("Touch end x:" + distanceX + " y:" + distanceY);

                        if(Mathf.Abs (distanceX) >= 10f)
                            horizontal = (distanceX > 0f ? 1 : -1);

                        if(Mathf.Abs (distanceY) >= 10f)
                            vertical = (distanceY > 0f ? 1 : -1);                                                

                        Log("HORIZONTAL: " + horizontal);
                        Log("VERTICAL: " + vertical);
                    }
                }
                else {
                    isSwipping = false;
                }
    #endif

            if(gamePlayStrategy != null && gamePlayStrategy.CanMove(true)) {

                Movement movement = null;

                if(horizontal == 1) {
                    if(vertical == 1) {
                        movement = Movement.Top();
                        Log("Mov. TOP");
                    }
                    else if(vertical == -1) {
                        Log("Mov. RIGHT");
                        movement = Movement.Right();
                    }
                }
                else if(horizontal == -1) {
                    if(vertical == 1) {
                        Log("Mov. LEFT");
                        movement = Movement.Left();
                    }
                    else if(vertical == -1) {
                        Log("Mov. BOTTOM");
                        movement = Movement.Bottom();
                    }
                }

                if(movement != null) {
                    gamePlayStrategy.Move(movement, false);
                }
            }            
        }

        private void Log(string msg) {
            if(debug == true) {
                Debug.Log(msg);
            }
        }
    }    
}
