/*
 * Builds tab buttons like TabList, but keeps its data private and creates a button for every
 * entry, hiding those whose _use is false, so data index and button index match after Init. Awake
 * does nothing: callers add data with AddTabButtonData and then call Init themselves, and nothing
 * is selected until SelectTabButton runs. A click selects its tab and raises OnChanged, while code
 * can pass isDispatchEvent false to change the selection silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabList2 : MonoBehaviour
{
	[Serializable]
	public class TabButtonData
	{
		public string _title;
		public string _eventValue;
		public Sprite _sprite;
		public string _guideTag;
		public bool _use;
		public int _sortingOrder;

		public TabButtonData(string title, string eventValue = "", Sprite sprite = null, string guideTag = "", bool bUse = true, int sortingOrder = 0)
		{
			_title = title;
			_eventValue = eventValue;
			_sprite = sprite;
			_guideTag = guideTag;
			_use = bUse;
			_sortingOrder = sortingOrder;
		}

		/// <summary>
		/// Takes effect only at the next Init, where the button's active state is set from _use.
		/// </summary>
		public void SetUse(bool bUse)
		{
			_use = bUse;
		}
	}

	public TabButton TabButtonPrefab;
	/// <summary>
	/// Assigned by button index, and these take priority over each entry's own sprite.
	/// </summary>
	public Sprite[] TabButtonSprites;
	
	private List<TabButtonData> _tabButtonDatas = new List<TabButtonData>();

	public bool VerticalTabButton = true;
	public float TabButtonDistance = 6.0f;

	public int SelectedButtonIndex { get; private set; }	// 선택 버튼 인덱스

	private List<TabButton> _tabButtonList = new List<TabButton>();

	public void Awake()
	{
	}

	public void OnEnable()
	{
	}

	public void Init()
	{
		SelectedButtonIndex = -1;

		this.transform.DestroyAllChildren();

		_tabButtonList.Clear();

		// Sorting happens here, so the indices passed to IsActive and SelectTabButton refer to the
		// sorted order.
		_tabButtonDatas = _tabButtonDatas.OrderBy(t => t._sortingOrder).ToList();

        for (int n = 0; n < _tabButtonDatas.Count; ++n)
        {
            _CreateTabButtonGameObject(_tabButtonDatas[n]);
        }
	}

	public bool IsActive(int nTabButton)
	{
		// Reads the data's _use flag; since every entry gets a button, this index matches the
		// button index once Init has run.
		if (nTabButton < 0 || _tabButtonDatas.Count <= nTabButton)
		{
			return false;
		}

		return _tabButtonDatas[nTabButton]._use;
	}

	public TabButton GetTabButton(int nTabButton)
	{
		if (nTabButton == -1 || _tabButtonList.Count <= nTabButton)
		{
			return null;
		}

		return _tabButtonList[nTabButton];
	}

	public void AddTabButtonData(TabButtonData tabData)
	{
		_tabButtonDatas.Add(tabData);
	}

	public void SelectTabButton(int index, bool isDispatchEvent)
	{
		if (index == -1 ||
			this.SelectedButtonIndex == index ||
			_tabButtonList.Count <= index)
		{
			return;
		}

		// Hidden tabs, including entries with _use false, cannot be selected.
		if (_tabButtonList[index].isActiveAndEnabled == false)
		{
			return;
		}

		if (_tabButtonList[index].TrySelect() == true)
		{
			// Returns the previous tab to clickable at 40% alpha.
			if (0 <= SelectedButtonIndex)
			{
				_tabButtonList[this.SelectedButtonIndex].Button.interactable = true;

				Transform childText = _tabButtonList[SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Text");
				Transform childImage = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Image");

				if (null != childText)
				{
					childText.GetComponent<Text>().SetAlpha(0.4f);
				}

				if (null != childImage)
				{
					childImage.GetComponent<Image>().SetAlpha(0.4f);
				}
			}

			SelectedButtonIndex = index;

			if (0 <= SelectedButtonIndex)
			{
				// The new tab becomes non-interactable at full alpha, so clicking it again is
				// ignored.
				_tabButtonList[this.SelectedButtonIndex].Button.interactable = false;
				Transform childText = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Text");
				Transform childImage = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Image");

				if (null != childText)
				{
					childText.GetComponent<Text>().SetAlpha(1.0f);
				}

				if (null != childImage)
				{
					childImage.GetComponent<Image>().SetAlpha(1.0f);
				}
			}

			if (isDispatchEvent)
			{
				// Raised only after a real change and only when asked for; button clicks always
				// ask for it.
				OnChanged.Invoke();
			}
		}
	}

	private GameObject _CreateTabButtonGameObject(TabButtonData tabData)
    {
        // Read from the prefab on every call, so the layout follows the prefab's current size.
        float tabButtonWidth = TabButtonPrefab.GetComponent<RectTransform>().rect.width;
        float tabButtonHeight = TabButtonPrefab.GetComponent<RectTransform>().rect.height;

        int nButtonIndex = _tabButtonList.Count;

		var go = GameObject.Instantiate(TabButtonPrefab.gameObject) as GameObject;
		var tabButton = go.GetComponent<TabButton>();

		tabButton.EventValue = tabData._eventValue;
		tabButton.Object = go;
		tabButton.Button = go.GetComponent<ExtendButton>();
		tabButton.Button.SetGuideTag(tabData._guideTag);

		tabButton.Text = tabButton.Button.GetComponentInChildren<Text>();
		tabButton.Text.text = tabData._title;

		var image = go.GetFirstComponentInChildren<Image>();
		if (null != image)
		{
			// Priority is TabButtonSprites[index], then the entry's sprite, else the image is
			// hidden; with two sprites, index 2 falls back to its own sprite.
			if (nButtonIndex < TabButtonSprites.Length)
			{
				image.enabled = true;
				image.sprite = TabButtonSprites[nButtonIndex];
			}
			else if (null != tabData._sprite)
			{
				image.enabled = true;
				image.sprite = tabData._sprite;
			}
			else
			{
				image.enabled = false;
			}
		}
		tabButton.Button.interactable = true;
		Transform childText = tabButton.Button.transform.GetFirstChildByNameRecursive("Text");
		Transform childImage = tabButton.Button.transform.GetFirstChildByNameRecursive("Image");

		if (null != childText)
		{
			childText.GetComponent<Text>().SetAlpha(0.4f);
		}
		if (null != childImage)
		{
			childImage.GetComponent<Image>().SetAlpha(0.4f);
		}

		_tabButtonList.Add(tabButton);

		// nButtonIndex is a per-call local, so each listener selects its own button.
		_tabButtonList[nButtonIndex].Button.onClick.AddListener(() =>
			{
				SelectTabButton(nButtonIndex, true);
			}
		);

		// 오브젝트 설정
		go.transform.SetParent(this.transform, false);
		RectTransform rectTransform = go.GetComponent<RectTransform>();

		if (VerticalTabButton)
		{
			// Height 60 and the default gap of 6 put index 2 at y = -132.
			rectTransform.localPosition = new Vector3(0, -(tabButtonHeight + TabButtonDistance) * nButtonIndex, 0);
		}
		else
		{
			rectTransform.localPosition = new Vector3((tabButtonWidth + TabButtonDistance) * nButtonIndex, 0);
		}
		rectTransform.localScale = Vector3.one;

		tabButton.OnInitialized();

		// Hiding comes after setup and layout, so unused tabs still take their slot in the
		// spacing.
		tabButton.SetActive(tabData._use);
		return go;
	}

	#region UI
	public int GetTabButtonCount()
	{
		return _tabButtonList.Count;
	}

	public TabButton GetSelectedTabButton()
	{
		return GetTabButton(this.SelectedButtonIndex);
	}

	public string GetSelectedTabButtonEventValue()
	{
		var selectedTab = GetTabButton(this.SelectedButtonIndex);
		// Returns an empty string when nothing is selected.
		return null != selectedTab ? selectedTab.EventValue : string.Empty;
	}
	#endregion

	#region Action
	public void ClearTabButton()
	{
		for (int i = 0; i < _tabButtonList.Count; ++i)
		{
			// Removes only the buttons; the data stays, so Init can rebuild them.
			GameObject.DestroyObject(_tabButtonList[i].Button.gameObject);
		}
		_tabButtonList.Clear();
		SelectedButtonIndex = -1;
	}

	public void ClearTabButtonData()
	{
		_tabButtonDatas.Clear();
	}
	#endregion

	/// <summary>
	/// Hidden from the inspector, so listeners are attached from code.
	/// </summary>
	[HideInInspector]
	public UnityEvent OnChanged;
}
