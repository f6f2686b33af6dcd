/*
 * Describes one swipe direction on the board together with tallies for that move and its
 * completion state. The private constructor leaves the static factories as the only way to create
 * one, and Random picks each of the four directions with equal chance. Complete marks the move
 * finished, stamps the time and notifies the onComplete listener.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Lantavik.ZombieGame
{
    [System.Serializable]
    public class Movement
    {
        public enum Type
        {
            Top  = 0,
            Bottom = 1,
            Left = 2,
            Right = 3
        }

        public Type type;

        [HideInInspector]
        public int piecesMoved;
        public int piecesMerged;
        public int pointsScored;
        public int streakIncrements;
        
        [HideInInspector]
        public bool processed;
        [HideInInspector]
        public bool completed;        
        
        public bool simulated;
        /// <summary>
        /// Stays at -1 until Complete records Time.time, so a negative value means the move has not
        /// finished yet.
        /// </summary>
        public float completedAt = -1;

        [HideInInspector]
        public UnityAction<Movement> onComplete;
        
        private Movement()
        {
        }

        public void Complete()
        {
            completed = true;
            completedAt = Time.time;
            
            onComplete?.Invoke(this);
        }

        public static Movement Top()
        {
            return new Movement()
            {
                type = Type.Top
            };
        }

        public static Movement Bottom()
        {
            return new Movement()
            {
                type = Type.Bottom
            };
        }

        public static Movement Left()
        {
            return new Movement()
            {
                type = Type.Left
            };
        }

        public static Movement Right()
        {
            return new Movement()
            {
                type = Type.Right
            };
        }
        
        public static Movement Random()
        {
            // The integer overload of Range excludes its upper bound, so the index is 0 to 3 and
            // the default case handles 3.
            int randomIndex = UnityEngine.Random.Range(0, 4);
            
            switch (randomIndex) {
                case 0:
                    return Top();
                case 1:
                    return Bottom();
                case 2:
                    return Left();
                default:
                    return Right();
            }            
        }
    }
}
