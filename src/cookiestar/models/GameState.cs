/*
 * Serializable progress totals. A positive levelTotal allocates stages with null entries;
 * otherwise stages stays null and the counts stay 0.
 */
namespace cookiestar.models
{
	[System.Serializable]
	public class GameState 
	{
		public int starTotal;		
		public int levelTotal;		
		public int levelUnlocked;
		public Stage[] stages;
		
		public GameState (int levelTotal, int levelUnlocked)
		{				
			if (levelTotal > 0) {
				this.levelTotal = levelTotal;
				stages = new Stage[levelTotal];
			}		
			if (levelUnlocked > 0)		
				this.levelUnlocked = levelUnlocked;
		}
	}
}
