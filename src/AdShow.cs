using System;

/// <summary>
/// One ad network (Parse.ADMOB or Parse.FACEBOOK) and its order; a lower index comes first.
/// </summary>
[Serializable]
public class AdShow
{
	public string name;
	public long index;

	public AdShow(string name, long index)
	{
		this.name = name;
		this.index = index;
	}
}
