using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// "Game" and "GameSurvival": an empty shell until the round is built.
        /// </summary>
        static void BuildGame(bool survival)
        {
            Build.Obj(survival ? "GameSurvival" : "Game");
        }
    }
}
