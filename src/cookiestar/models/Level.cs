/*
 * Holds one level's definition: mode and type strings, time and move limits, challenge goals and a
 * grid of cell code strings. Named string constants sit beside these fields.
 */
namespace cookiestar.models
{
	public class Level
    {		
		/// <summary>
		/// row and col size map, so every level grid is 8 by 8.
		/// </summary>
		public static readonly int row = 8 ;
		public static readonly int col = 8 ;
		
		public static readonly string ACTION = "ACTION";
		public static readonly string CHALLENGE = "CHALLENGE";
        public static readonly string PUZZLE = "PUZZLE";
        public static readonly string ARCADE = "ARCADE";

		public static readonly string TIME = "TIME";
		public static readonly string MOVE = "MOVE";
        public static readonly string STAR_COOKIE = "STAR_COOKIE";
		public static readonly string COLLECT_TYPE = "COLLECT_TYPE";
		public static readonly string HIGH_SCORE = "HIGH_SCORE";
		public static readonly string BEST_CATCH = "BEST_CATCH";

		public string gameMode;
		public int level;	
		public string gameType;

		//GameType.ACTION
		public int typeCakeNumber;
		public int time;
        public int move;

		//GameType.CHALLENGE
		public string target;
        public int starCookie;
		public string[] collectType;
		public int[] collectTarget;
		public int[] scoreOfStar;
		
		public string[,] map;
		
		/// <summary>
		/// Allocates scoreOfStar with three entries and map as row by col. collectType and
		/// collectTarget stay null until assigned.
		/// </summary>
		public Level ()
        {
			scoreOfStar = new int[3];
			map = new string[row,col];
		}			
	}
}
