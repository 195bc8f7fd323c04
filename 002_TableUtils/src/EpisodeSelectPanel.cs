/*
 * Lists every episode from the episode table each time the panel becomes active, then hides the
 * loading screen. The list is rebuilt from scratch on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpisodeSelectPanel : MonoBehaviourSingleton<EpisodeSelectPanel>
{
	//--------------------------------------------------
	// [SerializeField] Properties
	//--------------------------------------------------
	public CustomLayoutManager EpisodeListCustomLayout;

	protected override void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		UpdateUI();

		MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
	}

	private void UpdateUI()
	{
		EpisodeListCustomLayout.ReleaseAll();

		var eps = TableUtils.Tables.EpisodeInfo.GetTable();

		EpisodeListItem currentEpisodeListItem = null;
		foreach (string key in eps.Keys)
		{
			var epData = eps[key];
			var item = EpisodeListCustomLayout.Get<EpisodeListItem>(true);
			item.SetData(epData);

			// Index is compared as a string with the episode in progress; if several rows match,
			// the last one is kept and moved to the top of the list.
			if (epData["Index"].Value == EpisodeManager.EpisodeProceedingIndex)
			{
				currentEpisodeListItem = item;
			}
		}

		if (currentEpisodeListItem != null)
		{
			currentEpisodeListItem.transform.SetAsFirstSibling();
		}
	}
}
