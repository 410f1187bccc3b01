/*
 * Builds a ten-entry experience table on Start and answers lookups by level index.
 */
using UnityEngine;

public class LevelingManager : MonoBehaviour {
	struct LevelRequirementData
	{
		public int levelNum;
		public int xpNeeded;
		public int xpGoal; //the total amount needed to reach a level
		
		void Start()
		{
			levelNum = 0;
			xpNeeded = 0;
			xpGoal = 0; 
		}
	}
	
	//number of the levels represnted by the index
	LevelRequirementData[] levelingDataArray = new LevelRequirementData[10];
	
	// Use this for initialization
	void Start () {
		// Each level doubles the step of the one before: levels 0, 1 and 2 need 2, 4 and 8, with
		// cumulative goals 2, 6 and 14, and level 9 needs 1024 with a goal of 2046.
		int xpNeeded = 1;
		int xpTotal = 0;
		for (int i = 0; i < 10; i++)
		{
			xpNeeded = xpNeeded * 2;
			xpTotal += xpNeeded;
			levelingDataArray[i].levelNum = i;
			levelingDataArray[i].xpNeeded = xpNeeded;
			levelingDataArray[i].xpGoal = xpTotal;
		}
	}
	
	/// <summary>
	/// Valid for currentLevel 0 to 9; any other value falls outside the array and throws.
	/// </summary>
	public int returnXPNeededForLevel(int currentLevel)
	{
		return levelingDataArray[currentLevel].xpNeeded;
	}
	
	public int returnXPGoal(int currentLevel)
	{
		return levelingDataArray[currentLevel].xpGoal;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
