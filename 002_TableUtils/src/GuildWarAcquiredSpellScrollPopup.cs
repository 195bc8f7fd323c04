/*
 * Shows one guild war spell scroll: ApplyData takes the scroll index from the first popup data
 * slot and passes it to the attached list item for display.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildWarAcquiredSpellScrollPopup : PopupBase
{
    public PrefabAttacher SpellScrollPrefabAttacher;

    string _guildWarSpellScrollIndex = string.Empty;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyData()
    {
        _guildWarSpellScrollIndex = (string)_data[0];

        updateUI();
    }

    void updateUI()
    {
        SpellScrollPrefabAttacher.Get<GuildWarSpellScrollListItem>().InitByIndex(_guildWarSpellScrollIndex, null);
    }
}
