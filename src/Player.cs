/// <summary>
/// One level of the map for the current game mode: its number, best stars and whether it is open.
/// </summary>
public class Player {
	public int Level;
	public int Stars;
	public bool Locked;
}
