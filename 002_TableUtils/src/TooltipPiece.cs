/*
 * A tooltip that fills its name and description labels from the PieceInfo JSON entry found under
 * the piece index.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipPiece : TooltipParent {

	public CustomText Name;
	public CustomText Description;

	public void Set(string pieceIndex)
	{
		Name.text = (string)JSONManager.GetSJObject("PieceInfo", true)[pieceIndex]["Name"];
		Description.text = (string)JSONManager.GetSJObject("PieceInfo", true)[pieceIndex]["Description"];
	}
}
