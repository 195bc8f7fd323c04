/*
 * When a dragged slot is dropped here, takes its hero id, finds the matching icon on the ready
 * panel and asks that panel to unselect the hero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GuildWarGameReadyRightPanel : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        if (GuildWarEmptySlot._itemBeingDragged == null) return;

        string heroId = eventData.pointerDrag.GetComponent<GuildWarEmptySlot>().GuildWarGameReadyHeroIcon.HeroId;
        var heroIcon = MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.GetGameReadyHeroIcon(heroId);
        MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.TryUnselectHero(heroIcon);
    }
}
