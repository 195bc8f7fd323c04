/*
 * Builds a row or column of tab buttons from serialized TabButtonData, keeps one selected, and
 * reports creation and selection to other objects through SendMessage. Init sorts the data, clones
 * the prefab for each entry in use and places each clone by its position in _tabButtonList.
 * Entries with _use false get no button, so button indices can differ from data indices. A click
 * runs OnClickTabButton, which changes the selection through SelectTabButtonWithoutClickEvent and
 * then notifies _changedFunction. Init lays buttons out with the prefab size cached in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabList : MonoBehaviour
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

		public TabButtonData(string title, string eventValue, Sprite sprite = null, string guideTag = "", bool bUse = true, int sortingOrder = 0)
		{
			_title = title;
			_eventValue = eventValue;
			_sprite = sprite;
			_guideTag = guideTag;
			_use = bUse;
			_sortingOrder = sortingOrder;
		}
		
		[Obsolete("TabList는 SetUse(false)하면 TabIndex가 변경되므로 주의")]
		public void SetUse(bool bUse)
		{
			_use = bUse;
		}
	}

	[Serializable]
	public struct ChangedFunction
	{
		public GameObject		_object;
		public string			_function;
	}

	/// <summary>
	/// Order can change, because Init replaces this list with a copy sorted by _sortingOrder.
	/// </summary>
	public List<TabButtonData>			_tabButtonData			= new List<TabButtonData>();
	/// <summary>
	/// Object and method name that receive the selected tab's event value after each successful
	/// selection change.
	/// </summary>
	public TabList.ChangedFunction		_changedFunction		= new ChangedFunction();
	/// <summary>
	/// Object and method name that receive, for each created button, an object array holding the
	/// button GameObject and its event value.
	/// </summary>
	public TabList.ChangedFunction		_addedFunction			= new ChangedFunction();
	public TabButton					_tabButtonPrefab		= null;
	public ScrollRect					_scrollRect				= null;

	public bool		_VerticalTabButton		= true;
	public float	_tabButtonDistance		= 2.0f;
	/// <summary>
	/// Index selected by Init and OnEnable; any negative value selects nothing.
	/// </summary>
	public int		_initClickIndex			= -1;

	public int SelectedButtonIndex { get; private set; }	// 선택 버튼 인덱스

	float			_tabButtonWidth			= 0.0f;
	float			_tabButtonHeight		= 0.0f;

	public List<TabButton> _tabButtonList		= new List<TabButton>();

	/// <summary>
	/// Casts the selected index to an enum type; with nothing selected the enum gets the value -1.
	/// </summary>
	public T GetSelectedIndex<T>() => (T)Enum.ToObject(typeof(T), SelectedButtonIndex);

	// ------------------------------------------------------------------------------------------
	public void Awake()
	{
		// Cached once here and used for the layout of every button created later, so a change to
		// the prefab's size at runtime has no effect.
		_tabButtonWidth = _tabButtonPrefab.GetComponent<RectTransform>().rect.width;
		_tabButtonHeight = _tabButtonPrefab.GetComponent<RectTransform>().rect.height;
		Init();
	}

	public void Start()
	{
	}

	public void OnEnable()
	{
		// On the first enable, Init in Awake has already selected this index, so the guard in
		// SelectTabButtonWithoutClickEvent turns this into a no-op. On later re-enables it acts
		// only if the selection has moved.
		if ( 0 <= _initClickIndex && null != GetTabButton(_initClickIndex) )
		{
			OnClickTabButton(_initClickIndex);
		}
	}

	// ------------------------------------------------------------------------------------------
	public void Init()
	{
		SelectedButtonIndex = -1;

		this.transform.DestroyAllChildren();

		_tabButtonList.Clear();

		// OrderBy is stable, so entries with equal _sortingOrder keep their insertion order.
		_tabButtonData = _tabButtonData.OrderBy(t => t._sortingOrder).ToList();

		for (int i = 0; i < _tabButtonData.Count; ++i)
		{
			// Skipped entries return null without adding to _tabButtonList, which keeps button
			// indices contiguous.
			_CreateTabButtonGameObject(_tabButtonData[i]);
		}

		if (0 <= _initClickIndex)
		{
			// An index past the created buttons is rejected by the selection guard and leaves
			// nothing selected.
			OnClickTabButton(_initClickIndex);
		}
	}

	public int GetTabButtonCount()
	{
		return _tabButtonList.Count;
	}


	public int GetTabIndexFirstRedAlarmOn()
	{
		for (int i = 0; i < _tabButtonList.Count; i++)
		{
			// IsActive requires the image to be enabled and active in the hierarchy, so an alarm
			// on a hidden button doesn't count.
			if (null != _tabButtonList[i].RedAlarmImage && _tabButtonList[i].RedAlarmImage.IsActive())
			{
				return i;
			}
		}

		return -1;
	}

	public TabButton GetTabButton(int nTabButton)
	{
		if (nTabButton == -1 || _tabButtonList.Count <= nTabButton)
		{
			return null;
		}

		return _tabButtonList[nTabButton];
	}

	public TabButton GetSelectedTabButton()
	{
		return GetTabButton(this.SelectedButtonIndex);
	}

	public string GetTabButtonTitle(int nTabButton)
	{
		if (nTabButton == -1 || _tabButtonList.Count <= nTabButton)
		{
			return string.Empty;
		}

		return _tabButtonList[nTabButton].Text.text;
	}

	public string GetTabButtonEventValue(int nTabButton)
	{
		if (nTabButton == -1 || _tabButtonList.Count <= nTabButton)
		{
			return string.Empty;
		}

		return _tabButtonList[nTabButton].EventValue;
	}

	public string GetSelectedTabButtonEventValue()
	{
		return GetTabButtonEventValue(this.SelectedButtonIndex);
	}
		
	

	
	// ------------------------------------------------------------------------------------------
	public void ClearTabButton()
	{
		for (int i = 0; i < _tabButtonList.Count; ++i)
		{
			// Button sits on the cloned root object, so this removes the whole tab; the data list
			// is kept for a later Init.
			GameObject.DestroyObject(_tabButtonList[i].Button.gameObject);
		}
		_tabButtonList.Clear();
		SelectedButtonIndex = -1;
	}

	public void ClearTabButtonData()
	{
		_tabButtonData.Clear();
	}

	public void	AddTabButtonData(TabButtonData tabData)
	{
		_tabButtonData.Add(tabData);
	}

	GameObject _CreateTabButtonGameObject(TabButtonData tabData)
	{
		if (tabData._use == false)
		{
			return null;
		}

		// Read before the Add below, this is the index the new button will have. The click closure
		// captures this per-call local, so each button reports its own index.
		int nButtonIndex = _tabButtonList.Count;

		var go			= GameObject.Instantiate(_tabButtonPrefab.gameObject) as GameObject;
		var tabButton	= go.GetComponent<TabButton>();

		tabButton.EventValue	= tabData._eventValue;
		tabButton.Object		= go;
		tabButton.Button		= go.GetComponent<ExtendButton>();
		tabButton.Button.SetGuideTag(tabData._guideTag);

		tabButton.Text	 = tabButton.Button.GetComponentInChildren<Text>();
		tabButton.Text.text = tabData._title;

		// With no sprite the image is disabled rather than left showing the prefab's sprite.
		var image = go.GetFirstComponentInChildren<Image>();
		if ( null != image )
		{
			if ( null != tabData._sprite )
			{
				image.enabled	= true;
				image.sprite	= tabData._sprite;
			}
			else
			{
				image.enabled	= false;
			}
		}
		tabButton.Button.interactable = true;
		Transform childText = tabButton.Button.transform.GetFirstChildByNameRecursive("Text");
		Transform childImage = tabButton.Button.transform.GetFirstChildByNameRecursive("Image");

		// Every new button starts with the unselected look: interactable, with text and image at
		// 40% alpha.
		if ( null != childText )
		{
			childText.GetComponent<Text>().SetAlpha( 0.4f );
		}
		
		if ( null != childImage )
		{
			childImage.GetComponent<Image>().SetAlpha( 0.4f );
		}
		
		_tabButtonList.Add(tabButton);

		_tabButtonList[nButtonIndex].Button.onClick.AddListener( () =>
			{
				OnClickTabButton(nButtonIndex);
			}
		);

		if (null != _addedFunction._object)
		{
			object[] objs = { _tabButtonList[nButtonIndex].Object, _tabButtonList[nButtonIndex].EventValue };
			// The array goes as a single SendMessage argument, so the receiving method takes one
			// object parameter; with the default options Unity logs an error if no receiver
			// exists.
			_addedFunction._object.transform.SendMessage(_addedFunction._function, objs);
		}
		
		// 오브젝트 설정
		go.transform.SetParent(this.transform, false);
		RectTransform rectTransform = go.GetComponent<RectTransform>();

		if ( _VerticalTabButton )
		{
			// Each button steps down by its height plus the gap; height 60 and gap 2 put index 3
			// at y = -186.
			rectTransform.localPosition = new Vector3(0, -(_tabButtonHeight + _tabButtonDistance) * nButtonIndex, 0);
		}
		else
		{
			rectTransform.localPosition = new Vector3((_tabButtonWidth + _tabButtonDistance) * nButtonIndex, 0);
		}
		rectTransform.localScale = Vector3.one;
		
		tabButton.OnInitialized();
		return go;
	}

	public void OnClickTabButton(int nIndex)
	{
		// 특정 인덱스의 창 클릭 처리
		if (SelectTabButtonWithoutClickEvent(nIndex) && null != _changedFunction._object)
		{
			_changedFunction._object.transform.SendMessage(_changedFunction._function, _tabButtonList[nIndex].EventValue, SendMessageOptions.DontRequireReceiver);

			_tabButtonList[nIndex].Button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	public T GetScript<T>(int nIndex) where T : Component
	{
		// Expects a valid button index; the search covers the button object itself and its
		// children.
		return _tabButtonList[nIndex].Object.GetComponentInChildren<T>();
	}

	//! 클릭 이벤트 발생
	public bool SelectTabButtonWithClickEvent(int nTabButton)
	{
		// Fails for -1, for the current selection and for indices past the end of the list.
		if (nTabButton == -1 ||
			this.SelectedButtonIndex == nTabButton ||
			_tabButtonList.Count <= nTabButton)
		{
			return false;
		}

		if (_tabButtonList[nTabButton].TrySelect() == true)
		{
			// Instead of selecting directly, this invokes the button's click listener, which runs
			// OnClickTabButton so the change message is sent; TrySelect is called again there.
			GetTabButton(nTabButton).gameObject.GetComponent<ExtendButton>().onClick.Invoke();
			return true;
		}

		return false;
	}

	//! 클릭 이벤트 발생하지 않음
	public bool SelectTabButtonWithoutClickEvent(int nTabButton)
	{
		if (nTabButton == -1 || 
			this.SelectedButtonIndex == nTabButton ||
			_tabButtonList.Count <= nTabButton)
		{
			return false;
		}

		if (_tabButtonList[nTabButton].TrySelect() == true)
		{
			// 기존 버튼 비활성화
			if ( 0 <= SelectedButtonIndex )
			{
				_tabButtonList[this.SelectedButtonIndex].Button.interactable = true;

				Transform childText = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Text");
				Transform childImage = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Image");

				if ( null != childText )
				{
					childText.GetComponent<Text>().SetAlpha( 0.4f );
				}
		
				if ( null != childImage )
				{
					childImage.GetComponent<Image>().SetAlpha( 0.4f );
				}
			}

			SelectedButtonIndex = nTabButton;
			
			// 새 버튼 활성화
			if ( 0 <= SelectedButtonIndex )
			{
				// The selected tab is made non-interactable so a second click does nothing, and it
				// is drawn at full alpha.
				_tabButtonList[this.SelectedButtonIndex].Button.interactable = false;
				Transform childText = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Text");
				Transform childImage = _tabButtonList[this.SelectedButtonIndex].Button.transform.GetFirstChildByNameRecursive("Image");

				if ( null != childText )
				{
					childText.GetComponent<Text>().SetAlpha( 1.0f );
				}
		
				if ( null != childImage )
				{
					childImage.GetComponent<Image>().SetAlpha( 1.0f );
				}
			}

			return true;
		}

		return false;
	}

	public void NormalizedScrollPosition(Vector2 position)
	{
		if ( null != _scrollRect)
		{
			_scrollRect.normalizedPosition = position;
		}
	}

	#region EventValue
	// ------------------------------------------------------------------------------------------
	// <param name="eventValue">버튼의 이벤트 밸류를 받아서 그 버튼의 인덱스를 리턴</param>
	public int GetIndexByEventValue(string eventValue)
	{
		for (int i = 0; i < _tabButtonList.Count; ++i)
		{
			// Case is ignored by lowering both sides; the first match wins.
			if (_tabButtonList[i].EventValue.ToLower() == eventValue.ToLower())
			{
				return i;
			}
		}

		return -1;
	}

	// <param name="eventValue">버튼의 이벤트 밸류를 받아서 그 버튼의 인덱스를 리턴</param>
	public int GetIndexByEventValue_InTabButtonData(string eventValue)
	{
		// Returns an index into the sorted data list, which still holds unused entries. With data
		// A (unused) and B, B is data index 1 but button index 0.
		for (int i = 0; i < _tabButtonData.Count; ++i)
		{
			if (_tabButtonData[i]._eventValue.ToLower() == eventValue.ToLower())
			{
				return i;
			}
		}

		return -1;
	}

	#endregion // EventValue

}
