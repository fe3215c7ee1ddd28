/*
 * Serializable save data: row count, current and high score, coins and balls, plus a nested
 * RowSnapshot type for one row's per-slot arrays and y slot.
 */
using UnityEngine;
using System;

[Serializable]
public class Game
{
    public int numberOfRows;
    
	public int savedCurrentScore;
	public int savedHighScore;
	public int savedNumberOfCoins;
	public int savedNumberOfBalls;

	[Serializable]
	public class RowSnapshot
	{
		public int[] ObstaclesTypeOfObject;
		public int[] ObstaclesObject;
		public int[] IsObstacleActive;
		public int[] ValueOfObstacle;
		public int currentYPositionNumber;

		public RowSnapshot ()
		{
		}
	}
}
