/*
 * Shows one credits page at a time from CreditsPages and starts on page zero. Next and previous
 * wrap around the ends, so with three pages, next from page 2 returns to page 0.
 */
using UnityEngine;

public class CreditsControlScript : MonoBehaviour 
{
	public GameObject[] CreditsPages;
	private int _currPage;

	private void Awake()
	{
		_currPage = 0;
		GoToPage( 0 );
	}

	/// <summary>
	/// Activates only the entry at pageIndex and deactivates every other one. Null entries are
	/// skipped, and an index outside the array hides every page.
	/// </summary>
	public void GoToPage(int pageIndex)
	{
		if (CreditsPages != null)
		{
			for (int i = 0; i < CreditsPages.Length; i++) 
			{
				if (CreditsPages [i] != null) 
				{
					if (i == pageIndex)
						CreditsPages [i].SetActive (true);
					else
						CreditsPages [i].SetActive (false);
				}
			}
		}
	}

	public void GoToNextPage()
	{
		_currPage++;
		if (_currPage >= CreditsPages.Length)
			_currPage = 0;

		GoToPage (_currPage);
	}

	public void GoToLastPage()
	{
		_currPage--;
		if (_currPage < 0)
			_currPage = CreditsPages.Length - 1;

		GoToPage (_currPage);
	}
}
