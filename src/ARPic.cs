/*
 * Shows one album thumbnail: InitPic names, resets and textures the object, and a click passes
 * that name plus .png and the texture to ARAlbumUI's share page.
 */
using UnityEngine;

public class ARPic : MonoBehaviour {

	public UITexture texture;

	public void InitPic(string picName,Texture newTexture)
	{
		gameObject.name = picName;
		gameObject.SetActive(true);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		
		texture = GetComponent<UITexture>();
		texture.mainTexture = newTexture;
	}

	void OnClick()
	{
		Debuger.Log("PicName:" + gameObject.name);
		ARAlbumUI.Instance.choiceFileName = gameObject.name + ".png";
        ARAlbumUI.Instance.ShowSharePage(texture.mainTexture);
	}
}
