// A plain replacement of the third-party native share plugin: it logs what it would hand to the
// device's share sheet.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
	public void Share(string shareText, string imagePath, string url, string subject)
	{
		Debug.Log("NativeShare: text \"" + shareText + "\", image " + imagePath + ", url " + url + ", subject \"" + subject + "\"");
	}
}
