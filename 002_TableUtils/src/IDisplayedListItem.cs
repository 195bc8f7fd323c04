public interface IDisplayedListItem
{
    void UpdateDisplayedItem();
}
