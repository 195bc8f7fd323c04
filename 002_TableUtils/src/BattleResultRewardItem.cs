/*
 * Hides the item, green dot and bonus image on Awake, so each reward entry starts blank.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultRewardItem : MonoBehaviour
{
	public GameObject _object;

	public PropertyIcon _productIcon;

	public GameObject _greenDot;

	public GameObject CheckMailBox;

	public Image BonusImgae;

	private void Awake()
	{
		this._object.SetActive(false);
		this._greenDot.SetActive(false);
		this.BonusImgae.SetActive(false);
	}
}
