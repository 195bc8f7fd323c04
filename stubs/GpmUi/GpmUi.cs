// Stands in for Gpm.Ui (NHN GPM UI: infinite scroll list). The game only names the namespace
// (`using Gpm.Ui;` in HeroRatingBoardListItem) and calls nothing in it.
namespace Gpm.Ui
{
    public static class GpmUi
    {
    }
}
