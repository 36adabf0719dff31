/*
 * Fills a UI entry from a MoreVo record: SetItem writes truncated description and title texts,
 * spawns extra star copies, then starts a coroutine that downloads the thumbnail into the Image.
 * The texture and sprite made by that coroutine are kept in fields so DestroyItem can release them
 * along with the GameObject, and ItemClick opens the record's appUrl.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Item : MonoBehaviour
{
	private const int TITLE_CHAR_LIMIT = 15;
    private const int DES_CHAR_LIMIT = 50;
	/// <summary>
	/// Kept after SetItem because the LoadImage coroutine and ItemClick read it later.
	/// </summary>
	private MoreVo item;

	public Text Description;
	public Text Title;
    public Image image;
	public GameObject Star;
	private Sprite sprite;
	private Texture2D text2d;
	private WWW www;
	/// <summary>
	/// Sets the item.
	/// </summary>
	/// <param name="_item">Item.</param>
	public void SetItem(MoreVo _item){
		item = _item;
        Description.text = getLimit(item.description,DES_CHAR_LIMIT);
        Title.text = getLimit(item.title, TITLE_CHAR_LIMIT);
		// int.Parse throws on a non-numeric star string, which stops SetItem before the image load
		// is started.
		setStar(int.Parse(item.star));
		StartCoroutine (LoadImage ());
	}

	/// <summary>
	/// Sets the star.
	/// </summary>
	/// <param name="stars">Stars.</param>
	private void setStar(int stars){
        GameObject obj;
        RectTransform rTransform;
        // Landscape stacks the star copies upward, any other orientation lays them out to the
        // right.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
            || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            // Starting at 1 makes stars-1 copies; for stars = 3 the copies sit 15 and 30 units
            // from the Star prefab's anchored position.
            for (int i = 1; i < stars; i++)
            {
                obj = (GameObject)Instantiate(Star);
                obj.transform.SetParent(transform, false);
                rTransform = obj.GetComponent<RectTransform>();
                rTransform.anchoredPosition = new Vector2(rTransform.anchoredPosition.x,
                    rTransform.anchoredPosition.y + TITLE_CHAR_LIMIT * i);

            }
           
        }
        else
        {
            for (int i = 1; i < stars; i++)
            {
                obj = (GameObject)Instantiate(Star);
                obj.transform.SetParent(transform, false);
                rTransform = obj.GetComponent<RectTransform>();
                rTransform.anchoredPosition = new Vector2(rTransform.anchoredPosition.x + TITLE_CHAR_LIMIT * i,
                    rTransform.anchoredPosition.y);

            }
        }
	}

	/// <summary>
	/// Loads the image.
	/// </summary>
	/// <returns>The image.</returns>
	private IEnumerator LoadImage(){
		string URL = item.thumbnailUrl;
		// When the last '.' is at index 4, the request is made with an empty URL instead.
		if (URL.LastIndexOf ('.') == 4)
			URL = string.Empty;
		www = new WWW (URL);
		yield return www;
		if (www.error == null) {
			// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
			text2d = new Texture2D (1, 1, TextureFormat.RGB24, false);
			text2d.LoadImage (www.bytes);
			yield return new WaitForSeconds (.5f);
			sprite = Sprite.Create (text2d, new Rect (0, 0, text2d.width, text2d.height), new Vector2 (0.5f, 0.5f));
			sprite.name = item.title;
			image.sprite = sprite;
			// Removes the child at index 1 once the downloaded sprite is shown.
			Destroy(transform.GetChild(1).gameObject);
            www.Dispose();
		} else {
			www.Dispose();
		}
	}

	/// <summary>
	/// Gets the limit.
	/// </summary>
	/// <returns>The limit.</returns>
	/// <param name="input">Input.</param>
	/// <param name="limit">Limit.</param>
	private string getLimit(string input,int limit){
		// Uses >=, so a title of exactly 15 characters still gets "..." appended; a null input
		// throws.
		if (input.Length >= limit) {
			return input.Substring (0, limit) + "...";
		}
		return  input;
	}

	/// <summary>
	/// Destroies the item.
	/// </summary>
	public void DestroyItem(){
		// Runtime-created sprites and textures are not destroyed with the GameObject, so they are
		// released explicitly.
		Destroy (sprite);
		Destroy (text2d);
		Destroy (this.gameObject);
	}

    public void ItemClick()
    {
        Application.OpenURL(item.appUrl);
    }
}
