/*
 * Serializable per-level record; starNumber starts at -1 until assigned.
 */
namespace cookiestar.models
{	
	[System.Serializable]
	public class Stage 
	{
		public int starNumber = -1;	
		public int level;   		
		public bool unlock;  
        public bool preplay;
	}
}
